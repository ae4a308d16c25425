using System;

namespace GARSATEC
{
    /// <summary>
    /// 关机
    /// </summary>
    public class ShutDownSys
    {
        public static void DoExitWin(int flg)
        {
        }
    }
}
