/*
 * Translates text commands such as GET-DT,D,100,2 or SET-BIT,M,5,1 into Modbus request frames, and
 * queues reads and writes for a PLC. TXD and TxdFormat split the command on commas, pick a
 * standard Modbus function code and build a frame from the slave number, the offset-adjusted start
 * address and a count or data. TXD also sends the frame, over serial with a CRC or through TSEND,
 * while TxdFormat only returns it. Send_Control, SEND_WBit, SEND_WDs and SEND_RDs turn an operator
 * address and mode into such command strings and hand them to DCON.SLADD, splitting long transfers
 * into 16-word blocks. RXD_Hand writes the words of a reply to a queued GET-DT into MREG, using
 * the same address steps SEND_RDs used when it split the request.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// Holds no instance state, so callers here create a new MCMD for each call.
    /// </summary>
    public class MCMD
    {
        //------------------------------201601----------------------------------------------------------
        public int OFFSET(int pid, string CMD)
        {
            // Returns the first value of the first entry in this PLC's offset table for area X, Y,
            // M or D, or 0 when that table is empty. TXD and TxdFormat add it to every start
            // address, so X100 with an X offset of 1000 goes out as address 1100.
            if (CMD == "X" && COM.XOFFSET[pid].Count > 0)
            {
                return COM.XOFFSET[pid][0][0];
            }
            else if (CMD == "Y" && COM.YOFFSET[pid].Count > 0)
            {
                return COM.YOFFSET[pid][0][0];
            }
            else if (CMD == "M" && COM.MOFFSET[pid].Count > 0)
            {
                return COM.MOFFSET[pid][0][0];
            }
            else if (CMD == "D" && COM.DOFFSET[pid].Count > 0)
            {
                return COM.DOFFSET[pid][0][0];
            }
            else
            {
                // Any other area, such as A, gets no offset.
                return 0;
            }
        }
        /// <summary>
        /// Builds a Modbus request from a text command and sends it. A port type without
        /// _MODBUS_TCP goes to MRTUTXD, which adds the CRC and writes to the serial port; any other
        /// port type passes the frame to MRTU.TSEND without a CRC. Returns what the sender returns,
        /// or the text Rnull or Wnull when the command matches no function code or fails to parse.
        /// </summary>
        public byte[] TXD(ALL_MODBUS MRTU, COM C, byte[] TxData)
        {
            MRTU.RxData = null;
            // The fields are action, area letter, address, then a count or hex data:
            // GET-DT,D,100,2 gives RDTs = [GET-DT, D, 100, 2].
            string[] RDTs = System.Text.Encoding.Default.GetString(TxData).Split(new char[] { ',' });
            try
            {
                // OFFSET runs before the action is checked, so a command with fewer than two
                // fields throws here and ends in the catch.
                int OS = OFFSET(C.PlcNumber, RDTs[1]);

                int dn = RDTs.Length;
                byte[] D = new byte[6];
                byte FUN = 0x00;
                // Each check below sets FUN only for its own action and area, so at most one
                // applies. Any other combination leaves FUN at 0, matches no branch and returns
                // Rnull or Wnull. GET-DT and SET-BIT need exactly four fields, SET-DT at least
                // four.
                if (dn == 4 && RDTs[0] == "GET-DT" && RDTs[1] == "A")
                {
                    FUN = 0x04;
                }
                if (dn == 4 && RDTs[0] == "GET-DT" && RDTs[1] == "D")
                {
                    FUN = 0x03;
                }
                if (dn == 4 && RDTs[0] == "SET-BIT")
                {
                    if (RDTs[1] == "Y" || RDTs[1] == "M")
                    {
                        FUN = 0x05;//单独一位
                    }
                }
                // X inputs are read with function 2 when COM.IS02MOD is set for this PLC,
                // otherwise with function 1, the same code used for Y and M.
                if (dn == 4 && RDTs[0] == "GET-DT" && RDTs[1] == "X")
                {
                    if (COM.IS02MOD[C.PlcNumber])
                    {
                        FUN = 0x02;
                    }
                    else
                    {
                        FUN = 0x01;
                    }
                }
                if (dn == 4 && RDTs[0] == "GET-DT")
                {
                    if (RDTs[1] == "Y" || RDTs[1] == "M")
                    {
                        FUN = 0x01;
                    }
                }
                if (dn > 3 && RDTs[0] == "SET-DT" && RDTs[1] == "D")
                {
                    FUN = 0x10;
                }
                if (dn > 3 && RDTs[0] == "SET-DT")
                {
                    if (RDTs[1] == "Y" || RDTs[1] == "M")
                    {
                        FUN = 0x0F;
                    }
                }

                // A configured slave number of 0 or 1 both give slave 1; only numbers above 1 are
                // used as they are.
                byte SN = 0x01;
                if (COM.SN[C.PlcNumber] > 1)
                {
                    SN = COM.SN[C.PlcNumber];
                }

                UInt16 REGAD = 0;
                UInt16 REGC = 0; //寄存器个数
                // Bit reads count in 16-bit words: GET-DT,Y,8,2 asks for 32 coils starting at coil
                // 8 plus the Y offset. Only the part of the address before a dot is used.
                if (FUN == 0x01 || FUN == 0x02)
                {
                    //Y M
                    REGAD = Convert.ToUInt16(RDTs[2].Split(new char[] { '.' })[0]);
                    REGC = Convert.ToUInt16(RDTs[3]); REGC *= 16;

                    D[0] = SN;
                    D[1] = FUN;
                    // Address and count go out high byte first. An address plus offset above 65535
                    // wraps, so 65537 goes out as 1.
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    // Only the first port type string decides the transport; any name not
                    // containing _MODBUS_TCP is sent as serial RTU.
                    if (C.ComType[0].IndexOf("_MODBUS_TCP") == -1)
                    {
                        return MRTUTXD(MRTU, C, D);
                    }
                    else
                    {
                        return MRTU.TSEND(D);
                    }
                }
                else if (FUN == 0x3 || FUN == 0x4)
                {
                    string[] rda = RDTs[2].Split(new char[] { '.' });
                    // When MREG.IS7BIT holds for D on this PLC, the given address is halved before
                    // the offset is added: D200 is sent as register 100, and D201 also gives 100
                    // because the remainder is dropped. The count is not halved.
                    if (new MREG().IS7BIT(C.PlcNumber, "D"))
                    {
                        //如果是367的话，一个地址就是一个doouble
                        REGAD = Convert.ToUInt16(Convert.ToUInt16(rda[0]) / 2);
                    }
                    else
                    {
                        REGAD = Convert.ToUInt16(rda[0]);
                    }
                    // Register reads take the count as given, one per 16-bit register:
                    // GET-DT,D,100,2 reads registers 100 and 101 plus the D offset.
                    REGC = Convert.ToUInt16(RDTs[3]);
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    if (C.ComType[0].IndexOf("_MODBUS_TCP") == -1)
                    {
                        return MRTUTXD(MRTU, C, D);
                    }
                    else
                    {
                        return MRTU.TSEND(D);
                    }
                }
                else if (FUN == 0x05)
                {
                    REGAD = Convert.ToUInt16(RDTs[2].Split(new char[] { '.' })[0]);
                    // A value of 1 switches the coil on and any other integer switches it off; a
                    // non-number throws into the catch.
                    int DATA = Convert.ToInt32(RDTs[3]);
                    D = new byte[6];
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    // Function 5 expects FF00 for on and 0000 for off.
                    D[4] = DATA == 1 ? (byte)0xFF : (byte)0x00;
                    D[5] = 0x00;
                    if (C.ComType[0].IndexOf("_MODBUS_TCP") == -1)
                    {
                        return MRTUTXD(MRTU, C, D);
                    }
                    else
                    {
                        return MRTU.TSEND(D);
                    }
                }

                else if (FUN == 0x0F)
                {
                    //多个Y、M写入位
                    REGAD = Convert.ToUInt16(RDTs[2]);
                    // The data field is hex text, four digits per 16-bit word. WCNT counts whole
                    // words, and one to three leftover digits are ignored. The coil count is
                    // WCNT*16 and the byte count WCNT*2, so 8 digits give 2 words, 32 coils and 4
                    // data bytes. The address is parsed whole, without the dot split, so a dotted
                    // address throws into the catch.
                    REGC = (ushort)(RDTs[3].Length / 4);
                    ushort WCNT = REGC; REGC *= 16;

                    D = new byte[7 + WCNT * 2];
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    D[6] = (byte)(WCNT * 2);

                    int d = 0;
                    // Each four-digit group goes out low byte first, because Modbus packs the
                    // lowest coil into bit 0 of the first byte. The group 0100 (word 0x0100) is
                    // sent as 00 01 and sets only the ninth coil.
                    for (int i = 7; i < D.Length; i += 2)
                    {
                        string p = RDTs[3].Substring(d, 4);
                        D[i + 1] = Convert.ToByte(p.Substring(0, 2), 16);
                        D[i] = Convert.ToByte(p.Substring(2, 2), 16);
                        d += 4;
                    }
                    if (C.ComType[0].IndexOf("_MODBUS_TCP") == -1)
                    {
                        return MRTUTXD(MRTU, C, D);
                    }
                    else
                    {
                        return MRTU.TSEND(D);
                    }
                }
                else if (FUN == 0x10)
                {
                    //多个数据寄存器D写入
                    string[] rda = RDTs[2].Split(new char[] { '.' });
                    if (new MREG().IS7BIT(C.PlcNumber, "D"))
                    {
                        //如果是367的话，一个地址就是一个doouble
                        REGAD = Convert.ToUInt16(Convert.ToUInt16(rda[0]) / 2);
                    }
                    else
                    {
                        REGAD = Convert.ToUInt16(rda[0]);
                    }
                    // One register per four hex digits, with the same IS7BIT halving of the
                    // address as reads. SET-DT,D,100,00010002 writes 2 registers (byte count 4)
                    // holding 1 and 2.
                    REGC = (ushort)(RDTs[3].Length / 4);
                    D = new byte[7 + REGC * 2];
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    D[6] = (byte)(REGC * 2);

                    int d = 0;
                    // Register data keeps the digit order, high byte first, unlike the coil branch
                    // above.
                    for (int i = 7; i < D.Length; i += 2)
                    {
                        D[i] = Convert.ToByte(RDTs[3].Substring(d, 2), 16);
                        D[i + 1] = Convert.ToByte(RDTs[3].Substring(d + 2, 2), 16);
                        d += 4;
                    }
                    if (C.ComType[0].IndexOf("_MODBUS_TCP") == -1)
                    {
                        return MRTUTXD(MRTU, C, D);
                    }
                    else
                    {
                        return MRTU.TSEND(D);
                    }
                }
            }
            catch (Exception e)
            {
                // Parse and send errors are shown in a message box and not rethrown.
                MessageBox.Show(e.ToString() + "MCMD Byte[] TXD", "MODBUS地址格式错误！");
            }
            // Reached after a failure or an unmatched command: a command starting with G returns
            // Rnull, anything else Wnull.
            return System.Text.Encoding.Default.GetBytes(RDTs[0].Substring(0, 1) == "G" ? "Rnull" : "Wnull");


        }
        /// <summary>
        /// Builds the same frame as TXD for the same command, but returns it without a CRC and
        /// without sending it; MCOM.runwhile adds the CRC and does the write. Function choice,
        /// offset, IS7BIT halving and data encoding match TXD branch for branch.
        /// </summary>
        public byte[] TxdFormat(int PlcNumber, byte[] TxData)
        {
            string[] RDTs = System.Text.Encoding.Default.GetString(TxData).Split(new char[] { ',' });
            try
            {
                int OS = OFFSET(PlcNumber, RDTs[1]);

                int dn = RDTs.Length;
                byte[] D = new byte[6];
                byte FUN = 0x00;
                if (dn == 4 && RDTs[0] == "GET-DT" && RDTs[1] == "A")
                {
                    FUN = 0x04;
                }
                if (dn == 4 && RDTs[0] == "GET-DT" && RDTs[1] == "D")
                {
                    FUN = 0x03;
                }
                if (dn == 4 && RDTs[0] == "SET-BIT")
                {
                    if (RDTs[1] == "Y" || RDTs[1] == "M")
                    {
                        FUN = 0x05;//单独一位
                    }
                }
                if (dn == 4 && RDTs[0] == "GET-DT" && RDTs[1] == "X")
                {
                    if (COM.IS02MOD[PlcNumber])
                    {
                        FUN = 0x02;
                    }
                    else
                    {
                        FUN = 0x01;
                    }
                }
                if (dn == 4 && RDTs[0] == "GET-DT")
                {
                    if (RDTs[1] == "Y" || RDTs[1] == "M")
                    {
                        FUN = 0x01;
                    }
                }
                if (dn > 3 && RDTs[0] == "SET-DT" && RDTs[1] == "D")
                {
                    FUN = 0x10;
                }
                if (dn > 3 && RDTs[0] == "SET-DT")
                {
                    if (RDTs[1] == "Y" || RDTs[1] == "M")
                    {
                        FUN = 0x0F;
                    }
                }

                byte SN = 0x01;
                if (COM.SN[PlcNumber] > 1)
                {
                    SN = COM.SN[PlcNumber];
                }

                UInt16 REGAD = 0;
                UInt16 REGC = 0; //寄存器个数
                if (FUN == 0x01 || FUN == 0x02)
                {
                    REGAD = Convert.ToUInt16(RDTs[2].Split(new char[] { '.' })[0]);
                    REGC = Convert.ToUInt16(RDTs[3]); REGC *= 16;

                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    return D;
                }
                else if (FUN == 0x3 || FUN == 0x4)
                {
                    string[] rda = RDTs[2].Split(new char[] { '.' });
                    if (new MREG().IS7BIT(PlcNumber, "D"))
                    {
                        //如果是367的话，一个地址就是一个doouble
                        REGAD = Convert.ToUInt16(Convert.ToUInt16(rda[0]) / 2);
                    }
                    else
                    {
                        REGAD = Convert.ToUInt16(rda[0]);
                    }
                    REGC = Convert.ToUInt16(RDTs[3]);
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    return D;
                }
                else if (FUN == 0x05)
                {
                    REGAD = Convert.ToUInt16(RDTs[2].Split(new char[] { '.' })[0]);
                    int DATA = Convert.ToInt32(RDTs[3]);
                    D = new byte[6];
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = DATA == 1 ? (byte)0xFF : (byte)0x00;
                    D[5] = 0x00;
                    return D;
                }

                else if (FUN == 0x0F)
                {
                    //多个Y、M写入位
                    REGAD = Convert.ToUInt16(RDTs[2]);
                    REGC = (ushort)(RDTs[3].Length / 4);
                    ushort WCNT = REGC; REGC *= 16;

                    D = new byte[7 + WCNT * 2];
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    D[6] = (byte)(WCNT * 2);

                    int d = 0;
                    for (int i = 7; i < D.Length; i += 2)
                    {
                        string p = RDTs[3].Substring(d, 4);
                        D[i + 1] = Convert.ToByte(p.Substring(0, 2), 16);
                        D[i] = Convert.ToByte(p.Substring(2, 2), 16);
                        d += 4;
                    }
                    return D;
                }
                else if (FUN == 0x10)
                {
                    //多个数据寄存器D写入
                    string[] rda = RDTs[2].Split(new char[] { '.' });
                    if (new MREG().IS7BIT(PlcNumber, "D"))
                    {
                        //如果是367的话，一个地址就是一个doouble
                        REGAD = Convert.ToUInt16(Convert.ToUInt16(rda[0]) / 2);
                    }
                    else
                    {
                        REGAD = Convert.ToUInt16(rda[0]);
                    }
                    REGC = (ushort)(RDTs[3].Length / 4);
                    D = new byte[7 + REGC * 2];
                    D[0] = SN;
                    D[1] = FUN;
                    D[2] = (byte)((REGAD + OS) >> 8);
                    D[3] = (byte)((REGAD + OS) & 0xFF);
                    D[4] = (byte)((REGC) >> 8);
                    D[5] = (byte)((REGC) & 0xFF);
                    D[6] = (byte)(REGC * 2);

                    int d = 0;
                    for (int i = 7; i < D.Length; i += 2)
                    {
                        D[i] = Convert.ToByte(RDTs[3].Substring(d, 2), 16);
                        D[i + 1] = Convert.ToByte(RDTs[3].Substring(d + 2, 2), 16);
                        d += 4;
                    }
                    return D;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString() + "MCMD Byte[] TXD");
            }
            // MCOM.runwhile drops a request whose frame comes back as Rnull or Wnull, so nothing
            // is sent for it.
            return System.Text.Encoding.Default.GetBytes(RDTs[0].Substring(0, 1) == "G" ? "Rnull" : "Wnull");
        }
        /// <summary>
        /// Appends the CRC with MRTU.CRC16 and writes the whole frame to C's serial port; on
        /// success it returns the text COM_SEND_OK.
        /// </summary>
        public byte[] MRTUTXD(ALL_MODBUS MRTU, COM C, byte[] TD)
        {
            byte[] TDC = MRTU.CRC16(TD);
            if (C.PortIsOpen)
            {
                try
                {
                    C.serialPort.Write(TDC, 0, TDC.Length);
                    return System.Text.Encoding.Default.GetBytes("COM_SEND_OK");
                }
                catch (Exception e)
                {
                    // After one failed write, the port stays marked closed and later frames are
                    // not sent.
                    C.PortIsOpen = false;
                }
            }
            // A closed port or a failed write returns null: nothing was sent.
            return null;
        }

        /// <summary>
        /// Carries out one operator action on an address, chosen by MOD. 瞬动, 置位, 复位 and 反转 act on a
        /// single bit. 字加, 字减, 双字加 and 双字减 queue a read R and a write W holding ???? placeholders,
        /// with S naming the change. 字写入, 双字写入, 多字写入 and 字符串写入 write values from VSTR through REG.
        /// 无效 queues nothing.
        /// </summary>
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                // Addresses under two characters, including an empty one, are ignored.
                if (ADDR.Length < 2)
                {
                    return;
                }
                string W = "";
                string R = "";
                string S = "";

                // UNIFY gives the area letter in AD[0] and the address in AD[1]; a null result
                // means nothing is queued.
                string[] AD = new MARP().UNIFY(pid, ADDR);
                if (AD == null)
                {
                    return;
                }
                string[] ADD = AD[1].Split(new char[] { '.' });
                // In the bit modes, a D address is handled as a bit only when it has a dot. A D
                // address without a dot falls through to the shared mode blocks further down.
                if (MOD == "瞬动" || MOD == "置位" || MOD == "复位" || MOD == "反转")
                {
                    //D Y M
                    if (AD[0] == "D" && ADD.Length == 2)
                    {
                        //D
                        W = "SET-DT," + AD[0] + "," + AD[1] + ",????";
                        R = "GET-DT," + AD[0] + "," + ADD[0] + ",1";

                        // The bit after the dot, in hex as UNIFY gives it, selects the bit inside
                        // the D word. W keeps "????" for DCON to fill in once the word has been
                        // read back through R.
                        string ss = ADD[1];
                        // 瞬动 queues two requests, one setting the bit and one clearing it, each
                        // with the same word read R.
                        if (MOD == "瞬动")
                        {
                            DCON.SLADD(pid, W, "DPT" + ss + "-1", R, "");
                            DCON.SLADD(pid, W, "DPT" + ss + "-0", R, "");
                        }
                        if (MOD == "置位")
                        {
                            S = "DPT" + ss + "-1";
                            DCON.SLADD(pid, W, S, R, "");
                        }
                        if (MOD == "复位")
                        {
                            S = "DPT" + ss + "-0";
                            DCON.SLADD(pid, W, S, R, "");
                        }
                        if (MOD == "反转")
                        {
                            S = "DPT" + ss + "-X";
                            DCON.SLADD(pid, W, S, R, "");
                        }
                        return;
                    }
                    else if (AD[0] == "U")
                    {
                        //U
                        if (MOD == "瞬动")
                        {
                            // U addresses stay in REG and no device request is made; 瞬动 sets the
                            // bit and clears it again at once.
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
                            // 反转 reads the bit from REG and writes its inverse: 0 becomes 1, and
                            // any nonzero value becomes 0.
                            REG.SET_BIT(pid, ADDR, REG.GET_BIT(pid, ADDR) == 0 ? (ushort)1 : (ushort)0);
                        }
                        return;
                    }
                    else if (AD[0] == "Y" || AD[0] == "M")
                    {
                        //YM
                        W = "SET-BIT," + AD[0] + "," + AD[1];
                        // R reads one word at the same address. Only 反转 keeps it; the other modes
                        // below clear it.
                        R = "GET-DT," + AD[0] + "," + AD[1] + ",1";
                    }
                    // Reached for every area except a dotted D address and U, but W and R are
                    // filled above only for Y and M. 瞬动 queues a write of 1 and then of 0, with no
                    // read.
                    if (MOD == "瞬动")
                    {
                        R = "";
                        S = "PT";
                        DCON.SLADD(pid, W + ",1", S, R, "");
                        DCON.SLADD(pid, W + ",0", S, R, "");
                    }
                    if (MOD == "置位")
                    {
                        W += ",1";
                        R = "";
                        S = "PT";
                        DCON.SLADD(pid, W, S, R, "");
                        // 置位 and 复位 also set the bit in REG at once, without waiting for the
                        // device; 瞬动 leaves REG unchanged.
                        REG.SET_BIT(pid, ADDR, 1);
                    }
                    if (MOD == "复位")
                    {
                        W += ",0";
                        R = "";
                        S = "PT";
                        DCON.SLADD(pid, W, S, R, "");
                        REG.SET_BIT(pid, ADDR, 0);
                    }
                    if (MOD == "反转")
                    {
                        // 反转 leaves the value as ? and keeps the read R, with S set to BF, so DCON
                        // receives both the read and the write.
                        W += ",?";
                        S = "BF";
                        DCON.SLADD(pid, W, S, R, "");
                    }
                }
                else
                {
                    if (AD[0] == "D" || AD[0] == "Y" || AD[0] == "M")
                    {
                        // 字加 and 字减 read one word and queue a four-digit ???? write, while 双字加 and
                        // 双字减 read two words and queue eight digits. Any bit part after the dot is
                        // dropped from the address. S holds D+, D-, DD+ or DD-, and VSTR goes
                        // along with them when they are queued at the end.
                        if (MOD == "字加" || MOD == "字减")
                        {
                            W = "SET-DT," + AD[0] + "," + ADD[0] + ",????";
                            R = "GET-DT," + AD[0] + "," + ADD[0] + ",1";
                            S = MOD == "字加" ? "D+" : "D-";
                        }
                        else if (MOD == "双字加" || MOD == "双字减")
                        {
                            W = "SET-DT," + AD[0] + "," + ADD[0] + ",????????";
                            R = "GET-DT," + AD[0] + "," + ADD[0] + ",2";
                            S = MOD == "双字加" ? "DD+" : "DD-";
                        }
                    }

                    if (MOD == "字写入")
                    {
                        // Convert.ToInt32 accepts negative input. The value is cast to unsigned
                        // and cut to 16 bits, so -1 sends 0xFFFF and 70000 sends 0x1170.
                        UInt32 DV = (UInt32)Convert.ToInt32(VSTR);
                        REG.SEND_WDs(pid, ADDR, new ushort[] { (ushort)(DV & 0xFFFF) });
                    }
                    if (MOD == "双字写入")
                    {
                        // 双字写入 parses VSTR as an unsigned 32-bit number, so a negative value
                        // throws and is only logged.
                        REG.SEND_DWord(pid, ADDR, Convert.ToUInt32(VSTR));
                    }
                    if (MOD == "多字写入")
                    {
                        // 多字写入 expects decimal words separated by commas, such as 1,2,300; each
                        // must fit in 0 to 65535.
                        string[] vals = VSTR.Split(new char[] { ',' });
                        ushort[] vst = new ushort[vals.Length];
                        for (int i = 0; i < vals.Length; i++)
                        {
                            vst[i] = Convert.ToUInt16(vals[i]);
                        }
                        REG.SEND_WDs(pid, ADDR, vst);
                    }
                    if (MOD == "字符串写入")
                    {
                        byte[] vals = System.Text.Encoding.Default.GetBytes(VSTR);
                        // 字符串写入 packs the bytes of VSTR, in the default encoding, two per word
                        // with the first byte low: AB gives one word, 0x4241. With an odd length,
                        // the high byte of the last word stays 0.
                        ushort[] vst = new ushort[vals.Length / 2 + vals.Length % 2];
                        for (int i = 0; i < vals.Length; i++)
                        {
                            if (i % 2 == 0)
                            {
                                vst[i / 2] = Convert.ToUInt16(vals[i]);
                            }
                            else
                            {
                                vst[i / 2] += Convert.ToUInt16(vals[i] << 8);
                            }
                        }
                        REG.SEND_WDs(pid, ADDR, vst);
                    }
                    // Every mode that is neither 无效 nor one of the four write modes is queued
                    // here, with VSTR as the fifth argument of DCON.SLADD.
                    if (MOD != "无效" && MOD != "字写入" && MOD != "双字写入" && MOD != "多字写入" && MOD != "字符串写入")
                    {
                        DCON.SLADD(pid, W, S, R, VSTR);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a bad number in VSTR, is logged with the method name and
                // swallowed.
                new PClass().WErrTxt("MCMD Send_Control");
            }
        }
        /// <summary>
        /// Queues a single-bit write in which any nonzero VAL writes 1. Y and M use one SET-BIT
        /// request. D takes the bit from the part of AD[1] after the dot, so a D address without a
        /// dot throws and is only logged. Other areas, and a null UNIFY result, queue nothing.
        /// </summary>
        public void SEND_WBit(int pid, string ADDR, UInt16 VAL)
        {
            try
            {
                string[] AD = new MARP().UNIFY(pid, ADDR);
                if (AD != null)
                {
                    if (AD[0] == "Y" || AD[0] == "M" || AD[0] == "D")
                    {
                        string s = VAL == 0 ? "0" : "1";
                        string W = "SET-BIT," + AD[0] + "," + AD[1] + "," + s;
                        string[] ADD = AD[1].Split(new char[] { '.' });
                        // TXD has no single-bit write for D: the word is read, the bit (hex)
                        // changed and the word written back, as Send_Control does.
                        if (AD[0] == "D")
                            DCON.SLADD(pid, "SET-DT,D," + AD[1] + ",????", "DPT" + ADD[1] + "-" + s, "GET-DT,D," + ADD[0] + ",1", "");
                        else
                            DCON.SLADD(pid, W, "PT", "", "");
                    }
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("ANY_PLC_16BIT SEND_WBit");
            }
        }
        static object LockSEND_DWord = new object();
        /// <summary>
        /// Splits a 64-bit value into four words for SEND_WDs. When COM.IS_DW_MAXEND is set and the
        /// address starts with D, the most significant word goes first, otherwise the least:
        /// 0x0001000200030004 gives [1, 2, 3, 4] or [4, 3, 2, 1]. The D check looks at the raw
        /// ADDR, before UNIFY.
        /// </summary>
        public static void SEND_LWord(int pid, string ADDR, UInt64 VAL)
        {
            bool ISD = ADDR.Substring(0, 1) == "D";
            if (COM.IS_DW_MAXEND[pid] && ISD)
            {
                new MCMD().SEND_WDs(pid, ADDR, new ushort[] { (ushort)(VAL >> 48), (ushort)(VAL >> 32), (ushort)(VAL >> 16), (ushort)(VAL) });
            }
            else
            {
                new MCMD().SEND_WDs(pid, ADDR, new ushort[] { (ushort)(VAL), (ushort)(VAL >> 16), (ushort)(VAL >> 32), (ushort)(VAL >> 48) });
            }
        }
        /// <summary>
        /// The same word order rule for 32 bits: 0x12345678 gives [0x1234, 0x5678] when
        /// IS_DW_MAXEND is set for a D address, and [0x5678, 0x1234] otherwise.
        /// </summary>
        public static void SEND_DWord(int pid, string ADDR, UInt32 VAL)
        {
            bool ISD = ADDR.Substring(0, 1) == "D";
            if (COM.IS_DW_MAXEND[pid] && ISD)
            {
                new MCMD().SEND_WDs(pid, ADDR, new ushort[] { (ushort)(VAL >> 16), (ushort)(VAL) });
            }
            else
            {
                new MCMD().SEND_WDs(pid, ADDR, new ushort[] { (ushort)(VAL), (ushort)(VAL >> 16) });
            }
        }
        /// <summary>
        /// Writes words from a start address in blocks of up to 16, each through SEND_SET_WD. Full
        /// blocks go out while more than 16 words remain, and the rest (1 to 16 words) follows as
        /// one last block. So 40 words give blocks of 16, 16 and 8, 16 or 32 words give one or two
        /// full blocks, and an empty array sends nothing.
        /// </summary>
        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                string[] AD = new MARP().UNIFY(pid, ADDR);
                if (AD != null)
                {
                    int LNG = VAL.Length;
                    int CHK_W = 0;
                    int REG_MULT = 0;
                    // The start number is the part of AD[1] before any dot; each block address is
                    // rebuilt as the area letter followed by a number.
                    UInt16 ST = System.Convert.ToUInt16(AD[1].Split('.')[0]);
                    for (int s = 0; s < LNG - 16; s += 16)
                    {
                        UInt16[] DAT = new UInt16[16];
                        for (int d = 0; d < 16; d++)
                        {
                            DAT[d] = VAL[s + d];
                        }
                        if (AD[0] != "D")
                        {
                            REG_MULT = s * 16;
                        }
                        else
                        {
                            // For areas other than D, each word moves the address on by 16 bit
                            // addresses. For D, each word moves it on by one, or by two when this
                            // PLC's second COM.MBNAME entry ends in 7. From D100, 40 words go to
                            // D100, D116 and D132, or to D100, D132 and D164; from M0 they go to
                            // M0, M256 and M512.
                            if (COM.MBNAME[pid, 1].Substring(COM.MBNAME[pid, 1].Length - 1, 1).Equals("7"))
                            {
                                REG_MULT = s * 2;
                            }
                            else
                            {
                                REG_MULT = s;
                            }
                        }
                        SEND_SET_WD(pid, AD[0] + (ST + REG_MULT).ToString(), DAT);
                        CHK_W = s + 16;
                    }
                    if (CHK_W < LNG)
                    {
                        UInt16[] DAT = new UInt16[LNG - CHK_W];
                        for (int d = 0; d < (LNG - CHK_W); d++)
                        {
                            DAT[d] = VAL[CHK_W + d];
                        }
                        if (AD[0] != "D")
                        {
                            REG_MULT = CHK_W * 16;
                        }
                        else
                        {
                            if (COM.MBNAME[pid, 1].Substring(COM.MBNAME[pid, 1].Length - 1, 1).Equals("7"))
                            {
                                REG_MULT = CHK_W * 2;
                            }
                            else
                            {
                                REG_MULT = CHK_W;
                            }
                        }
                        SEND_SET_WD(pid, AD[0] + (ST + REG_MULT).ToString(), DAT);
                    }
                }

            }
            catch (Exception e)
            {
                new PClass().WErrTxt("ANY_PLC_16BIT SEND_WDs");
            }
        }
        void SEND_SET_WD(int pid, string ADDR, UInt16[] VAL)
        {
            try
            {
                // The words are stored in REG before anything is queued, so REG already holds them
                // while the device write waits; this happens even for an empty array.
                REG.SET_WORDs(pid, ADDR, VAL);
                if (VAL.Length == 0)
                {
                    return;
                }
                string W = "";
                string s = "";
                string CMD = ADDR.Substring(0, 1);
                if (CMD == "Y" || CMD == "M" || CMD == "D")
                {
                    // Only Y, M and D go to the device, as SET-DT, the area, the address padded to
                    // four digits and the hex data. D12 with [1, 0x1234] becomes
                    // SET-DT,D,0012,00011234. Other areas are kept in REG only.
                    W = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + ",";
                    for (int i = 0; i < VAL.Length; i++)
                    {
                        s = VAL[i].ToString("x").PadLeft(4, '0').ToUpper();
                        // For Y and M with COM.IS_DB_MAXEND set, the two bytes of each word swap
                        // in the text, so 1234 becomes 3412. The coil branch of TXD and TxdFormat
                        // swaps each group again, so the word's high byte goes out first instead
                        // of its low byte.
                        if (CMD != "D" && COM.IS_DB_MAXEND[pid])
                        {
                            s = s.Substring(2, 2) + s.Substring(0, 2);
                        }
                        W += s;
                    }
                    // The write is queued with S set to WDTs and no read.
                    DCON.SLADD(pid, W, "WDTs", "", "");
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("ANY_PLC_16BIT SIEMENS SEND_SET_WD");
            }
        }
        /// <summary>
        /// Splits a read into requests of at most 16 words. Each block starts 16 words on, in the
        /// address steps that RXD_Hand stores: D0, D16, D32, or M0, M256, M512 in bits.
        /// </summary>
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {
                string[] AD = new MARP().UNIFY(pid, ADDR);
                if (AD != null)
                {
                    if (AD[0] == "X" || AD[0] == "Y" || AD[0] == "M" || AD[0] == "D" || AD[0] == "A")
                    {
                        int CHK_W = 0;
                        int ST = Convert.ToInt32(AD[1].Split('.')[0]);
                        // MT is the address step per word: 16 for X, Y and M, and for D and A 1,
                        // or 2 when MREG.IS7BIT holds for D. TXD halves such an address again, so
                        // D100 and D132 reach registers 50 and 66, 16 registers apart.
                        int MT = AD[0] == "D" || AD[0] == "A" ? (new MREG().IS7BIT(pid, "D") ? 2 : 1) : 16;
                        for (int s = 0; s < len - 16; s += 16)
                        {
                            if (AD[0] == "D")
                            {
                                if (COM.DBNAME[pid, 1].Substring(COM.DBNAME[pid, 1].Length - 1, 1).Equals("7"))
                                {
                                    //如果是367的话，一个地址就是一个doouble
                                }
                            }
                            // As in SEND_WDs, full 16-word blocks go out while more than 16 words
                            // remain, and the rest follows in one request. D100 with len 40 gives
                            // D100 for 16 words, D116 for 16 and D132 for 8; a len of 0 or less
                            // sends nothing.
                            SEND_SET_RD(pid, AD[0] + (ST + s * MT).ToString(), 16);
                            CHK_W = s + 16;
                        }
                        if (AD[0] == "D")
                        {
                            if (COM.DBNAME[pid, 1].Substring(COM.DBNAME[pid, 1].Length - 1, 1).Equals("7"))
                            {
                                //如果是367的话，一个地址就是一个doouble
                            }
                        }
                        if (CHK_W < len)
                        {
                            SEND_SET_RD(pid, AD[0] + (ST + CHK_W * MT).ToString(), len - CHK_W);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("SIEMENS SEND_RDs");
            }
        }
        void SEND_SET_RD(int pid, string ADDR, int VAL)
        {
            try
            {
                // A count below 1 is raised to 1, so at least one word is read.
                if (VAL < 1)
                {
                    VAL = 1;
                }
                string R = "";
                string s = ADDR.Substring(0, 1);
                // Only addresses starting with X, Y, M, D or A are queued. Any other prefix
                // produces no request.
                if (s == "X" || s == "Y" || s == "M" || s == "D" || s == "A")
                {
                    // ADDR must be the area letter followed directly by the number, so D116 with
                    // 16 gives GET-DT,D,116,16. The read is queued with no write and S set to
                    // RDTs, the tag RXD_Hand handles.
                    R = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + "," + VAL.ToString();
                    DCON.SLADD(pid, "", "RDTs", R, "");
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("SIEMENS SEND_SET_RD");
            }
        }
        /// <summary>
        /// Stores the words of a read reply in MREG. R is the GET-DT command that was sent. Only
        /// replies tagged RDTs are handled; anything else, or a failed parse, leaves MREG
        /// unchanged.
        /// </summary>
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            try
            {
                int REGAD = 0;
                string TXT = "";
                string CONV = "";
                if (C == "RDTs")
                {
                    string[] R_T = R.Split(new char[] { ',' });
                    if (R_T[0] == "GET-DT")
                    {
                        int MT = 16;
                        if (R_T[1] == "D" || R_T[1] == "A")
                        {
                            MT = new MREG().IS7BIT(pid, "D") ? 2 : 1;
                        }
                        // The first six and last three characters of Txt are dropped, and the rest
                        // is read as four hex digits per word. A remainder that is not a multiple
                        // of four throws in the last Substring and ends in the catch.
                        TXT = Txt.Substring(6, Txt.Length - 9);
                        // Word i is stored at REGAD + i*MT, where REGAD is the address from the
                        // command. The words of an M read from M0 therefore land at M0, M16, M32
                        // and so on.
                        REGAD = Convert.ToInt32(R_T[2]);

                        for (int i = 0; i * 4 < TXT.Length; i++)
                        {
                            CONV = TXT.Substring(i * 4, 4);
                            if (R_T[1] == "D" || R_T[1] == "A")
                            {
                                // D and A words keep the digit order, high byte first. The data
                                // 00010002 for GET-DT,D,100,2 stores 1 at D100 and 2 at D101, or
                                // at D102 when IS7BIT holds.
                                new MREG().SET_MWd(pid, R_T[1], (REGAD + i * MT).ToString(), Convert.ToUInt16(CONV.Substring(0, 2) + CONV.Substring(2, 2), 16));//2017.01.26
                            }
                            else
                            {
                                // X, Y and M words swap their two byte pairs, so 3412 is stored as
                                // 0x1234, matching the low-byte-first coil packing.
                                new MREG().SET_MWd(pid, R_T[1], (REGAD + i * MT).ToString(), Convert.ToUInt16(CONV.Substring(2, 2) + CONV.Substring(0, 2), 16));//2017.01.26
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("SIEMENS RXD_Hand");
            }
        }
    }
}
