using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 一个画面：画面名称是 UserControl 的完整类型名，监控地址的字等于 画面显示监控值 时显示。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class PAGE_CONFIG
    {
        String name = "";
        Point loc = new Point(0, 0);
        uint plc = 0;
        String ADDR = "";
        int val = 0;

        /// <summary>
        /// Hidden from the property grid. It holds the page's control instance.
        /// </summary>
        [Browsable(false)]
        public UserControl OBJ;
        public String 画面名称 { get { return name; } set { name = value; } }
        public Point 显示位置 { get { return loc; } set { loc = value; } }
        public uint PLC { get { return plc; } set { plc = value; } }
        public String 监控地址 { get { return ADDR; } set { ADDR = value; } }
        /// <summary>
        /// Defaults to 0. The page shows when the monitored word equals this value.
        /// </summary>
        public int 画面显示监控值 { get { return val; } set { val = value; } }
        public override string ToString() { return 画面名称; }
    }
}
