using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 画面中间显示的标志，由 CONFIG.SHL 放到顶层
    /// </summary>
    public class HMILOGO : UserControl
    {
    }
}
