using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC.Example
{
    /// <summary>
    /// 画面 shown while PLC 0's D0 is 0 (CONFIG.画面).
    /// </summary>
    public class 画面1 : UserControl
    {
        public 画面1()
        {
            Size = new Size(300, 60);
            BackColor = Color.LightSteelBlue;
            Controls.Add(new Label { Text = "画面1 (D0 = 0)", AutoSize = true, Location = new Point(8, 8) });
        }
    }
}
