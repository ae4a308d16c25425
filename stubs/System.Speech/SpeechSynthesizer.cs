// Stand-in for System.Speech.Synthesis.SpeechSynthesizer where the framework has none (Mono):
// Speak hands the text to Debian's espeak-ng and waits until it has been spoken.
using System.Diagnostics;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer : IDisposable
    {
        public void Speak(string textToSpeak)
        {
            if (string.IsNullOrEmpty(textToSpeak)) return;
            ProcessStartInfo info = new ProcessStartInfo("espeak-ng");
            info.Arguments = "\"" + textToSpeak.Replace("\"", " ") + "\"";
            info.UseShellExecute = false;
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
            }
        }

        public void Dispose()
        {
        }
    }
}
