using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// Has no fields or methods; the constructor does nothing.
    /// </summary>
    class ROCKWELL
    {
        public ROCKWELL()
        {

        }
    }
}
