using System;
using System.Collections.Generic;

namespace GARSATEC
{
    /// <summary>
    /// Address layer of MITSUBISHI_Q_MC_QNA_3E_TCP. Panel actions and word reads and writes
    /// become GET-DT, SET-DT and SET-BIT commands queued to DCON, with the addresses as REG keeps
    /// them: X and Y in hex ("X1F0"), M by bit and D by word in decimal. MC_QNA_3E builds the
    /// frames; read replies are stored with REG.
    /// </summary>
    class MITSUBISHI_Q
    {
        /// <summary>
        /// Bit actions (瞬动, 置位, 复位, 反转) handle "D&lt;n&gt;.&lt;b&gt;" word bits with a hex
        /// bit, "U&lt;n&gt;.&lt;b&gt;" local bits and plain Y/M bits; X, the inputs, is only read,
        /// as on MITSUBISHI_FX. Word actions need an address without a dot. Any exception is
        /// logged.
        /// </summary>
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                if (ADDR.Length < 2)
                    return;
                string CMD = "";
                string SEND = "";
                string GET = "";
                string DEV = ADDR.Substring(0, 1);
                string[] AddrInfos = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                if (MOD == "瞬动" || MOD == "置位" || MOD == "复位" || MOD == "反转")
                {
                    // A D bit is read, changed and written back as the whole word.
                    if (DEV == "D" && ADDR.Substring(ADDR.Length - 2, 1) == "." && AddrInfos.Length == 2)
                    {
                        SEND = "SET-DT,D," + AddrInfos[0] + ",????";
                        GET = "GET-DT,D," + AddrInfos[0] + ",1";
                        string BitUIndex = AddrInfos[1];

                        if (MOD == "瞬动")
                        {
                            DCON.SLADD(pid, SEND, "DPT" + BitUIndex + "-1", GET, "");
                            DCON.SLADD(pid, SEND, "DPT" + BitUIndex + "-0", GET, "");
                        }
                        if (MOD == "置位")
                            DCON.SLADD(pid, SEND, "DPT" + BitUIndex + "-1", GET, "");
                        if (MOD == "复位")
                            DCON.SLADD(pid, SEND, "DPT" + BitUIndex + "-0", GET, "");
                        if (MOD == "反转")
                            DCON.SLADD(pid, SEND, "DPT" + BitUIndex + "-X", GET, "");
                        return;
                    }

                    // U bits live only in local registers, and nothing is sent to the controller.
                    if (DEV == "U" && ADDR.Substring(ADDR.Length - 2, 1) == "." && AddrInfos.Length == 2)
                    {
                        if (MOD == "瞬动")
                        {
                            REG.SET_BIT(pid, ADDR, 1);
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "置位")
                            REG.SET_BIT(pid, ADDR, 1);
                        if (MOD == "复位")
                            REG.SET_BIT(pid, ADDR, 0);
                        if (MOD == "反转")
                            REG.SET_BIT(pid, ADDR, (ushort)(REG.GET_BIT(pid, ADDR) == 0 ? 1 : 0));
                        return;
                    }

                    if ((DEV == "Y" || DEV == "M") && AddrInfos.Length == 1)
                    {
                        SEND = "SET-BIT," + DEV + "," + AddrInfos[0];
                        GET = "GET-DT," + DEV + "," + AddrInfos[0] + ",1";
                        CMD = "PT";

                        // 瞬动 queues the 1 entry before the 0 entry. 置位 and 复位 also write the
                        // local bit; only 反转 reads the bit first.
                        if (MOD == "瞬动")
                        {
                            DCON.SLADD(pid, SEND + ",1", CMD, "", "");
                            DCON.SLADD(pid, SEND + ",0", CMD, "", "");
                        }
                        if (MOD == "置位")
                        {
                            DCON.SLADD(pid, SEND + ",1", CMD, "", "");
                            REG.SET_BIT(pid, ADDR, 1);
                        }
                        if (MOD == "复位")
                        {
                            DCON.SLADD(pid, SEND + ",0", CMD, "", "");
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "反转")
                            DCON.SLADD(pid, SEND + ",?", "BF", GET, "");
                    }
                    return;
                }

