/*
 * Single-instance guard: RunOne counts the processes that share this process's name and, if there
 * is more than one, shows a warning and exits at once.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace GARSATEC
{
   public class SYS
    {

       public static string VER
       {

           get { return "1.0"; }
           
       }
       public static void RunOne() {
           Process[] p = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
           if (p.Length > 1)
           {
               MessageBox.Show("程序已经运行了一个实例,该程序只允许有一个实例!\r\nProgram has run an instance, the program allows only one instance!", "warning");
               Environment.Exit(0);
           }
        }
    }
}
