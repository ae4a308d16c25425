using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 连接字符串或条件里要替换成PLC实时值的文字。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class REPLACE
    {
        string ACTADDR = "";
        [Browsable(false)]
        public string ACT
        {
            // Resolved on first read and cached. An empty result is retried next time. Later
            // changes to 地址 or PLC do not reset the cache.
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, 地址); } return ACTADDR; }
        }
        uint plc = 0;
        String ADDR = "";
        String txt = "";
        字段.DatType type = 字段.DatType.INT16;
        /// <summary>
        /// The default string length is 20.
        /// </summary>
        int len = 20;
        String format = "yyyy-MM-dd HH:mm:ss";

        public uint PLC { get { return plc; } set { plc = value; } }
        /// <summary>
        /// VAREDIT.R normalises the address. When E is 666666 the current PLC is kept.
        /// </summary>
        public String 地址 { get { return ADDR; } set { uint E; ADDR = VAREDIT.R(value, out E); if (E != 666666) PLC = E; } }
        public String 替换内容 { get { return txt; } set { txt = value; } }
        public 字段.DatType 类型 { get { return type; } set { type = value; } }
        public int 字符串长度 { get { return len; } set { len = value; } }
        public String 日期时间格式化 { get { return format; } set { format = value; } }
        public override string ToString() { return 替换内容; }
    }
}
