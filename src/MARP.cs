using System;
using System.Text.RegularExpressions;

namespace GARSATEC
{
    /// <summary>
    /// 按 COM.XBNAME… 的名称格式统一地址。格式如 "X+0-7+0-7"：[0] 是名称 "X"，[1] 是其后的各段，
    /// "0-10" 为十进制数，"0-7" 为八进制数，"0-15" 或 "0-F" 为位号，"." 为分隔点。A 区为 "A+0-10+.+0-F"。
    /// </summary>
    public class MARP
    {
        public bool Is16Hex(string STR)
        {
            // Only uppercase digits pass, so a lowercase bit letter such as "a" is rejected.
            return Regex.IsMatch(STR, "^[0-9A-F]+$");
        }
        public bool Is8Hex(string STR)
        {
            return Regex.IsMatch(STR, "^[0-7]+$");
        }

        /// <summary>
        /// 返回 {区域, 地址}：X、Y、M 的地址是位号（字号乘以每字位数加位）；D、A 的地址是字号，
        /// 带位时为 "字号.十六进制位号"。地址不符合格式时返回 null。
        /// </summary>
        public string[] UNIFY(int pid, string ADDR)
        {
            string[] AREA = new string[] { "X", "Y", "M", "D", "A" };
            string[][,] NAME = new string[][,] { COM.XBNAME, COM.YBNAME, COM.MBNAME, COM.DBNAME };
            for (int a = 0; a < AREA.Length; a++)
            {
                // Areas X, Y, M and D take name and format from the COM tables for this pid, and A
                // uses fixed ones. A null name skips that area.
                string na = a < 4 ? NAME[a][pid, 0] : AREA[a];
                string fmt = a < 4 ? NAME[a][pid, 1] : "0-10+.+0-F";
                // At least one character must follow the name.
                if (na != null && ADDR.Length > na.Length && ADDR.StartsWith(na))
                {
                    // a > 2 marks D and A as word areas.
                    string ad = FORMAT(ADDR.Substring(na.Length), fmt, a > 2);
                    if (ad != null) return new string[] { AREA[a], ad };
                }
            }
            return null;
        }

        private string FORMAT(string STR, string fmt, bool IsWord)
        {
            string[] G = fmt.Split('+');
            string wd = STR, bt = "";
            int bmax = -1;
            if (G.Length > 1)
            {
                // The last group gives the highest bit: "0-F" and "0-15" give 15, "0-7" gives 7.
                bmax = G[G.Length - 1] == "0-F" ? 15 : Convert.ToInt32(G[G.Length - 1].Split('-')[1]);
                if (Array.IndexOf(G, ".") > -1)
                {
                    string[] S = STR.Split('.');
                    if (S.Length > 2) return null;
                    wd = S[0];
                    if (S.Length == 2) bt = S[1];
                }
                else if (STR.Length > 1)
                {
                    // With no dot, the last character is the bit. For "X+0-7+0-7", "127" gives
                    // word 12 octal = 10 and bit 7, so the address is 10*8+7 = 87.
                    wd = STR.Substring(0, STR.Length - 1);
                    bt = STR.Substring(STR.Length - 1, 1);
                }
                else
                {
                    // A single character is a bit of word 0.
                    wd = "0";
                    bt = STR;
                }
            }
            bool oct = G[0] == "0-7";
            if (wd.Length == 0 || !(oct ? Is8Hex(wd) : Regex.IsMatch(wd, "^[0-9]+$"))) return null;
            int w = Convert.ToInt32(wd, oct ? 8 : 10);
            // With no bit, a bit area returns the word's first bit, w*(bmax+1).
            if (bt.Length == 0) return IsWord ? w.ToString() : (bmax < 0 ? w : w * (bmax + 1)).ToString();
            if (!Is16Hex(bt)) return null;
            // For "0-15" the bit must be decimal. Letters become 99 so the bmax check rejects
            // them.
            int b = G[G.Length - 1] == "0-15" ? (Regex.IsMatch(bt, "^[0-9]+$") ? Convert.ToInt32(bt) : 99) : Convert.ToInt32(bt, 16);
            if (b > bmax) return null;
            return IsWord ? w + "." + b.ToString("X") : (w * (bmax + 1) + b).ToString();
        }
    }
}
