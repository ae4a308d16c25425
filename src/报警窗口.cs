using System;
using System.Linq;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 报警窗口
    /// </summary>
    public class 报警窗口 : UserControl
    {
        /// <summary>
        /// 每个PLC一条通讯报警，"" 表示通讯正常；COM 收到有效应答时清空，超时时写入超时文本。
        /// </summary>
        public static string[] Messages = Enumerable.Repeat("", 256).ToArray();
    }
}
