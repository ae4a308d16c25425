using System;
using System.ComponentModel;
using System.Drawing;

namespace GARSATEC
{
    /// <summary>
    /// 一个状态：8种语言的文字、颜色，以及切换到此状态的值范围。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class ST_SW_IF
    {
        /// <summary>
        /// One text per language, Txt0 to Txt7. All start empty.
        /// </summary>
        String txt0 = "", txt1 = "", txt2 = "", txt3 = "", txt4 = "", txt5 = "", txt6 = "", txt7 = "";
        Color tc = Color.Black;
        Color bc = Color.White;
        /// <summary>
        /// Both bounds start at 0. Nothing here checks that MinVal is at most MaxVal.
        /// </summary>
        UInt64 min = 0, max = 0;

        public String Txt0 { get { return txt0; } set { txt0 = value; } }
        public String Txt1 { get { return txt1; } set { txt1 = value; } }
        public String Txt2 { get { return txt2; } set { txt2 = value; } }
        public String Txt3 { get { return txt3; } set { txt3 = value; } }
        public String Txt4 { get { return txt4; } set { txt4 = value; } }
        public String Txt5 { get { return txt5; } set { txt5 = value; } }
        public String Txt6 { get { return txt6; } set { txt6 = value; } }
        public String Txt7 { get { return txt7; } set { txt7 = value; } }
        public Color TxtColor { get { return tc; } set { tc = value; } }
        public Color BkColor { get { return bc; } set { bc = value; } }
        public UInt64 MinVal { get { return min; } set { min = value; } }
        public UInt64 MaxVal { get { return max; } set { max = value; } }
        /// <summary>
        /// The property grid labels each state by its first-language text.
        /// </summary>
        public override string ToString() { return Txt0; }
    }
}
