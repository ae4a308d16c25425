using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 通讯配置窗口
    /// </summary>
    public class UpConfig : Form
    {
        bool isup = false;
        /// <summary>
        /// 配置是否已修改
        /// </summary>
        public bool ISUP { get { return isup; } set { isup = value; } }
    }
}
