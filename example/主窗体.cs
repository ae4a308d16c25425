/*
 * Builds a demo window in the constructor: one CONFIG with a heartbeat bit, a screen rule, PC time
 * and random-number save addresses and a Modbus TCP server, then one of each control bound to PLC
 * 0 addresses, and one labelled data display for each of PLC 3 to 12. Nothing is started there;
 * config.START runs on Load, once all controls are set and added, and gets the form, every type of
 * this assembly and a callback that counts refresh ticks.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC.Example
{
    /// <summary>
    /// The shortest host: CONFIG, one screen, one of each GARSATEC control, then START.
    /// The channels come from 通讯配置.xml beside the program.
    /// </summary>
    public class 主窗体 : Form
    {
        public CONFIG config = new CONFIG();
        public 按钮 按钮1 = new 按钮();
        public 标签 标签1 = new 标签();
        public 数据显示器 数据显示器1 = new 数据显示器();
        public 图片 图片1 = new 图片();
        public 滑块 滑块1 = new 滑块();
        public IO监控 IO监控1 = new IO监控();
        public 报警窗口 报警窗口1 = new 报警窗口();
        public 日期时间 日期时间1 = new 日期时间();
        public 触发器 触发器1 = new 触发器();
        /// <summary>Counts the refresh ticks that START hands on to the host.</summary>
        public int 刷新次数 = 0;

        public 主窗体()
        {
            Text = "GARSATEC example";
            ClientSize = new Size(640, 420);

            config.通讯配置文件名 = "通讯配置.xml";
            config.心跳位 = "M10.0";
            // The screen is named by typeof(画面1).FullName, so renaming the class keeps this entry
            // in step with it.
            config.画面 = new PAGE_CONFIG[] { new PAGE_CONFIG { 画面名称 = typeof(画面1).FullName, 显示位置 = new Point(320, 340), PLC = 0, 监控地址 = "D0", 画面显示监控值 = 0 } };
            config.PC时间保存地址 = new PC_DATETIME_ADDR[] { new PC_DATETIME_ADDR { PLC = 0, 地址 = "D40" } };
            config.随机数保存地址 = new PC_RANDOM_ADDR[] { new PC_RANDOM_ADDR { PLC = 0, 地址 = "D50" } };
            // START opens the Modbus TCP server when an address is set; it
            // binds to the address in UDTA/THIS_IP_ADDR.TXT (127.0.0.1) and serves PLC 9 (Mewtocol: DT registers, WY/WR/WX coils) on port 5502.
            config.MODBUS_TCP服务器设置 = new MODBUS_TCP_SERVER { 服务器IP地址 = "127.0.0.1", 设置端口对应的PLC = new[] { new MODBUS_TCP_SERVER.PORT_PLC { PLC = 9, 端口号 = 5502 } } };

            // 按钮：M0.0 的状态，按下时反转 M0.0
            按钮1.Name = "按钮1"; 按钮1.Text = "M0.0"; 按钮1.Location = new Point(10, 10); 按钮1.Size = new Size(120, 40);
            按钮1.指示灯地址 = "M0.0";
            // Index 0 is the off state and index 1 the on state, so the button shows M0.0 OFF on
            // light gray or M0.0 ON on lime green.
            按钮1.显示内容 = 两个状态("M0.0 OFF", "M0.0 ON", Color.LightGray, Color.LimeGreen);
            // The OpSet arrays run in parallel, one entry per action: here a single toggle of M0.0
            // on PLC 0 with an empty extension.
            按钮1.开关功能 = new OpSet { 开关 = new[] { OpSet.SW.反转 }, 地址 = new[] { "M0.0" }, PLC = new uint[] { 0 }, 扩展 = new[] { "" } };
            // 标签：D10，一位小数
            标签1.Name = "标签1"; 标签1.Location = new Point(10, 60); 标签1.Size = new Size(200, 24);
            标签1.功能 = 标签.FunType.数值显示; 标签1.监控地址 = "D10"; 标签1.小数位数 = 1; 标签1.前缀 = "D10="; 标签1.后缀 = " ℃";
            // 数据显示器：D11，点击用数字键盘写入
            数据显示器1.Name = "数据显示器1"; 数据显示器1.Location = new Point(10, 90); 数据显示器1.Size = new Size(120, 24);
            数据显示器1.监控地址 = "D11";
            // 图片：M0.1 的状态，按住时 M0.1 为 1（瞬动）
            图片1.Name = "图片1"; 图片1.Location = new Point(10, 120); 图片1.Size = new Size(40, 40); 图片1.BackColor = Color.Gray;
            图片1.指示灯地址 = "M0.1";
            // Both texts are empty, so the picture shows the bit only by colour, black for 0 and
            // red for 1.
            图片1.显示内容 = 两个状态("", "", Color.Black, Color.Red);
            图片1.开关功能 = new OpSet { 开关 = new[] { OpSet.SW.瞬动 }, 地址 = new[] { "M0.1" }, PLC = new uint[] { 0 }, 扩展 = new[] { "" } };
            // 滑块：D12
            滑块1.Name = "滑块1"; 滑块1.Location = new Point(10, 170); 滑块1.Size = new Size(200, 40);
            滑块1.Maximum = 100; 滑块1.TickFrequency = 10; 滑块1.监控地址 = "D12";
            IO监控1.Name = "IO监控1"; IO监控1.Location = new Point(320, 10); IO监控1.Size = new Size(300, 150);
            IO监控1.IO地址 = new[] { "M0.0", "M0.1", "M0.2", "M0.3", "M0.4", "M0.5", "M0.6", "M0.7" };
            报警窗口1.Name = "报警窗口1"; 报警窗口1.Location = new Point(320, 170); 报警窗口1.Size = new Size(300, 160);
            日期时间1.Name = "日期时间1"; 日期时间1.Location = new Point(10, 220); 日期时间1.Size = new Size(200, 24);
            // 触发器：M0.3 变为 1 时说 "触发器"，然后复位 M0.3
            触发器1.触发功能 = new[] { new CQ { PLC = 0, 地址 = "M0.3", 操作功能 = new CQ.OPFUN { 功能 = CQ.OPFUN.FUN.播放声音, 参数 = "触发器" },
                触发确认 = new CQ.CONFIRM { 地址 = "M0.3", 确认方式 = CQ.CONFIRM.MODE.复位 } } };

            // The loop below adds the displays for PLC 3 to 12 after these.
            Controls.AddRange(new Control[] { 按钮1, 标签1, 数据显示器1, 图片1, 滑块1, IO监控1, 报警窗口1, 日期时间1 });

            // 其它通讯各一个数据显示器：显示 PLC 3…12 的一个字（PLC 13、14 是 PLC 0 同一个 Modbus 替身的预设通道），点击用数字键盘写入
            string[] 通讯 = { "Q 3E", "FX 3E", "FX 1E", "S7", "FINS", "KEYENCE", "MEWTOCOL", "CIP", "MQTT", "OPC" };
            // Each address pairs with the protocol at the same index in 通讯; the loop runs over
            // 通讯.Length, so this array needs at least as many entries.
            string[] 地址 = { "D100", "D100", "D100", "DB1.0", "D100", "DM10", "DT10", "Count[1]", "garsatec/demo", "Line1.Count" };
            for (int i = 0; i < 通讯.Length; i++)
            {
                // Two columns 155 px apart and rows 32 px apart: i = 5 (KEYENCE, PLC 8) puts the
                // label at (165, 314) and its display at (260, 314).
                Controls.Add(new Label { Text = "PLC" + (i + 3) + " " + 通讯[i], Location = new Point(10 + (i % 2) * 155, 250 + (i / 2) * 32), Size = new Size(95, 24) });
                Controls.Add(new 数据显示器 { Name = "通讯" + (i + 3), PLC = (uint)(i + 3), 监控地址 = 地址[i], Location = new Point(105 + (i % 2) * 155, 250 + (i / 2) * 32), Size = new Size(55, 24) });
            }
            // The lambda runs on each tick START hands on and only increments 刷新次数.
            Load += (s, e) => config.START(this, typeof(主窗体).Assembly.GetTypes(), () => 刷新次数++);
        }

        /// <summary>Two states by index: 0 off, 1 on.</summary>
        static Employee 两个状态(string off, string on, Color offColor, Color onColor)
        {
            // Txt0 and Txt1 get the same text, so each state shows one text whichever of the two
            // is used; only BkColor differs between states.
            return new Employee { 状态文本 = new[] { new ST_SW_IF { Txt0 = off, Txt1 = off, BkColor = offColor }, new ST_SW_IF { Txt0 = on, Txt1 = on, BkColor = onColor } } };
        }
    }
}
