using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 权限修改：控件的安全级别按 IDTxt 保存和读取
    /// </summary>
    public class 权限修改 : Form
    {
        /// <summary>
        /// 为 true 时处于修改控件权限的状态
        /// </summary>
        public static bool EditAuthority = false;

        /// <summary>
        /// 读取保存的控件权限
        /// </summary>
        public static void RAuthority()
        {
        }

        /// <summary>
        /// 返回 IDTxt 对应控件的安全级别；level 是控件设计时的级别
        /// </summary>
        public static uint UpAuthority(string IDTxt, uint level)
        {
            return level;
        }
    }
}
