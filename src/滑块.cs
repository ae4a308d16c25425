using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 滑块
    /// </summary>
    public class 滑块 : TrackBar
    {
        uint plc = 0;

        [Category("GARSATEC")]
        [Description("设置绑定的PLC或设备编号")]
        public uint PLC { get { return plc; } set { plc = value; } }
    }
}
