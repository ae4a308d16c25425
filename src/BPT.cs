using System;

namespace GARSATEC
{
    /// <summary>
    /// 开关功能里写PLC的方式，其余的名称是面板功能。
    /// </summary>
    public class BPT
    {
        /// <summary>
        /// Send_Control compares MOD against these literal strings, so renaming one silently
        /// disables that mode.
        /// </summary>
        public static string[] MODS = new string[] { "置位", "复位", "瞬动", "反转", "字加", "字减", "双字加", "双字减", "字写入", "双字写入", "多字写入", "字符串写入" };
        public static bool find(string MOD)
        {
            return new REG().IN(MOD, MODS);
        }
    }
}
