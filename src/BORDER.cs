/*
 * Holds a border switch and colour as one property-grid object. The expandable converter opens it
 * into both settings, and ToString shows only the switch state.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace GARSATEC
{
    [ToolboxItem(true)]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class BORDER
    {
        private bool SHOWBORDER = false;
        public bool 显示边框
        {
            get { return SHOWBORDER; }
            set { SHOWBORDER = value; }
        }

        /// <summary>
        /// Light grey is kept even while the border is off.
        /// </summary>
        private Color BORDERCOLOR = Color.LightGray;
        public Color 边框颜色
        {
            get { return BORDERCOLOR; }
            set { BORDERCOLOR = value; }
        }

        public override string ToString()
        {
            return 显示边框.ToString();
        }
    }
}
