using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 标准键盘：AKEY 是共用的一个实例，快速登录时 InPsd 为 1
    /// </summary>
    public class 标准键盘 : Form, IMessageFilter
    {
        static 标准键盘 akey;
        /// <summary>
        /// 共用的键盘，第一次取时创建
        /// </summary>
        public static 标准键盘 AKEY
        {
            // One instance is reused, so Txt, InPsd and the letter case carry over between uses.
            get { if (akey == null) { akey = new 标准键盘(); } return akey; }
        }

        int inpsd = 0;
        /// <summary>
        /// 1: 输入的是登录密码
        /// </summary>
        public int InPsd { get { return inpsd; } set { inpsd = value; } }

        /// <summary>
        /// InPsd 为 0 时：ShowDialog 前放初始文字，DialogResult.OK 后是输入的文字
        /// </summary>
        public string Txt { get; set; } = "";

        /// <summary>
        /// CONFIG.快速登录注销时间（秒），START 时给出；0 时不注销
        /// </summary>
        public static uint 注销时间 = 0;
        static DateTime 操作时间 = DateTime.Now;
        static System.Timers.Timer LT;

        TextBox TXT = new TextBox();
        Label MSG = new Label();
        /// <summary>
        /// The four rows hold 39 keys, but only the first 36 are kept: digits and letters. ".", "-"
        /// and "_" are left out, so Aa never changes them.
        /// </summary>
        Button[] KEYS = new Button[36];
        bool 小写 = false;

        public 标准键盘()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(614, 290);
            TXT.Name = "TXT";
            TXT.SetBounds(10, 10, 594, 24);
            MSG.SetBounds(10, 38, 594, 18); MSG.ForeColor = Color.Red;
            Controls.AddRange(new Control[] { TXT, MSG });
            // 数字、字母和符号键，按下时把键上的字加到文字后面；KEYS 的第 10 个起是字母
            string[] ROWS = new string[] { "1234567890", "QWERTYUIOP", "ASDFGHJKL", "ZXCVBNM.-_" };
            // Start x per row, staggering the rows. Row 1, key 0 sits at x = 37, y = 106.
            int[] X = new int[] { 10, 37, 50, 67 };
            int n = 0;
            for (int r = 0; r < ROWS.Length; r++)
            {
                for (int c = 0; c < ROWS[r].Length; c++)
                {
                    Button B = KEY(ROWS[r].Substring(c, 1), X[r] + c * 54, 60 + r * 46, 50);
                    B.Click += (s, e) => { TXT.Text += ((Button)s).Text; };
                    if (n < KEYS.Length) KEYS[n++] = B;
                }
            }
            // Placed as an eleventh key on the digit row, at x = 550.
            KEY("←", 10 + 10 * 54, 60, 50).Click += (s, e) => { if (TXT.Text.Length > 0) TXT.Text = TXT.Text.Substring(0, TXT.Text.Length - 1); };
            KEY("清除", 50 + 9 * 54, 152, 64).Click += (s, e) => { TXT.Text = ""; };
            KEY("Aa", 10, 244, 80).Click += (s, e) =>
            {
                小写 = !小写;
                // Starts at 10 to skip the digit keys.
                for (int i = 10; i < n; i++) KEYS[i].Text = 小写 ? KEYS[i].Text.ToLower() : KEYS[i].Text.ToUpper();
            };
            KEY("空格", 96, 244, 280).Click += (s, e) => { TXT.Text += " "; };
            Button OK = KEY("确定", 382, 244, 110);
            Button NO = KEY("取消", 498, 244, 106);
            OK.Name = "确定"; NO.Name = "取消";
            OK.Click += (s, e) => 确定();
            NO.DialogResult = DialogResult.Cancel;
            AcceptButton = OK; CancelButton = NO;
        }

        Button KEY(string T, int x, int y, int w)
        {
            Button B = new Button() { Text = T, Bounds = new Rectangle(x, y, w, 40), TabStop = false };
            Controls.Add(B);
            return B;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // 快速登录时输入框显示 *，不带初始文字
                Text = InPsd == 1 ? "快速登录" : "标准键盘";
                // PasswordChar '\0' shows the text as typed.
                TXT.PasswordChar = InPsd == 1 ? '*' : '\0';
                TXT.Text = InPsd == 1 ? "" : Txt;
                MSG.Text = InPsd == 1 ? "请输入密码" : "";
                TXT.Focus();
                TXT.SelectionStart = TXT.Text.Length;
            }
            else
            {
                // Each hide resets password mode, so a caller that wants it must set InPsd before
                // every ShowDialog.
                InPsd = 0;
            }
        }

        void 确定()
        {
            if (InPsd == 1)
            {
                // A null user name logs in the first user whose password matches.
                if (!密码登录.LOGIN(null, TXT.Text))
                {
                    MSG.Text = "密码错误";
                    // Returning here keeps the dialog open for another try.
                    TXT.Text = "";
                    return;
                }
                // Only password logins start the logout timer.
                注销计时();
            }
            else
            {
                Txt = TXT.Text;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 快速登录后，注销时间内没有按键或鼠标操作就注销权限
        /// </summary>
        void 注销计时()
        {
            操作时间 = DateTime.Now;
            // The filter and timer are created once. Later logins only reset the operation time.
            if (LT != null) return;
            // The filter sees input for every form in the application, so input anywhere counts as
            // activity.
            Application.AddMessageFilter(this);
            LT = new System.Timers.Timer(1000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the logout below runs
            // off the UI thread.
            LT.Elapsed += (s, e) =>
            {
                // A 注销时间 of 0 disables logout. With 300, authority drops within about one second
                // after 300 s without input.
                if (注销时间 > 0 && PClass.Authority > 0 && (DateTime.Now - 操作时间).TotalSeconds >= 注销时间)
                {
                    PClass.Authority = 0;
                    PClass.UserName = "";
                }
            };
            LT.Enabled = true;
        }

        public bool PreFilterMessage(ref Message m)
        {
            // WM_KEYDOWN…WM_SYSDEADCHAR 和鼠标按键消息都算操作
            if ((m.Msg >= 0x100 && m.Msg <= 0x109) || (m.Msg >= 0x201 && m.Msg <= 0x20E))
            {
                操作时间 = DateTime.Now;
            }
            // Returning false lets every message through unchanged.
            return false;
        }
    }
}
