using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 用户登录方式下的密码修改：用户名和原密码对上时改为新密码
    /// </summary>
    public class 用户密码修改 : 密码修改
    {
        /// <summary>
        /// Passes true to the base 密码修改 constructor; all behaviour lives there.
        /// </summary>
        public 用户密码修改() : base(true)
        {
        }
    }
}
