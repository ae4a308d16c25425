using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 快速登录方式下的密码修改
    /// </summary>
    public class 密码修改 : Form
    {
    }
}
