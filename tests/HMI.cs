using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GARSATEC.Example;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// Runs the example host once for all tests, as the program runs: the PLC stand-ins of stubs/
    /// first, then its Form on a UI thread, whose Load calls CONFIG.START with 通讯配置.xml.
    /// </summary>
    public static class HMI
    {
        static readonly List<Process> stubs = new List<Process>();
        public const int MODBUS = 5020;
        static 主窗体 form;
        static readonly object startLock = new object();

        public static 主窗体 Form
        {
            get
            {
                lock (startLock)
                {
                    if (form == null)
                    {
                        Stubs();
                        var shown = new ManualResetEvent(false);
                        var ui = new Thread(() =>
                        {
                            form = new 主窗体();
                            // The test host's StartupPath is the SDK's, so the file is named in full.
                            form.config.通讯配置文件名 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, form.config.通讯配置文件名);
                            form.Shown += (s, e) => shown.Set();
                            Application.Run(form);
                            // The thread stays until the process ends: pango's font map, which libgdiplus
                            // caches for all threads, belongs to the thread that first drew text and goes with it.
                            Thread.Sleep(Timeout.Infinite);
                        });
                        ui.SetApartmentState(ApartmentState.STA);
                        ui.IsBackground = true;
                        ui.Start();
                        if (!shown.WaitOne(30000)) throw new TimeoutException("START");
                    }
                    return form;
                }
            }
        }

        /// <summary>
        /// Starts the stand-ins that example/start.sh starts, each line "/usr/bin/python3 stubs/NAME PORT …",
        /// unless something listens on that port already.
        /// </summary>
        static void Stubs()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
            foreach (string line in File.ReadAllLines(Path.Combine(dir, "example", "start.sh")))
            {
                if (!line.StartsWith("/usr/bin/python3 stubs/")) continue;
                string[] cmd = line.TrimEnd('&', ' ').Split(' ');
                int port = int.Parse(cmd[2]);
                if (Listens(port)) continue;
                stubs.Add(Process.Start(new ProcessStartInfo(cmd[0], string.Join(" ", cmd, 1, cmd.Length - 1)) { UseShellExecute = false, WorkingDirectory = dir }));
                if (!Until(() => Listens(port), 30000)) throw new TimeoutException(line);
            }
        }

        static bool Listens(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>Waits up to ms for cond; the polling threads of GARSATEC fill REG meanwhile.</summary>
        public static bool Until(Func<bool> cond, int ms = 20000)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                if (cond()) return true;
                Thread.Sleep(50);
            }
            return cond();
        }

        /// <summary>One Modbus TCP request to the stand-in, as a second client would send it.</summary>
        public static byte[] Modbus(int port, byte fun, int addr, int val)
        {
            using (var c = new TcpClient("127.0.0.1", port))
            {
                byte[] q = { 0, 1, 0, 0, 0, 6, 1, fun, (byte)(addr >> 8), (byte)addr, (byte)(val >> 8), (byte)val };
                c.GetStream().Write(q, 0, q.Length);
                byte[] r = new byte[260];
                int n = c.GetStream().Read(r, 0, r.Length);
                Array.Resize(ref r, n);
                return r;
            }
        }
        public static ushort 读字(int addr) { byte[] r = Modbus(MODBUS, 3, addr, 1); return (ushort)((r[9] << 8) + r[10]); }
        public static void 写字(int addr, ushort val) { Modbus(MODBUS, 6, addr, val); }
        public static int 读位(int addr) { return Modbus(MODBUS, 1, addr, 1)[9] & 1; }

        /// <summary>
        /// Once the tests are done, turns the channels off and lets their last requests finish, stops
        /// the stand-ins and closes the window: its disposal ends the process (MCOM calls
        /// Environment.Exit), and Mono aborts the threads still running, so a channel aborted inside
        /// a request would open its error MessageBox while the UI thread's fonts are going away.
        /// </summary>
        public class 停止 : IDisposable
        {
            public void Dispose()
            {
                for (int i = 0; i < CONFIG.PLC_OFF.Length; i++) CONFIG.PLC_OFF[i] = 1;
                Thread.Sleep(1500);
                foreach (var p in stubs) { try { p.Kill(); } catch (Exception) { } }
                if (form != null && form.IsHandleCreated) form.Invoke(new Action(form.Close));
            }
        }
    }

    /// <summary>Every test class runs in this collection, against the one running HMI.</summary>
    [CollectionDefinition("HMI")]
    public class HMI集合 : ICollectionFixture<HMI.停止>
    {
    }
}
