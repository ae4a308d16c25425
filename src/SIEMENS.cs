using System;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Text.RegularExpressions;

namespace GARSATEC
{
    /// <summary>
    /// Builds Modbus frames from comma-separated text commands for this controller family. Control
    /// and read/write requests are queued through DCON, and replies are mapped into local registers
    /// through REG.
    /// </summary>
    class SIEMENS
    {
        /// <summary>
        /// Turns a text command into a frame and sends it. If C.ComType[0] is "SIEMENS_MODBUS_TCP"
        /// it goes through MRTU.TSEND, otherwise over serial with MRTUTXD. Every frame starts with
        /// unit ID 1, the function code and a big-endian start address. An unrecognised command or
        /// a parse failure returns "Rnull" for commands starting with "G" and "Wnull" otherwise.
        /// </summary>
        public Byte[] TXD(ALL_MODBUS MRTU, COM C, Byte[] TxData)
        {
            MRTU.RxData = null;
            String[] CMDS = Encoding.Default.GetString(TxData).Split(',');
            try
            {
                int CMDS_LEN = CMDS.Length;
                Byte[] TXD = new Byte[6];
                Byte FUN = 0;
                if ((CMDS_LEN == 4) && (CMDS[0] == "GET-DT") && (CMDS[1] == "V")) FUN = 3;
                if ((CMDS_LEN == 5) && (CMDS[0] == "SET-BIT"))
                {
                    if ((CMDS[1] == "Q") || (CMDS[1] == "M")) FUN = 5;
                }
                if ((CMDS_LEN == 4) && (CMDS[0] == "GET-DT") && (CMDS[1] == "I")) FUN = 2;
                if ((CMDS_LEN == 4) && (CMDS[0] == "GET-DT"))
                {
                    if ((CMDS[1] == "Q") || (CMDS[1] == "M")) FUN = 1;
                }
                if ((CMDS_LEN > 3) && (CMDS[0] == "SET-DT") && (CMDS[1] == "V")) FUN = 16;
                if ((CMDS_LEN > 3) && (CMDS[0] == "SET-DT"))
                {
                    if ((CMDS[1] == "Q") || (CMDS[1] == "M")) FUN = 15;
                }
                Byte ID = 1;
                // GET-BIT bypasses FUN and always reads with function 1. The bit number is parsed
                // as octal, so only digits 0 to 7 are accepted. Example: "GET-BIT,Q,0002,3" with
                // Yoffset 0 asks for 16 coils from 2*8+3 = 19 (0x0013).
                if ((CMDS_LEN == 4) && (CMDS[0] == "GET-BIT"))
                {
                    if ((CMDS[1] == "Q") || (CMDS[1] == "M"))
                    {
                        int OFFSET = (CMDS[1] == "Q") ? MRTU.Yoffset : MRTU.Roffset;
                        TXD[0] = ID;
                        TXD[1] = 1;
                        UInt16 ADDR = Convert.ToUInt16(CMDS[2]);
                        ADDR = (UInt16)(ADDR * 8);
                        ADDR += Convert.ToUInt16(CMDS[3], 8);
                        TXD[2] = (Byte)((ADDR + OFFSET) >> 8);
                        TXD[3] = (Byte)((ADDR + OFFSET) & 0xFF);
                        TXD[4] = 0;
                        TXD[5] = 16;
                        return (C.ComType[0] != "SIEMENS_MODBUS_TCP") ? MRTUTXD(MRTU, C, TXD) : MRTU.TSEND(TXD);
                    }
                }
                UInt16 START = 0;
                UInt16 LEN = 0;
                if ((FUN == 1) || (FUN == 2))
                {
                    START = Convert.ToUInt16(CMDS[2]);
                    LEN = Convert.ToUInt16(CMDS[3]);
                    int OFFSET = 0;
                    if (CMDS[1] == "Q") { OFFSET = MRTU.Yoffset; }
                    if (CMDS[1] == "M") { OFFSET = MRTU.Roffset; }
                    START = (UInt16)(START * 8);
                    LEN = (UInt16)(LEN * 16);
                    TXD[0] = ID;
                    TXD[1] = FUN;
                    TXD[2] = (Byte)((START + OFFSET) >> 8);
                    TXD[3] = (Byte)((START + OFFSET) & 0xFF);
                    TXD[4] = (Byte)(LEN >> 8);
                    TXD[5] = (Byte)(LEN & 0xFF);
                    return (C.ComType[0] != "SIEMENS_MODBUS_TCP") ? MRTUTXD(MRTU, C, TXD) : MRTU.TSEND(TXD);
                }
                if (FUN == 3)
                {
                    // V addresses count bytes and a register holds two, so V100 is register 50. An
                    // odd address rounds down.
                    START = (UInt16)(Convert.ToUInt16(CMDS[2]) / 2);
                    LEN = Convert.ToUInt16(CMDS[3]);
                    TXD[0] = ID;
                    TXD[1] = FUN;
                    TXD[2] = (Byte)(START >> 8);
                    TXD[3] = (Byte)(START & 0xFF);
                    TXD[4] = (Byte)(LEN >> 8);
                    TXD[5] = (Byte)(LEN & 0xFF);
                    return (C.ComType[0] != "SIEMENS_MODBUS_TCP") ? MRTUTXD(MRTU, C, TXD) : MRTU.TSEND(TXD);
                }
                else if (FUN == 5)
                {
                    START = (UInt16)(Convert.ToUInt16(CMDS[2]) * 8 + Convert.ToUInt16(CMDS[3], 8));
                    int OFFSET = (CMDS[1] == "Q") ? MRTU.Yoffset : MRTU.Roffset;
                    int VAL = Convert.ToInt32(CMDS[4]);
                    TXD = new Byte[6];
                    TXD[0] = ID;
                    TXD[1] = FUN;
                    TXD[2] = (Byte)((START + OFFSET) >> 8);
                    TXD[3] = (Byte)((START + OFFSET) & 0xFF);
                    // A Modbus single-coil write uses 0xFF00 for on. Any value other than 1 sends
                    // 0x0000.
                    TXD[4] = (VAL == 1) ? (Byte)0xFF : (Byte)0x00;
                    TXD[5] = 0;
                    return (C.ComType[0] != "SIEMENS_MODBUS_TCP") ? MRTUTXD(MRTU, C, TXD) : MRTU.TSEND(TXD);
                }
                else if (FUN == 15)
                {
                    // CMDS[3] is one hex string with four digits per word, as for function 16.
                    // WLEN words give WLEN*16 coils and WLEN*2 data bytes after the byte count.
                    START = Convert.ToUInt16(CMDS[2]);
                    LEN = (UInt16)(CMDS[3].Length / 4);
                    UInt16 WLEN = LEN;
                    int OFFSET = (CMDS[1] == "Q") ? MRTU.Yoffset : MRTU.Roffset;
                    START = (UInt16)(START * 8);
                    LEN = (UInt16)(LEN * 16);
                    TXD = new Byte[7 + WLEN * 2];
                    TXD[0] = ID;
                    TXD[1] = FUN;
                    TXD[2] = (Byte)((START + OFFSET) >> 8);
                    TXD[3] = (Byte)((START + OFFSET) & 0xFF);
                    TXD[4] = (Byte)(LEN >> 8);
                    TXD[5] = (Byte)(LEN & 0xFF);
                    TXD[6] = (Byte)(WLEN * 2);
                    int K = 0;
                    for (int I = 7; I < TXD.Length; I += 2)
                    {
                        String DATA = CMDS[3].Substring(K, 4);
                        // The second hex pair goes first in the frame. Value 0x1234, built as
                        // "3412" by SEND_SET_WD, is sent as 0x12, 0x34.
                        TXD[I + 1] = Convert.ToByte(DATA.Substring(0, 2), 16);
                        TXD[I] = Convert.ToByte(DATA.Substring(2, 2), 16);
                        K += 4;
                    }
                    return (C.ComType[0] != "SIEMENS_MODBUS_TCP") ? MRTUTXD(MRTU, C, TXD) : MRTU.TSEND(TXD);
                }
                else if (FUN == 16)
                {
                    // CMDS[3] is one hex string with four digits per register. Characters past the
                    // last full group of four are ignored. Example: "SET-DT,V,00100,34127856"
                    // writes 2 registers from register 50.
                    START = (UInt16)(Convert.ToUInt16(CMDS[2]) / 2);
                    LEN = (UInt16)(CMDS[3].Length / 4);
                    TXD = new Byte[7 + LEN * 2];
                    TXD[0] = ID;
                    TXD[1] = FUN;
                    TXD[2] = (Byte)(START >> 8);
                    TXD[3] = (Byte)(START & 0xFF);
                    TXD[4] = (Byte)(LEN >> 8);
                    TXD[5] = (Byte)(LEN & 0xFF);
                    TXD[6] = (Byte)(LEN * 2);
                    int K = 0;
                    for (int I = 7; I < TXD.Length; I += 2)
                    {
                        // Pairs are swapped as for function 15, so "3412" puts 0x1234 in the
                        // register.
                        TXD[I + 1] = Convert.ToByte(CMDS[3].Substring(K, 2), 16);
                        TXD[I] = Convert.ToByte(CMDS[3].Substring(K + 2, 2), 16);
                        K += 4;
                    }
                    return (C.ComType[0] != "SIEMENS_MODBUS_TCP") ? MRTUTXD(MRTU, C, TXD) : MRTU.TSEND(TXD);
                }
            }
            catch (Exception EX)
            {
                MessageBox.Show(EX.ToString() + "Byte[] TXD");
            }
            // An empty CMDS[0] makes this Substring throw, outside the try.
            return Encoding.Default.GetBytes((CMDS[0].Substring(0, 1) == "G") ? "Rnull" : "Wnull");
        }
        /// <summary>
        /// Writes the frame returned by MRTU.CRC16 for TD to the serial port. Returns "COM_SEND_OK"
        /// once it is written; a closed port or a failed write (which marks the port closed)
        /// returns null.
        /// </summary>
        public Byte[] MRTUTXD(ALL_MODBUS MRTU, COM C, Byte[] TD)
        {
            Byte[] TXD = MRTU.CRC16(TD);
            if (C.PortIsOpen == true)
            {
                try
                {
                    C.serialPort.Write(TXD, 0, TXD.Length);
                    return Encoding.Default.GetBytes("COM_SEND_OK");
                }
                catch (Exception)
                {
                    C.PortIsOpen = false;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns one panel action into queued commands or local register writes. ADDR is an area
        /// letter and number, with ".n" as the bit number for bit actions. 瞬动 pulses 1 then 0, 置位
        /// sets, 复位 resets and 反转 toggles; the other modes add, subtract or write words. Errors are
        /// passed to PClass.WErrTxt.
        /// </summary>
        public void Send_Control(int pid, String ADDR, String MOD, String VSTR)
        {
            try
            {
                if (ADDR.Length == 0) return;
                String ATYPE = "";
                String CMD = "";
                String RCMD = "";
                // A one-character ADDR makes this Substring throw, which lands in the catch.
                if (ADDR.Substring(ADDR.Length - 2, 1) == ".")
                {
                    if (ADDR.Length < 4) return;
                    if ((ADDR.Substring(0, 1) == "V"))
                    {
                        // A bit of a V word is changed through a whole-word write. The value stays
                        // "????", RCMD reads that one word, and the action type carries the bit
                        // number and target (1, 0 or X). Example: "V10.3" with 置位 gives
                        // "SET-DT,V,00010,????" with "DPT3-1".
                        CMD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 3).PadLeft(5, '0') + ",????";
                        RCMD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 3).PadLeft(5, '0') + ",1";
                        String BITNO = ADDR.Substring(ADDR.Length - 1, 1);
                        if (MOD == "瞬动")
                        {
                            DCON.SLADD(pid, CMD, "DPT" + BITNO + "-1", RCMD, "");
                            DCON.SLADD(pid, CMD, "DPT" + BITNO + "-0", RCMD, "");
                        }
                        if (MOD == "置位")
                        {
                            ATYPE = "DPT" + BITNO + "-1";
                            DCON.SLADD(pid, CMD, ATYPE, RCMD, "");
                        }
                        if (MOD == "复位")
                        {
                            ATYPE = "DPT" + BITNO + "-0";
                            DCON.SLADD(pid, CMD, ATYPE, RCMD, "");
                        }
                        if (MOD == "反转")
                        {
                            ATYPE = "DPT" + BITNO + "-X";
                            DCON.SLADD(pid, CMD, ATYPE, RCMD, "");
                        }
                        return;
                    }
                    // U addresses live only in local registers; nothing is sent to the controller.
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
                            REG.SET_BIT(pid, ADDR, (UInt16)((REG.GET_BIT(pid, ADDR) == 0) ? 1 : 0));
                        }
                        return;
                    }
                    if ((ADDR.Substring(0, 1) == "Q") || (ADDR.Substring(0, 1) == "M"))
                    {
                        // Example: "Q2.5" gives "SET-BIT,Q,0002,5", and the value is appended
                        // after it. Set and reset also update the local register at once; a pulse
                        // does not.
                        CMD = "SET-BIT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 3).PadLeft(4, '0') + "," + ADDR.Substring(ADDR.Length - 1, 1);
                        RCMD = "GET-BIT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 3).PadLeft(4, '0') + "," + ADDR.Substring(ADDR.Length - 1, 1);
                        if (MOD == "瞬动")
                        {
                            RCMD = "";
                            ATYPE = "PT";
                            DCON.SLADD(pid, CMD + ",1", ATYPE, RCMD, "");
                            DCON.SLADD(pid, CMD + ",0", ATYPE, RCMD, "");
                        }
                        if (MOD == "置位")
                        {
                            CMD += ",1";
                            RCMD = "";
                            ATYPE = "PT";
                            DCON.SLADD(pid, CMD, ATYPE, RCMD, "");
                            REG.SET_BIT(pid, ADDR, 1);
                        }
                        if (MOD == "复位")
                        {
                            CMD += ",0";
                            RCMD = "";
                            ATYPE = "PT";
                            DCON.SLADD(pid, CMD, ATYPE, RCMD, "");
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "反转")
                        {
                            // Unlike the other bit modes, toggle sends "?" as the value with type
                            // "BF" and keeps RCMD.
                            CMD += ",?";
                            ATYPE = "BF";
                            DCON.SLADD(pid, CMD, ATYPE, RCMD, "");
                        }
                        return;
                    }
                }
                else
                {
                    if ((ADDR.Substring(0, 1) == "Q") || (ADDR.Substring(0, 1) == "M"))
                    {
                        if ((MOD == "字加") || (MOD == "字减"))
                        {
                            // Q and M numbers are padded to four digits, V to five. "????" holds
                            // one word and "????????" two, and the read command asks for 1 or 2
                            // words to match.
                            CMD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + ",????";
                            RCMD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + ",1";
                            ATYPE = (MOD == "字加") ? "D+" : "D-";
                        }
                        if ((MOD == "双字加") || (MOD == "双字减"))
                        {
                            CMD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + ",????????";
                            RCMD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + ",2";
                            ATYPE = (MOD == "双字加") ? "DD+" : "DD-";
                        }
                    }
                    if ((ADDR.Substring(0, 1) == "V"))
                    {
                        if ((MOD == "字加") || (MOD == "字减"))
                        {
                            CMD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(5, '0') + ",????";
                            RCMD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(5, '0') + ",1";
                            ATYPE = (MOD == "字加") ? "D+" : "D-";
                        }
                        if ((MOD == "双字加") || (MOD == "双字减"))
                        {
                            CMD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(5, '0') + ",????????";
                            RCMD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(5, '0') + ",2";
                            ATYPE = (MOD == "双字加") ? "DD+" : "DD-";
                        }
                    }
                    if (MOD == "字写入")
                    {
                        // Parsed as signed so negative input is accepted. Only the low 16 bits are
                        // sent, so "-2" writes 0xFFFE (65534).
                        UInt32 CVAL = (UInt32)Convert.ToInt32(VSTR);
                        REG.SEND_WDs(pid, ADDR, new UInt16[] { (UInt16)(CVAL & 0xffff) });
                    }
                    if (MOD == "双字写入")
                    {
                        UInt32 CVAL = Convert.ToUInt32(VSTR);
                        REG.SEND_DWord(pid, ADDR, CVAL);
                    }
                    if (MOD == "多字写入")
                    {
                        // VSTR is comma-separated decimal words, each from 0 to 65535.
                        String[] SS = VSTR.Split(',');
                        UInt16[] TD = new UInt16[SS.Length];
                        for (int I = 0; I < SS.Length; I++)
                        {
                            TD[I] = Convert.ToUInt16(SS[I]);
                        }
                        REG.SEND_WDs(pid, ADDR, TD);
                    }
                    if (MOD == "字符串写入")
                    {
                        // Bytes are packed two per word, first byte in the high half. An odd
                        // length leaves the last low byte 0. Example: "ABC" gives 0x4142, 0x4300.
                        Byte[] BD = Encoding.Default.GetBytes(VSTR);
                        UInt16[] TD = new UInt16[BD.Length / 2 + BD.Length % 2];
                        for (int I = 0; I < BD.Length; I++)
                        {
                            if (I % 2 == 0)
                            {
                                TD[I / 2] = (UInt16)(Convert.ToUInt16(BD[I]) << 8);
                            }
                            else
                            {
                                TD[I / 2] += Convert.ToUInt16(BD[I]);
                            }
                        }
                        REG.SEND_WDs(pid, ADDR, TD);
                    }
                    // Every mode not handled above is queued, including unmatched ones and U word
                    // addresses. For those, CMD and ATYPE are still empty.
                    if ((MOD != "无效") && (MOD != "字写入") && (MOD != "双字写入") && (MOD != "多字写入") && (MOD != "字符串写入"))
                    {
                        DCON.SLADD(pid, CMD, ATYPE, RCMD, VSTR);
                    }
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("Send_Control");
            }
        }

