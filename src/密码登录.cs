using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 用户登录
    /// </summary>
    public class 密码登录 : Form
    {
    }
}
