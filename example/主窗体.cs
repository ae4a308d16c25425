using System;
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
            config.画面 = new PAGE_CONFIG[] { new PAGE_CONFIG { 画面名称 = typeof(画面1).FullName, 显示位置 = new Point(320, 340), PLC = 0, 监控地址 = "D0", 画面显示监控值 = 0 } };
            config.PC时间保存地址 = new PC_DATETIME_ADDR[] { new PC_DATETIME_ADDR { PLC = 0, 地址 = "D40" } };
            config.随机数保存地址 = new PC_RANDOM_ADDR[] { new PC_RANDOM_ADDR { PLC = 0, 地址 = "D50" } };
            // START opens the Modbus TCP server only for an address longer than 10 characters; it
            // binds to the address in UDTA/THIS_IP_ADDR.TXT (127.0.0.1) and serves PLC 13 on port 5502.
            config.MODBUS_TCP服务器设置 = new MODBUS_TCP_SERVER { 服务器IP地址 = "127.000.000.001", 设置端口对应的PLC = new[] { new MODBUS_TCP_SERVER.PORT_PLC { PLC = 13, 端口号 = 5502 } } };

            按钮1.Name = "按钮1"; 按钮1.Text = "M0"; 按钮1.Location = new Point(10, 10); 按钮1.Size = new Size(120, 40);
            按钮1.指示灯地址 = "M0";
            标签1.Name = "标签1"; 标签1.Location = new Point(10, 60); 标签1.Size = new Size(120, 24);
            标签1.监控地址 = "D10";
            数据显示器1.Name = "数据显示器1"; 数据显示器1.Location = new Point(10, 90); 数据显示器1.Size = new Size(120, 24);
            数据显示器1.监控地址 = "D11";
            图片1.Name = "图片1"; 图片1.Location = new Point(10, 120); 图片1.Size = new Size(40, 40); 图片1.BackColor = Color.Gray;
            图片1.指示灯地址 = "M1";
            滑块1.Name = "滑块1"; 滑块1.Location = new Point(10, 170); 滑块1.Size = new Size(200, 40);
            IO监控1.Name = "IO监控1"; IO监控1.Location = new Point(320, 10); IO监控1.Size = new Size(300, 150);
            报警窗口1.Name = "报警窗口1"; 报警窗口1.Location = new Point(320, 170); 报警窗口1.Size = new Size(300, 160);
            日期时间1.Name = "日期时间1"; 日期时间1.Location = new Point(10, 220); 日期时间1.Size = new Size(200, 24);

            Controls.AddRange(new Control[] { 按钮1, 标签1, 数据显示器1, 图片1, 滑块1, IO监控1, 报警窗口1, 日期时间1 });
            Load += (s, e) => config.START(this, typeof(主窗体).Assembly.GetTypes(), () => 刷新次数++);
        }
    }
}
