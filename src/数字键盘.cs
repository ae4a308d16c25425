using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 数字键盘
    /// </summary>
    public class 数字键盘 : Form
    {
    }
}
