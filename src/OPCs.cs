using System;

namespace GARSATEC
{
    /// <summary>
    /// OPC 通道的面板动作与数值写入，经 PControl.OPCDA，与 MQTTs 同形：值以文本写入项。
    /// </summary>
    class OPCs
    {
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                // Addresses of two characters or fewer, and channels without an OPC client, are
                // ignored.
                if (ADDR.Length > 2 && PControl.OPCDA[pid] != null)
                {
                    // Pulse writes 1 and then 0 straight after.
                    if (MOD == "瞬动") { PControl.OPCDA[pid].SET_VAL(ADDR, "1"); PControl.OPCDA[pid].SET_VAL(ADDR, "0"); }
                    if (MOD == "置位") { PControl.OPCDA[pid].SET_VAL(ADDR, "1"); }
                    if (MOD == "复位") { PControl.OPCDA[pid].SET_VAL(ADDR, "0"); }
                    if (MOD == "反转")
                    {
                        string val = PControl.OPCDA[pid].GET_VAL(ADDR);
                        // Only "0" or "false" in any case counts as off. Any other text, including
                        // "", is set to "0".
                        if (val == "0" || val.ToUpper() == "FALSE") { PControl.OPCDA[pid].SET_VAL(ADDR, "1"); }
                        else { PControl.OPCDA[pid].SET_VAL(ADDR, "0"); }
                    }
                    // Nothing is written unless both the current value and VSTR parse. The sum is
                    // an int and is not wrapped: 65535+1 writes "65536".
                    if (MOD == "字加" && ushort.TryParse(PControl.OPCDA[pid].GET_VAL(ADDR), out ushort val0) && ushort.TryParse(VSTR, out ushort vstr0))
                    { PControl.OPCDA[pid].SET_VAL(ADDR, (val0 + vstr0).ToString()); }
                    // The difference is an int: 0-1 writes "-1".
                    if (MOD == "字减" && ushort.TryParse(PControl.OPCDA[pid].GET_VAL(ADDR), out ushort val1) && ushort.TryParse(VSTR, out ushort vstr1))
                    { PControl.OPCDA[pid].SET_VAL(ADDR, (val1 - vstr1).ToString()); }
                    // uint arithmetic wraps: 4294967295+1 writes "0".
                    if (MOD == "双字加" && uint.TryParse(PControl.OPCDA[pid].GET_VAL(ADDR), out uint val2) && uint.TryParse(VSTR, out uint vstr2))
                    { PControl.OPCDA[pid].SET_VAL(ADDR, (val2 + vstr2).ToString()); }
                    // 0-1 writes "4294967295".
                    if (MOD == "双字减" && uint.TryParse(PControl.OPCDA[pid].GET_VAL(ADDR), out uint val3) && uint.TryParse(VSTR, out uint vstr3))
                    { PControl.OPCDA[pid].SET_VAL(ADDR, (val3 - vstr3).ToString()); }
                    if (MOD == "字写入") { PControl.OPCDA[pid].SET_VAL(ADDR, VSTR); }
                    if (MOD == "双字写入") { PControl.OPCDA[pid].SET_VAL(ADDR, VSTR); }
                    if (MOD == "字符串写入") { PControl.OPCDA[pid].SET_VAL(ADDR, VSTR); }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("OPCs Send_Control"); }
        }

        public void SendValue(int pid, string ADDR, string AType, string val)
        {
            try
            {
                // Unsigned types are written without any check.
                if (AType == "UINT16" || AType == "UINT32") { PControl.OPCDA[pid].SET_VAL(ADDR, val); }
                if (AType == "INT16")
                {
                    // Text above 32767 is rewritten as signed: "65535" writes "-1".
                    if (short.TryParse(val, out short v)) { PControl.OPCDA[pid].SET_VAL(ADDR, val); }
                    else if (ushort.TryParse(val, out ushort v1)) { PControl.OPCDA[pid].SET_VAL(ADDR, ((short)v1).ToString()); }
                }
                if (AType == "INT32")
                {
                    // "4294967295" writes "-1".
                    if (int.TryParse(val, out int v)) { PControl.OPCDA[pid].SET_VAL(ADDR, val); }
                    else if (uint.TryParse(val, out uint v1)) { PControl.OPCDA[pid].SET_VAL(ADDR, ((int)v1).ToString()); }
                }
                if (AType == "F32")
                {
                    // Text that does not parse as a float is dropped.
                    if (float.TryParse(val, out float v)) { PControl.OPCDA[pid].SET_VAL(ADDR, val); }
                }
            }
            catch (Exception e) { new PClass().WErrTxt("OPCs SendValue"); }
        }
    }
}
