using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC.Example
{
    /// <summary>
    /// 弹窗 that the panel functions 消息弹窗 / 界面弹窗 open by its full type name (OPENFORM).
    /// </summary>
    public class 弹窗 : Form
    {
        public 弹窗()
        {
            Text = "弹窗";
            ClientSize = new Size(240, 80);
            Controls.Add(new Label { Text = "GARSATEC.Example.弹窗", AutoSize = true, Location = new Point(10, 10) });
        }
    }
}
