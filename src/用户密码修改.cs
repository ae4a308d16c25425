using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 用户登录方式下的密码修改
    /// </summary>
    public class 用户密码修改 : Form
    {
    }
}
