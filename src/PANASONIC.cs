using System;

namespace GARSATEC
{
    /// <summary>
    /// 松下地址层：面板动作和字读写 -> 内部命令（SET-BIT、SET-DT、GET-DT）交给 DCON.SLADD，读的应答存进 REG。
    /// 字 WX、WY、WR、DT 在命令里是区 X、Y、M、D 加字号；位 X、Y、R 是字号加一位十六进制位号（"R1A" 是 WR1 的第 A 位），
    /// DT 的位写作 "DT100.F"。数据字四位十六进制、低字节在前（Mewtocol 的次序）；PANASONIC_MODBUS 的 DT 字高字节在前。
    /// </summary>
    class PANASONIC
    {
        /// <summary>
        /// 字地址 -> {区, 字号}："WR5" -> {"M", "5"}，"DT100" -> {"D", "100"}；不是字地址返回 null。
        /// </summary>
        string[] WORD(string ADDR)
        {
            // Short text and anything with a dot, such as "DT100.F", is not a word address.
            if (ADDR.Length < 3 || ADDR.IndexOf('.') > -1) return null;
            string A = ADDR.Substring(0, 2) == "WX" ? "X" : ADDR.Substring(0, 2) == "WY" ? "Y" : ADDR.Substring(0, 2) == "WR" ? "M" : ADDR.Substring(0, 2) == "DT" ? "D" : "";
            // The number is parsed as decimal and normalised: "DT0100" gives "100". Non-numeric
            // text throws and is logged by the caller.
            return A == "" ? null : new string[] { A, Convert.ToInt32(ADDR.Substring(2)).ToString() };
        }
        /// <summary>
        /// 四位十六进制字的字节次序：Mewtocol 低字节在前，PANASONIC_MODBUS 的 D 区高字节在前。
        /// </summary>
        string HEX(int pid, string A, string H)
        {
            // For Mewtocol, word 0x1234 travels as "3412". The swap is its own inverse, so reads
            // and writes share it.
            return PControl.PNA[pid].IndexOf("PANASONIC_MODBUS") > -1 && A == "D" ? H : H.Substring(2, 2) + H.Substring(0, 2);
        }
        /// <summary>
        /// 位动作 瞬动 置位 复位 反转：Y、R 的位用 SET-BIT（反转先读字，"BF"），DT 的位读字改位写回（"DPT"）。
        /// 字动作 字加 字减 双字加 双字减 先读后写（"D+" 等，步长 VSTR）；字写入 双字写入 多字写入 字符串写入 经 REG.SEND_*。
        /// </summary>
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                if (ADDR.Length < 3) return;
                string CMD = "";
                string ATYPE = "";
                string RCMD = "";
                if (MOD == "瞬动" || MOD == "置位" || MOD == "复位" || MOD == "反转")
                {
                    // The last character is the one-digit bit number.
                    string SB = ADDR.Substring(ADDR.Length - 1, 1);
                    // "X" marks a toggle in the DPT code.
                    string VL = MOD == "复位" ? "0" : MOD == "反转" ? "X" : "1";
                    // Matches only when the dot sits just before a one-character bit.
                    if (ADDR.Substring(0, 2) == "DT" && ADDR.Substring(ADDR.Length - 2, 1) == ".")
                    {
                        // "DT100.F" -> 读 "GET-DT,D,100,1"，写 "SET-DT,D,100,????"，代码 "DPTF-1"
                        string N = ADDR.Substring(2, ADDR.Length - 4);
                        CMD = "SET-DT,D," + N + ",????";
                        RCMD = "GET-DT,D," + N + ",1";
                        DCON.SLADD(pid, CMD, "DPT" + SB + "-" + VL, RCMD, "");
                        // Pulse queues a second read-modify-write that clears the bit.
                        if (MOD == "瞬动") DCON.SLADD(pid, CMD, "DPT" + SB + "-0", RCMD, "");
                        return;
                    }
                    // Only Y and R bits are written. X bits and other prefixes do nothing.
                    if (ADDR.Substring(0, 1) == "Y" || ADDR.Substring(0, 1) == "R")
                    {
                        // "R1A" -> "SET-BIT,M,1.A,1"；反转读 "GET-DT,M,1,1"，值 "?" 由 COM 按读到的位取反
                        string A = ADDR.Substring(0, 1) == "Y" ? "Y" : "M";
                        // The middle characters are the word number: "R1A" gives "1".
                        string N = ADDR.Substring(1, ADDR.Length - 2);
                        CMD = "SET-BIT," + A + "," + N + "." + SB;
                        if (MOD == "反转")
                        {
                            // A toggle re-reads the word before writing, and REG is left to the
                            // reply.
                            DCON.SLADD(pid, CMD + ",?", "BF", "GET-DT," + A + "," + N + ",1", "");
                            return;
                        }
                        DCON.SLADD(pid, CMD + "," + VL, "PT", "", "");
                        if (MOD == "瞬动") DCON.SLADD(pid, CMD + ",0", "PT", "", "");
                        // 置位、复位同时改 REG 里的位，不等回读
                        if (MOD != "瞬动") REG.SET_BIT(pid, ADDR, (ushort)(MOD == "置位" ? 1 : 0));
                    }
                    // Bit modes never fall through to word handling.
                    return;
                }
                string[] W = WORD(ADDR);
                // Word modes need a word address. Anything else does nothing.
                if (W == null) return;
                if (MOD == "字加" || MOD == "字减")
                {
                    CMD = "SET-DT," + W[0] + "," + W[1] + ",????";
                    RCMD = "GET-DT," + W[0] + "," + W[1] + ",1";
                    ATYPE = MOD == "字加" ? "D+" : "D-";
                }
                if (MOD == "双字加" || MOD == "双字减")
                {
                    // Eight placeholders mean two words, read with a count of 2.
                    CMD = "SET-DT," + W[0] + "," + W[1] + ",????????";
                    RCMD = "GET-DT," + W[0] + "," + W[1] + ",2";
                    ATYPE = MOD == "双字加" ? "DD+" : "DD-";
                }
                if (CMD != "")
                {
                    // VSTR is passed as the step.
                    DCON.SLADD(pid, CMD, ATYPE, RCMD, VSTR);
                }
                if (MOD == "字写入")
                {
                    // 按 int 解析取低 16 位："-1" 写 65535
                    REG.SEND_WDs(pid, ADDR, new ushort[] { (ushort)Convert.ToInt32(VSTR) });
                }
                if (MOD == "双字写入")
                {
                    // Negative text throws and is logged.
                    REG.SEND_DWord(pid, ADDR, Convert.ToUInt32(VSTR));
                }
                if (MOD == "多字写入")
                {
                    string[] STRs = VSTR.Split(',');
                    ushort[] Ws = new ushort[STRs.Length];
                    for (int N = 0; N < STRs.Length; N++)
                    {
                        // Each item must be 0..65535. One bad item aborts the whole write.
                        Ws[N] = Convert.ToUInt16(STRs[N]);
                    }
                    REG.SEND_WDs(pid, ADDR, Ws);
                }
                if (MOD == "字符串写入")
                {
                    // 每字两个字节，第一个在低字节（与 REG.GET_STRING 相同）："AB" -> 0x4241
                    byte[] BT = System.Text.Encoding.Default.GetBytes(VSTR);
                    // An odd byte count leaves the last byte low with 0 high: "ABC" gives 0x4241,
                    // 0x0043.
                    ushort[] VL = new ushort[BT.Length / 2 + BT.Length % 2];
                    for (int N = 0; N < BT.Length; N++)
                    {
                        VL[N / 2] += (ushort)(BT[N] << (N % 2 * 8));
                    }
                    REG.SEND_WDs(pid, ADDR, VL);
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("PANASONIC Send_Control");
            }
        }
        /// <summary>
        /// Y、R 的位："Y1A" 和 1 -> "SET-BIT,Y,1.A,1"（代码 PT）；非零都写 1。
        /// </summary>
        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
            try
            {
                if (ADDR.Length > 2 && (ADDR.Substring(0, 1) == "Y" || ADDR.Substring(0, 1) == "R"))
                {
                    string A = ADDR.Substring(0, 1) == "Y" ? "Y" : "M";
                    // "R12F" and 0 give "SET-BIT,M,12.F,0".
                    DCON.SLADD(pid, "SET-BIT," + A + "," + ADDR.Substring(1, ADDR.Length - 2) + "." + ADDR.Substring(ADDR.Length - 1, 1) + "," + (VAL == 0 ? "0" : "1"), "PT", "", "");
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("PANASONIC SEND_WBit");
            }
        }
        /// <summary>
        /// 每 16 字一条 SET-DT（代码 WDTs）："DT100" 写 10、255 -> "SET-DT,D,100,0A00FF00"。REG 里的字已由 REG.SEND_WDs 改过。
        /// </summary>
        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                string[] W = WORD(ADDR);
                if (W == null) return;
                // 40 words give three commands at +0, +16 and +32. The last one carries 8 words.
                for (int N = 0; N < VAL.Length; N += 16)
                {
                    // The offset is added to the decimal word number.
                    string CMD = "SET-DT," + W[0] + "," + (Convert.ToInt32(W[1]) + N) + ",";
                    for (int i = N; i < VAL.Length && i < N + 16; i++)
                    {
                        CMD += HEX(pid, W[0], VAL[i].ToString("X4"));
                    }
                    DCON.SLADD(pid, CMD, "WDTs", "", "");
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("PANASONIC SEND_WDs");
            }
        }
        /// <summary>
        /// 每 16 字一条 GET-DT（代码 RDTs）："WR5" 读 20 字 -> "GET-DT,M,5,16" 和 "GET-DT,M,21,4"；len 小于 1 读 1 字。
        /// </summary>
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {
                string[] W = WORD(ADDR);
                if (W == null) return;
                if (len < 1) len = 1;
                for (int N = 0; N < len; N += 16)
                {
                    // Math.Min gives the remaining count for the last block.
                    DCON.SLADD(pid, "", "RDTs", "GET-DT," + W[0] + "," + (Convert.ToInt32(W[1]) + N) + "," + Math.Min(16, len - N), "");
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("PANASONIC SEND_RDs");
            }
        }
        /// <summary>
        /// RDTs 的 GET-DT 应答：去掉头 6 个和尾 3 个字符，每四位一个字，从 R 里的字号起存进 WX、WY、WR 或 DT：
        /// R "GET-DT,M,5,2"、应答 "%01$RC34120100**\r" -> WR5 = 0x1234，WR6 = 1。
        /// </summary>
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            try
            {
                string[] V = R.Split(',');
                // Only RDTs read replies are handled. Write acknowledgements are ignored.
                if (C != "RDTs" || V[0] != "GET-DT") return;
                // Any area other than X, Y or M is stored as DT.
                string H = V[1] == "X" ? "WX" : V[1] == "Y" ? "WY" : V[1] == "M" ? "WR" : "DT";
                // Drops "%01$RC" or "%01$RD" at the front and "**\r" at the end.
                string D = Txt.Substring(6, Txt.Length - 9);
                // The data length should be a multiple of four. A short trailing group throws
                // after the earlier words are stored.
                for (int i = 0; i * 4 < D.Length; i++)
                {
                    REG.SET_WORD(pid, H + (Convert.ToInt32(V[2]) + i), Convert.ToUInt16(HEX(pid, V[1], D.Substring(i * 4, 4)), 16));
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("PANASONIC RXD_Hand");
            }
        }
    }
}
