using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 图片：指示灯地址的值为 Value，按显示内容的颜色显示状态；按下/松开交给 DCON.Send_DtImg_Wdt。
    /// </summary>
    public class 图片 : PictureBox
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public enum DatType : int
        {
            Bit = 0,
            UINT16,
            INT16,
            UINT32,
            INT32,
            F32,
            UINT64,
            INT64,
            DateTime
        }

        string ACTADDR = "";
        /// <summary>
        /// 指示灯的实际地址，第一次取时通过 VAR.GADDR 解析
        /// </summary>
        [Browsable(false)]
        public string ACT
        {
            // A non-empty result is kept, and later changes to PLC or 指示灯地址 do not clear it. An
            // empty result is resolved again on each get.
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, Addr); } return ACTADDR; }
        }

        string idtxt = "";
        uint level = 0;
        uint plc = 0;
        DatType type = DatType.Bit;
        string Addr = "";
        ulong val = 0;
        Employee txt = new Employee();
        OpSet opset = new OpSet();

        /// <summary>
        /// 父容器名链加控件名，权限表用它识别控件
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string IDTxt { get { return idtxt; } set { idtxt = value; } }

        [Category("GARSATEC")]
        [Description("操作需要的安全级别")]
        public uint 安全级别 { get { return level; } set { level = value; } }

        [Category("GARSATEC")]
        [Description("设置绑定的PLC或设备编号")]
        public uint PLC { get { return plc; } set { plc = value; } }

        [Category("GARSATEC")]
        [Description("指示灯地址的数据类型")]
        public DatType 指示类型 { get { return type; } set { type = value; } }

        [Category("GARSATEC")]
        [Description("指示灯地址")]
        [Editor(typeof(StringText), typeof(UITypeEditor))]
        public string 指示灯地址
        {
            get { return Addr; }
            set
            {
                uint pid;
                // 设置有专用变量的地址送到PLC绑定设置
                Addr = VAREDIT.R(value, out pid);
                // When pid comes back as 666666, PLC is left unchanged.
                if (pid != 666666) { PLC = pid; }
            }
        }

        /// <summary>
        /// 指示灯地址读到的值
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ulong Value { get { return val; } set { val = value; new PClass().TxtShow(this, 显示内容, val); } }

        [Category("GARSATEC")]
        [Description("按状态显示的文本和颜色")]
        [Editor(typeof(ButtonTxt), typeof(UITypeEditor))]
        public Employee 显示内容 { get { return txt; } set { txt = value; } }

        [Category("GARSATEC")]
        [Description("点击时执行的功能")]
        public OpSet 开关功能 { get { return opset; } set { opset = value; } }

        bool down = false;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A press acts only when 开关 is non-empty and this IDTxt is allowed at 安全级别.
            if (开关功能.开关.Length > 0 && 权限修改.IsOperate(IDTxt, 安全级别))
            {
                // The release sends 0 only after a press that sent 1.
                down = true;
                new DCON().Send_DtImg_Wdt(this, 1);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (down)
            {
                down = false;
                new DCON().Send_DtImg_Wdt(this, 0);
            }
        }
    }
}
