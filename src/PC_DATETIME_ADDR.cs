using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// A PLC and address pair, shown as "PLC:地址", for example "0:D100".
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class PC_DATETIME_ADDR
    {
        uint plc = 0;
        String ADDR = ""; //地址

        public uint PLC { get { return plc; } set { plc = value; } }
        public String 地址 { get { return ADDR; } set { ADDR = value; } }
        public override string ToString() { return PLC + ":" + 地址; }
    }
}
