using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// CONFIG.编辑用户密码 的编辑器：编辑用户表（用户名、密码、权限），见 密码登录
    /// </summary>
    public class UserPwdEdit : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Form F = new Form() { Text = "编辑用户密码", StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(420, 300) };
            DataGridView G = new DataGridView() { Name = "用户", Dock = DockStyle.Fill };
            G.Columns.Add("用户名", "用户名");
            G.Columns.Add("密码", "密码");
            G.Columns.Add("权限", "权限");
            foreach (string[] S in 密码登录.USERS()) G.Rows.Add(S[0], S[1], S[2]);
            Panel P = new Panel() { Dock = DockStyle.Bottom, Height = 40 };
            Button OK = new Button() { Name = "确定", Text = "保存", Bounds = new Rectangle(220, 6, 90, 28) };
            Button NO = new Button() { Name = "取消", Text = "取消", Bounds = new Rectangle(320, 6, 90, 28), DialogResult = DialogResult.Cancel };
            OK.Click += (s, e) =>
            {
                // 有用户名的行都保存，权限不是数字时为 0
                List<string[]> U = new List<string[]>();
                // Includes the empty new-row line. Its name converts to "", so it is skipped.
                foreach (DataGridViewRow R in G.Rows)
                {
                    string N = Convert.ToString(R.Cells[0].Value);
                    uint L;
                    // Failed or negative parses leave L at 0.
                    uint.TryParse(Convert.ToString(R.Cells[2].Value), out L);
                    // The password is kept as typed, empty allowed. Duplicate names are all kept.
                    if (N.Length > 0) U.Add(new string[] { N, Convert.ToString(R.Cells[1].Value), L.ToString() });
                }
                密码登录.SAVE(U);
                F.DialogResult = DialogResult.OK;
            };
            P.Controls.AddRange(new Control[] { OK, NO });
            F.Controls.AddRange(new Control[] { G, P });
            F.CancelButton = NO;
            // Shown directly, not through the editor service.
            F.ShowDialog();
            // Always returns the old value. The table is saved only through 密码登录.SAVE, and
            // cancelling saves nothing.
            return value;
        }
    }
}
