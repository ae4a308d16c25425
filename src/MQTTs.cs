/*
 * Turns control commands and typed values into string writes on the per-pid client in
 * PControl.MQTTC, reading the current value first for the toggle and arithmetic modes.
 * Send_Control dispatches on a mode string and SendValue on a data type name. Both log any
 * exception through PClass.WErrTxt instead of throwing. ISADDR splits a two-part "left+right"
 * address, and MQTTADDR pairs a name with a list of address rows.
 */
using System;
using System.Collections.Generic;

namespace GARSATEC
{
    public class MQTTs
    {
        /// <summary>
        /// Each mode has its own if, and MOD equals one string, so at most one branch matches. An
        /// unknown mode, an ADDR of two characters or fewer, or a null client writes nothing. A
        /// null ADDR throws on Length and ends in the catch.
        /// </summary>
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                if (ADDR.Length > 2 && PControl.MQTTC[pid] != null)
                {
                    // The momentary mode writes 1 and then 0 back to back, so the address ends at
                    // 0.
                    if (MOD == "瞬动") { PControl.MQTTC[pid].SET_VAL(ADDR, "1"); PControl.MQTTC[pid].SET_VAL(ADDR, "0"); }
                    if (MOD == "置位") { PControl.MQTTC[pid].SET_VAL(ADDR, "1"); }
                    if (MOD == "复位") { PControl.MQTTC[pid].SET_VAL(ADDR, "0"); }
                    if (MOD == "反转")
                    {
                        string val = PControl.MQTTC[pid].GET_VAL(ADDR);
                        // Only "0" or any casing of "false" counts as off and becomes "1". Every
                        // other reading, including "1" or "true", becomes "0".
                        if (val == "0" || val.ToUpper() == "FALSE") { PControl.MQTTC[pid].SET_VAL(ADDR, "1"); }
                        else { PControl.MQTTC[pid].SET_VAL(ADDR, "0"); }
                    }
                    // The add and subtract modes write nothing unless both the current value and
                    // VSTR parse as unsigned 16-bit, or as unsigned 32-bit for the double word
                    // modes. The result wraps within that width, so 2 minus 3 as a word is 65535.
                    if (MOD == "字加"&&ushort.TryParse(PControl.MQTTC[pid].GET_VAL(ADDR),out ushort val0)&&ushort.TryParse(VSTR,out ushort vstr0))
                    { PControl.MQTTC[pid].SET_VAL(ADDR, ((ushort)(val0 + vstr0)).ToString()); }
                    if (MOD == "字减" && ushort.TryParse(PControl.MQTTC[pid].GET_VAL(ADDR), out ushort val1) && ushort.TryParse(VSTR, out ushort vstr1))
                    { PControl.MQTTC[pid].SET_VAL(ADDR, ((ushort)(val1 - vstr1)).ToString()); }
                    if (MOD == "双字加" && uint.TryParse(PControl.MQTTC[pid].GET_VAL(ADDR), out uint val2) && uint.TryParse(VSTR, out uint vstr2))
                    { PControl.MQTTC[pid].SET_VAL(ADDR, (val2 + vstr2).ToString()); }
                    if (MOD == "双字减" && uint.TryParse(PControl.MQTTC[pid].GET_VAL(ADDR), out uint val3) && uint.TryParse(VSTR, out uint vstr3))
                    { PControl.MQTTC[pid].SET_VAL(ADDR, (val3 - vstr3).ToString()); }
                    if (MOD == "字写入") { PControl.MQTTC[pid].SET_VAL(ADDR, VSTR); }
                    if (MOD == "双字写入") { PControl.MQTTC[pid].SET_VAL(ADDR, VSTR); }
                    if (MOD == "字符串写入") { PControl.MQTTC[pid].SET_VAL(ADDR, VSTR); }
                    ISADDR(ADDR, out string[] ads);
                }
            }
            catch (Exception e) { new PClass().WErrTxt("MQTTs Send_Control"); }
        }
        /// <summary>
        /// UINT16 and UINT32 values are written without parsing. Signed types accept signed text,
        /// or unsigned text reinterpreted bit for bit. INT16 "40000" fails short, parses as ushort
        /// and is written as "-25536". INT32 "3000000000" becomes "-1294967296". F32 writes the
        /// original text only when float.TryParse accepts it. An unknown AType or unparsable value
        /// writes nothing.
        /// </summary>
        public void SendValue(int pid, string ADDR, string AType, string val)
        {
            try
            {
                if (AType == "UINT16" || AType == "UINT32") { PControl.MQTTC[pid].SET_VAL(ADDR, val); }
                if (AType == "INT16")
                {
                    if (short.TryParse(val, out short v)) { PControl.MQTTC[pid].SET_VAL(ADDR, val); }
                    else
                    {
                        if (ushort.TryParse(val, out ushort v1))
                        {
                            v = (short)v1;
                            PControl.MQTTC[pid].SET_VAL(ADDR, v.ToString());
                        }
                    }
                }
                if (AType == "INT32")
                {
                    if (int.TryParse(val, out int v)) { PControl.MQTTC[pid].SET_VAL(ADDR, val); }
                    else
                    {
                        if (uint.TryParse(val, out uint v1))
                        {
                            v = (int)v1;
                            PControl.MQTTC[pid].SET_VAL(ADDR, v.ToString());
                        }
                    }
                }
                if (AType == "F32")
                {
                    if (float.TryParse(val, out float v)) { PControl.MQTTC[pid].SET_VAL(ADDR, val); }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("MQTTs SendValue"); }
        }
        /// <summary>
        /// RADDR starts as two null entries. It takes the split only when ADDR is over two
        /// characters and holds exactly one '+' with text on both sides, so "ab+c" gives
        /// {"ab","c"}, while "+abc" or "a+b+c" keep the nulls. The return value is false on every
        /// path.
        /// </summary>
        public static bool ISADDR(string ADDR, out string[] RADDR)
        {
            RADDR = new string[2];
            if (ADDR.Length > 2)
            {
                string[] ads = ADDR.Split('+');
                if (ads.Length == 2 && ads[0].Length > 0 && ads[1].Length > 0) { RADDR = ads; }
            }
            return false;
        }
    }
    public class MQTTADDR
    {
        string NA = "";
        List<string[]> addr = new List<string[]>();
        /// <summary>
        /// The list starts with one row pairing ad with an empty second field; the ADDR setter can
        /// replace the whole list.
        /// </summary>
        public MQTTADDR(string na, string ad)
        {
            NA = na;
            ADDR.Add(new string[] {ad,"" });
        }
        public string NAME { get => NA; set => NA = value; }
        public List<string[]> ADDR { get => addr; set => addr = value; }
    }
}
