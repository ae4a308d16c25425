using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 运行限制到期后的解锁窗口
    /// </summary>
    public class 次数限制 : Form
    {
    }
}
