using System;
using System.Runtime.InteropServices;

namespace GARSATEC
{
    /// <summary>
    /// 关机：在 Windows 上取得关机权限后调用 ExitWindowsEx(flg)，8 为关闭电源；
    /// 其他系统（Mono/Linux）上只记下请求，不关机。
    /// </summary>
    public class ShutDownSys
    {
        /// <summary>
        /// With Pack = 1 the layout is 4 + 8 + 4 bytes: one count followed by a single LUID and its
        /// attributes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }
        [DllImport("kernel32.dll")]
        static extern IntPtr GetCurrentProcess();
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ExitWindowsEx(int flg, int rea);

        public static void DoExitWin(int flg)
        {
            // Returns before any Windows call, so the Windows DLLs are never loaded on other
            // systems.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                Console.WriteLine(CONFIG.GEV("ShutDownSys.DoExitWin(" + flg + ")：本系统上不关机"));
                return;
            }
            TokPriv1Luid tp;
            IntPtr htok = IntPtr.Zero;
            OpenProcessToken(GetCurrentProcess(), 0x20 | 0x8, ref htok); // TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY
            tp.Count = 1;
            tp.Luid = 0;
            tp.Attr = 2; // SE_PRIVILEGE_ENABLED
            // The shutdown privilege must be enabled on the process token before ExitWindowsEx
            // will shut down.
            LookupPrivilegeValue(null, "SeShutdownPrivilege", ref tp.Luid);
            // Buffer length 0 with null pointers means the previous state is not returned.
            AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            // The reason code passed is 0.
            ExitWindowsEx(flg, 0);
        }
    }
}
