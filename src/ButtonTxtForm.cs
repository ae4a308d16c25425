using System;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 编辑控件显示内容（Employee）的窗口，由 ButtonTxt 打开
    /// </summary>
    public class ButtonTxtForm : Form
    {
        Employee emp;
        public ButtonTxtForm(Employee 显示内容)
        {
            emp = 显示内容;
        }
        /// <summary>
        /// 编辑后的显示内容
        /// </summary>
        public Employee GetEmployee { get { return emp; } }
    }
}
