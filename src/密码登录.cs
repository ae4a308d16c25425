using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 用户登录：用户名和密码都对时 PClass.Authority 取该用户的权限。
    /// 用户表在 UDTA/UserData/USER.txt（PClass.RUData("USER")），每行 用户名,密码,权限。
    /// </summary>
    public class 密码登录 : Form
    {
        ComboBox UN = new ComboBox();
        TextBox PW = new TextBox();
        Label MSG = new Label();

        public 密码登录()
        {
            Text = "用户登录";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(300, 150);
            // The user list is read once, when the form is built. Edits made later show only in a
            // new form.
            foreach (string[] S in USERS()) UN.Items.Add(S[0]);
            UN.Name = "用户名"; PW.Name = "密码"; PW.PasswordChar = '*';
            Controls.Add(new Label() { Text = "用户名", Location = new Point(15, 18), AutoSize = true });
            Controls.Add(new Label() { Text = "密码", Location = new Point(15, 53), AutoSize = true });
            UN.SetBounds(80, 15, 200, 24); PW.SetBounds(80, 50, 200, 24);
            MSG.SetBounds(15, 82, 270, 20); MSG.ForeColor = Color.Red;
            Controls.AddRange(new Control[] { UN, PW, MSG });
            Button OK = new Button() { Name = "确定", Text = "登录", Bounds = new Rectangle(15, 110, 80, 28) };
            Button OUT = new Button() { Name = "注销", Text = "注销", Bounds = new Rectangle(110, 110, 80, 28) };
            Button NO = new Button() { Name = "取消", Text = "取消", Bounds = new Rectangle(205, 110, 80, 28), DialogResult = DialogResult.Cancel };
            OK.Click += (s, e) =>
            {
                if (LOGIN(UN.Text, PW.Text)) { DialogResult = DialogResult.OK; }
                else { MSG.Text = "用户名或密码错误"; PW.Text = ""; }
            };
            // Logout returns OK as well, so the caller sees that the login state changed.
            OUT.Click += (s, e) => { PClass.Authority = 0; PClass.UserName = ""; DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { OK, OUT, NO });
            AcceptButton = OK; CancelButton = NO;
        }

        /// <summary>
        /// 用户表，每项 {用户名, 密码, 权限}
        /// </summary>
        internal static List<string[]> USERS()
        {
            List<string[]> U = new List<string[]>();
            // Splitting on both '\r' and '\n' leaves an empty entry between them.
            // RemoveEmptyEntries drops it, together with blank lines.
            foreach (string L in new PClass().RUData("USER").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] S = L.Split(',');
                // Lines with fewer than three fields are skipped. Extra fields are kept, and SAVE
                // writes them back.
                if (S.Length > 2) U.Add(S);
            }
            return U;
        }

        internal static void SAVE(List<string[]> U)
        {
            List<string> L = new List<string>();
            foreach (string[] S in U) L.Add(string.Join(",", S));
            // "\r\n" matches the split in USERS. Skipped short lines are not in U, so they are
            // lost here.
            new PClass().WUData("USER", string.Join("\r\n", L));
        }

        /// <summary>
        /// 用户名为 null 时只比较密码（快速登录）；对上时设置 PClass.UserName 和 Authority
        /// </summary>
        internal static bool LOGIN(string 用户名, string 密码)
        {
            foreach (string[] S in USERS())
            {
                // The first matching line in file order wins.
                if ((用户名 == null || S[0] == 用户名) && S[1] == 密码)
                {
                    PClass.UserName = S[0];
                    // If the authority field does not parse, TryParse sets Authority to 0, but the
                    // login still returns true.
                    uint.TryParse(S[2], out PClass.Authority);
                    return true;
                }
            }
            return false;
        }
    }
}
