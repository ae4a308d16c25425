/*
 * Holds two strings set by the constructor, exposed as TYPE and CON, plus a list of string arrays
 * exposed as TXT. It only stores data and does no processing.
 */
using System.Collections.Generic;

namespace GARSATEC
{
    public class LISTDAT
    {
        private string type = "";
        private string con = "";
        /// <summary>
        /// TXT starts as an empty list so callers can add to it straight away. The setter can
        /// replace it, including with null.
        /// </summary>
        private List<string[]> txt = new List<string[]>();
        public LISTDAT(string T, string C)
        {
            TYPE = T;
            CON = C;
        }
        public string TYPE
        {
            get { return type; }
            set { type = value; }
        }
        public string CON
        {
            get { return con; }
            set { con = value; }
        }
        public List<string[]> TXT
        {
            get { return txt; }
            set { txt = value; }
        }
    }
}
