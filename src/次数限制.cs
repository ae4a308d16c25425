using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 运行限制到期后的解锁窗口：显示申请码，解锁码经 Cryptos.CreateTimes 核对，
    /// 对时把得到的次数或时间写回 CONFIG.运行限制 的地址
    /// </summary>
    public class 次数限制 : Form
    {
        /// <summary>
        /// A new code is drawn per dialog, padded to nine digits; for example 42 shows as
        /// 000000042.
        /// </summary>
        string VSTR = new Random().Next(0, 1000000000).ToString("000000000");
        TextBox PSTR = new TextBox();
        Label MSG = new Label();

        public 次数限制()
        {
            Text = "运行限制";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // There is no close box. The OK handler sets DialogResult only when the unlock code
            // checks out.
            ControlBox = false;
            TopMost = true;
            ClientSize = new Size(340, 160);
            Controls.Add(new Label() { Text = "运行限制已到，请向供应商提供申请码取得解锁码。", Bounds = new Rectangle(15, 12, 310, 20) });
            Controls.Add(new Label() { Text = "申请码：" + VSTR, Name = "申请码", Bounds = new Rectangle(15, 40, 310, 20) });
            Controls.Add(new Label() { Text = "解锁码", Location = new Point(15, 73), AutoSize = true });
            PSTR.Name = "解锁码"; PSTR.MaxLength = 16;
            PSTR.SetBounds(80, 70, 245, 24);
            MSG.SetBounds(15, 100, 310, 20); MSG.Name = "MSG"; MSG.ForeColor = Color.Red;
            Button OK = new Button() { Name = "确定", Text = "确定", Bounds = new Rectangle(130, 122, 80, 28) };
            OK.Click += (s, e) =>
            {
                int T = Cryptos.CreateTimes(VSTR, PSTR.Text.Trim());
                // Any result of -1 or below is rejected. 0 is accepted and written.
                if (T > -1)
                {
                    // The granted count or time is written as a double word to the configured
                    // limit address.
                    DCON.Send_Control(CONFIG.limits.PLC, CONFIG.limits.地址, "双字写入", T.ToString());
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    MSG.Text = "解锁码错误";
                    PSTR.SelectAll();
                }
            };
            Controls.AddRange(new Control[] { PSTR, MSG, OK });
            AcceptButton = OK;
        }
    }
}
