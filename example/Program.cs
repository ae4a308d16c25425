using System;
using System.Windows.Forms;

namespace GARSATEC.Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Must run before the first window is created, or controls are drawn without visual
            // styles.
            Application.EnableVisualStyles();
            Application.Run(new 主窗体());
        }
    }
}
