using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 标准键盘：AKEY 是共用的一个实例，快速登录时 InPsd 为 1
    /// </summary>
    public class 标准键盘 : Form
    {
        static 标准键盘 akey;
        /// <summary>
        /// 共用的键盘，第一次取时创建
        /// </summary>
        public static 标准键盘 AKEY
        {
            get { if (akey == null) { akey = new 标准键盘(); } return akey; }
        }

        int inpsd = 0;
        /// <summary>
        /// 1: 输入的是登录密码
        /// </summary>
        public int InPsd { get { return inpsd; } set { inpsd = value; } }

        public string Txt { get; set; } = "";
    }
}