        /// <summary>
        /// Queues a bit write for a Q, M or V address ending in a two-character suffix such as
        /// ".3": "Q2.3" gives "SET-BIT,Q,0002,3,1". A V bit is set or reset in its word, as
        /// Send_Control does. Any nonzero VAL sends 1.
        /// </summary>
        public void SEND_WBit(int pid, String ADDR, UInt16 VAL)
        {
            try
            {
                String APS = ADDR.Substring(0, 1);
                if (APS == "V")
                {
                    Send_Control(pid, ADDR, (VAL == 0) ? "复位" : "置位", "");
                    return;
                }
                if ((APS == "Q") || (APS == "M"))
                {
                    String VD = (VAL == 0) ? "0" : "1";
                    String CMD = "SET-BIT," + APS + "," + ADDR.Substring(1, ADDR.Length - 3).PadLeft(4, '0') + "," + ADDR.Substring(ADDR.Length - 1, 1) + "," + VD;
                    DCON.SLADD(pid, CMD, "PT", "", "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS SEND_WBit");
            }
        }

        /// <summary>
        /// Splits VAL into writes of at most 16 words. The loop stops one chunk early, so the last
        /// chunk, full or not, is sent by the tail branch. Each word moves the address by 2: 40
        /// words at V100 go as 16 at V100, 16 at V132 and 8 at V164. An empty VAL sends nothing.
        /// </summary>
        public void SEND_WDs(int pid, String ADDR, UInt16[] VAL)
        {
            try
            {
                int LEN = VAL.Length;
                int II = 0;
                for (int I = 0; I < (LEN - 16); I += 16)
                {
                    UInt16[] TD = new UInt16[16];
                    for (int M = 0; M < 16; M++)
                    {
                        TD[M] = VAL[I + M];
                    }
                    SEND_SET_WD(pid, ADDR.Substring(0, 1) + (Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1)) + I * 2).ToString(), TD);
                    II = I + 16;
                }
                if (II < LEN)
                {
                    UInt16[] TD = new UInt16[LEN - II];
                    for (int I = 0; I < (LEN - II); I++)
                    {
                        TD[I] = VAL[II + I];
                    }
                    SEND_SET_WD(pid, ADDR.Substring(0, 1) + (Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1)) + II * 2).ToString(), TD);
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS SEND_WDs");
            }
        }

        /// <summary>
        /// Updates the local registers first, even for an empty VAL, then queues the write. Each
        /// word becomes four hex digits with the low byte first: 0x1234 is "3412", which TXD swaps
        /// back into frame order.
        /// </summary>
        private void SEND_SET_WD(int pid, String ADDR, UInt16[] VAL)
        {
            try
            {
                REG.SET_WORDs(pid, ADDR, VAL);
                if (VAL.Length == 0) return;
                String CMD = "";
                String VD = "";
                String APS = ADDR.Substring(0, 1);
                if ((APS == "Q") || (APS == "M") || (APS == "V"))
                {
                    if (APS == "V")
                    {
                        CMD = "SET-DT,V," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(5, '0') + ",";
                        for (int I = 0; I < VAL.Length; I++)
                        {
                            VD = VAL[I].ToString("x").PadLeft(4, '0').ToUpper();
                            CMD += VD.Substring(2, 2) + VD.Substring(0, 2);
                        }
                    }
                    else
                    {
                        CMD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + ",";
                        for (int I = 0; I < VAL.Length; I++)
                        {
                            VD = VAL[I].ToString("x").PadLeft(4, '0').ToUpper();
                            CMD += VD.Substring(2, 2) + VD.Substring(0, 2);
                        }
                    }
                    DCON.SLADD(pid, CMD, "WDTs", "", "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS SEND_SET_WD");
            }
        }

        /// <summary>
        /// Splits a read of len words into requests of at most 16 words. The address steps by 2 per
        /// word, as in SEND_WDs. A len of 0 or less requests nothing.
        /// </summary>
        public void SEND_RDs(int pid, String ADDR, int len)
        {
            try
            {
                String APS = ADDR.Substring(0, 1);
                if ((APS == "I") || (APS == "Q") || (APS == "M") || (APS == "V"))
                {
                    int II = 0;
                    for (int I = 0; I < (len - 16); I += 16)
                    {
                        SEND_SET_RD(pid, ADDR.Substring(0, 1) + (Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1)) + I * 2).ToString(), 16);
                        II = I + 16;
                    }
                    if (II < len)
                    {
                        SEND_SET_RD(pid, ADDR.Substring(0, 1) + (Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1)) + II * 2).ToString(), (len - II));
                    }
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS SEND_RDs");
            }
        }

        private void SEND_SET_RD(int pid, String ADDR, int VAL)
        {
            try
            {
                // A count below 1 becomes 1.
                if (VAL < 1)
                {
                    VAL = 1;
                }
                String CMD = "";
                String APS = ADDR.Substring(0, 1);
                if ((APS == "I") || (APS == "Q") || (APS == "M") || (APS == "V"))
                {
                    if (APS == "V")
                    {
                        CMD = "GET-DT,V," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(5, '0') + "," + VAL.ToString();
                    }
                    else
                    {
                        CMD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + "," + VAL.ToString();
                    }
                    // The read goes in the read-command slot with an empty write command. RXD_Hand
                    // acts only on type "RDTs".
                    DCON.SLADD(pid, "", "RDTs", CMD, "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS SEND_SET_RD");
            }
        }

        /// <summary>
        /// Stores the words of a read reply in local registers. Txt is the reply as hex text, R the
        /// read command and C the type; only "RDTs" is handled.
        /// </summary>
        public void RXD_Hand(int pid, String Txt, String C, String R)
        {
            try
            {
                int ADDR = 0;
                String RM = "";
                String VD = "";
                if (C == "RDTs")
                {
                    String[] CMDS = R.Split(',');
                    if (CMDS[0] == "GET-DT")
                    {
                        // Keeps the characters between the first six and the last three. Every
                        // four digits are one word, stored at the command's address plus 2 per
                        // word.
                        RM = Txt.Substring(6, Txt.Length - 9);
                        ADDR = Convert.ToInt32(CMDS[2]);
                        for (int II = 0; (II * 4) < RM.Length; II++)
                        {
                            VD = RM.Substring(II * 4, 4);
                            // V words keep the received byte order. For I, Q and M the pairs are
                            // swapped, so the first byte becomes the low byte. Example: "1234"
                            // stores 0x1234 at a V address and 0x3412 at a Q address.
                            if (CMDS[1] == "V")
                            {
                                REG.SET_WORD(pid, CMDS[1] + (ADDR + II * 2).ToString(), Convert.ToUInt16((VD.Substring(0, 2) + VD.Substring(2, 2)), 16));
                            }
                            else
                            {
                                REG.SET_WORD(pid, CMDS[1] + (ADDR + II * 2).ToString(), Convert.ToUInt16((VD.Substring(2, 2) + VD.Substring(0, 2)), 16));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS RXD_Hand");
            }
        }

        /// <summary>
        /// Builds the monitor list "pid:address;" for LEN words, dropping any bit suffix and
        /// stepping by 2 per word. Example: pid 3, "V100.2", LEN 2 gives "3:V00100;3:V00102;". U
        /// and other areas give an empty string.
        /// </summary>
        public String GET_MONITOR_LEN_OF_WORD(int pid, String ADDR, int LEN)
        {
            String CMD = "";
            try
            {
                // An empty ADDR throws here, before the emptiness test below, and ends in the
                // message box with an empty result.
                String APS = ADDR.Substring(0, 1);
                if ((ADDR != "") && (APS != "U"))
                {
                    if ((APS == "V") || (APS == "I") || (APS == "Q") || (APS == "M"))
                    {
                        ADDR = ADDR.Split('.')[0];
                        int ALEN = (ADDR.Substring(0, 1) == "V") ? 5 : 4;
                        int NADDR = Convert.ToInt32(Regex.Replace(ADDR.Substring(1, ADDR.Length - 1), "[^0-9a-f]", "", RegexOptions.IgnoreCase));
                        for (int I = 0; I < LEN; I++)
                        {
                            CMD += pid.ToString() + ":" + ADDR.Substring(0, 1) + (NADDR + I * 2).ToString().PadLeft(ALEN, '0') + ";";
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                MessageBox.Show(EX.ToString(), "监控地址编译错误！");
            }
            return CMD;
        }

        /// <summary>
        /// Builds the address list for one value at ADDR, dropping any bit suffix. It has one
        /// entry, or two for UINT32 and INT32: "V100" gives "1:V00100;1:V00102;". Example: pid 1,
        /// "M10", "UINT16" gives "1:M0010;". U, other areas and errors give an empty string.
        /// </summary>
        public String GET_ERR_TYPE_OF_WORD(int pid, String ADDR, String DType)
        {
            try
            {
                String CMD = "";
                String APS = ADDR.Substring(0, 1);
                if ((ADDR != "") && (APS != "U"))
                {
                    if ((APS == "V") || (APS == "I") || (APS == "Q") || (APS == "M"))
                    {
                        ADDR = ADDR.Split('.')[0];
                        int ALEN = (ADDR.Substring(0, 1) == "V") ? 5 : 4;
                        int ADD = 1;
                        if (DType == "UINT32" || DType == "INT32")
                        {
                            ADD = 2;
                        }
                        for (int I = 0; I < ADD; I++)
                        {
                            CMD += pid + ":" + ADDR.Substring(0, 1) + (Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1)) + I * 2).ToString().PadLeft(ALEN, '0') + ";";
                        }
                        return CMD;
                    }
                }
            }
            catch (Exception EX)
            {
                MessageBox.Show(EX.ToString(), "报警地址编译错误！");
            }
            return "";
        }
    }
}
