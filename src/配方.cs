using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 配方的保存、删除和调用。一张配方表 T 由 TECH/T.txt 定义，每行 PLC,地址,字数；
    /// 保存的配方是 TECH/T/名称.txt，每行 PLC,地址,值,值…
    /// SAVE_TECH、DEL_TECH 和 SELECT_TECHS 的参数同 触发器 的配方调用："名称地址,长度,配方表"，
    /// 配方名称是 PLC 0 上名称地址处的字符串。
    /// </summary>
    public class 配方
    {
        public static string DIR = Application.StartupPath + "/TECH/";

        public void SAVE_TECH(string TECH)
        {
            try
            {
                string[] STR = TECH.Split(',');
                string NA = 名称(STR);
                // An empty name aborts the save, so no file named ".txt" is created.
                if (NA.Length == 0) return;
                List<string> L = new List<string>();
                foreach (string D in File.ReadAllLines(DIR + STR[2] + ".txt"))
                {
                    string[] A = D.Split(',');
                    if (A.Length < 3) continue;
                    // Each line is read as PLC,address,word count. A non-numeric field throws and
                    // is caught below, and then nothing is written.
                    L.Add(A[0] + "," + A[1] + "," + string.Join(",", REG.GET_WORDs(Convert.ToInt32(A[0]), A[1], Convert.ToInt32(A[2]))));
                }
                // The folder and file are written only after every line was read, so a failed save
                // leaves an existing recipe untouched. A successful one overwrites it.
                Directory.CreateDirectory(DIR + STR[2]);
                File.WriteAllLines(DIR + STR[2] + "/" + NA + ".txt", L);
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("SAVE_TECH " + TECH);
            }
        }
        public void DEL_TECH(string TECH)
        {
            try
            {
                string[] STR = TECH.Split(',');
                string NA = 名称(STR);
                if (NA.Length > 0) File.Delete(DIR + STR[2] + "/" + NA + ".txt");
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("DEL_TECH " + TECH);
            }
        }
        /// <summary>
        /// 把配方表 TECH 里名为 NAME 的配方写到 PLC
        /// </summary>
        public void CALL_TECH(string TECH, string NAME)
        {
            try
            {
                string F = DIR + TECH + "/" + NAME.Trim() + ".txt";
                // A missing recipe is a silent no-op.
                if (!File.Exists(F)) return;
                foreach (string D in File.ReadAllLines(F))
                {
                    string[] A = D.Split(',');
                    if (A.Length < 3) continue;
                    ushort[] V = new ushort[A.Length - 2];
                    // Each value must fit 0..65535, or the conversion throws. Lines already sent
                    // stay in the PLC and the rest are skipped.
                    for (int i = 0; i < V.Length; i++) V[i] = Convert.ToUInt16(A[i + 2]);
                    REG.SEND_WDs(Convert.ToInt32(A[0]), A[1], V);
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("CALL_TECH " + TECH);
            }
        }
        /// <summary>
        /// STR 为 {名称地址, 长度, 配方表}，返回 PLC 0 上的配方名称
        /// </summary>
        internal static string 名称(string[] STR)
        {
            int LEN;
            // At least three parts are needed, with a name address of two or more characters and a
            // numeric length, for example "D100,20,T1".
            if (STR.Length > 2 && STR[0].Length > 1 && Int32.TryParse(STR[1], out LEN))
            {
                // The name is always read from PLC 0, whatever PLC the table lines use.
                return REG.GET_STRING(0, STR[0], LEN).Trim();
            }
            return "";
        }
    }
}
