using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace GARSATEC
{
    /// <summary>
    /// 通讯配置窗口：每行一个通讯（CONFIG.MOD_IP_PORT_COM），保存后重新启动生效
    /// </summary>
    public class UpConfig : Form
    {
        /// <summary>
        /// Set only after the new lines pass the check.
        /// </summary>
        bool isup = false;
        /// <summary>
        /// 配置是否已修改
        /// </summary>
        public bool ISUP { get { return isup; } set { isup = value; } }

        TextBox TXT = new TextBox();

        public UpConfig()
        {
            Text = "通讯配置";
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            ClientSize = new Size(520, 300);
            Label T = new Label() { Text = "每行一个通讯，按顺序为 PLC 0、1、2…，如 ANY_MODBUS_TCP;192.168.10.10;502。重新启动后生效。", Dock = DockStyle.Top, Height = 36 };
            TXT.Name = "通讯配置"; TXT.Multiline = true; TXT.ScrollBars = ScrollBars.Both; TXT.WordWrap = false;
            TXT.Dock = DockStyle.Fill;
            TXT.Text = string.Join("\r\n", CONFIG.MOD_IP_PORT_COM);
            Panel P = new Panel() { Dock = DockStyle.Bottom, Height = 40 };
            Button OK = new Button() { Name = "确定", Text = "保存", Bounds = new Rectangle(320, 6, 90, 28) };
            Button NO = new Button() { Name = "取消", Text = "取消", Bounds = new Rectangle(420, 6, 90, 28), DialogResult = DialogResult.Cancel };
            OK.Click += (s, e) => 保存();
            P.Controls.AddRange(new Control[] { OK, NO });
            Controls.AddRange(new Control[] { TXT, T, P });
            CancelButton = NO;
        }

        void 保存()
        {
            // Blank lines are dropped, so each later line moves up one PLC number.
            string[] V = TXT.Text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // 与 CONFIG.通讯配置 同样检查，不通过时不改
            new CONFIG().通讯配置 = V;
            // Counts as accepted only if CONFIG now holds this same array V. Otherwise the window
            // stays open unchanged.
            if (CONFIG.MOD_IP_PORT_COM != V) return;
            ISUP = true;
            // 运行时有通讯配置文件就写回文件，格式同 XML.LOAD_PLC_CONFIG 读取的
            if (!CONFIG.IsDesingMode() && CONFIG.configurl.Length > 2)
            {
                // The file path is relative to the startup folder, and the whole file is replaced.
                new XDocument(new XElement("通讯配置", V.Select(s => new XElement("PLC", new XAttribute("通讯配置", s))))).Save(Path.Combine(Application.StartupPath, CONFIG.configurl));
            }
            // Setting DialogResult closes the modal window.
            DialogResult = DialogResult.OK;
        }
    }
}
