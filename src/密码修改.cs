using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 快速登录方式下的密码修改：原密码对上的用户改为新密码
    /// </summary>
    public class 密码修改 : Form
    {
        protected ComboBox UN;
        TextBox[] PW = new TextBox[3];
        Label MSG = new Label();

        /// <summary>
        /// Without the user row, UN stays null and UPPWD changes the first user whose password
        /// matches the old one.
        /// </summary>
        public 密码修改() : this(false)
        {
        }

        /// <summary>
        /// 用户 为 true 时多一行用户名（用户密码修改）
        /// </summary>
        protected 密码修改(bool 用户)
        {
            Text = "密码修改";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false; MinimizeBox = false;
            int y = 15;
            if (用户)
            {
                UN = new ComboBox() { Name = "用户名", Bounds = new Rectangle(100, y, 180, 24) };
                // The name list is read once, when the form is built.
                foreach (string[] S in 密码登录.USERS()) UN.Items.Add(S[0]);
                // Preselects the logged-in user, if there is one.
                if (PClass.UserName.Length > 0) UN.Text = PClass.UserName;
                Controls.Add(new Label() { Text = "用户名", Location = new Point(15, y + 3), AutoSize = true });
                Controls.Add(UN);
                y += 35;
            }
            string[] T = new string[] { "原密码", "新密码", "确认密码" };
            for (int i = 0; i < 3; i++)
            {
                PW[i] = new TextBox() { Name = T[i], PasswordChar = '*', Bounds = new Rectangle(100, y, 180, 24) };
                Controls.Add(new Label() { Text = T[i], Location = new Point(15, y + 3), AutoSize = true });
                Controls.Add(PW[i]);
                y += 35;
            }
            MSG.SetBounds(15, y - 3, 270, 20); MSG.ForeColor = Color.Red;
            Controls.Add(MSG);
            Button OK = new Button() { Name = "确定", Text = "确定", Bounds = new Rectangle(60, y + 22, 80, 28) };
            Button NO = new Button() { Name = "取消", Text = "取消", Bounds = new Rectangle(160, y + 22, 80, 28), DialogResult = DialogResult.Cancel };
            OK.Click += (s, e) =>
            {
                // Checked before UPPWD so that a mismatch saves nothing.
                if (PW[1].Text != PW[2].Text) { MSG.Text = "两次输入的新密码不一致"; return; }
                // UN is null when there is no user row, so the match is on the old password alone.
                if (UPPWD(UN == null ? null : UN.Text, PW[0].Text, PW[1].Text)) { DialogResult = DialogResult.OK; }
                else { MSG.Text = 用户 ? "用户名或原密码错误" : "原密码错误"; }
            };
            Controls.AddRange(new Control[] { OK, NO });
            AcceptButton = OK; CancelButton = NO;
            ClientSize = new Size(300, y + 62);
        }

        /// <summary>
        /// 用户名为 null 时改原密码对上的第一个用户
        /// </summary>
        internal static bool UPPWD(string 用户名, string 原密码, string 新密码)
        {
            List<string[]> U = 密码登录.USERS();
            foreach (string[] S in U)
            {
                // The first match in file order wins. A null user name matches any user.
                if ((用户名 == null || S[0] == 用户名) && S[1] == 原密码)
                {
                    // S is an array held in U, so this edits the list that SAVE writes out.
                    S[1] = 新密码;
                    // The whole user table is rewritten, not just this line.
                    密码登录.SAVE(U);
                    return true;
                }
            }
            return false;
        }
    }
}
