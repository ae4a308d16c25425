/*
 * Decides whether a text entry is an acceptable PLC address in bit form or word form by testing it
 * against several fixed address spellings, with one checker per spelling family. IF(bool, string)
 * ORs the five checkers and stops at the first one that accepts. IF(int, string) adds a third way
 * to pass: the configured port string for that pid containing "OPC". The checkers share no state
 * and look only at the string they are given. Each checker accepts the empty string, so a blank
 * address field always passes.
 */
using System;

namespace GARSATEC
{
    class IS_ADDR
    {
        public bool IF(int pid, string str)
        {
            // Tries the word form first and then the bit form. CONFIG.MOD_IP_PORT_COM[pid] is read
            // only when both fail, so pid must index that collection whenever every checker
            // rejects the address.
            return IF(false, str) || IF(true, str) || CONFIG.MOD_IP_PORT_COM[pid].IndexOf("OPC") > -1;
        }
        public bool IF(bool IsBit, string addrstr)
        {
            // IS_ANY_ADDR runs first and accepts null and every string shorter than two
            // characters, so such input never reaches the other checkers. Otherwise the result is
            // true as soon as any one family accepts.
            return IS_ANY_ADDR(IsBit, addrstr) 
                || IS_KEYENCE_ADDR(IsBit, addrstr)               
                || IS_OMRON_ADDR(IsBit, addrstr)
                || IS_PANASONIC_ADDR(IsBit, addrstr)              
                || IS_SIEMENS_ADDR(IsBit, addrstr);                               
        }
        /// <summary>
        /// Bit form has three spellings. R, X or Y plus decimal digits and one final hex digit,
        /// length 3 to 5 ("R10A"). DT plus digits, a dot and a hex digit, length 4 to 9
        /// ("DT100.F"). D or U plus digits and a final hex digit, length 3 to 7 ("D1005"). Word
        /// form is DT or UR plus digits up to length 7, or WR, WX or WY plus digits up to length 6.
        /// </summary>
        public bool IS_PANASONIC_ADDR(bool IsBit, string addrstr)
        {
            if (addrstr == "") return true;
            try
            {
                if (IsBit == true)
                {
                    if ((addrstr != null && addrstr.Length > 2 && addrstr.Length < 6) &&
                        ((addrstr.Substring(0, 1) == "R" || addrstr.Substring(0, 1) == "X" || addrstr.Substring(0, 1) == "Y") &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(1, addrstr.Length - 2), "^[0-9]+$") &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(addrstr.Length - 1, 1), "^[0-9A-F]+$")) ||
                        (addrstr != null && addrstr.Length > 3 && addrstr.Length < 10 && addrstr.Substring(0, 2) == "DT" &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(2, addrstr.Length - 4), "^[0-9]+$") &&
                        addrstr.Substring(addrstr.Length - 2, 1) == "." &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(addrstr.Length - 1, 1), "^[0-9A-F]+$")) ||
                        (addrstr != null && addrstr.Length > 2 && addrstr.Length < 8 && (addrstr.Substring(0, 1) == "D" || addrstr.Substring(0, 1) == "U") &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(1, addrstr.Length - 2), "^[0-9]+$") &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(addrstr.Length - 1, 1), "^[0-9A-F]+$")))
                    {
                        return true;
                    }
                    else return false;
                }
                else
                {
                    if ((addrstr != null && addrstr.Length > 2 && addrstr.Length < 8 && ((addrstr.Substring(0, 2) == "DT" || addrstr.Substring(0, 2) == "UR") &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(2, addrstr.Length - 2), "^[0-9]+$"))) ||
                    (addrstr != null && addrstr.Length > 2 && addrstr.Length < 7 && (addrstr.Substring(0, 2) == "WR" || addrstr.Substring(0, 2) == "WX" || addrstr.Substring(0, 2) == "WY") &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(2, addrstr.Length - 2), "^[0-9]+$"))) return true;
                    else return false;
                }
            }
            catch (Exception err)
            {
                // An exception from any check is shown in a message box, and the address is then
                // rejected by the return below.
                System.Windows.Forms.MessageBox.Show(err.ToString(), "IfAddrMinEnd");
            }
            return false;
        }
        /// <summary>
        /// Bit form: one dot, a bit number below 16, and before the dot either a plain integer or
        /// W, D or U followed by an integer ("D100.3"). Word form: a plain integer,
        /// or W, D or U followed by an unsigned integer.
        /// </summary>
        public bool IS_OMRON_ADDR(bool IsBit, string addrstr)
        {
            if (addrstr == "") return true;
            bool isOMRON_ADDR = false;
            // Element 0 holds the word part and, for a bit address, element 1 holds the bit
            // number. startAddrPre is the first character of the word part, or empty when the
            // string starts with a dot.
            string[] addrstr_arr = addrstr.Split('.');
            string startAddrPre = addrstr_arr[0].Length > 0 ? addrstr_arr[0].Substring(0, 1) : "";
            int bit;
            int number;
            try
            {
                if (IsBit == true)
                {
                    // "100.15" passes on the plain-integer branch and "D100.3" on the prefix
                    // branch. "D.3" fails because the prefix must be followed by at least one more
                    // character.
                    if (addrstr_arr.Length == 2 && Int32.TryParse(addrstr_arr[1], out bit) && bit < 16
                       && (Int32.TryParse(addrstr_arr[0], out number) || ((startAddrPre == "W" || startAddrPre == "D" || startAddrPre == "U") && addrstr_arr[0].Length > 1 &&
                       Int32.TryParse(addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1), out number))))
                    {
                        isOMRON_ADDR = true;
                        return isOMRON_ADDR;
                    }
                }
                else
                {
                    // The prefix branch parses only the text before the first dot, so a word check
                    // also accepts "D100.3".
                    if (Int32.TryParse(addrstr, out number) || ((startAddrPre == "W" || startAddrPre == "D" || startAddrPre == "U") && addrstr_arr[0].Length > 1 &&
                       Int32.TryParse(addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1), out number)))
                    {
                        isOMRON_ADDR = true;
                        return isOMRON_ADDR;
                    }
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString(), "IfAddrMinEnd");
            }
            return isOMRON_ADDR;
        }
        /// <summary>
        /// Null and strings shorter than two characters are accepted at once. R and MR follow one
        /// rule in both forms: no dot, decimal digits after the prefix, and the last two of those
        /// digits, after padding to three, below 16. So "R1015" and "R5" pass but "R1016" does not.
        /// DM and U in bit form need one dot and a bit below 16 ("DM100.15"); in word form they
        /// need no dot.
        /// </summary>
        public bool IS_KEYENCE_ADDR(bool IsBit, string ADDR)
        {
            if (ADDR == null || ADDR.Length < 2) return true;
            string[] addrstr_arr = ADDR.Split('.');
            if (IsBit == true)
            {
                if (ADDR.Substring(0, 1) == "R" && addrstr_arr.Length == 1 &&
                      System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1), "^[0-9]+$"))
                {
                    // Padding to three digits guarantees a two-digit tail: "5" becomes "005" and
                    // the tail "05" is 5.
                    string digits = addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1).PadLeft(3, '0');
                    if (Convert.ToInt32(digits.Substring(digits.Length - 2, 2)) < 16) return true;
                }
                if (ADDR.Substring(0, 2) == "MR" && ADDR.Length > 2 && addrstr_arr.Length == 1 &&
                     System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(2, addrstr_arr[0].Length - 2), "^[0-9]+$"))
                {
                    string digits = addrstr_arr[0].Substring(2, addrstr_arr[0].Length - 2).PadLeft(3, '0');
                    if (Convert.ToInt32(digits.Substring(digits.Length - 2, 2)) < 16) return true;
                }
                if (ADDR.Substring(0, 2) == "DM" && addrstr_arr[0].Length > 2 && addrstr_arr.Length == 2 &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(2, addrstr_arr[0].Length - 2), "^[0-9]+$")
                    && int.TryParse(addrstr_arr[1], out int dmBit) && dmBit < 16) return true;

                // Here the word part must be at least three characters long, so "U1.3" is rejected
                // as a bit, while "U1" still passes as a word below.
                if (ADDR.Substring(0, 1) == "U" && addrstr_arr[0].Length > 2 && addrstr_arr.Length == 2 &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1), "^[0-9]+$")
                    && int.TryParse(addrstr_arr[1], out int uBit) && uBit < 16) return true;
            }
            else
            {
                if (ADDR.Substring(0, 1) == "R" && addrstr_arr.Length == 1 &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1), "^[0-9]+$"))
                {
                    string digits = addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1).PadLeft(3, '0');
                    if (Convert.ToInt32(digits.Substring(digits.Length - 2, 2)) < 16) return true;
                }
                if (ADDR.Substring(0, 2) == "MR" && addrstr_arr[0].Length > 2 && addrstr_arr.Length == 1 &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(2, addrstr_arr[0].Length - 2), "^[0-9]+$"))
                {
                    string digits = addrstr_arr[0].Substring(2, addrstr_arr[0].Length - 2).PadLeft(3, '0');
                    if (Convert.ToInt32(digits.Substring(digits.Length - 2, 2)) < 16) return true;
                }
                if (ADDR.Substring(0, 2) == "DM" && addrstr_arr[0].Length > 2 && addrstr_arr.Length == 1 &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(2, addrstr_arr[0].Length - 2), "^[0-9]+$")) return true;

                if (ADDR.Substring(0, 1) == "U" && addrstr_arr[0].Length > 1 && addrstr_arr.Length == 1 &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0].Substring(1, addrstr_arr[0].Length - 1), "^[0-9]+$")) return true;
            }
            // Every failed case falls through to here, including R or MR numbers whose last two
            // digits are 16 or more.
            return false;
        }        
        /// <summary>
        /// Covers the single-letter prefixes A, P, I, Q, M, X, Y, D and U, and splits the rest of
        /// the string on dots. Bit form needs exactly one dot, decimal digits before it and hex
        /// digits after it ("X10.F"). Word form needs no dot and only decimal digits ("D100").
        /// </summary>
        public bool IS_ANY_ADDR(bool IsBit, string addrstr)
        {
            // Accepting null and one-character input here is what lets IF accept such values
            // before any other checker runs.
            if (addrstr == null || addrstr.Length < 2) return true;
            string addrstr0 = addrstr.Substring(0, 1);
            string[] addrstr_arr = addrstr.Substring(1, addrstr.Length - 1).Split('.');
            if (IsBit == true)
            {
                if (addrstr.Length > 3 && addrstr_arr.Length == 2 &&
                    (addrstr0 == "A" || addrstr0 == "P" || addrstr0 == "I" || addrstr0 == "Q" || addrstr0 == "M" || addrstr0 == "X" || addrstr0 == "Y" || addrstr0 == "D" || addrstr0 == "U") &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0], "^[0-9]+$") && System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[1], "^[0-9A-F]+$")) return true;
            }
            else
            {
                if (addrstr.Length > 1 && addrstr_arr.Length == 1 &&
                    (addrstr0 == "A" || addrstr0 == "P" || addrstr0 == "I" || addrstr0 == "Q" || addrstr0 == "M" || addrstr0 == "X" || addrstr0 == "Y" || addrstr0 == "D" || addrstr0 == "U") &&
                    System.Text.RegularExpressions.Regex.IsMatch(addrstr_arr[0], "^[0-9]+$")) return true;
            }
            return false;
        }
        /// <summary>
        /// Bit form is a prefix, decimal digits, a dot and one bit digit from 0 to 7. I, Q or M
        /// allow up to length 7 ("I0.7"); V or U allow up to length 8 ("V1000.7"). Word form is V
        /// or U plus digits up to length 6, I, Q or M plus digits up to length 5, or any string
        /// starting with DB, with nothing after DB checked.
        /// </summary>
        public bool IS_SIEMENS_ADDR(bool IsBit, string addrstr)
        {

            // Null skips this test and then fails every clause below through their null guards, so
            // it returns false, unlike the empty string.
            if (addrstr == "") return true;
            if (IsBit == true)
            {
                if ((addrstr != null && addrstr.Length > 3 && addrstr.Length < 8 && (addrstr.Substring(0, 1) == "I" || addrstr.Substring(0, 1) == "Q" || addrstr.Substring(0, 1) == "M") &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(1, addrstr.Length - 3), "^[0-9]+$") &&
                        addrstr.Substring(addrstr.Length - 2, 1) == "." &&
                        System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(addrstr.Length - 1, 1), "^[0-7]+$")) ||
                        (addrstr != null && addrstr.Length > 3 && addrstr.Length < 9 && (addrstr.Substring(0, 1) == "V" || addrstr.Substring(0, 1) == "U") &&
                                  System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(1, addrstr.Length - 3), "^[0-9]+$") &&
                                  addrstr.Substring(addrstr.Length - 2, 1) == "." &&
                                  System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(addrstr.Length - 1, 1), "^[0-7]+$")))
                {
                    return true;
                }
                else return false;
            }
            else
            {
                if ((addrstr != null && addrstr.Length > 1 && addrstr.Length < 7 && (addrstr.Substring(0, 1) == "V" || addrstr.Substring(0, 1) == "U") && System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(1, addrstr.Length - 1), "^[0-9]+$")) ||
                       (addrstr != null && addrstr.Length > 1 && addrstr.Length < 6 && (addrstr.Substring(0, 1) == "I" || addrstr.Substring(0, 1) == "Q" || addrstr.Substring(0, 1) == "M") && System.Text.RegularExpressions.Regex.IsMatch(addrstr.Substring(1, addrstr.Length - 1), "^[0-9]+$")) ||
                       (addrstr != null && addrstr.Length > 1 && addrstr.Substring(0, 2) == "DB"))
                {
                    return true;
                }
                else return false;
            }
        }
    }
}
