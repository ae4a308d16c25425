using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// IO监控
    /// </summary>
    public class IO监控 : UserControl
    {
        uint lang = 0;

        /// <summary>
        /// 当前语言，由 PClass.UpLanguage 设置
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public uint 语言 { get { return lang; } set { lang = value; } }
    }
}
