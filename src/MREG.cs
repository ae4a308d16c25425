/*
 * Reads and writes device values per pid in REG's register tables, addressed by strings that
 * MARP.UNIFY resolves into an area code and an offset. X, Y and M are bit areas whose offset is a
 * bit number. D and A are word areas whose offset is a register index, and the bit methods also
 * accept a '.' and a hex bit number after it. Word reads and writes go through GETMWd and SET_MWd.
 * The double word, quad word, array and string methods compose them, stepping 16 bits for bit
 * areas and 1 or 2 registers for D and A. IS7BIT picks the layout per area, and the COM flags
 * IS_DW_MAXEND and IS_DB_MAXEND set word and byte order.
 */
using System;
using System.Text;

namespace GARSATEC
{
    public class MREG
    {
        /// <summary>
        /// Reads up to len bytes packed two per word, taking even bytes from the low half and odd
        /// bytes from the high half. Byte n comes from the word at ad + (n / 2) * typelen. The
        /// string ends before the first zero byte: bytes 'A','B',0,'C' give i = 2 and "AB".
        /// Decoding uses Encoding.Default, as SET_String does for encoding. An unresolved address
        /// or unparsable offset gives "".
        /// </summary>
        public string GET_String(int pid, string ADDR,int len, string TYPE)
        {
                try{
                bool isEnd = false;
                string[] Caddr = new MARP().UNIFY(pid, ADDR);
                if(Caddr != null)
                {
                    string[] sad = Caddr[1].Split('.');
                    ushort val=0;
                    byte[] Ary = new byte[len];
                    int i = 0;
                    if(ushort.TryParse(sad[0], out ushort ad))
                    {
                        int typelen = 16;
                        // For D and A the stride follows the D setting of IS7BIT, even for A: 2
                        // registers per word when each holds one byte, else 1. Bit areas step 16
                        // bit numbers per word.
                        if (Caddr[0] == "D"|| Caddr[0] == "A") typelen = new MREG().IS7BIT(pid, "D") ? 2 : 1;
                        for (int n = 0; n < len; n++)
                        {
                            val = GET_MWd(pid, Caddr[0],(ad  + n / 2* typelen).ToString());
                            Ary[n] = n %2 == 0?(byte)val: (byte)(val >> 8);
                            if( Ary[n]==0) isEnd = true;
                            if (!isEnd) i = n + 1;
                        }
                    }
                    byte[] retAry = new byte[i];
                    Array.Copy(Ary, 0, retAry, 0, i);
                    return i>0?Encoding.Default.GetString(retAry):"";
                }
                }
            catch (Exception e) { new PClass().WErrTxt("MREG.GET_String:PLC" + pid + "=" + ADDR); }
            return "";
        }
        /// <summary>
        /// Builds 64 bits from two double words read by GET_2MWd. For D and A the second pair
        /// starts 2 registers later, or 4 when IS7BIT holds for that area. For bit areas it starts
        /// 32 bits later, and the first pair is always low. With IS_DW_MAXEND on a word area, words
        /// 1, 2, 3, 4 in address order give 0x0001000200030004, matching what SET_4Wd writes.
        /// Failures give 0.
        /// </summary>
        public ulong GET_4Wd(int pid, string ADDR)
        {
            try
            { 
                string[] Caddr = new MARP().UNIFY(pid, ADDR);
                if (Caddr != null)
                {
                    string[] sad = Caddr[1].Split('.');
                    if(int.TryParse(sad[0], out int ad))
                    {
                        if (Caddr[0] == "D" || Caddr[0] == "A")
                        {
                            int len = new MREG().IS7BIT(pid,  Caddr[0])? 4:2;
                            ulong valL = Convert.ToUInt64(GET_2MWd(pid, Caddr[0], Caddr[1]));
                            ulong valH = Convert.ToUInt64(GET_2MWd(pid, Caddr[0], (ad + len).ToString()));
                            if (COM.IS_DW_MAXEND[pid]) return (valL << 32) + valH;
                            else return valL + (valH << 32);
                        }
                        else
                        {
                            return  Convert.ToUInt64(GET_2MWd(pid, Caddr[0], Caddr[1])) + (Convert.ToUInt64(GET_2MWd(pid, Caddr[0], (ad + 32).ToString())) << 32);
                        }
                    }
                }
            }catch(Exception e) { new PClass().WErrTxt("MREG.GET_4Wd:PLC" + pid + "=" + ADDR); }
            return 0;
        }
        /// <summary>
        /// Reads LEN double words into a zero-filled array of length LEN. The stride is 4 or 2
        /// registers for D and A, by that area's IS7BIT setting, and 32 bits for bit areas. Reads
        /// that fail inside GET_2MWd leave 0 in their slot.
        /// </summary>
        public uint[] GET_DWORDs(int pid, string ADDR,int LEN)
        {
            uint[] vs = new uint[LEN];
            try
            {
                string[] Caddr = new MARP().UNIFY(pid, ADDR);
                if (Caddr != null)
                {
                    string[] sad = Caddr[1].Split('.');
                    if (int.TryParse(sad[0], out int ad))
                    {
                        if (Caddr[0] == "D" || Caddr[0] == "A")
                        {
                            int len = new MREG().IS7BIT(pid, Caddr[0]) ? 4 : 2;
                            for(int i=0;i< LEN; i++)
                                vs[i] = GET_2MWd(pid, Caddr[0],  (ad + i* len).ToString());
                            return vs;
                        }
                        else
                        {
                            for (int i = 0; i < LEN; i++)
                                vs[i] = GET_2MWd(pid, Caddr[0], (ad + i * 32).ToString());
                            return vs;
                        }
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("MREG.GET_DWORDs:PLC" + pid + "=" + ADDR); }
            return vs;
        }
        /// <summary>
        /// Reads LEN words through GET_MWd, so the IS_DB_MAXEND byte swap applies to bit areas. The
        /// stride is 16 bits for bit areas, and 1 or 2 registers for D and A by the D setting. An
        /// unresolved address returns the zero-filled array.
        /// </summary>
        public ushort[] GET_WORDs(int pid, string ADDR, int LEN)
        {
            ushort[] vs = new ushort[LEN];
            try
            {
                string[] Caddr = new MARP().UNIFY(pid, ADDR);
                if (Caddr != null)
                {
                    string[] sad = Caddr[1].Split('.');
                    if (int.TryParse(sad[0], out int ad))
                    {
                        int tlen = 16;
                        if (Caddr[0] == "D" || Caddr[0] == "A") tlen = new MREG().IS7BIT(pid, "D") ? 2 : 1;
                        for (int i = 0; i < LEN; i++)
                            vs[i] = GET_MWd(pid, Caddr[0], (ad + i * tlen).ToString());
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("MREG.GET_WORDs:PLC" + pid + "=" + ADDR); }
            return vs;
        }
        public uint GET_2Wd(int pid, string ADDR)
        {
            string[] Caddr = new MARP().UNIFY(pid, ADDR);
            if (Caddr != null) return GET_2MWd(pid, Caddr[0], Caddr[1]);
            else return 0;
        }
        /// <summary>
        /// ADDR is an already resolved offset; only the part before any '.' is parsed. The second
        /// word is read one stride later. With IS_DW_MAXEND on a word area the first word is the
        /// high half: words 0x0001 then 0x0002 give 0x00010002, and otherwise 0x00020001. Bit areas
        /// always put the first word low.
        /// </summary>
        public uint GET_2MWd(int pid, string CMD, string ADDR)
        {
            try
            {
                if (int.TryParse(ADDR.Split('.')[0], out int iad))
                {
                    int len = 16;
                    bool isWordArea = CMD == "D" || CMD == "A";
                    if (isWordArea) len = new MREG().IS7BIT(pid, "D") ? 2 : 1;
                    uint val1 = Convert.ToUInt32(GET_MWd(pid, CMD, ADDR));
                    uint val2 = Convert.ToUInt32(GET_MWd(pid, CMD, (iad + len).ToString()));
                    if (COM.IS_DW_MAXEND[pid]&& isWordArea) return (val1 << 16) + val2;
                    return val1 + (val2 << 16);
                }
            }
            catch (Exception e) { new PClass().WErrTxt("MREG.GET_2Wd:PLC" + pid + "=" + ADDR); }
            return 0;
        }
        public ushort GET_Wd(int pid, string ADDR)
        {
            string[] Caddr = new MARP().UNIFY(pid, ADDR);
            if (Caddr != null) return GET_MWd(pid, Caddr[0], Caddr[1]);
            else return 0;
        }
        /// <summary>
        /// For bit areas only, IS_DB_MAXEND swaps the two bytes: 0x1234 becomes 0x3412. The shifts
        /// run on an int, giving 0x123412, and the cast keeps the low 16 bits.
        /// </summary>
        public ushort GET_MWd(int pid, string CMD, string ADDR)
        {
            ushort val = GETMWd(pid, CMD, ADDR);
            if (COM.IS_DB_MAXEND[pid]&& CMD != "D" && CMD != "A") val = (ushort)((val << 8) + (val >> 8));
            return val;
        }
        /// <summary>
        /// Returns the raw 16-bit word at an area and resolved offset. It returns 0 when the offset
        /// does not parse, the area is unknown or a read throws. D and A parse the part before any
        /// '.', while bit areas need a plain integer.
        /// </summary>
        public ushort GETMWd(int pid, string CMD, string ADDR)
        {
            try
            {
                if (CMD == "D" || CMD == "A")
                {
                    if (int.TryParse(ADDR.Split('.')[0], out int iad))
                    {
                        // When IS7BIT holds, each D or A register carries one byte and the word is
                        // assembled high byte first. Registers holding 0x12 and 0x34 at iad and
                        // iad + 1 give 0x1234.
                        if (new MREG().IS7BIT(pid, CMD))
                        {
                            if (CMD == "D") return (ushort)((REG.GD(pid, iad) << 8) + REG.GD(pid, iad + 1));
                            else return (ushort)((REG.GA(pid, iad) << 8) + REG.GA(pid, iad + 1));
                        }
                        else
                        {
                            if (CMD == "D") return REG.GD(pid, iad);
                            else return REG.GA(pid, iad);
                        }
                    }
                }
                else
                {
                    if (int.TryParse(ADDR, out int iad))
                    {
                        if (new MREG().IS7BIT(pid, CMD))
                        {
                            // The bit number is split into 8-bit groups and folded back into a
                            // 16-bit word and bit index. For non-negative iad this gives the same
                            // result as iad / 16 and iad % 16: 13 gives word 0, bit 13, and 25
                            // gives word 1, bit 9.
                            int word = iad / 8, ndx = iad % 8;
                            int ins = word % 2 == 1 ? 1 : 0;
                            word = word / 2;
                            if (ins == 1) ndx += 8;
                            if (CMD == "X") return (ushort)(((ndx == 0 ? 0 : REG.GX(pid, word + 1) << 16)
                                        + REG.GX(pid, word)) >> (ndx)&0xFFFF);
                            if (CMD == "Y") return (ushort)(((ndx == 0 ? 0 : REG.GY(pid, word + 1) << 16)
                                        + REG.GY(pid, word)) >> (ndx) & 0xFFFF);
                            if (CMD == "M") return (ushort)(((ndx == 0 ? 0 : REG.GR(pid, word + 1) << 16)
                                    + REG.GR(pid, word)) >> (ndx) & 0xFFFF);
                        }
                        else
                        {
                            // A word may start mid-word, so two stored words are joined into 32
                            // bits and shifted. iad 20 gives word 1, bit 4, and returns bits 4 to
                            // 15 of word 1 with bits 0 to 3 of word 2 above them. When the bit
                            // index is 0 the next word is not read.
                            int word = iad / 16, ndx = iad % 16;
                            if (CMD == "X") return (ushort)(((ndx == 0 ? 0 : REG.GX(pid, word + 1) << 16)
                                       + REG.GX(pid, word)) >> (ndx) & 0xFFFF);
                            if (CMD == "Y") return (ushort)(((ndx == 0 ? 0 : REG.GY(pid, word + 1) << 16)
                                       + REG.GY(pid, word)) >> (ndx) & 0xFFFF);
                            if (CMD == "M") return (ushort)(((ndx == 0 ? 0 : REG.GR(pid, word + 1) << 16)
                                       + REG.GR(pid, word)) >> (ndx) & 0xFFFF);
                        }
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("GET_Wd:" + ADDR); }
            return 0;
        }
        /// <summary>
        /// Returns 0 or 1, using the same word and bit split as GETMWd for bit areas. D and A need
        /// a '.' suffix that passes Is16Hex, read as a hex bit number inside register iad, so
        /// suffix A selects bit 10. Without the suffix no branch matches and the result is 0.
        /// </summary>
        public ushort GET_Bit(int pid, string ADDR)
        {
            try
            {
                string[] Caddr = new MARP().UNIFY(pid, ADDR);
                if (Caddr != null)
                {
                    string[] STR = Caddr[1].Split('.');
                    if (int.TryParse(STR[0], out int iad))
                    {
                        if (new MREG().IS7BIT(pid, Caddr[0]))
                        {
                            int ndx = iad % 8;
                            int  word= iad / 8;
                            int ins = word % 2 == 1 ? 1 : 0;
                            word = word / 2;
                            if (ins == 1) ndx += 8;
                            if ((Caddr[0] == "D"|| Caddr[0] == "A")&& STR.Length == 2&&new MARP().Is16Hex(STR[1]))
                            {
                                ndx = Convert.ToByte(STR[1], 16);
                                return (ushort)(Caddr[0] == "D" ? (REG.GD(pid, iad) >> (ndx)) & 1 : (REG.GA(pid, iad) >> (ndx)) & 1);
                            }
                            if (Caddr[0] == "X") return (ushort)((REG.GX(pid, word) >> ndx) & 1);
                            if (Caddr[0] == "Y") return (ushort)((REG.GY(pid, word) >> ndx) & 1);
                            if (Caddr[0] == "M") return (ushort)((REG.GR(pid, word) >> ndx) & 1);
                        }
                        else
                        {
                            int ndx = iad % 16, word= iad / 16;
                            if ((Caddr[0] == "D"|| Caddr[0] == "A") && STR.Length == 2 && new MARP().Is16Hex(STR[1]))
                            {
                                ndx = Convert.ToByte(STR[1], 16);
                                return (ushort)(Caddr[0] == "D" ? (REG.GD(pid, iad) >> (ndx)) & 1 : (REG.GA(pid, iad) >> (ndx)) & 1);
                            }
                            if (Caddr[0] == "X") return ( ushort)((REG.GX(pid, word) >> ndx) & 1);
                            if (Caddr[0] == "Y") return (ushort)((REG.GY(pid, word) >> ndx) & 1);
                            if (Caddr[0] == "M") return (ushort)((REG.GR(pid, word) >> ndx) & 1);
                        }
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt(PControl.PNA[pid]+":GET_Bit=" + ADDR+";"); }
            return 0;
        }

        /// <summary>
        /// Appends a '\0' terminator, encodes with Encoding.Default and packs the bytes two per
        /// word, low byte first. "ABC" becomes bytes 41 42 43 00 and words 0x4241, 0x0043. An odd
        /// byte count rounds up, leaving the last high byte 0. Words are written through SET_MWd at
        /// the stride GET_String reads with.
        /// </summary>
        public void SET_String(int pid, string ADDR,string STR)
        {
            try
            {
                string[] Caddr = new MARP().UNIFY(pid, ADDR);
                if (Caddr != null)
                {
                    string[] sad = Caddr[1].Split('.');
                    if (int.TryParse(sad[0], out int ad))
                    {
                        STR += '\0';
                        byte[] Bary = Encoding.Default.GetBytes(STR);
                        ushort[] toAry = new ushort[Bary.Length / 2 + Bary.Length%2];
                        for (int n = 0; n < Bary.Length; n++)
                        {
                            if (n % 2 == 0) toAry[n / 2] =Convert.ToUInt16(Bary[n]);
                            else toAry[n / 2] += (ushort)(Convert.ToUInt16(Bary[n]) << 8);    
                        }
                        int typelen = 16;
                        if (Caddr[0] == "D"|| Caddr[0] == "A") typelen = new MREG().IS7BIT(pid, "D") ? 2 : 1;
                        for (int i = 0; i < toAry.Length; i++)
                        {
                            SET_MWd(pid, Caddr[0], (ad  +i * typelen).ToString(), toAry[i]);
                        }
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("SET_String"); }
        }
        /// <summary>
        /// Splits VAL into four 16-bit words and writes them in address order through SET_MWds.
        /// With IS_DW_MAXEND on a word area the highest word goes first, so 0x0001000200030004 is
        /// written as 1, 2, 3, 4; otherwise it is written as 4, 3, 2, 1. Bit areas ignore
        /// IS_DW_MAXEND.
        /// </summary>
        public void SET_4Wd(int pid, string ADDR, ulong VAL)
        {
            string[] Caddr = new MARP().UNIFY(pid, ADDR);
            if (Caddr != null)
            {
                bool isWordArea = Caddr[0] == "D" || Caddr[0] == "A";
                if (COM.IS_DW_MAXEND[pid]&& isWordArea)
                {
                    SET_MWds(pid, Caddr[0], Caddr[1],
                        new ushort[] { (ushort)((VAL >> 48) & 0xFFFF), (ushort)((VAL >> 32) & 0xFFFF),
                        (ushort)((VAL >> 16) & 0xFFFF), (ushort)((VAL ) & 0xFFFF) });
                }
                else
                {
                    SET_MWds(pid, Caddr[0], Caddr[1],
                        new ushort[] { (ushort)((VAL ) & 0xFFFF), (ushort)((VAL >> 16) & 0xFFFF),
                        (ushort)((VAL >> 32) & 0xFFFF), (ushort)((VAL >> 48) & 0xFFFF) });
                }
            }
        }
        /// <summary>
        /// Two words follow the same order rule. 0x12345678 is written as 0x1234, 0x5678 with
        /// IS_DW_MAXEND on D or A, else as 0x5678, 0x1234, and GET_2MWd reads either back as the
        /// same value.
        /// </summary>
        public void SET_2Wd(int pid, string ADDR, uint VAL)
        {
            string[] Caddr = new MARP().UNIFY(pid, ADDR);
            bool isWordArea = Caddr != null && (Caddr[0] == "D" || Caddr[0] == "A");
            if (Caddr != null)
            {
                if (COM.IS_DW_MAXEND[pid]&& isWordArea) SET_MWds(pid, Caddr[0], Caddr[1], new ushort[] {(ushort)((VAL >> 16) & 0xFFFF), (ushort)((VAL ) & 0xFFFF)});
                else SET_MWds(pid, Caddr[0], Caddr[1], new ushort[] { (ushort)((VAL) & 0xFFFF), (ushort)((VAL >> 16) & 0xFFFF) });
            }
        }
        public void SET_Wds(int pid, string ADDR, ushort[] VAL )
        {
            string[] Caddr = new MARP().UNIFY(pid, ADDR);
            if (Caddr != null) SET_MWds(pid, Caddr[0], Caddr[1], VAL);
        }
        /// <summary>
        /// ADDR must parse whole as an integer, so a dotted offset writes nothing. Word i goes to
        /// iad + i * stride, where the stride is 16 for bit areas and 1 or 2 for D and A by the D
        /// setting.
        /// </summary>
        public void SET_MWds(int pid, string CMD, string ADDR, ushort[] VAL)
        {
            try
            {
                if (int.TryParse(ADDR, out int iad))
                {
                    int len = 16;
                    if (CMD == "D" || CMD == "A") len = new MREG().IS7BIT(pid, "D") ? 2 : 1;
                    int LEN = VAL.Length;
                    int ad = 0;
                    for (int i = 0; i < LEN; i++)
                    {
                        ad = iad + i * len;
                        SET_MWd(pid, CMD, ad.ToString(), VAL[i]);
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("MREG.SET_MWds:PLC" + pid + "=" + ADDR); }
        }
        public void SET_Wd(int pid, string ADDR, ushort VAL)
        {
            string[] Caddr = new MARP().UNIFY(pid, ADDR);
            if (Caddr != null) SET_MWd(pid,Caddr[0], Caddr[1], VAL);
        }
        /// <summary>
        /// Bit-area writes are read-modify-write over two stored words, because a word that starts
        /// mid-word straddles them. A word that starts on a stored word touches that word alone.
        /// </summary>
        public void SET_MWd(int pid, string CMD, string ADDR, ushort VAL)
        {
            try
            {
                if (CMD == "D" || CMD == "A")
                {
                    if (int.TryParse(ADDR.Split('.')[0], out int iad))
                    {
                        // In the one-byte-per-register layout the high byte goes to iad and the
                        // low byte to iad + 1. So 0x1234 stores 0x12 and 0x34, the pair GETMWd
                        // reads back. The D setting decides this for A too.
                        if (new MREG().IS7BIT(pid, "D"))
                        {
                            if (CMD == "D")
                            {
                                REG.DT[pid, iad] = (ushort)(VAL >> 8);
                                REG.DT[pid, iad + 1] = (ushort)(VAL & 0xFF);
                            }
                            else
                            {
                                REG.AD[pid, iad] = (ushort)(VAL >> 8);
                                REG.AD[pid, iad + 1] = (ushort)(VAL & 0xFF);
                            }
                        }
                        else if (CMD == "D") REG.DT[pid, iad] = VAL;
                        else REG.AD[pid, iad] = VAL;
                    }
                }
                else
                {
                    if (int.TryParse(ADDR, out int iad))
                    {
                        int word = 0, nbit = 0;
                        if (new MREG().IS7BIT(pid, CMD))
                        {
                            // The 8-bit grouping folds back to the same word and bit as iad / 16
                            // and iad % 16, as in GETMWd.
                            word = iad / 8;
                            nbit = iad % 8;
                            uint bitv = 0;
                            int ins = word % 2 == 1 ? 1 : 0;
                            word = word / 2;
                            if (ins == 1) nbit += 8;
                            if (CMD == "X") bitv = (uint)(((nbit == 0 ? 0 : REG.GX(pid, word + 1) << 16) + REG.GX(pid, word)));
                            if (CMD == "Y") bitv = (uint)(((nbit == 0 ? 0 : REG.GY(pid, word + 1) << 16) + REG.GY(pid, word)));
                            if (CMD == "M") bitv = (uint)(((nbit == 0 ? 0 : REG.GR(pid, word + 1) << 16) + REG.GR(pid, word)));
                            // The mask is the 32-bit complement of 0xFFFF << nbit, which clears
                            // exactly the 16 target bits before VAL is ORed in. Take iad 20 (word
                            // 1, bit 4) and VAL 0xABCD. Word 1 keeps its low 4 bits and gets 0xBCD
                            // above them. Word 2 gets 0xA in its low 4 bits and keeps the rest.
                            bitv = (uint)(((0xFFFF << nbit) ^ 0xFFFFFFFF) & bitv | (uint)(VAL << nbit));
                            if (CMD == "X")
                            {
                                REG.WX[pid, word] = (ushort)(bitv & 0xFFFF);
                                if (nbit != 0) REG.WX[pid, word + 1] = (ushort)((bitv >> (16)) & 0xFFFF);
                            }
                            if (CMD == "Y")
                            {
                                REG.WY[pid, word] = (ushort)(bitv & 0xFFFF);
                                if (nbit != 0) REG.WY[pid, word + 1] = (ushort)((bitv >> (16)) & 0xFFFF);
                            }
                            if (CMD == "M")
                            {
                                REG.WR[pid, word] = (ushort)(bitv & 0xFFFF);
                                if (nbit != 0) REG.WR[pid, word + 1] = (ushort)((bitv >> (16)) & 0xFFFF);
                            }
                        }
                        else
                        {
                            word = iad / 16;
                            nbit = iad % 16;
                            uint bitv = 0;
                            if (CMD == "X") bitv = (uint)(((nbit == 0 ? 0 : REG.GX(pid, word + 1) << 16) + REG.GX(pid, word)));
                            if (CMD == "Y") bitv = (uint)(((nbit == 0 ? 0 : REG.GY(pid, word + 1) << 16) + REG.GY(pid, word)));
                            if (CMD == "M") bitv = (uint)(((nbit == 0 ? 0 : REG.GR(pid, word + 1) << 16) + REG.GR(pid, word)));
                            bitv = (uint)(((0xFFFF << nbit) ^ 0xFFFFFFFF) & bitv | (uint)(VAL << nbit));
                            if (CMD == "X")
                            {
                                REG.WX[pid, word] = (ushort)(bitv & 0xFFFF);
                                if (nbit != 0) REG.WX[pid, word + 1] = (ushort)((bitv >> (16)) & 0xFFFF);
                            }
                            if (CMD == "Y")
                            {
                                REG.WY[pid, word] = (ushort)(bitv & 0xFFFF);
                                if (nbit != 0) REG.WY[pid, word + 1] = (ushort)((bitv >> (16)) & 0xFFFF);
                            }
                            if (CMD == "M")
                            {
                                REG.WR[pid, word] = (ushort)(bitv & 0xFFFF);
                                if (nbit != 0) REG.WR[pid, word + 1] = (ushort)((bitv >> (16)) & 0xFFFF);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("SET_Wd:" + ADDR); }
        }
        /// <summary>
        /// Any non-zero VAL sets the bit and 0 clears it. Setting ORs in 1 &lt;&lt; ndx, and
        /// clearing ANDs with its 16-bit complement VB, which is 0xFFEF at bit 4. Only the one
        /// stored word that holds the bit is rewritten.
        /// </summary>
        public void SET_Bit(int pid, string ADDR,ushort VAL)
        {
            try
            {
                string[] Caddr = new MARP().UNIFY(pid, ADDR);
                if (Caddr != null)
                {
                    string[] STR = Caddr[1].Split('.');
                    if (int.TryParse(STR[0], out int iad))
                    {
                        if (new MREG().IS7BIT(pid, Caddr[0]))
                        {
                            int ndx = iad % 8;
                            int word = iad / 8;
                            int ins = word % 2 == 1 ? 1 : 0;
                            word = word / 2;
                            if (ins == 1) ndx += 8;
                            ushort VB = (ushort)(((1 << ndx) ^ 0xFFFF));
                            // When the D or A address has a dot suffix that passes Is16Hex, the
                            // suffix is a hex bit number inside register iad itself.
                            if ((Caddr[0] == "D" || Caddr[0] == "A") && STR.Length == 2 && new MARP().Is16Hex(STR[1]))
                            {
                                ndx = Convert.ToByte(STR[1], 16);
                                VB = (ushort)(((1 << ndx) ^ 0xFFFF));
                                if (Caddr[0] == "D") REG.DT[pid, iad] = VAL == 0 ? (ushort)(REG.GD(pid, iad) & VB) : (ushort)(REG.GD(pid, iad) | (1 << ndx));
                                else REG.AD[pid, iad] = VAL == 0 ? (ushort)(REG.GA(pid, iad) & VB) : (ushort)(REG.GA(pid, iad) | (1 << ndx));
                            }
                            if (Caddr[0] == "X") REG.WX[pid, word] = VAL == 0 ? (ushort)(REG.GX(pid, word) & VB) : (ushort)(REG.GX(pid, word) | (1 << ndx));
                            if (Caddr[0] == "Y") REG.WY[pid, word] = VAL == 0 ? (ushort)(REG.GY(pid, word) & VB) : (ushort)(REG.GY(pid, word) | (1 << ndx));
                            if (Caddr[0] == "M") REG.WR[pid, word] = VAL == 0 ? (ushort)(REG.GR(pid, word) & VB) : (ushort)(REG.GR(pid, word) | (1 << ndx));
                        }
                        else
                        {
                            int ndx = iad % 16, word= iad / 16;
                            ushort VB = (ushort)((1 << ndx) ^ 0xFFFF);
                            // The hex suffix rule is the same as in the byte-layout branch. A D or
                            // A address without a valid suffix matches no branch and writes
                            // nothing.
                            if ((Caddr[0] == "D" || Caddr[0] == "A") && STR.Length == 2 && new MARP().Is16Hex(STR[1]))
                            {
                                ndx = Convert.ToByte(STR[1], 16);
                                VB =(ushort)((1 << ndx) ^ 0xFFFF);
                                if (Caddr[0] == "D") REG.DT[pid, iad] = VAL == 0 ? (ushort)(REG.GD(pid, iad) & VB) : (ushort)(REG.GD(pid, iad) | (1 << ndx));
                                else REG.AD[pid, iad] = VAL == 0 ? (ushort)(REG.GA(pid, iad) & VB) : (ushort)(REG.GA(pid, iad) | (1 << ndx));
                            }
                            if (Caddr[0] == "X") REG.WX[pid, word] = VAL == 0 ? (ushort)(REG.GX(pid, word) & VB) : (ushort)(REG.GX(pid, word) | (1 << ndx));
                            if (Caddr[0] == "Y") REG.WY[pid, word] = VAL == 0 ? (ushort)(REG.GY(pid, word) & VB) : (ushort)(REG.GY(pid, word) | (1 << ndx));
                            if (Caddr[0] == "M") REG.WR[pid, word] = VAL == 0 ? (ushort)(REG.GR(pid, word) & VB) : (ushort)(REG.GR(pid, word) | (1 << ndx));
                        }
                    }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("SET_Bit"); }
        }
        /// <summary>
        /// Returns true when the last character of column 1 of the area's COM name table for this
        /// pid is "7". A follows the D table, and any other area code gives false. The result
        /// selects one-byte registers for D and A and the 8-bit grouping for X, Y and M.
        /// </summary>
        public bool IS7BIT(int pid, string CMD)
        {
            if (CMD == "X") return COM.XBNAME[pid, 1].Substring(COM.XBNAME[pid, 1].Length - 1, 1) == "7";
            if (CMD == "Y") return COM.YBNAME[pid, 1].Substring(COM.YBNAME[pid, 1].Length - 1, 1) == "7";
            if (CMD == "M") return COM.MBNAME[pid, 1].Substring(COM.MBNAME[pid, 1].Length - 1, 1) == "7";
            if (CMD == "D"|| CMD == "A") return COM.DBNAME[pid, 1].Substring(COM.DBNAME[pid, 1].Length - 1, 1) == "7";
            return false;
        }
    }    
}
