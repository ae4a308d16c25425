using System;

namespace GARSATEC
{
    /// <summary>
    /// 欧姆龙 FINS / Host Link 地址层。Omron addresses are CIO as a plain number ("100", bit
    /// "100.3"), W ("W10", "W10.3") and D ("D100", "D100.3"), with bit numbers 0 to 15 in decimal.
    /// They become the areas Y (CIO), M (W) and D of the SET-BIT, SET-DT and GET-DT commands passed
    /// to DCON.SLADD, the same areas REG keeps them in (WY, WR, DT) and polls them by. U addresses
    /// stay in REG and are never sent.
    /// </summary>
    class OMRON
    {
        /// <summary>
        /// Splits ADDR into the command area and the rest: "100.3" gives {"Y", "100.3"}, "W10"
        /// gives {"M", "10"} and "D100" gives {"D", "100"}. Any other form, U included, gives null.
        /// </summary>
        string[] AREA(string ADDR)
        {
            string HEAD = ADDR.Substring(0, 1);
            string[] A = new string[] { HEAD == "W" ? "M" : HEAD == "D" ? "D" : "Y", HEAD == "W" || HEAD == "D" ? ADDR.Substring(1) : ADDR };
            int N;
            return int.TryParse(A[1].Split('.')[0], out N) ? A : null;
        }
        /// <summary>
        /// The bit modes 瞬动, 置位, 复位 and 反转 need "word.bit". A CIO or W bit is written as a
        /// bit, "100.10" giving "SET-BIT,Y,100.A,1" with code PT; 反转 reads the word first (code
        /// BF, "?" value). A D bit is read, changed and written back as a word (code DPT, bit in
        /// hex, as KEYENCE does for DM). 瞬动 passes the 1 command and the 0 command back to back.
        /// The word modes run only for addresses without a dot.
        /// </summary>
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                string[] A = AREA(ADDR);
                if (A == null) return;
                string[] W = A[1].Split('.');
                string RCMD = "GET-DT," + A[0] + "," + W[0] + ",1";
                if (MOD == "瞬动" || MOD == "置位" || MOD == "复位" || MOD == "反转")
                {
                    string HexStr = Convert.ToInt32(W[1]).ToString("X");
                    string[] V = MOD == "瞬动" ? new string[] { "1", "0" } : new string[] { MOD == "置位" ? "1" : MOD == "复位" ? "0" : "X" };
                    foreach (string v in V)
                    {
                        if (A[0] == "D")
                        {
                            DCON.SLADD(pid, "SET-DT,D," + W[0] + ",????", "DPT" + HexStr + "-" + v, RCMD, "");
                        }
                        else if (v == "X")
                        {
                            DCON.SLADD(pid, "SET-BIT," + A[0] + "," + W[0] + "." + HexStr + ",?", "BF", RCMD, "");
                        }
                        else
                        {
                            DCON.SLADD(pid, "SET-BIT," + A[0] + "," + W[0] + "." + HexStr + "," + v, "PT", "", "");
                        }
                    }
                }
                else if (W.Length == 1)
                {
                    // The add and subtract modes read the word (or two) and COM_Priority writes
                    // the result into the "????" placeholder, with VSTR as the step.
                    if (MOD == "字加" || MOD == "字减")
                    {
                        DCON.SLADD(pid, "SET-DT," + A[0] + "," + W[0] + ",????", MOD == "字加" ? "D+" : "D-", RCMD, VSTR);
                    }
                    if (MOD == "双字加" || MOD == "双字减")
                    {
                        DCON.SLADD(pid, "SET-DT," + A[0] + "," + W[0] + ",????????", MOD == "双字加" ? "DD+" : "DD-", "GET-DT," + A[0] + "," + W[0] + ",2", VSTR);
                    }
                    if (MOD == "字写入")
                    {
                        REG.SEND_WDs(pid, ADDR, new ushort[] { (ushort)Convert.ToInt32(VSTR) });
                    }
                    if (MOD == "双字写入")
                    {
                        REG.SEND_DWord(pid, ADDR, Convert.ToUInt32(VSTR));
                    }
                    if (MOD == "多字写入")
                    {
                        string[] STRs = VSTR.Split(',');
                        ushort[] Ws = new ushort[STRs.Length];
                        for (int i = 0; i < STRs.Length; i++)
                        {
                            Ws[i] = Convert.ToUInt16(STRs[i]);
                        }
                        REG.SEND_WDs(pid, ADDR, Ws);
                    }
                    if (MOD == "字符串写入")
                    {
                        // Two bytes of the system code page per word, the first byte low: "AB"
                        // gives 0x4241.
                        byte[] BT = System.Text.Encoding.Default.GetBytes(VSTR);
                        ushort[] WData = new ushort[BT.Length / 2 + BT.Length % 2];
                        for (int i = 0; i < BT.Length; i++)
                        {
                            WData[i / 2] += (ushort)(BT[i] << (i % 2 == 0 ? 0 : 8));
                        }
                        REG.SEND_WDs(pid, ADDR, WData);
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("OMRON Send_Control"); }
        }
        /// <summary>
        /// Any nonzero VAL sets the bit, 0 resets it, as Send_Control does.
        /// </summary>
        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
            Send_Control(pid, ADDR, VAL == 0 ? "复位" : "置位", "");
        }
        /// <summary>
        /// REG.SEND_WDs has already stored VAL in REG. The words go out in blocks of at most 16,
        /// one SET-DT each with four hex digits per word: 10 and 255 at "D100" give
        /// "SET-DT,D,100,000A00FF" with code WDTs.
        /// </summary>
        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                string[] A = AREA(ADDR);
                if (A == null || A[1].IndexOf('.') > -1) return;
                int ADDRtmp = Convert.ToInt32(A[1]);
                for (int i = 0; i < VAL.Length; i += 16)
                {
                    string WPLCADDR = "SET-DT," + A[0] + "," + (ADDRtmp + i).ToString() + ",";
                    for (int x = i; x < VAL.Length && x < i + 16; x++)
                    {
                        WPLCADDR += VAL[x].ToString("X4");
                    }
                    DCON.SLADD(pid, WPLCADDR, "WDTs", "", "");
                }
            }
            catch (Exception) { new PClass().WErrTxt("OMRON SEND_WDs"); }
        }
        /// <summary>
        /// Reads len words in blocks of at most 16 with code RDTs: "W10" with 20 gives
        /// "GET-DT,M,10,16" and "GET-DT,M,26,4".
        /// </summary>
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {
                string[] A = AREA(ADDR);
                if (A == null || A[1].IndexOf('.') > -1) return;
                int ADDRtmp = Convert.ToInt32(A[1]);
                for (int i = 0; i < len; i += 16)
                {
                    DCON.SLADD(pid, "", "RDTs", "GET-DT," + A[0] + "," + (ADDRtmp + i).ToString() + "," + Math.Min(16, len - i).ToString(), "");
                }
            }
            catch (Exception) { new PClass().WErrTxt("OMRON SEND_RDs"); }
        }
        /// <summary>
        /// Only RDTs replies to GET-DT are handled. The first 6 and last 3 characters of Txt are
        /// dropped and the rest is read as 4-digit hex words, stored from the address in R
        /// upward: "GET-DT,M,10,2" with "%01$RD00120034**\r" stores 18 at W10 and 52 at W11.
        /// </summary>
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            try
            {
                string[] CMDS = R.Split(',');
                if (C == "RDTs" && CMDS[0] == "GET-DT")
                {
                    string DATA = Txt.Substring(6, Txt.Length - 9);
                    string ADDRHead = CMDS[1] == "M" ? "W" : CMDS[1] == "D" ? "D" : "";
                    int ADDRtmp = Convert.ToInt32(CMDS[2]);
                    for (int i = 0; i * 4 < DATA.Length; i++)
                    {
                        REG.SET_WORD(pid, ADDRHead + (ADDRtmp + i).ToString(), Convert.ToUInt16(DATA.Substring(i * 4, 4), 16));
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("OMRON RXD_Hand"); }
        }
    }
}
