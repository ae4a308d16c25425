/*
 * Enforces a run limit on a PLC value and turns a nine-digit code into unlock passwords. Once
 * built, a six-second timer reads the double word at the limit's address. While that value is not
 * negative and the type is 时间限制, it is decremented by one; once negative, the 次数限制 dialog is
 * shown. CreatePassword and CreateTimes share the pwd table and CheckSum, so CreateTimes reads
 * back the ID that CreatePassword embeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSATEC;

using System.Windows.Forms;

using System.Text.RegularExpressions;
using System.Threading;

namespace GARSATEC
{
    class Cryptos
    {
        limits RUNST;
        public static int[] times = new int[] { 10, 1440 * 100, 1440 * 200, 1440 * 300, 1440 * 60, 1440 * 90, 43200 * 60, 43200 * 80, 43200 * 100, 43200 * 120, 43200 * 180, 43200 * 240, 43200 * 360, 43200 * 480, 43200 * 600, 43200 * 720, 43200 * 840, 43200 * 960, 43200 * 1200, 2147483647 };
        public static int[] days = new int[] { 1, 1, 20, 30, 40, 50, 60, 75, 90, 120, 150, 180, 210, 240, 270, 300, 360, 540, 720, 1080, 200000000 };
        public static int[] pwd = Enumerable.Repeat(10000, 1010).ToArray();
        public void theout(Object source, System.Timers.ElapsedEventArgs e)
        {
            if ((int)REG.GET_DWORD(RUNST.PLC, RUNST.地址) > -1)
            {
                if (RUNST.限制类型.ToString() == "时间限制")
                    DCON.Send_Control(RUNST.PLC, RUNST.地址, "双字减", "1");
            }
            else
            {
                // The timer is stopped while the modal dialog is open, so later ticks do not open
                // more dialogs.
                t.Enabled = false;
                次数限制 frm = new 次数限制();
                frm.ShowDialog();
                t.Enabled = true;
            }
        }
        public static string CreatePassword(string VSTR, int ID)
        {
            if (Regex.IsMatch(VSTR, "^\\d{9}$"))
            {
                // Each three-digit group indexes pwd with offsets 0, 5 and 10; the largest, 999 +
                // 10, is the last of its 1010 entries.
                string str1 = pwd[Convert.ToInt32(VSTR.Substring(0, 3))].ToString().Substring(0, 4) + ID.ToString().PadLeft(2, '0') + pwd[Convert.ToInt32(VSTR.Substring(3, 3)) + 5].ToString().Substring(0, 4) + pwd[Convert.ToInt32(VSTR.Substring(6, 3)) + 10].ToString().Substring(0, 4);
                return str1 + CheckSum(str1);
            }
            else
                return "";
        }
        public static int CreateTimes(string VSTR, string PSTR)
        {
            if (Regex.IsMatch(VSTR, "^\\d{9}$") && Regex.IsMatch(PSTR, "^\\d{16}$"))
            {

                string str2 = pwd[Convert.ToInt32(VSTR.Substring(0, 3))].ToString().Substring(0, 4) + pwd[Convert.ToInt32(VSTR.Substring(3, 3)) + 5].ToString().Substring(0, 4) + pwd[Convert.ToInt32(VSTR.Substring(6, 3)) + 10].ToString().Substring(0, 4);
                string str1 = PSTR.Remove(14, 2);
                // If the checksum fails, str1 keeps 14 digits and can never equal the 12-digit
                // str2, so -1 results.
                if (CheckSum(str1) == PSTR.Substring(14, 2))
                    str1 = str1.Remove(4, 2);
                if (str2 == str1)
                    return times[Convert.ToInt32(PSTR.Substring(4, 2))];
            }
            return -1;
        }
        public static string CheckSum(string VSTR)
        {
            int num=0;
            string str="00";
            if (Regex.IsMatch(VSTR, "^\\d{14}$"))
            {
                for (int i = 0; i < VSTR.Length; i++)
                    num += Convert.ToInt32(VSTR.Substring(i, 1));
                // Digits summing to 123 give "23".
                str = (num % 100).ToString("00");
            }
            return str.Substring(str.Length - 2, 2);
        }
        System.Timers.Timer t = new System.Timers.Timer(6000);
        private int SW=0;
        public Cryptos(limits 运行限制)
        {
            RUNST = 运行限制;
            t.Elapsed += new System.Timers.ElapsedEventHandler(theout);
            t.Enabled = true;
        }
    }
}
