/*
 * Turns comma-separated PLC commands such as "GET-DT,D,100,5" into request frames, and turns
 * higher-level control actions into such commands. TXD picks the framing from the PLC type name in
 * PControl.PNA. It builds a 3E-style or 1E-style binary frame for MC.TSEND, or has FX_SERIAL build
 * a serial frame that is written to the channel's port. Send_Control, SEND_WBit, SEND_WDs and
 * SEND_RDs build the command strings and queue them through DCON.SLADD with a CMD tag, splitting
 * long word runs into blocks of at most 16 words. RXD_Hand decodes the reply text of an RDTs read
 * and stores the words in REG. SEND_SET_WD writes word data as hex text with the low byte first,
 * and RXD_Hand swaps it back the same way.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GARSATEC
{
    class MITSUBISHI_FX
    {  
        public static string TEXT = "";

        /// <summary>
        /// A type name containing "3E" is framed by TXD3E, else one containing "1E" by TXD1E, else
        /// by the serial path, so a name holding both substrings is framed as 3E. A command that
        /// cannot be framed comes back as the ASCII text "Rnull" or "Wnull" instead of an
        /// exception.
        /// </summary>
        public byte[] TXD(MITSUBISHI_FX_MC_QNA_3E_COM MC, COM C, byte[] TxData)
        {
            if (PControl.PNA[C.PlcNumber].IndexOf("3E") > -1)
                return TXD3E(MC, C, TxData);

            if (PControl.PNA[C.PlcNumber].IndexOf("1E") > -1)
                return TXD1E(MC, C, TxData);

            return TXDSERIAL(MC, C, TxData);
        }
        public byte[] TXD3E(MITSUBISHI_FX_MC_QNA_3E_COM MC, COM C, byte[] TxData)
        {
            // TxData splits into verb, device letter, address and value, e.g.
            // "SET-DT,D,00100,3412". Only a four-part command is framed; any other count falls
            // through to the Rnull/Wnull reply.
            string[] RW = System.Text.Encoding.Default.GetString(TxData).Split(',');
            
            try
            {
                // Padding to two characters keeps the octal split below from getting an empty
                // prefix: X address "7" becomes "07" and converts to 0 * 8 + 7 = 7. A command with
                // fewer than three parts throws here and ends in the catch.
                RW[2] = RW[2].PadLeft(2, '0');
                if (RW.Length == 4)
                {
                    // Only the first three letters are compared, so any GET variant reads, while
                    // the SET branch tells SET-DT and SET-BIT apart by the full verb.
                    if (RW[0].Substring(0, 3) == "GET")
                    {
                        // Fixed 21-byte read template; only index 18 (a per-letter code), 15 to 17
                        // (start address) and 19 to 20 (point count) are overwritten, the rest is
                        // sent as it stands. Any letter other than X, Y, M or D keeps the
                        // template's byte at index 18.
                        byte[] SysBytes = new byte[] { 0x50, 0, 0, 255, 255, 3, 0, 12, 0, 16, 0, 1, 4, 0, 0, 100, 0, 0, 168, 20, 0 };

                        int SysStartaddress = System.Convert.ToInt32(RW[2]);
                        int PointCount = System.Convert.ToInt32(RW[3]);

                        if (RW[1] == "X") { SysBytes[18] = 0x9C; }
                        if (RW[1] == "Y") { SysBytes[18] = 0x9D; }
                        if (RW[1] == "M") { SysBytes[18] = 0x90; }
                        if (RW[1] == "D") { SysBytes[18] = 0xA8; }

                        // 根据 X Y 地址 进行转换
                        if (RW[1] != "D" && RW[1] != "M")
                        {
                            // For X and Y, the digits before the last are read as octal and
                            // multiplied by 8, and the last digit is read as octal and added: "127"
                            // gives 10 * 8 + 7 = 87. A digit of 8 or 9 throws, which lands in the
                            // catch and returns the null reply.
                            SysStartaddress = System.Convert.ToInt32(RW[2].Substring(0, RW[2].Length - 1), 8);
                            int N = System.Convert.ToInt32(RW[2].Substring(RW[2].Length - 1, 1), 8);
                            SysStartaddress = SysStartaddress * 8 + N;
                        }

                        // Count and address go low byte first: "GET,D,100,5" puts 0x05, 0x00 at 19
                        // to 20 and 0x64, 0x00, 0x00 at 15 to 17. Only the low 24 bits of the
                        // address are kept.
                        SysBytes[19] = (byte)(PointCount & 0xFF);
                        SysBytes[20] = (byte)(PointCount >> 8);

                        SysBytes[15] = (byte)(SysStartaddress & 0xFF);
                        SysBytes[16] = (byte)(SysStartaddress >> 8);
                        SysBytes[17] = (byte)(SysStartaddress >> 16);

                        return MC.TSEND(SysBytes);
                    }

                    if (RW[0].Substring(0, 3) == "SET" )
                    {   
                        // Write template with the same device and address fields as the read;
                        // indexes 7 to 8 take a length computed below, and data follows from index
                        // 21.
                        byte[] SysBytes = new byte[] { 80, 0, 0, 255, 255, 3, 0, 18, 0, 16, 0, 1, 20, 0, 0, 100, 0, 0, 168, 03, 0 };

                        int SysStartaddress = System.Convert.ToInt32(RW[2]);
                        int BytesCounts = 0;

                        if (RW[1] == "X") { SysBytes[18] = 0x9C; }
                        if (RW[1] == "Y") { SysBytes[18] = 0x9D; }
                        if (RW[1] == "M") { SysBytes[18] = 0x90; }
                        if (RW[1] == "D") { SysBytes[18] = 0xA8; }

                        // 根据 X Y 地址 进行转换
                        if (RW[1] != "D" && RW[1] != "M")
                        {
                            SysStartaddress = System.Convert.ToInt32(RW[2].Substring(0, RW[2].Length - 1), 8);
                            int N = System.Convert.ToInt32(RW[2].Substring(RW[2].Length - 1, 1), 8);
                            SysStartaddress = SysStartaddress * 8 + N;
                        }

                        // PN counts the words to write, four hex characters each, so "34127856"
                        // gives PN = 2. SET-BIT also changes index 13 and writes one point.
                        int PN = 0;
                        if (RW[0] == "SET-DT")
                            PN = RW[3].Length / 4;

                        if (RW[0] == "SET-BIT") {
                            SysBytes[13] = 0x01;
                            PN = 1;
                        }
                        // The length field is 12 plus two data bytes per word: PN = 2 gives 16,
                        // stored as 0x10, 0x00. SET-BIT recomputes it below for its single data
                        // byte.
                        BytesCounts = PN * 2 + 12;                 
                        SysBytes[7] = (byte)(BytesCounts & 0xFF);
                        SysBytes[8] = (byte)(BytesCounts >> 8);

                        SysBytes[19] = (byte)(PN & 0xFF);
                        SysBytes[20] = (byte)(PN >> 8);

                        SysBytes[15] = (byte)(SysStartaddress & 0xFF);
                        SysBytes[16] = (byte)(SysStartaddress >> 8);
                        SysBytes[17] = (byte)(SysStartaddress >> 16);

                        // Data bytes are copied in the order the hex text gives them, with no
                        // swap, so each word's low byte must come first as SEND_SET_WD writes it.
                        // Hex characters beyond a multiple of four are ignored; non-hex text
                        // throws into the catch.
                        byte[] BYS = new byte[SysBytes.Length + PN * 2];
                        int Index = 0;
                        if (RW[0] == "SET-DT")
                        {
                            for (int i = 21; i < BYS.Length; i++)
                            {
                                BYS[i] = System.Convert.ToByte(RW[3].Substring(Index, 2), 16);
                                Index += 2;
                            }
                        }
                        if (RW[0] == "SET-BIT")
                        {
                            // A bit write has one data byte, so the length becomes 13 and the
                            // frame is rebuilt at 22 bytes; a zero value writes 0x00, any nonzero
                            // value 0x1F.
                            BytesCounts = PN + 12;
                            SysBytes[7] = (byte)(BytesCounts & 0xFF);
                            SysBytes[8] = (byte)(BytesCounts >> 8);

                            BYS = new byte[SysBytes.Length + PN];
                            BYS[21] = System.Convert.ToByte(RW[3], 16) == 0 ? (byte)0x00 : (byte)0x1F;
                        }
                        // The header is copied last so it lands in whichever buffer the SET-DT or
                        // SET-BIT branch left in BYS.
                        for (int i = 0; i < 21; i++)
                            BYS[i] = SysBytes[i];

                        return MC.TSEND(BYS);
                    }
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("发送数据错误:MITSUBISHI_FX_MC_QNA_3E_COM=" + System.Text.Encoding.Default.GetString(TxData));
            }

            // Rnull answers a failed or unrecognised command whose verb starts with G, Wnull any
            // other.
            return System.Text.Encoding.Default.GetBytes(RW[0].Substring(0, 1) == "G" ? "Rnull" : "Wnull");
        }

        public byte[] TXD1E(MITSUBISHI_FX_MC_QNA_3E_COM MC, COM C, byte[] TxData)
        {            
            string[] RW = System.Text.Encoding.Default.GetString(TxData).Split(',');

            try
            {  
                RW[2] = RW[2].PadLeft(2, '0');
                if (RW.Length == 4)
                {
                    if (RW[0].Substring(0, 3) == "GET")
                    {
                        // Read template: index 0 starts at 0x01, 4 to 6 take the start address low
                        // byte first, 9 the device letter as an ASCII byte and 10 the count.
                        byte[] SysBytes = new byte[] { 0x01, 0xFF, 0x0A, 0, 0, 0, 0, 0, 0x20, 0x44, 0x02, 0 };

                        int SysStartaddress = System.Convert.ToInt32(RW[2]);
                        int PointCount = System.Convert.ToInt32(RW[3]);

                        if (RW[1] == "X") { SysBytes[9] = (byte)'X'; }
                        if (RW[1] == "Y") { SysBytes[9] = (byte)'Y'; }
                        if (RW[1] == "M") { SysBytes[9] = (byte)'M'; }
                        if (RW[1] == "D") { SysBytes[9] = (byte)'D'; }

                        // 根据 X Y 地址 进行转换
                        if (RW[1] != "D" && RW[1] != "M")
                        {
                            SysStartaddress = System.Convert.ToInt32(RW[2].Substring(0, RW[2].Length - 1), 8);
                            int N = System.Convert.ToInt32(RW[2].Substring(RW[2].Length - 1, 1), 8);
                            SysStartaddress = SysStartaddress * 8 + N;
                        }

                        // For X, Y and M, index 0 changes to 0x00 and the word count is multiplied
                        // by 16, so "GET,M,8,2" asks for 32 points.
                        if (RW[1] != "D")
                        {
                            SysBytes[0] = 0x00;
                            PointCount = PointCount * 16;
                        }

                        // The count field is one byte, so only the low 8 bits survive; after the
                        // 16 times scaling a bit-device read must stay at 15 words or fewer.
                        SysBytes[10] = (byte)(PointCount & 0xFF);

                        SysBytes[4] = (byte)(SysStartaddress & 0xFF);
                        SysBytes[5] = (byte)(SysStartaddress >> 8);
                        SysBytes[6] = (byte)(SysStartaddress >> 16);

                        return MC.TSEND(SysBytes);
                    }

                    if (RW[0].Substring(0, 3) == "SET")
                    {
                        // Index 0 stays 0x03 for word writes to D and changes to 0x02 for SET-BIT
                        // and for SET-DT on X, Y or M.
                        byte[] SysBytes = new byte[] { 0x03, 0xFF, 0x0A, 0, 0, 0, 0, 0, 0x20, 0x44, 0x02, 0 };

                        int SysStartaddress = System.Convert.ToInt32(RW[2]);
                        int PointCount = 0;

                        if (RW[1] == "X") { SysBytes[9] = (byte)'X'; }
                        if (RW[1] == "Y") { SysBytes[9] = (byte)'Y'; }
                        if (RW[1] == "M") { SysBytes[9] = (byte)'M'; }
                        if (RW[1] == "D") { SysBytes[9] = (byte)'D'; }

                        // 根据 X Y 地址 进行转换
                        if (RW[1] != "D" && RW[1] != "M")
                        {
                            SysStartaddress = System.Convert.ToInt32(RW[2].Substring(0, RW[2].Length - 1), 8);
                            int N = System.Convert.ToInt32(RW[2].Substring(RW[2].Length - 1, 1), 8);
                            SysStartaddress = SysStartaddress * 8 + N;
                        }

                        // For bit devices PointCount * 4 only sizes the buffer: each word expands
                        // to 16 bits packed two per byte, 8 bytes, which is PointCount * 2 after
                        // the scaling. The count field is replaced by the bit total further down.
                        if (RW[0] == "SET-DT")
                        {
                            PointCount = RW[3].Length / 4;
                            if (RW[1] != "D")
                            {
                                SysBytes[0] = 0x02;
                                PointCount *= 4;
                            }
                        }

                        if (RW[0] == "SET-BIT")
                        {
                            SysBytes[0] = 0x02;
                            PointCount = 1;
                        }

                        SysBytes[10] = (byte)(PointCount & 0xFF);

                        SysBytes[4] = (byte)(SysStartaddress & 0xFF);
                        SysBytes[5] = (byte)(SysStartaddress >> 8);
                        SysBytes[6] = (byte)(SysStartaddress >> 16);

                        byte[] BYS = new byte[SysBytes.Length + PointCount * 2];
                        int Index = 0;
                        if (RW[0] == "SET-DT")
                        {
                            if (RW[1] == "D")
                            {
                                // D data is copied hex pair by hex pair in text order, so the low
                                // byte must already come first.
                                for (int i = 12; i < BYS.Length; i++)
                                {
                                    BYS[i] = System.Convert.ToByte(RW[3].Substring(Index, 2), 16);
                                    Index += 2;
                                }
                            }

                            if (RW[1] != "D")
                            {
                                // The count becomes the number of bits, 16 per word: "0500" gives
                                // 16. Being one byte, 16 words (256 bits) or more wrap.
                                SysBytes[10] = (byte)(RW[3].Length / 4 * 16);
                                Index = 0;

                                // Each data byte spreads over four frame bytes, two bits each,
                                // lowest bit first and in the high nibble. For 0x05, binary
                                // "00000101" reversed is "10100000", split into "10", "10", "00",
                                // "00" and parsed as hex: 0x10, 0x10, 0x00, 0x00, i.e. bits 0 and
                                // 2 set.
                                for (int i = 0; i < RW[3].Length / 2; i++)
                                {
                                    byte DAT = System.Convert.ToByte(RW[3].Substring(Index, 2), 16);
                                    string BIN = System.Convert.ToString(DAT, 2).PadLeft(8, '0');

                                    string[] bs = RECVERSE(BIN).Insert(2, ",").Insert(5, ",").Insert(8, ",").Split(',');
                                    BYS[12 + i * 4 + 0] = System.Convert.ToByte(bs[0], 16);
                                    BYS[12 + i * 4 + 1] = System.Convert.ToByte(bs[1], 16);
                                    BYS[12 + i * 4 + 2] = System.Convert.ToByte(bs[2], 16);
                                    BYS[12 + i * 4 + 3] = System.Convert.ToByte(bs[3], 16);

                                    Index += 2;
                                }
                            }
                        }

                        if (RW[0] == "SET-BIT")
                        {
                            BYS = new byte[SysBytes.Length + PointCount];
                            // One point needs one data byte, so the buffer shrinks to 13 bytes; a
                            // set bit is 0x10, in the high nibble as in the packing above, and
                            // zero is 0x00.
                            BYS[12] = System.Convert.ToByte(RW[3], 16) == 0 ? (byte)0x00 : (byte)0x10;
                        }

                        for (int i = 0; i < 12; i++)
                            BYS[i] = SysBytes[i];

                        return MC.TSEND(BYS);
                    }
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("发送数据错误:MITSUBISHI_FX_MC_QNA_1E_COM=" + System.Text.Encoding.Default.GetString(TxData));
            }

            return System.Text.Encoding.Default.GetBytes(RW[0].Substring(0, 1) == "G" ? "Rnull" : "Wnull");
        }

        public byte[] TXDSERIAL(MITSUBISHI_FX_MC_QNA_3E_COM MC, COM C, byte[] TxData)
        {
            bool RetFlag = false;
            
            // FX_SERIAL builds the frame and reports through RetFlag whether it did; a false flag
            // leads to the Rnull/Wnull reply like a parse failure.
            string[] RW = System.Text.Encoding.Default.GetString(TxData).Split(','); 
            
            try
            {
                RW[2] = RW[2].PadLeft(2, '0');
                if (RW.Length == 4)
                {
                    byte[] SysBytes = new byte[] { };

                    // Any verb starting with GET reads with RW[3] as a decimal count; writes need
                    // the exact verb SET-DT or SET-BIT, and SET-BIT's value is parsed as decimal.
                    if (RW[0].Substring(0, 3) == "GET")
                        SysBytes = new FX_SERIAL().R_DT(RW[1], RW[2], System.Convert.ToInt32(RW[3]), out RetFlag);

                    if (RW[0] == "SET-DT")
                        SysBytes = new FX_SERIAL().S_DT(RW[1], RW[2], RW[3], out RetFlag);

                    if (RW[0] == "SET-BIT")
                        SysBytes = new FX_SERIAL().SR_BIT(RW[1], RW[2], System.Convert.ToUInt32(RW[3]), out RetFlag);

                    // COM_SEND_OK is returned once the frame FX_SERIAL built is written. A closed
                    // port or a failed write (which marks the port closed) sends nothing: null.
                    if (RetFlag)
                    {
                        if (C.PortIsOpen)
                        {
                            try
                            {
                                C.serialPort.Write(SysBytes, 0, SysBytes.Length);
                                return System.Text.Encoding.Default.GetBytes("COM_SEND_OK");
                            }
                            catch (Exception ex)
                            {
                                C.PortIsOpen = false;
                            }
                        }
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("发送数据错误:FX_SERIAL=" + System.Text.Encoding.Default.GetString(TxData));
            }
            
            return System.Text.Encoding.Default.GetBytes(RW[0].Substring(0, 1) == "G" ? "Rnull" : "Wnull");
        }

        /// <summary>
        /// Returns the characters in reverse order; TXD1E uses it so the lowest bit of a byte's
        /// binary text comes first.
        /// </summary>
        public string RECVERSE(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            return new String(chars);
        }

        /// <summary>
        /// The bit modes 瞬动, 置位, 复位 and 反转 are handled first and every path through them returns;
        /// all other modes act only on an address without a dot. Exceptions are only logged.
        /// </summary>
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                // An address needs a letter and at least one digit; anything shorter is ignored.
                if (ADDR.Length < 2)
                    return;
                string CMD = "";
                string SEND = "";
                string GET = "";

                string[] ADDRInfo = ADDR.Split('.');
                if (MOD == "瞬动" || MOD == "置位" || MOD == "复位" || MOD == "反转")
                {
                    // AddrInfos drops the device letter: "D100.3" gives {"100", "3"}, while
                    // ADDRInfo keeps it.
                    string[] AddrInfos = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                    // 检查数据长度
                    if (ADDR.Substring(0, 1) == "D" && ADDR.Substring(ADDR.Length - 2, 1) == "." && ADDRInfo.Length == 2)
                    {
                        SEND = "SET-DT," + ADDR.Substring(0, 1) + "," + AddrInfos[0] + ",????";
                        GET = "GET-DT," + ADDR.Substring(0, 1) + "," + AddrInfos[0] + ",1";
                        string BitUIndex = ADDR.Substring(ADDR.Length - 1, 1);

                        if (MOD == "瞬动")
                        {
                            // 瞬动 queues the set entry before the clear entry.
                            DCON.SLADD(pid, SEND, "DPT" + BitUIndex + "-1", GET, "");
                            DCON.SLADD(pid, SEND, "DPT" + BitUIndex + "-0", GET, "");
                        }

                        if (MOD == "置位")
                        {
                            CMD = "DPT" + BitUIndex + "-1";
                            DCON.SLADD(pid, SEND, CMD, GET, "");
                        }

                        if (MOD == "复位")
                        {
                            CMD = "DPT" + BitUIndex + "-0";
                            DCON.SLADD(pid, SEND, CMD, GET, "");
                        }

                        if (MOD == "反转")
                        {
                            CMD = "DPT" + BitUIndex + "-X";
                            DCON.SLADD(pid, SEND, CMD, GET, "");
                        }

                        return;
                    }

                    // U addresses with a bit suffix never reach the PLC; only REG changes, and 反转
                    // reads the current bit from REG to write its opposite.
                    if (ADDR.Substring(0, 1) == "U" && ADDR.Substring(ADDR.Length - 2, 1) == "." && ADDRInfo.Length == 2)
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
                            REG.SET_BIT(pid, ADDR, (ushort)(REG.GET_BIT(pid, ADDR) == 0? 1 : 0));

                        return;
                    }

                    // Only Y and M without a dot become plain bit writes; a dotted Y or M, like X,
                    // leaves SEND empty.
                    if ((ADDR.Substring(0, 1) == "Y" || ADDR.Substring(0, 1) == "M"))
                    {
                        if (ADDRInfo.Length == 1)
                        {
                            SEND = "SET-BIT," + ADDR.Substring(0, 1) + "," + AddrInfos[0];

                            // On the serial link the read address is widened. Y sets its last
                            // digit to 0 ("Y13" reads from "10"), and M rounds down to a multiple of 8
                            // ("M13" reads from 8). The read only survives for 反转; the other bit
                            // actions clear GET below.
                            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "FX_SERIAL" }))
                            {
                                string addrh = "0";
                                if (ADDR.Substring(0, 1) == "Y")
                                    addrh = AddrInfos[0].Substring(0, AddrInfos[0].Length - 1) + "0";
                                else
                                    addrh = ((System.Convert.ToInt32(AddrInfos[0]) / 8) * 8).ToString();

                                GET = "GET-DT," + ADDR.Substring(0, 1) + "," + addrh + ",1";
                            }
                            else
                            {
                                GET = "GET-DT," + ADDR.Substring(0, 1) + "," + AddrInfos[0] + ",1";
                            }

                        }
                    }
                    // Other letters (X, the inputs) are not written: an empty command would end
                    // TXD in an exception and leave the channel waiting for good.
                    if (SEND == "")
                        return;

                    // 瞬动 queues a 1 then a 0 write with no read; the GET built above is dropped.
                    if (MOD == "瞬动")
                    {
                        GET = "";
                        CMD = "PT";
                        DCON.SLADD(pid, SEND + ",1", CMD, GET, "");
                        DCON.SLADD(pid, SEND + ",0", CMD, GET, "");
                    }

                    if (MOD == "置位")
                    {
                        SEND += ",1";
                        GET = "";
                        CMD = "PT";
                        DCON.SLADD(pid, SEND, CMD, GET, "");

                        // 置位 and 复位 also set the bit in REG at once instead of waiting for a read
                        // from the PLC.
                        REG.SET_BIT(pid, ADDR, 1);
                    }

                    if (MOD == "复位")
                    {
                        SEND += ",0";
                        GET = "";
                        CMD = "PT";
                        DCON.SLADD(pid, SEND, CMD, GET, "");

                        REG.SET_BIT(pid, ADDR, 0);
                    }

                    if (MOD == "反转")
                    {
                        // 反转 is the only bit mode here that keeps the read; the write value is "?"
                        // and CMD is "BF".
                        SEND += ",?";
                        CMD = "BF";
                        DCON.SLADD(pid, SEND, CMD, GET, "");
                    }

                    return;
                }

                if (ADDRInfo.Length == 1)
                {
                    if (ADDR.Substring(0, 1) == "D" || ADDR.Substring(0, 1) == "Y" || ADDR.Substring(0, 1) == "M")
                    {
                        if (MOD == "字加" || MOD == "字减")
                        {
                            // 字加 and 字减 queue a one-word read and a "????" write with CMD "D+" or
                            // "D-"; the double forms use two words, eight characters and "DD+" or
                            // "DD-". VSTR goes with them to DCON.SLADD at the end.
                            SEND = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",????";
                            GET = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",1";
                            CMD = MOD == "字加" ? "D+" : "D-";
                        }

                        if (MOD == "双字加" || MOD == "双字减")
                        {
                            SEND = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",????????";
                            GET = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",2";
                            CMD = MOD == "双字加" ? "DD+" : "DD-";
                        }
                    }

                    if (MOD == "字写入")
                    {
                        // Parsed as a signed 32-bit number and cut to 16 bits: "70000" (0x11170)
                        // writes 0x1170 = 4464, and "-1" writes 0xFFFF.
                        uint DW = (uint)System.Convert.ToInt32(VSTR);
                        REG.SEND_WDs(pid, ADDR, new ushort[] { (ushort)(DW & 0xFFFF) });
                    }

                    if (MOD == "双字写入")
                    {
                        REG.SEND_DWord(pid, ADDR, System.Convert.ToUInt32(VSTR));
                    }

                    if (MOD == "多字写入")
                    {
                        // Each comma-separated value must fit 0 to 65535, or the conversion throws
                        // and the catch logs it.
                        string[] vals = VSTR.Split(',');
                        ushort[] vst = new ushort[vals.Length];
                        for (int i = 0; i < vals.Length; i++)
                            vst[i] = System.Convert.ToUInt16(vals[i]);

                        REG.SEND_WDs(pid, ADDR, vst);
                    }

                    if (MOD == "字符串写入")
                    {
                        // Bytes from the default encoding are packed two per word, low byte first:
                        // "AB" becomes 0x41 + (0x42 << 8) = 0x4241, and an odd length leaves the
                        // last word with only a low byte.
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

                    // The four write modes above go through REG; any other mode except 无效 is
                    // queued here with the SEND, CMD and GET set above and VSTR as extra data.
                    if (MOD != "无效" && MOD != "字写入" && MOD != "双字写入" && MOD != "多字写入" && MOD != "字符串写入")
                        DCON.SLADD(pid, SEND, CMD, GET, VSTR);
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("MITSUBISHI_FX Send_Control");
            }
        }
        /// <summary>
        /// Queues one bit write for Y, M or D with CMD "PT" and no read; VAL is reduced to 0 or 1,
        /// and other letters are ignored.
        /// </summary>
        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
            try
            {
                string DEV = ADDR.Substring(0, 1);
                if (DEV == "Y" || DEV == "M" || DEV == "D")
                {
                    string VSTR = VAL == 0? "0" : "1";
                    string SEND = "SET-BIT," + DEV + "," + ADDR.Substring(1, ADDR.Length - 1) + "," + VSTR;
                                        
                    DCON.SLADD(pid, SEND, "PT", "", "");                                                                                      
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("ANY_PLC_16BIT SEND_WBit");
            }
        }
        /// <summary>
        /// The loop takes full 16-word blocks only while more than 16 words remain, and the rest, 1
        /// to 16 words, goes last: 40 words make blocks of 16, 16 and 8, exactly 16 make one call,
        /// and an empty array sends nothing.
        /// </summary>
        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                int ArrLen = VAL.Length;
                string DEV = ADDR.Substring(0, 1);
                if (DEV == "M" || DEV == "D")
                {
                    int Index = 0;
                    // An M word spans 16 bits, so M100 with 40 words sends to M100, M356 and M612,
                    // while D steps one address per word: D100, D116, D132. A start address
                    // outside 0 to 65535 throws and is only logged.
                    int B = DEV == "M" ? 16 : 1;
                    int DatIndex = System.Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));

                    for (int i = 0; i < ArrLen - 16; i += 16)
                    {
                        ushort[] vst = new ushort[16];
                        for (int j = 0; j < 16; j++)
                            vst[j] = VAL[i + j];

                        SEND_SET_WD(pid, DEV + (DatIndex + (i * B)).ToString(), vst);
                        Index = i + 16;
                    }

                    if (Index < ArrLen)
                    {
                        ushort[] vst = new ushort[ArrLen - Index];
                        for (int j = 0; j < (ArrLen - Index); j++)
                            vst[j] = VAL[Index + j];

                        SEND_SET_WD(pid, DEV + (DatIndex + (Index * B)).ToString(), vst);
                    }
                }
                else if (new MARP().Is8Hex(ADDR.Substring(1, ADDR.Length - 2)) && new MARP().Is8Hex(ADDR.Substring(ADDR.Length - 1, 1)))
                {

                    // X and Y addresses are octal: all but the last digit form a group number of 8
                    // points and the last digit N stays fixed. A word spans two groups, so a block
                    // i words later adds i * 2: Y20 with a block at 16 gives 2 + 32 = 34, octal
                    // "42", so Y420.
                    int Index = 0;

                    int DatIndex = System.Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2), 8);
                    int N = System.Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);

                    for (int i = 0; i < ArrLen - 16; i += 16)
                    {
                        ushort[] vst = new ushort[16];
                        for (int j = 0; j < 16; j++)
                            vst[j] = VAL[i + j];

                        SEND_SET_WD(pid, DEV + System.Convert.ToString((DatIndex + (i * 2)), 8) + N, vst);
                        Index = i + 16;
                    }

                    if (Index < ArrLen)
                    {
                        ushort[] vst = new ushort[ArrLen - Index];
                        for (int j = 0; j < (ArrLen - Index); j++)
                            vst[j] = VAL[Index + j];

                        SEND_SET_WD(pid, DEV + System.Convert.ToString((DatIndex + (Index * 2)), 8) + N, vst);
                    }
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("ANY_PLC_16BIT SEND_WDs");
            }
        }
        /// <summary>
        /// REG.SET_WORDs is called before the empty check, then one SET-DT is queued for Y, M or D
        /// with CMD "WDTs" and no read. The address is padded to five digits, "D100" giving
        /// "00100", and each word is written as four uppercase hex characters with its bytes
        /// swapped, 0x1234 as "3412".
        /// </summary>
        private void SEND_SET_WD(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                REG.SET_WORDs(pid, ADDR, VAL);

                if (VAL.Length == 0)
                {
                    return;
                }

                string SEND = "";
                string SendHex = "";

                string DEV = ADDR.Substring(0, 1);
                if (DEV == "Y" || DEV == "M" || DEV == "D")
                {
                    SEND = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(5, '0') + ",";
                    for (int i = 0; i < VAL.Length; i++)
                    {
                        SendHex = VAL[i].ToString("x").PadLeft(4, '0').ToUpper();
                        SEND += SendHex.Substring(2, 2) + SendHex.Substring(0, 2);
                    }
                    DCON.SLADD(pid, SEND, "WDTs", "", "");
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("ANY_PLC_16BIT SIEMENS SEND_SET_WD");
            }
        }

        /// <summary>
        /// Queues reads with the same block splitting and address stepping as SEND_WDs, X included:
        /// len 40 gives counts 16, 16 and 8, and len 0 or less queues nothing.
        /// </summary>
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {
                string DEV = ADDR.Substring(0, 1);
                if (DEV == "X" || DEV == "Y" || DEV == "M" || DEV == "D")
                {
                    if (DEV == "M" || DEV == "D")
                    {
                        int Index = 0;
                        int B = DEV == "M" ? 16 : 1;
                        int DatIndex = System.Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));

                        for (int i = 0; i < len - 16; i += 16)
                        {
                            SEND_SET_RD(pid, DEV + (DatIndex + (i * B)).ToString(), 16);
                            Index = i + 16;
                        }

                        if (Index < len)
                        {
                            SEND_SET_RD(pid, DEV + (DatIndex + (Index * B)).ToString(), len - Index);
                        }
                    }
                    else if (new MARP().Is8Hex(ADDR.Substring(1, ADDR.Length - 2)) && new MARP().Is8Hex(ADDR.Substring(ADDR.Length - 1, 1)))
                    {
                        int Index = 0;
                        int DatIndex = System.Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2), 8);
                        int N = System.Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);

                        for (int i = 0; i < len - 16; i += 16)
                        {                            
                            SEND_SET_RD(pid, DEV + System.Convert.ToString((DatIndex + (i * 2)), 8) + N, 16);
                            Index = i + 16;
                        }

                        if (Index < len)
                        {
                            SEND_SET_RD(pid, DEV + System.Convert.ToString((DatIndex + (Index * 2)), 8) + N, len - Index);                            
                        }
                    }                  
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("SIEMENS SEND_RDs");
            }
        }
        /// <summary>
        /// Queues a GET-DT as the read of an entry with no write and CMD "RDTs", the tag and
        /// GET-DT,letter,address,count form RXD_Hand expects in R. A count below 1 is raised to 1.
        /// </summary>
        private void SEND_SET_RD(int pid, string ADDR, int VAL)
        {
            try
            {
                if (VAL < 1)
                    VAL = 1;
                string SEND = "";

                string DEV = ADDR.Substring(0, 1);
                if (DEV == "X" || DEV == "Y" || DEV == "M" || DEV == "D")
                {
                    SEND = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + "," + VAL.ToString();
                    DCON.SLADD(pid, "", "RDTs", SEND, "");
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("SIEMENS SEND_SET_RD");
            }
        }

        /// <summary>
        /// Stores the words of an RDTs reply in REG at the address named in R, e.g. R
        /// "GET-DT,D,100,2" stores from D100. Exceptions are only logged.
        /// </summary>
        public void RXD_Hand(int pid, string Txt, string CMD, string R)
        {
            try
            {
                string txt = "";
                string ss = "";
                if (CMD == "RDTs")
                {
                    string[] RW = R.Split(',');

                    if (RW[0] == "GET-DT")
                    {
                        // The first 6 and last 3 characters of the reply are dropped and the rest
                        // read as four-character groups. A length not a multiple of 4 makes
                        // Substring throw at the last group, after the earlier words are stored.
                        txt = Txt.Substring(6, Txt.Length - 9);
                        int L = System.Convert.ToInt32(RW[2]);

                        List<ushort> L1 = new List<ushort>();
                        for (int i = 0; i * 4 < txt.Length; i++)
                        {
                            ss = txt.Substring(i * 4, 4);
                            // Each group is byte-swapped back, "3412" giving 0x1234, the reverse
                            // of SEND_SET_WD.
                            L1.Add(System.Convert.ToUInt16(ss.Substring(2, 2) + ss.Substring(0, 2), 16));

                            // REG is rewritten on every pass with the list so far from the same
                            // start address, so the final pass leaves all the words stored.
                            REG.SET_WORDs(pid, RW[1] + RW[2], L1.ToArray());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("SIEMENS RXD_Hand");
            }
        }


    }
}