                if (AddrInfos.Length == 1)
                {
                    if (DEV == "D" || DEV == "Y" || DEV == "M")
                    {
                        if (MOD == "字加" || MOD == "字减")
                        {
                            SEND = "SET-DT," + DEV + "," + AddrInfos[0] + ",????";
                            GET = "GET-DT," + DEV + "," + AddrInfos[0] + ",1";
                            CMD = MOD == "字加" ? "D+" : "D-";
                        }
                        if (MOD == "双字加" || MOD == "双字减")
                        {
                            SEND = "SET-DT," + DEV + "," + AddrInfos[0] + ",????????";
                            GET = "GET-DT," + DEV + "," + AddrInfos[0] + ",2";
                            CMD = MOD == "双字加" ? "DD+" : "DD-";
                        }
                    }

                    // The text is parsed as signed and cut to 16 bits: "-1" writes 65535.
                    if (MOD == "字写入")
                        REG.SEND_WDs(pid, ADDR, new ushort[] { (ushort)((uint)System.Convert.ToInt32(VSTR) & 0xFFFF) });

                    if (MOD == "双字写入")
                        REG.SEND_DWord(pid, ADDR, System.Convert.ToUInt32(VSTR));

                    if (MOD == "多字写入")
                    {
                        string[] vals = VSTR.Split(',');
                        ushort[] vst = new ushort[vals.Length];
                        for (int i = 0; i < vals.Length; i++)
                            vst[i] = System.Convert.ToUInt16(vals[i]);
                        REG.SEND_WDs(pid, ADDR, vst);
                    }

                    if (MOD == "字符串写入")
                    {
                        // Two bytes a word, the first one low: "ABC" gives 0x4241, 0x0043.
                        byte[] vals = System.Text.Encoding.Default.GetBytes(VSTR);
                        ushort[] vst = new ushort[vals.Length / 2 + vals.Length % 2];
                        for (int i = 0; i < vals.Length; i++)
                        {
                            if (i % 2 == 0)
                                vst[i / 2] = System.Convert.ToUInt16(vals[i]);
                            else
                                vst[i / 2] += (ushort)(System.Convert.ToUInt16(vals[i]) << 8);
                        }
                        REG.SEND_WDs(pid, ADDR, vst);
                    }

                    // The add and subtract modes go to DCON with VSTR as the step.
                    if (CMD != "")
                        DCON.SLADD(pid, SEND, CMD, GET, VSTR);
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("MITSUBISHI_Q Send_Control");
            }
        }

        /// <summary>
        /// Y and M only; any nonzero VAL is sent as "1".
        /// </summary>
        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
            try
            {
                string DEV = ADDR.Substring(0, 1);
                if (DEV == "Y" || DEV == "M")
                    DCON.SLADD(pid, "SET-BIT," + DEV + "," + ADDR.Substring(1, ADDR.Length - 1) + "," + (VAL == 0 ? "0" : "1"), "PT", "", "");
            }
            catch (Exception)
            {
                new PClass().WErrTxt("MITSUBISHI_Q SEND_WBit");
            }
        }

        /// <summary>
        /// Splits VAL into blocks of 16 words. Each word moves D by one, M by 16 and X/Y by 10H:
        /// "Y100" with 20 words sends Y100 and Y200.
        /// </summary>
        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                for (int i = 0; i < VAL.Length; i += 16)
                {
                    ushort[] vst = new ushort[Math.Min(16, VAL.Length - i)];
                    Array.Copy(VAL, i, vst, 0, vst.Length);
                    SEND_SET_WD(pid, STEP(ADDR, i), vst);
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("MITSUBISHI_Q SEND_WDs");
            }
        }

        private void SEND_SET_WD(int pid, string ADDR, ushort[] VAL)
        {
            // Local registers are updated for any letter; X, the inputs, is not sent.
            REG.SET_WORDs(pid, ADDR, VAL);
            string DEV = ADDR.Substring(0, 1);
            if (DEV == "Y" || DEV == "M" || DEV == "D")
            {
                // Each word goes out as four hex digits, low byte first: 0x1234 becomes "3412".
                string SEND = "SET-DT," + DEV + "," + ADDR.Substring(1, ADDR.Length - 1) + ",";
                for (int i = 0; i < VAL.Length; i++)
                {
                    string SendHex = VAL[i].ToString("X4");
                    SEND += SendHex.Substring(2, 2) + SendHex.Substring(0, 2);
                }
                DCON.SLADD(pid, SEND, "WDTs", "", "");
            }
        }

        /// <summary>
        /// Reads in blocks of 16 words, stepping as SEND_WDs does.
        /// </summary>
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {
                string DEV = ADDR.Substring(0, 1);
                if (DEV == "X" || DEV == "Y" || DEV == "M" || DEV == "D")
                {
                    for (int i = 0; i < len; i += 16)
                    {
                        string A = STEP(ADDR, i);
                        DCON.SLADD(pid, "", "RDTs", "GET-DT," + DEV + "," + A.Substring(1, A.Length - 1) + "," + Math.Min(16, len - i), "");
                    }
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("MITSUBISHI_Q SEND_RDs");
            }
        }

        /// <summary>
        /// ADDR moved on by n words.
        /// </summary>
        private string STEP(string ADDR, int n)
        {
            string DEV = ADDR.Substring(0, 1);
            string A = ADDR.Substring(1, ADDR.Length - 1);
            if (DEV == "X" || DEV == "Y")
                return DEV + (System.Convert.ToInt32(A, 16) + n * 16).ToString("X");
            return DEV + (System.Convert.ToInt32(A) + n * (DEV == "M" ? 16 : 1)).ToString();
        }

        /// <summary>
        /// An RDTs reply to "GET-DT,dev,addr,n" is stored from that address on: each four hex
        /// digits, low byte first, make one word ("3412" is 0x1234).
        /// </summary>
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            try
            {
                string[] RW = R.Split(',');
                if (C == "RDTs" && RW[0] == "GET-DT")
                {
                    string txt = Txt.Substring(6, Txt.Length - 9);
                    List<ushort> L1 = new List<ushort>();
                    for (int i = 0; i + 4 <= txt.Length; i += 4)
                        L1.Add(System.Convert.ToUInt16(txt.Substring(i + 2, 2) + txt.Substring(i, 2), 16));
                    REG.SET_WORDs(pid, RW[1] + RW[2], L1.ToArray());
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("MITSUBISHI_Q RXD_Hand");
            }
        }
    }
}
