/*
 * Turns actions and data transfers on R, MR, DM and U addresses into text commands queued through
 * DCON.SLADD, and keeps REG's copy of the values in step. Send_Control handles bit actions and
 * word arithmetic or writes. SEND_WDs and SEND_RDs split multi-word transfers into blocks of at
 * most 16 words, and RXD_Hand parses replies to queued reads back into REG word by word. R and MR
 * numbers are read as a word number followed by a two-digit bit part, while DM numbers are whole
 * word numbers. The last two methods expand a start address into "pid:address;" entries.
 */
using System;
using System.Windows.Forms;

namespace GARSATEC
{
    class KEYENCE
    {
        /// <summary>
        /// Holds the address RXD_Hand last built and is overwritten for each decoded word.
        /// </summary>
        string WADDR = "";
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                // Every branch below reads the first two characters, so shorter addresses are
                // dropped here.
                if (ADDR.Length < 2) return;

                string WPLCADDR = "";
                string ATYPE = "";
                string RCMD = "";
                string[] ADDRstr = ADDR.Split('.');
                // Bit actions: 瞬动 queues a 1 and then a 0, 置位 sets the bit, 复位 clears it and 反转
                // toggles it. An address matching none of DM, U, R or MR does nothing.
                if (MOD == "瞬动" || MOD == "置位" || MOD == "复位" || MOD == "反转")
                {
                    // For "DM100.10", the word part is 100 and bit 10 becomes hex "A". That gives
                    // write "SET-DT,D,100,????", read "GET-DT,D,100,1" and tag "DPTA-1" to set,
                    // "DPTA-0" to clear or "DPTA-X" to toggle. A DM address without a dot makes
                    // ADDRDstr[1] throw, and the outer catch logs it.
                    if (ADDR.Substring(0, 2) == "DM")
                    {
                        string[] ADDRDstr = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                        WPLCADDR = "SET-DT,D," + ADDRDstr[0] + ",????";
                        RCMD = "GET-DT,D," + ADDRDstr[0] + ",1";
                        // The bit is parsed as decimal and written as uppercase hex, so bit 15
                        // becomes "F".
                        string HexStr = (Convert.ToInt32(ADDRDstr[1])).ToString("X");

                        if (MOD == "瞬动")
                        {
                            // Two separate entries are queued, set and then clear, in that order.
                            DCON.SLADD(pid, WPLCADDR, "DPT" + HexStr + "-1", RCMD, "");
                            DCON.SLADD(pid, WPLCADDR, "DPT" + HexStr + "-0", RCMD, "");
                        }
                        if (MOD == "置位")
                        {
                            ATYPE = "DPT" + HexStr + "-1";
                            DCON.SLADD(pid, WPLCADDR, ATYPE, RCMD, "");
                        }
                        if (MOD == "复位")
                        {
                            ATYPE = "DPT" + HexStr + "-0";
                            DCON.SLADD(pid, WPLCADDR, ATYPE, RCMD, "");
                        }
                        if (MOD == "反转")
                        {
                            ATYPE = "DPT" + HexStr + "-X";
                            DCON.SLADD(pid, WPLCADDR, ATYPE, RCMD, "");
                        }
                        return;
                    }
                    // U bits exist only in REG, so no command is queued. 反转 reads the current REG
                    // bit and writes its inverse.
                    if (ADDR.Substring(0, 1) == "U")
                    {
                        if (MOD == "瞬动")
                        {
                            REG.SET_BIT(pid, ADDR, 1);						
                            REG.SET_BIT(pid, ADDR, 0);	
                        }
                        if (MOD == "置位")
                        {
                            REG.SET_BIT(pid, ADDR, 1);
                        }
                        if (MOD == "复位")
                        {
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "反转")
                        {
                            REG.SET_BIT(pid, ADDR, (ushort)(REG.GET_BIT(pid, ADDR)==0?1:0));
                        }
                        return;
                    }
                    // MR needs its own test because it does not start with R. Both pad the number
                    // to three digits, so "MR5" becomes device "M,005" and "R1015" becomes
                    // "Y,1015".
                    if (ADDR.Substring(0, 1) == "R" || ADDR.Substring(0, 2) == "MR")
                    {
                        string DEVADDR = "";
                        if (ADDR.Substring(0, 2) == "MR")
                            DEVADDR = "M," + ADDR.Substring(2, ADDR.Length - 2).PadLeft(3, '0');
                        if (ADDR.Substring(0, 1) == "R")
                            DEVADDR = "Y," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(3, '0');
                        WPLCADDR = "SET-BIT," + DEVADDR;
                        RCMD = "GET-DT," + DEVADDR + ",1";
                        // A pulse queues two SET-BIT writes with tag PT and an empty read command.
                        if (MOD == "瞬动")
                        {
                            RCMD = "";
                            ATYPE = "PT";
                            DCON.SLADD(pid, WPLCADDR + ",1", ATYPE, RCMD, "");
                            DCON.SLADD(pid, WPLCADDR + ",0", ATYPE, RCMD, "");
                        }
                        if (MOD == "置位")
                        {
                            WPLCADDR += ",1";
                            RCMD = "";
                            ATYPE = "PT";
                            DCON.SLADD(pid, WPLCADDR, ATYPE, RCMD, "");		
                            // Set and clear also update REG at once, so the local copy shows the
                            // new state without waiting for a read.
                            REG.SET_BIT(pid, ADDR, 1);                          
                        }
                        if (MOD == "复位")
                        {
                            WPLCADDR += ",0";
                            RCMD = "";
                            ATYPE = "PT";
                            DCON.SLADD(pid, WPLCADDR, ATYPE, RCMD, "");	
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "反转")
                        {
                            // Toggling sends "?" as the value with tag BF, and it keeps the GET-DT
                            // read command built above, while set and clear pass an empty one.
                            WPLCADDR += ",?";
                            ATYPE = "BF";
                            DCON.SLADD(pid, WPLCADDR, ATYPE, RCMD, "");
                        }
                        return;
                    }
                }
                else if (ADDRstr.Length == 1)
                {
                    // Word modes need an address without a dot. DM keeps its number unpadded
                    // ("DM100" gives "D,100"), while R and MR are padded as in the bit branch.
                    if (ADDR.Substring(0, 2) == "DM" || ADDR.Substring(0, 1) == "R" || ADDR.Substring(0, 2) == "MR")
                    {
                        string DEVADDR = "";
                        if (ADDR.Substring(0, 2) == "DM")
                            DEVADDR = "D," + ADDR.Substring(2, ADDR.Length - 2);
                        if (ADDR.Substring(0, 2) == "MR")
                            DEVADDR = "M," + ADDR.Substring(2, ADDR.Length - 2).PadLeft(3, '0');
                        if (ADDR.Substring(0, 1) == "R")
                            DEVADDR = "Y," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(3, '0');

                        // Add and subtract put four placeholder characters in the write and read
                        // one word. The double-word variants use eight placeholders and read two
                        // words.
                        if (MOD == "字加" || MOD == "字减")
                        {
                            WPLCADDR = "SET-DT," + DEVADDR + ",????";
                            RCMD = "GET-DT," + DEVADDR + ",1";
                            ATYPE = MOD == "字加" ? "D+" : "D-";
                        }
                        if (MOD == "双字加" || MOD == "双字减")
                        {
                            WPLCADDR = "SET-DT," + DEVADDR + ",????????";
                            RCMD = "GET-DT," + DEVADDR + ",2";
                            ATYPE = MOD == "双字加" ? "DD+" : "DD-";
                        }
                    }
                    // The direct writes go to REG's own senders instead of DCON.SLADD and apply to
                    // any prefix. A non-numeric VSTR makes Convert throw, and the catch logs it.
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
                        // Each comma-separated item must fit in 16 bits. One bad item throws
                        // before anything is sent.
                        string[] STRs = VSTR.Split(',');
                        ushort[] Ws = new ushort[STRs.Length];
                        for (int i = 0; i < STRs.Length; i++)
                        {
                            Ws[i] = Convert.ToUInt16(STRs[i]);
                        }
                        REG.SEND_WDs(pid, ADDR, Ws);
                    }
                    // Text is encoded with the system default encoding and packed two bytes per
                    // word, low byte first. "AB" gives bytes 0x41 and 0x42 and the word 0x4241,
                    // and an odd byte count leaves the last word's high byte zero.
                    if (MOD == "字符串写入")
                    {
                        byte[] TStr = System.Text.Encoding.Default.GetBytes(VSTR);
                        ushort[] WData = new ushort[TStr.Length / 2 + TStr.Length % 2];
                        for (int i = 0; i < TStr.Length; i++)
                        {
                            if (i % 2 == 0)
                            {
                                WData[i / 2] = Convert.ToUInt16(TStr[i]);
                            }
                            else WData[i / 2] += Convert.ToUInt16(TStr[i] << 8);
                        }
                        REG.SEND_WDs(pid, ADDR, WData);
                    }
                    // Every remaining mode other than 无效 is queued here, with VSTR passed as the
                    // value.
                    if (MOD != "无效" && MOD != "字写入" && MOD != "双字写入" && MOD != "多字写入" && MOD != "字符串写入")
                        DCON.SLADD(pid, WPLCADDR, ATYPE, RCMD, VSTR);
                }
            }
            catch (Exception) { new PClass().WErrTxt("KEYENCE Send_Control"); }
        }
        /// <summary>
        /// Maps R, MR and DM to device letters Y, M and D without padding, and maps any nonzero VAL
        /// to 1. "MR5" with VAL 3 gives "SET-BIT,M,5,1", queued with tag PT and no read command.
        /// Other prefixes queue nothing.
        /// </summary>
        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
            try
            {
                string IPLCADDR = "";
                if (ADDR.Substring(0, 1) == "R")
                    IPLCADDR = "Y," + ADDR.Substring(1, ADDR.Length - 1);
                if (ADDR.Substring(0, 2) == "MR")
                    IPLCADDR = "M," + ADDR.Substring(2, ADDR.Length - 2);
                if (ADDR.Substring(0, 2) == "DM")
                    IPLCADDR = "D," + ADDR.Substring(2, ADDR.Length - 2);
                if (IPLCADDR != "")
                {
                    string VALstr = VAL == 0 ? "0" : "1";
                    // This local hides the class field WADDR, so the field is left unchanged.
                    string WADDR = "SET-BIT," + IPLCADDR + "," + VALstr;
                    DCON.SLADD(pid, WADDR, "PT", "", "");
                }
            }
            catch (Exception) { new PClass().WErrTxt("ANY_PLC_16BIT SEND_WBit"); }
        }
        /// <summary>
        /// Parses the start address into a head, a word number and a two-digit bit suffix. It then
        /// sends VAL through SEND_SET_WD in blocks of 16 words, adding each block's offset to the
        /// word number. Unrecognised addresses and an empty VAL send nothing.
        /// </summary>
        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                int len = VAL.Length;
                int i = 0;
                int ADDRtmp = 0;
                string ADDRBIT = "";
                string ADDRHead = "";
                if (ADDR.Substring(0, 1) == "R")
                {
                    string DIGITS = ADDR.Substring(1, ADDR.Length - 1);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        // Padding splits the number into word and bit: "1015" gives word 10 and
                        // suffix "15", and "5" becomes "005", giving word 0 and suffix "05".
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "R";
                    }
                }
                if (ADDR.Substring(0, 2) == "MR")
                {
                    string DIGITS = ADDR.Substring(2, ADDR.Length - 2);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "MR";
                    }
                }
                if (ADDR.Substring(0, 2) == "DM")
                {
                    string[] PARTS = ADDR.Split('.');
                    int NUM;
                    // A DM start address with a dot is not recognised, so ADDRHead stays empty and
                    // nothing is sent.
                    if (Int32.TryParse(ADDR.Substring(2, ADDR.Length - 2), out NUM) && PARTS.Length == 1)
                    {
                        ADDRtmp = NUM;
                        ADDRBIT = "";
                        ADDRHead = "DM";
                    }
                }
                if (ADDRHead != "")
                {
                    // The loop leaves the last block, full or partial, to the code below. With 40
                    // words, blocks at offsets 0 and 16 go here and the final 8 go at offset 32.
                    // With exactly 16 words the loop does not run. For "R1015", the second block's
                    // address is "R2615".
                    for (i = 0; i < len - 16; i += 16)
                    {
                        ushort[] TD=new ushort[16];
                        for (int x = 0; x < 16; x++)
                        {
                            TD[x]= VAL[i + x];
                        }
                        SEND_SET_WD(pid, ADDRHead + (ADDRtmp + i).ToString() + ADDRBIT, TD);
                    }
                    if (i < len)
                    {
                        ushort[] TD = new ushort[len - i];
                        for (int x = 0; x < len - i; x++)
                        {
                            TD[x] = VAL[i + x];
                        }
                        SEND_SET_WD(pid, ADDRHead + (ADDRtmp + i).ToString() + ADDRBIT, TD);
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("ANY_PLC_16BIT SEND_WDs"); }
        }
        /// <summary>
        /// Builds one SET-DT command that carries every word as four uppercase hex digits. Start
        /// "DM100" with {1, 255} gives "SET-DT,D,100,000100FF", queued with tag WDTs and no read
        /// command.
        /// </summary>
        void SEND_SET_WD(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                // REG is updated even for an empty array, because the length check comes after
                // this call.
                REG.SET_WORDs(pid, ADDR, VAL);
                int len = VAL.Length;
                if (len == 0) return;
                string WPLCADDR = "";
                string VALstr = "";
                string IPLCADDR = "";
                if (ADDR.Substring(0, 1) == "R")
                    IPLCADDR = "Y," + ADDR.Substring(1, ADDR.Length - 1);
                if (ADDR.Substring(0, 2) == "MR")
                    IPLCADDR = "M," + ADDR.Substring(2, ADDR.Length - 2);
                if (ADDR.Substring(0, 2) == "DM")
                    IPLCADDR = "D," + ADDR.Substring(2, ADDR.Length - 2);
                if (IPLCADDR != "")
                {
                    WPLCADDR = "SET-DT," + IPLCADDR + ",";
                    for (int i = 0; i < VAL.Length; i++)
                    {
                        // ToString("x") gives unpadded lowercase hex, so 255 is padded to "00ff"
                        // and then uppercased to "00FF".
                        VALstr = VAL[i].ToString("x").PadLeft(4, '0').ToUpper();
                        WPLCADDR += VALstr;
                    }
                    DCON.SLADD(pid, WPLCADDR, "WDTs", "", "");
                }
            }
            catch (Exception) { new PClass().WErrTxt("ANY_PLC_16BIT SIEMENS SEND_SET_WD"); }
        }
        /// <summary>
        /// Uses the same address parsing and 16-word blocking as SEND_WDs, but queues read requests
        /// of the block length instead of data. A length of zero or less queues nothing.
        /// </summary>
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {

                int ADDRtmp = 0;                //由地址区分处理的分支
                string ADDRBIT = "";
                string ADDRHead = "";
                if (ADDR.Substring(0, 1) == "R")
                {
                    string DIGITS = ADDR.Substring(1, ADDR.Length - 1);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "R";
                    }
                }
                if (ADDR.Substring(0, 2) == "MR")
                {
                    string DIGITS = ADDR.Substring(2, ADDR.Length - 2);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "MR";
                    }
                }
                if (ADDR.Substring(0, 2) == "DM")
                {
                    string[] PARTS = ADDR.Split('.');
                    int NUM;
                    if (Int32.TryParse(ADDR.Substring(2, ADDR.Length - 2), out NUM) && PARTS.Length == 1)
                    {
                        ADDRtmp = NUM;
                        ADDRBIT = "";
                        ADDRHead = "DM";
                    }
                }
                if (ADDRHead != "")
                {
                    int i = 0;
                    for (i = 0; i < len - 16; i += 16)
                    {
                        SEND_SET_RD(pid, ADDRHead+(ADDRtmp + i).ToString() + ADDRBIT, 16);
                    }
                    if (i < len)
                        SEND_SET_RD(pid, ADDRHead + (ADDRtmp + i).ToString() + ADDRBIT, (len - i));
                }
            }
            catch (Exception) { new PClass().WErrTxt("SIEMENS SEND_RDs"); }
        }
        /// <summary>
        /// A count below 1 is raised to 1. "DM100" with 16 gives read command "GET-DT,D,100,16",
        /// queued with an empty write and the tag RXD_Hand looks for.
        /// </summary>
        void SEND_SET_RD(int pid, string ADDR, int VAL)
        {
            try
            {
                if (VAL < 1) VAL = 1;
                string RCMD = "";
                string IPLCADDR = "";
                if (ADDR.Substring(0, 1) == "R")
                    IPLCADDR = "Y," + ADDR.Substring(1, ADDR.Length - 1);
                if (ADDR.Substring(0, 2) == "MR")
                    IPLCADDR = "M," + ADDR.Substring(2, ADDR.Length - 2);
                if (ADDR.Substring(0, 2) == "DM")
                    IPLCADDR = "D," + ADDR.Substring(2, ADDR.Length - 2);
                if (IPLCADDR != "")
                {
                    RCMD = "GET-DT," + IPLCADDR + "," + VAL.ToString();
                    DCON.SLADD(pid, "", "RDTs", RCMD, "");
                }
            }
            catch (Exception) { new PClass().WErrTxt("SIEMENS SEND_SET_RD"); }
        }
        /// <summary>
        /// Acts only when C is RDTs and the read command R starts with GET-DT. The device letter
        /// and start address come from R, not from the reply. Txt loses its first six and last
        /// three characters, and the rest is read as four hex digits per word, each stored in REG
        /// at the start address plus its index.
        /// </summary>
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            try
            {
                int ADDRtmp = 0;                //由地址区分处理的分支
                string HEXWD = "";
                string DATA = "";
                if (C == "RDTs")
                {
                    string[] CMDS = R.Split(',');
                    if (CMDS[0] == "GET-DT")
                    {
                        // With R "GET-DT,D,100,2" and a remaining body of "000A0014", DM100 gets
                        // 10 and DM101 gets 20.
                        DATA = Txt.Substring(6, Txt.Length - 9);
                        string ADDRHead = CMDS[1];
                        if (ADDRHead == "D") ADDRHead = "DM";
                        if (ADDRHead == "M") ADDRHead = "MR";
                        // Maps device letters back to the address prefixes: D to DM, M to MR and Y
                        // to R.
                        if (ADDRHead == "Y") ADDRHead = "R";
                        for (int i = 0; i * 4 < DATA.Length; i++)
                        {
                            HEXWD = DATA.Substring(i * 4, 4);
                            if (ADDRHead == "DM")
                            {
                                ADDRtmp = Convert.ToInt32(CMDS[2]);
                                WADDR = ADDRHead + (ADDRtmp + i).ToString();
                            }
                            else
                            {
                                // For R and MR, the start field ends in the two-digit suffix
                                // SEND_RDs always appends. So "2615" splits into word 26 and
                                // suffix 15, and the next word is stored as R2715.
                                ADDRtmp = Convert.ToInt32(CMDS[2].Substring(0, CMDS[2].Length - 2));
                                string ADDRBIT = CMDS[2].Substring(CMDS[2].Length - 2, 2);
                                WADDR = ADDRHead + (ADDRtmp + i).ToString() + ADDRBIT;
                            }
                            REG.SET_WORD(pid, WADDR, Convert.ToUInt16(HEXWD, 16));
                        }
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("SIEMENS RXD_Hand"); }
        }
        /// <summary>
        /// Lists LEN consecutive word addresses as "pid:address;" entries. Pid 1 with "DM100" and
        /// LEN 3 gives "1:DM100;1:DM101;1:DM102;", and "R1015" with LEN 2 gives "1:R1015;1:R1115;".
        /// Unrecognised addresses return an empty string, and a parsing exception is shown in a
        /// message box before the empty string is returned.
        /// </summary>
        public string GET_MONITOR_LEN_OF_WORD(int pid, string ADDR, int LEN)
        {
            string RSTR = "";
            try
            {
                int ADDRtmp = 0;                //由地址区分处理的分支
                string ADDRBIT = "";
                string ADDRHead = "";
                if (ADDR.Substring(0, 1) == "R")
                {
                    string DIGITS = ADDR.Substring(1, ADDR.Length - 1);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "R";
                    }
                }
                if (ADDR.Substring(0, 2) == "MR")
                {
                    string DIGITS = ADDR.Substring(2, ADDR.Length - 2);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "MR";
                    }
                }
                if (ADDR.Substring(0, 2) == "DM")
                {
                    string[] PARTS = ADDR.Split('.');
                    int NUM;
                    if (Int32.TryParse(ADDR.Substring(2, ADDR.Length - 2), out NUM) && PARTS.Length == 1)
                    {
                        ADDRtmp = NUM;
                        ADDRBIT = "";
                        ADDRHead = "DM";
                    }
                }
                if (ADDRHead != "")
                {
                    for (int i = 0; i < LEN; i++)
                    {
                        RSTR += pid.ToString() + ":" + ADDRHead + (ADDRtmp + i).ToString() + ADDRBIT + ";";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString(), "监控地址编译错误！");
            }
            return RSTR;
        }
        /// <summary>
        /// Gives one "pid:address;" entry, or two consecutive entries when DType contains "32". A
        /// 32-bit value at DM100 for pid 1 yields "1:DM100;1:DM101;". Unrecognised addresses and
        /// errors give an empty string, and errors first show a message box.
        /// </summary>
        public string GET_ERR_TYPE_OF_WORD(int pid, string ADDR, string DType)
        {
            try
            {
                string RSTR = "";
                int ADDRtmp = 0;                //由地址区分处理的分支
                string ADDRBIT = "";
                string ADDRHead = "";
                if (ADDR.Substring(0, 1) == "R")
                {
                    string DIGITS = ADDR.Substring(1, ADDR.Length - 1);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "R";
                    }
                }
                if (ADDR.Substring(0, 2) == "MR")
                {
                    string DIGITS = ADDR.Substring(2, ADDR.Length - 2);
                    int NUM;
                    if (Int32.TryParse(DIGITS, out NUM))
                    {
                        DIGITS = DIGITS.PadLeft(3, '0');
                        ADDRtmp = Convert.ToInt32(DIGITS.Substring(0, DIGITS.Length - 2));
                        ADDRBIT = DIGITS.Substring(DIGITS.Length - 2, 2);
                        ADDRHead = "MR";
                    }
                }
                if (ADDR.Substring(0, 2) == "DM")
                {
                    string[] PARTS = ADDR.Split('.');
                    int NUM;
                    if (Int32.TryParse(ADDR.Substring(2, ADDR.Length - 2), out NUM) && PARTS.Length == 1)
                    {
                        ADDRtmp = NUM;
                        ADDRBIT = "";
                        ADDRHead = "DM";
                    }
                }
                if (ADDRHead != "")
                {
                    int L = 1;
                    if (DType.IndexOf("32") > -1) L = 2;
                    for (int i = 0; i < L; i++)
                    {
                        RSTR += pid.ToString() + ":" + ADDRHead + (ADDRtmp + i).ToString() + ADDRBIT + ";";
                    }
                    return RSTR;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString(), "报警地址编译错误！");
            }
            return "";
        }
    }
}
