using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 权限修改：控件的安全级别按 IDTxt 保存和读取
    /// 保存在 UDTA/UserData/Authority.txt（PClass.RUData("Authority")），每行 IDTxt,安全级别
    /// </summary>
    public class 权限修改 : Form
    {
        /// <summary>
        /// 为 true 时处于修改控件权限的状态
        /// </summary>
        public static bool EditAuthority = false;
        /// <summary>
        /// Shared by all controls and keyed by IDTxt. Once RAuthority has run, it mirrors the
        /// Authority file.
        /// </summary>
        static Dictionary<string, uint> AT = new Dictionary<string, uint>();
        TextBox LV = new TextBox();

        /// <summary>
        /// 修改 PClass.AuthorityIDTxt 这个控件的安全级别，level 是它现在的级别
        /// </summary>
        public 权限修改(uint level)
        {
            Text = "权限修改";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(300, 120);
            Controls.Add(new Label() { Text = "控件：" + PClass.AuthorityIDTxt, Bounds = new Rectangle(15, 15, 270, 20) });
            Controls.Add(new Label() { Text = "安全级别", Location = new Point(15, 48), AutoSize = true });
            LV.Name = "安全级别"; LV.Text = level.ToString();
            LV.SetBounds(100, 45, 185, 24);
            Controls.Add(LV);
            Button OK = new Button() { Name = "确定", Text = "确定", Bounds = new Rectangle(60, 82, 80, 28) };
            Button NO = new Button() { Name = "取消", Text = "取消", Bounds = new Rectangle(160, 82, 80, 28), DialogResult = DialogResult.Cancel };
            OK.Click += (s, e) =>
            {
                uint V;
                // A non-number keeps the dialog open and selects the text for retyping.
                if (!uint.TryParse(LV.Text, out V)) { LV.SelectAll(); return; }
                // PClass.AuthorityIDTxt was set by IsOperate just before this dialog opened.
                AT[PClass.AuthorityIDTxt] = V;
                List<string> L = new List<string>();
                foreach (KeyValuePair<string, uint> K in AT) L.Add(K.Key + "," + K.Value);
                // The file is rewritten from AT alone, so RAuthority must have loaded it first or
                // other entries are lost.
                new PClass().WUData("Authority", string.Join("\r\n", L));
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { OK, NO });
            AcceptButton = OK; CancelButton = NO;
        }

        /// <summary>
        /// 读取保存的控件权限
        /// </summary>
        public static void RAuthority()
        {
            AT.Clear();
            foreach (string L in new PClass().RUData("Authority").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] S = L.Split(',');
                uint V;
                // Lines without exactly two fields, or with a level that does not parse, are
                // skipped. For a duplicate IDTxt, the later line wins.
                if (S.Length == 2 && uint.TryParse(S[1], out V)) AT[S[0]] = V;
            }
        }

        /// <summary>
        /// 返回 IDTxt 对应控件的安全级别；level 是控件设计时的级别
        /// </summary>
        public static uint UpAuthority(string IDTxt, uint level)
        {
            uint V;
            // Controls with no saved entry keep their design-time level.
            return AT.TryGetValue(IDTxt, out V) ? V : level;
        }

        /// <summary>
        /// 控件操作前调用：处于修改权限状态时打开本窗口改这个控件的级别，不操作；
        /// 否则 PClass.Authority 不够时先登录，够了才操作。
        /// </summary>
        public static bool IsOperate(string IDTxt, uint level)
        {
            level = UpAuthority(IDTxt, level);
            if (EditAuthority)
            {
                // This is one-shot: it is cleared first, so only the next control operated gets
                // edited.
                EditAuthority = false;
                PClass.AuthorityIDTxt = IDTxt;
                new 权限修改(level).ShowDialog();
                // Returning false keeps the edit click from also operating the control.
                return false;
            }
            // Login runs only when the level is not met. The check is repeated because Login may
            // raise Authority. A level of 0 always passes.
            if (PClass.Authority < level) PClass.Login();
            return PClass.Authority >= level;
        }
    }
}
