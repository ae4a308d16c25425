using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GARSATEC.Example;

namespace GARSATEC.Tests
{
    /// <summary>
    /// Runs the example host once for all tests, as the program runs: the PLC stand-ins of stubs/
    /// first, then its Form on a UI thread, whose Load calls CONFIG.START with 通讯配置.xml.
    /// </summary>
    public static class HMI
    {
        public const int MODBUS = 5020;
        static 主窗体 form;
        static readonly object started = new object();

        public static 主窗体 Form
        {
            get
            {
                lock (started)
                {
                    if (form == null)
                    {
                        Stub("modbus_plc.py", MODBUS);
                        var shown = new ManualResetEvent(false);
                        var ui = new Thread(() =>
                        {
                            form = new 主窗体();
                            // The test host's StartupPath is the SDK's, so the file is named in full.
                            form.config.通讯配置文件名 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, form.config.通讯配置文件名);
                            form.Shown += (s, e) => shown.Set();
                            Application.Run(form);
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

        /// <summary>Starts stubs/NAME on 127.0.0.1:port unless something listens there already.</summary>
        public static void Stub(string name, int port, params string[] args)
        {
            if (Listens(port)) return;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
            var p = Process.Start(new ProcessStartInfo("/usr/bin/python3", Path.Combine(dir, "stubs", name) + " " + port + " " + string.Join(" ", args)) { UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { p.Kill(); } catch (Exception) { } };
            Until(() => Listens(port));
        }

        static bool Listens(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>Waits up to ms for cond; the polling threads of GARSATEC fill REG meanwhile.</summary>
        public static bool Until(Func<bool> cond, int ms = 10000)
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
    }
}
