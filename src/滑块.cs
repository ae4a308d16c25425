using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 滑块：位置显示监控地址的字（UINT16），拖动时把新位置写入监控地址。
    /// </summary>
    public class 滑块 : TrackBar
    {
        uint plc = 0;
        string Addr = "";
        string ACTADDR = "";
        Timer tim = new Timer();
        int hold = 0;

        public 滑块()
        {
            // The tick is 100 ms, so hold = 10 pauses reading for about one second.
            tim.Interval = 100;
            tim.Tick += new EventHandler(TIM);
            tim.Enabled = true;
        }

        /// <summary>
        /// 监控地址的实际地址，第一次取时通过 VAR.GADDR 解析
        /// </summary>
        [Browsable(false)]
        public string ACT
        {
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, Addr); } return ACTADDR; }
        }

        [Category("GARSATEC")]
        [Description("设置绑定的PLC或设备编号")]
        public uint PLC { get { return plc; } set { plc = value; } }

        [Category("GARSATEC")]
        [Description("监控地址（字）")]
        [Editor(typeof(StringText), typeof(UITypeEditor))]
        public string 监控地址
        {
            get { return Addr; }
            set
            {
                uint pid;
                // 设置有专用变量的地址送到PLC绑定设置
                Addr = VAREDIT.R(value, out pid);
                if (pid != 666666) { PLC = pid; }
            }
        }

        void TIM(object sender, EventArgs e)
        {
            // 运行后才读；拖动后 1 秒内不读，等写入的值读回来
            if (!PClass.SystemRun || ACT.Length <= 1) { return; }
            if (hold > 0) { hold--; return; }
            // The word is clamped into the track range. For example, with Minimum 0 and Maximum
            // 100, a read of 250 shows as 100.
            int v = Math.Min(Math.Max((int)REG.GET_WORD((int)PLC, ACT), Minimum), Maximum);
            // Setting Value from code does not raise Scroll, so a read never triggers a write
            // back.
            if (Value != v) { Value = v; }
        }

        protected override void OnScroll(EventArgs e)
        {
            base.OnScroll(e);
            if (ACT.Length > 1)
            {
                // hold is set before sending, so the next ticks cannot pull back the old value
                // still in the PLC.
                hold = 10;
                DCON.Send_Control((int)PLC, ACT, "字写入", Value.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { tim.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
