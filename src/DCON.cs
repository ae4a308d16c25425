/*
 * Moves values between on-screen controls and PLC connections. It converts numbers and bytes to
 * and from hex text and 16-bit words, writes control values to registers, and runs the actions
 * bound to buttons, labels and images. Control handlers call the Send_*_Wdt methods, which feed
 * SVAL, SendValue or Send_Dt_Wdt. These turn the value into text with a mode such as "字写入" and
 * pass it to Send_Control, which picks a driver from substrings of the connection name in
 * PControl.PNA[pid], or hands addresses that PClass.ISU accepts to USend_Control for in-process
 * registers. A separate per-connection command queue in the static SENDList is filled by SLADD,
 * SLADD6 and SLADD_CMD and drained through Read, Count and RemoveAt, all under one lock; most
 * methods catch their errors and log them through PClass.WErrTxt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Speech.Synthesis;

namespace GARSATEC
{
    public class DCON
    {

        /// <summary>
        /// Returns the value as little-endian hex text, low byte first: four characters for the
        /// 16-bit types, and eight for the 32-bit types, with F32 taken as the integer bits already
        /// in val. Any other type gives "". In the default unchecked context the cast keeps only
        /// the low bits, so -1 as INT16 gives "FFFF".
        /// </summary>
        public string Dec_TO_HexTxt(int val, string AType)
        {
            try
            {
                string hex = "";
                if (AType == "UINT16" || AType == "INT16")
                {
                    // Example: 4660 is 0x1234, padded to "1234", and the two byte pairs are
                    // swapped to give "3412".
                    hex = ((UInt16)val).ToString("x").PadLeft(4, '0').ToUpper(); //转为16进制并补齐
                    return hex.Substring(2, 2) + hex.Substring(0, 2);
                }
                if (AType == "UINT32" || AType == "INT32"|| AType == "F32")
                {
                    hex = ((UInt32)val).ToString("x").PadLeft(8, '0').ToUpper(); //转为16进制并补齐
                    // All four byte pairs are reversed, so 0x12345678 becomes "78563412".
                    return hex.Substring(6, 2) + hex.Substring(4, 2) + hex.Substring(2, 2) + hex.Substring(0, 2);
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("Dec_TO_HexTxt");
            }
            return "";
        }

        /// <summary>
        /// Reads len bytes from pairs of hex digits in txt and decodes them as text.
        /// </summary>
        public static string Hex_TO_String(string txt, int len)
        {
            try
            {
                int byteCount = txt.Length / 2;
                byte[] bs = new byte[len];
                // If txt holds fewer than len byte pairs, the result is "". Characters past len
                // pairs are ignored, so with len 2 only the first four characters are read. A pair
                // that is not valid hex throws, is logged, and also gives "".
                if (byteCount >= len)
                {
                    for (int i = 0; i < len; i++)
                    {
                        bs[i] = Convert.ToByte(txt.Substring(i * 2, 2), 16);
                    }
                    // Decoding uses Encoding.Default, so the resulting text depends on the
                    // platform's default encoding.
                    return System.Text.Encoding.Default.GetString(bs);
                }
            }
            catch (Exception err)
            {
                new PClass().WErrTxt("Hex_TO_String");
            }
            return "";
        }

        /// <summary>
        /// Writes two uppercase digits per byte with no separator, so {0x0A, 0xFF} gives "0AFF". A
        /// null array gives an empty string.
        /// </summary>
        public static string BytesToHexString(byte[] bytes)  //转为HexString
        {
            string hexString = string.Empty;
            try
            {
                if (bytes != null)
                {
                    StringBuilder strB = new StringBuilder();
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        strB.Append(bytes[i].ToString("X2"));
                    }
                    hexString = strB.ToString();
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("BytesToHexString");
            }
            return hexString;
        }

        /// <summary>
        /// Packs bytes into words big-endian, with the first byte of each pair as the high byte. An
        /// odd count gets one more word whose low byte is zero, so {0x12, 0x34, 0x56} gives
        /// {0x1234, 0x5600}.
        /// </summary>
        public ushort[] BytesToUInt16s(byte[] InBytes)
        {
            int count = InBytes.Length;
            ushort[] Out = new ushort[(count / 2) + (count % 2)];
            try
            {
                for (int i = 0; i < InBytes.Length; i = i + 2)
                {
                    int word = i / 2;
                    Out[word] = InBytes[i];
                    // The shift moves the first byte into the high half before the second byte is
                    // added as the low half.
                    Out[word] = (ushort)(Out[word] << 8);
                    if ((i + 1) < InBytes.Length)
                    {
                        Out[word] += InBytes[i + 1];
                    }
                }

            }
            catch (Exception)
            {

            }
            return Out;
        }

        /// <summary>
        /// Copies len bytes starting at start. If the range runs past the end of InBytes, the
        /// exception is swallowed and the copied prefix is returned with zeros after it: for length
        /// 5, start 3 and len 4 the result is {b3, b4, 0, 0}.
        /// </summary>
        public byte[] BytesIntercept(byte[] InBytes, int start, int len)
        {
            byte[] Out = new byte[len];
            try
            {
                int n = 0;
                for (int i = start; i < (start + len); i++)
                {
                    Out[n++] = InBytes[i];
                }

            }
            catch (Exception)
            {

            }
            return Out;
        }
        /// <summary>
        /// Writes a display control's value through SVAL, using the control's connection index,
        /// address, data type and decimal places.
        /// </summary>
        public void Send_DtShow_Wdt(数据显示器 CTR, ulong val)
        {
            SVAL((int)CTR.PLC, CTR.ACT, CTR.数据类型.ToString(), CTR.小数位数, val);
        }
        /// <summary>
        /// Same path as Send_DtShow_Wdt, but for a label control.
        /// </summary>
        public void Send_TabShow_Wdt(标签 CTR, ulong val)
        {
            SVAL((int)CTR.PLC, CTR.ACT, CTR.数据类型.ToString(), CTR.小数位数, val);
        }
        /// <summary>
        /// Runs a button's bound functions through Send_Dt_Wdt, passing its indicator type, display
        /// text, switch settings and the mouse state.
        /// </summary>
        public void Send_DtBut_Wdt(按钮 CTR, int MouseState)
        {
            try
            {
                // PointToScreen(Location) is the control's client origin on screen plus Location.
                // Subtracting Location leaves the screen position of the client area's top-left,
                // and adding Height moves it to the bottom-left, where popups such as CBoxSelected
                // open.
                Point popupAt = new Point(CTR.PointToScreen(CTR.Location).X - CTR.Location.X, CTR.PointToScreen(CTR.Location).Y - CTR.Location.Y + CTR.Height);
                Send_Dt_Wdt((int)CTR.PLC, popupAt, CTR.ACT, CTR.指示类型.ToString(), CTR.显示内容, CTR.开关功能, MouseState);
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("Send_DtBut_Wdt");
            }
        }

        /// <summary>
        /// Label version of Send_DtBut_Wdt. It passes the label's 数据类型 where the button and image
        /// versions pass 指示类型.
        /// </summary>
        public void Send_DtTab_Wdt(标签 CTR, int MouseState)
        {
            try
            {
                Point popupAt = new Point(CTR.PointToScreen(CTR.Location).X - CTR.Location.X, CTR.PointToScreen(CTR.Location).Y - CTR.Location.Y + CTR.Height);
                Send_Dt_Wdt((int)CTR.PLC, popupAt, CTR.ACT, CTR.数据类型.ToString(), CTR.显示内容, CTR.开关功能, MouseState);
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("Send_DtTab_Wdt");
            }
        }

        /// <summary>
        /// Image version of Send_DtBut_Wdt, with the same popup point and arguments.
        /// </summary>
        public void Send_DtImg_Wdt(图片 CTR, int MouseState)
        {
            try
            {
                Point popupAt = new Point(CTR.PointToScreen(CTR.Location).X - CTR.Location.X, CTR.PointToScreen(CTR.Location).Y - CTR.Location.Y + CTR.Height);
                Send_Dt_Wdt((int)CTR.PLC, popupAt, CTR.ACT, CTR.指示类型.ToString(), CTR.显示内容, CTR.开关功能, MouseState);
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("Send_DtImg_Wdt");
            }
        }
        /// <summary>
        /// Writes typed text to one address. Unsigned and float values are reduced to an unsigned
        /// word or double-word text and sent through Send_Control; OPC, CIP and MQTT connections
        /// take the text as given.
        /// </summary>
        public void SendValue(int pid, string ADDR, string AType, string val)
        {
            try
            {
                // Addresses of two characters or fewer are ignored.
                if (ADDR.Length - 2 > 0)
                {
                    // The three checks below are separate, so a name containing more than one of
                    // these tokens goes to each matching sender.
                    if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "OPC", "CIP", "MQTT" })) //OPC协议 opc.tcp://127.0.0.1:49320/
                    {
                        if (PControl.PNA[pid].IndexOf("OPC") > -1)
                        {
                            new OPCs().SendValue(pid, ADDR, AType, val);
                        }

                        if (PControl.PNA[pid].IndexOf("CIP") > -1)
                        {
                            new CIPs().SendValue(pid, ADDR, AType, new string[] { val });
                        }

                        if (PControl.PNA[pid].IndexOf("MQTT") > -1)
                        {
                            new MQTTs().SendValue(pid, ADDR, AType, val);
                        }

                    }
                    else
                    {
                        // Signed text becomes the unsigned text of the same bits, so "-1" as INT16
                        // becomes "65535" as UINT16. If parsing fails, the type stays INT16, no
                        // later branch matches it, and nothing is written.
                        if (AType == "INT16") //如果为INT16数据
                        {
                            if (short.TryParse(val, out short tmp))
                            {
                                AType = "UINT16";
                                val = ((ushort)tmp).ToString();
                            }
                        }

                        // In the same way, "-1" as INT32 becomes "4294967295" as UINT32, and text
                        // that does not parse writes nothing.
                        if (AType == "INT32") //如果为INT32数据
                        {
                            if (int.TryParse(val, out int tmp))
                            {
                                AType = "UINT32";
                                val = ((uint)tmp).ToString();
                            }
                        }

                        // The decimal point is removed and the count of digits after it is kept:
                        // "12.34" gives digits 1234 and 2 decimals, and "7" gives 7 and 0.
                        // FloatFormatInt32 turns these into the float's 32-bit pattern, which is
                        // sent as UINT32. Text that parses as a float but not as an int once the
                        // point is gone, such as "1234567890.5", sends nothing.
                        if (AType == "F32") //如果为F32数据
                        {
                            if (float.TryParse(val, out float tmp))
                            {
                                string[] s32 = val.Split('.');
                                if (int.TryParse(val.Replace(".", ""), out int digits))
                                {
                                    AType = "UINT32";
                                    val = ((uint)FloatFormatInt32((uint)digits, (uint)(s32.Length == 2 ? s32[1].Length : 0))).ToString();//将小数根据位数转为整数
                                }
                            }
                        }

                        if (AType == "UINT16")
                        {
                            Send_Control(pid, ADDR, "字写入", (val).ToString());
                        }
                        if (AType == "UINT32")//如果为双字数据
                        {
                            Send_Control(pid, ADDR, "双字写入", (val).ToString());
                        }
                        // Any nonzero number sets the bit and 0 resets it. Non-numeric text sends
                        // nothing.
                        if (AType.ToUpper() == "BIT")//如果为位数据
                        {
                            if (ushort.TryParse(val.ToString(), out ushort tmp))
                            {
                                Send_Control(pid, ADDR, tmp == 0 ? "复位" : "置位", "");
                            }
                        }
                        if (AType.ToUpper() == "STRING")
                        {
                            Send_Control(pid, ADDR, "字符串写入", val.ToString());
                        }
                        // Writes a header word at ADDR and then the text starting two address
                        // units further on. Only connection names that pass the second check take
                        // this branch.
                        if (AType.ToUpper() == "SIEMENS_STRING" && PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                        {

                            // For a "DB" address such as "DB1.10", the area is "DB1." and the
                            // start is 10, so the text goes to "DB1.12". For any other address,
                            // such as "M20", the area is the first character and the text goes to
                            // "M22".
                            string AREA = ADDR.Substring(0, 1);
                            int START = 0;
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] ss = ADDR.Split('.');
                                AREA = ss[0] + ".";
                                START = Convert.ToInt32(ss[1]);

                            }
                            else
                            {
                                START = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1));
                            }
                            // The header word is 0xFE00 plus the character count, so three
                            // characters give 0xFE03.
                            int tmp = 0xFE00;
                            REG.SEND_WDs(pid, ADDR, new ushort[] { (ushort)(tmp + val.Length) });
                            Send_Control(pid, AREA + (START + 2).ToString(), "字符串写入", val.ToString());
                        }
                    }
                }

            }
            catch (Exception e)
            {
                new PClass().WErrTxt("SendValue");
            }

        }
        /// <summary>
        /// Gets a float from PClass.UuValue for the digits and decimal count, and returns that
        /// float's IEEE bit pattern as an int.
        /// </summary>
        public int FloatFormatInt32(ulong val, uint dec)
        {
            byte[] tmp = BitConverter.GetBytes(Convert.ToSingle(new PClass().UuValue(val, dec, "INT32")));
            // Rebuilds the int from the four bytes with tmp[3] as the highest. This matches
            // BitConverter's byte order on a little-endian machine; for 1.5f the result is
            // 0x3FC00000.
            return (((((tmp[3] << 8) + tmp[2]) << 8) + tmp[1]) << 8) + tmp[0];
        }
        /// <summary>
        /// Writes a numeric register value from a display control, choosing the path by address
        /// kind and connection name.
        /// </summary>
        void SVAL(int pid, string ADDR, string AType, uint DEC, ulong val)
        {
            try
            {
                // Nothing is written unless the address is longer than one character and
                // PClass.IsWordAddr accepts it.
                if (ADDR.Length > 1 && new PClass().IsWordAddr(pid, ADDR))
                {
                    if (new PClass().ISU(ADDR))
                    {
                        // For F32 only the low 32 bits of val are kept before REG.UR_SET_Wd writes
                        // the in-process register.
                        if (AType == "F32")
                        {
                            val = (uint)(int)val;
                        }
                        REG.UR_SET_Wd(pid, ADDR, val, AType);
                    }
                    else
                    {
                        // OPC and MQTT names turn the value into typed text and send it through
                        // SendValue. CIP names send the raw number as text. A name matching both
                        // groups does both.
                        if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "OPC", "CIP", "MQTT" }))
                        {
                            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "OPC", "MQTT" }))
                            {
                                // Unsigned types are sent as the decimal text of the register
                                // value.
                                if (AType == "UINT16" || AType == "UINT32")
                                {
                                    SendValue(pid, ADDR, AType, val.ToString());
                                }
                                // For OPC and MQTT the unsigned register value is turned back into signed
                                // text, so 65535 as INT16 is sent as "-1". A value above the
                                // unsigned type's range sends nothing.
                                if (AType == "INT16")
                                {
                                    if (ushort.TryParse(val.ToString(), out ushort tmp))
                                    {
                                        SendValue(pid, ADDR, AType, ((short)tmp).ToString());
                                    }
                                }
                                // Same for INT32: 4294967295 is sent as "-1".
                                if (AType == "INT32")
                                {
                                    if (uint.TryParse(val.ToString(), out uint tmp))
                                    {
                                        SendValue(pid, ADDR, AType, ((int)tmp).ToString());
                                    }
                                }
                                // The text for F32 comes from PClass.UuValue, given val and DEC.
                                if (AType == "F32")//如果为F32数据
                                {
                                    SendValue(pid, ADDR, AType, new PClass().UuValue(val, DEC, AType));
                                }

                            }
                            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "CIP" }))
                            {
                                new CIPs().SendValue(pid, ADDR, AType, new string[] { val.ToString() });
                            }
                        }
                        else
                        {
                            // For other connections, F32 keeps the low 32 bits and is written as a
                            // double word. UINT16, INT16 and BIT are written as one word, and
                            // every other type as a double word.
                            if (AType == "F32")//如果为F32数据
                            {
                                Send_Control(pid, ADDR, "双字写入", ((uint)(int)val).ToString());
                            }
                            else
                            {
                                Send_Control(pid, ADDR, (AType == "UINT16" || AType == "INT16" || AType.ToUpper() == "BIT") ? "字写入" : "双字写入", val.ToString());
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("SendValue");
            }

        }

        /// <summary>
        /// Runs each function configured in OPSET for a clicked control. Register writes go to
        /// Send_Control; other entries open dialogs, popups, recipes, print jobs or programs.
        /// </summary>
        public void Send_Dt_Wdt(int pid, Point P, string AD, string AType, Employee 显示文本, OpSet OPSET, int KeyVal)
        {
            try
            {
                // Entries of OPSET.开关, OPSET.扩展 and OPSET.PLC are matched by index. A missing PLC
                // entry makes cPLC default to connection 0.
                string[] funSTR = Array.ConvertAll(OPSET.开关, s => s.ToString());
                string[] STR = OPSET.扩展;  //控件向虚拟内存写指令 ON模式
                uint[] PLCS = OPSET.PLC;
                for (int i = 0; i < funSTR.Length; i++)
                {
                    int cPLC = (PLCS != null && PLCS.Length > i) ? (int)(PLCS[i]) : 0;
                    string MOD = funSTR[i];
                    // "瞬动" acts on both press and release: KeyVal 1 sets and any other value
                    // resets. Every other function runs only when KeyVal is 1.
                    if (funSTR[i] == "瞬动")
                    {
                        MOD = (KeyVal == 1 ? "置位" : "复位");
                    }
                    if (KeyVal == 1 || funSTR[i] == "瞬动")
                    {
                        // Names that BPT.find does not know are handled here. Known names become
                        // register writes through Send_Control, using OPSET.PLC[i] rather than
                        // cPLC and the address from OPSET.ACT(i).
                        if (BPT.find(funSTR[i]) == false) //功能区
                        {
                            if (funSTR[i] == "下拉选择" || funSTR[i] == "语言选择") //功能区
                            {
                                new CBoxSelected(P, cPLC, MOD, AD, AType, 显示文本);
                            }
                            if (funSTR[i] == "用户登录")
                            {
                                PClass.Login();
                            }
                            if (funSTR[i] == "密码修改")
                            {
                                PClass.UpPwd();
                            }
                            if (funSTR[i] == "权限修改")
                            {
                                权限修改.EditAuthority = true;
                            }
                            if (funSTR[i] == "关闭程序")
                            {
                                // Ends the process at once, so later entries never run.
                                Environment.Exit(0);
                            }
                            if (funSTR[i] == "最小化")
                            {
                                ((Form)PClass.CTRL).WindowState = FormWindowState.Minimized;
                            }
                            if (funSTR[i] == "通讯配置")
                            {
                                UpConfig UC = new UpConfig();
                                UC.ShowDialog();
                            }

                            if (funSTR[i] == "配方选择")
                            {
                                // Off the main screen this shows a prompt and returns, which also
                                // skips every later entry in the loop.
                                if (CONFIG.ISMAIN == false)
                                {
                                    MessageBox.Show("请到主屏上操作配方！", "Prompt");
                                    return;
                                }
                                if (STR[i].Length > 0)
                                {
                                    new SELECT_TECHS(P, STR[i]);
                                }
                            }
                            if (funSTR[i] == "配方保存")
                            {
                                if (CONFIG.ISMAIN == false)
                                {
                                    MessageBox.Show("请到主屏上操作配方！", "Prompt");
                                    return;
                                }
                                if (STR[i].Length > 0)
                                {
                                    new 配方().SAVE_TECH(STR[i]);
                                }
                            }
                            if (funSTR[i] == "配方删除")
                            {
                                if (CONFIG.ISMAIN == false)
                                {
                                    MessageBox.Show("请到主屏上操作配方！", "Prompt");
                                    return;
                                }
                                if (STR[i].Length > 0)
                                {
                                    new 配方().DEL_TECH(STR[i]);
                                }
                            }
                            if (funSTR[i] == "画面打印预览")
                            {
                                new 打印机().Printk(STR[i], true);
                            }
                            if (funSTR[i] == "画面打印")
                            {
                                new 打印机().Printk(STR[i], false);
                            }
                            if (funSTR[i] == "消息弹窗")
                            {
                                new OPENFORM().OPEN(STR[i], 0);
                            }
                            if (funSTR[i] == "界面弹窗")
                            {
                                new OPENFORM().OPEN(STR[i], 1);
                            }
                            if (funSTR[i] == "调用程序" && STR[i].Length > 0)
                            {
                                // A path starting with a backslash is taken as relative to the
                                // program folder, so "\tools\a.exe" becomes StartupPath plus
                                // "\tools\a.exe". Any other text is started as given.
                                string url = STR[i].Substring(0, 1) == "\\" ? Application.StartupPath + STR[i] : STR[i];
                                new Process() { StartInfo = { FileName = url } }.Start();
                            }
                        }
                        else
                        {
                            Send_Control((int)OPSET.PLC[i], OPSET.ACT(i), MOD, STR[i]);
                        }
                    }


                }

            }
            catch (Exception e)
            {
                new PClass().WErrTxt("ANY_PLC_16BIT Send_Dt_Wdt");
            }
        }

        /// <summary>
        /// Central write entry point: refuses writes before start-up, sends in-process addresses to
        /// USend_Control, and otherwise dispatches to drivers by connection name.
        /// </summary>
        public static void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            // Until PClass.SystemRun is set, every write is refused with a prompt.
            if (PClass.SystemRun == false)
            {
                MessageBox.Show("你还没有添加启动代码吧？请认真看完第一集视频教程，不要偷懒！", "提示！");
                return;
            }
            try
            {
                if (ADDR.Length < 2)
                {
                    return;
                }
                // Addresses that PClass.ISU accepts are in-process registers handled by
                // USend_Control. They never reach a driver.
                if (new PClass().ISU(ADDR))
                {
                    USend_Control(pid, ADDR, MOD, VSTR);
                    return;
                }
                // Each driver check is separate, so a connection name containing several matched
                // tokens is dispatched to each matching driver in this order.
                if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                {
                    new PANASONIC().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                {
                    new MCMD().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                {
                    new OMRON().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                {
                    new KEYENCE().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                {
                    new MITSUBISHI_Q().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1)
                {
                    new MITSUBISHI_FX().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                {
                    new DELTA_DVP().Send_Control(pid, ADDR, MOD, VSTR);
                }
                // Within this name, a Modbus variant and an S7 variant select different drivers,
                // and a name with both goes to both.
                if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                {
                    if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                    {
                        new SIEMENS().Send_Control(pid, ADDR, MOD, VSTR);
                    }
                    if (PControl.PNA[pid].IndexOf("_S7") > -1)
                    {
                        new SIEMENS_S7().Send_Control(pid, ADDR, MOD, VSTR);
                    }
                }
                if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "OPC" })) //OPC协议 opc.tcp://127.0.0.1:49320/
                {
                    new OPCs().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "CIP" }))
                {
                    new CIPs().Send_Control(pid, ADDR, MOD, VSTR);
                }
                if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "MQTT" }))
                {
                    new MQTTs().Send_Control(pid, ADDR, MOD, VSTR);
                }
            }
            catch (Exception e)
            {
                // Here errors are shown in a message box instead of being logged.
                MessageBox.Show(e.ToString());
            }

        }
        /// <summary>
        /// Applies a write mode directly to the in-process registers through REG.
        /// </summary>
        public static void USend_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                if (ADDR.Length < 2)
                {
                    return;
                }
                string[] WARD = ADDR.Split('.');
                // The bit modes apply only to addresses starting with "U". Other addresses in
                // these modes write nothing.
                if (MOD == "瞬动" || MOD == "置位" || MOD == "复位" || MOD == "反转")
                {
                    if (ADDR.Substring(0, 1) == "U")
                    {
                        if (MOD == "瞬动")
                        {
                            // Writes 1 and then 0 immediately, so the bit ends reset.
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
                            // Toggles the bit: a nonzero bit becomes 0 and a zero bit becomes 1.
                            REG.SET_BIT(pid, ADDR, (ushort)(REG.GET_BIT(pid, ADDR) != 0 ? 0 : 1));
                        }
                    }
                }
                else
                {
                    // The word modes apply only to addresses without a dot, so a dotted bit
                    // address writes nothing here.
                    if (WARD.Length == 1)
                    {
                        if (MOD == "字加")
                        {
                            // Arithmetic wraps in 16 bits: 65535 plus 1 stores 0, and 0 minus 1
                            // stores 65535. VSTR is parsed as a signed int and cast to uint, so
                            // "-5" in 字加 subtracts 5.
                            uint val = (uint)Convert.ToInt32(VSTR);
                            val = REG.GET_WORD(pid, ADDR) + val;
                            REG.SET_WORDs(pid, ADDR, new ushort[] { (ushort)(val & 0xFFFF) });
                        }
                        if (MOD == "字减")
                        {
                            uint val = (uint)Convert.ToInt32(VSTR);
                            val = REG.GET_WORD(pid, ADDR) - val;
                            REG.SET_WORDs(pid, ADDR, new ushort[] { (ushort)(val & 0xFFFF) });
                        }
                        if (MOD == "双字加")
                        {
                            // Double-word arithmetic wraps at 32 bits in the default unchecked
                            // context.
                            uint val = (uint)Convert.ToInt32(VSTR);
                            val = REG.GET_DWORD(pid, ADDR) + val;
                            REG.SET_DWORD(pid, ADDR, val);
                        }
                        if (MOD == "双字减")
                        {
                            uint val = (uint)Convert.ToInt32(VSTR);
                            val = REG.GET_DWORD(pid, ADDR) - val;
                            REG.SET_DWORD(pid, ADDR, val);
                        }
                        if (MOD == "字写入")
                        {
                            uint val = (uint)Convert.ToInt32(VSTR);
                            REG.SET_WORDs(pid, ADDR, new ushort[] { (ushort)(val & 0xFFFF) });
                        }
                        if (MOD == "双字写入")
                        {
                            // The text is parsed as UInt32, so negative text throws and is logged,
                            // and nothing is written.
                            REG.SET_DWORD(pid, ADDR, Convert.ToUInt32(VSTR));
                        }
                        // Comma-separated values fill consecutive words from ADDR, so "1,2,3"
                        // writes three words. Any value outside 0 to 65535 throws before anything
                        // is written.
                        if (MOD == "多字写入")
                        {
                            string[] tmp = VSTR.Split(',');
                            ushort[] toks = new ushort[tmp.Length];
                            for (int i = 0; i < tmp.Length; i++)
                            {
                                toks[i] = Convert.ToUInt16(tmp[i]);
                            }
                            REG.SET_WORDs(pid, ADDR, toks);
                        }
                        // Bytes pack low byte first, the reverse of BytesToUInt16s: bytes b0, b1,
                        // b2 give words b0 + (b1 << 8) and b2. An odd last word has a zero high
                        // byte, and the text is encoded with Encoding.Default.
                        if (MOD == "字符串写入")
                        {
                            byte[] bytes = System.Text.Encoding.Default.GetBytes(VSTR);
                            ushort[] words = new ushort[bytes.Length / 2 + (bytes.Length % 2)];
                            for (int i = 0; i < bytes.Length; i++)
                            {
                                if (i % 2 == 0)
                                {
                                    words[i / 2] = Convert.ToUInt16(bytes[i]);
                                }
                                else
                                {
                                    words[i / 2] += Convert.ToUInt16(bytes[i] << 8);
                                }
                            }
                            REG.SET_WORDs(pid, ADDR, words);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("USend_Control");
            }
        }
        /// <summary>
        /// Holds one queue of command strings per connection index. The outer list must already
        /// hold an entry for every pid used, because these methods index it without adding to it.
        /// </summary>
        public static System.Collections.Generic.List<System.Collections.Generic.List<string>> SENDList = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
        private static object LockSLADD = new object();
        /// <summary>
        /// Queues a command with PW "0". It holds LockSLADD while SLADD6 takes LockSLADD6, so calls
        /// made through here are serialized on both locks.
        /// </summary>
        public static void SLADD(int pid, string WSTR, string CSTR, string RSTR, string VSTR)
        {
            lock (LockSLADD)
            {
                try
                {
                    SLADD6(pid, WSTR, CSTR, RSTR, VSTR, "0");
                }
                catch (Exception e)
                {

                }
            }
        }
        private static object LockSLADD6 = new object();
        /// <summary>
        /// Joins the parts with underscores into one queued command. Names matching the first list
        /// get WSTR_CSTR_RSTR_VSTR.
        /// </summary>
        public static void SLADD6(int pid, string WSTR, string CSTR, string RSTR, string VSTR, string PW)
        {
            lock (LockSLADD6)
            {
                try
                {
                    if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "KEYENCE_HOSTLINK", "PANASONIC", "OMRON", "MITSUBISHI", "MC_QNA_3E", "MC_QNA_1E", "DELTA","ANY_MODBUS" }))
                    {
                        string STR = WSTR + "_" + CSTR + "_" + RSTR + "_" + VSTR;
                        SLADD_CMD(pid, STR);
                    }
                    if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            string[] ss = WSTR.Split(',');
                            // A Modbus-variant command is dropped only when CSTR does not start
                            // with "DP" and WSTR starts with SET-DT or GET-DT, then "V", then an
                            // odd number. So "GET-DT,V,101" is dropped and "GET-DT,V,100" is
                            // queued. A CSTR shorter than two characters throws and is logged.
                            if (CSTR.Substring(0, 2) == "DP" || !((ss[0] == "SET-DT" || ss[0] == "GET-DT") && (ss[1] == "V" && (Convert.ToInt32(ss[2]) % 2) > 0)))
                            {
                                // This variant carries PW as a fifth field.
                                string STR = WSTR + "_" + CSTR + "_" + RSTR + "_" + VSTR + "_" + PW;
                                SLADD_CMD(pid, STR);
                            }
                        }
                        if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            string STR = WSTR + "_" + CSTR + "_" + RSTR + "_" + VSTR;
                            SLADD_CMD(pid, STR);
                        }
                    }
                }
                catch (Exception e)
                {
                    new PClass().WErrTxt("SLADD");
                }
            }
        }
        private static object LockSENDList = new object();
        public static void SLADD_CMD(int pid, string STR)
        {
            // Shares its lock with Read, Count and RemoveAt, so no two of them overlap.
            lock (LockSENDList)
            {
                SENDList[pid].Add(STR);
            }
        }

        /// <summary>
        /// Returns the oldest command without removing it; it stays queued until RemoveAt. An empty
        /// queue or an error gives "".
        /// </summary>
        public static string Read(int pid)
        {
            lock (LockSENDList)
            {
                try
                {
                    if (SENDList[pid].Count > 0)
                    {
                        return SENDList[pid][0];
                    }
                }
                catch (Exception e)
                {
                    new PClass().WErrTxt("Read()");
                }
                return "";
            }
        }
        /// <summary>
        /// On an error, such as a pid with no list, logs it and returns 0.
        /// </summary>
        public static int Count(int pid)
        {
            lock (LockSENDList)
            {
                try
                {
                    return SENDList[pid].Count;
                }
                catch (Exception e)
                {
                    new PClass().WErrTxt("Count()");
                }
                return 0;
            }
        }

        /// <summary>
        /// Drops the oldest command. An empty queue is left unchanged.
        /// </summary>
        public static void RemoveAt(int pid)
        {
            lock (LockSENDList)
            {
                try
                {
                    if (SENDList[pid].Count > 0)
                    {
                        SENDList[pid].RemoveAt(0);
                    }
                }
                catch (Exception e)
                {
                    new PClass().WErrTxt("RemoveAt()");
                }
            }
        }

        /// <summary>
        /// Appends one UTF-8 line ending in CRLF to ERR.txt in the current working directory.
        /// </summary>
        public static void WriteTxt(string str)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str + "\r\n");
            FileStream fs;
            try
            {
                fs = System.IO.File.OpenWrite("ERR.txt");
                // File.OpenWrite neither truncates nor seeks to the end, so moving Position to
                // Length is what makes this append instead of overwriting the start of the file.
                fs.Position = fs.Length;
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("WriteTxt");
            }
        }

        /// <summary>
        /// Uses the same append pattern, writing to one file per local day under DAT, named
        /// year-month-day with the .AST extension. If DAT does not exist, the open fails and the
        /// error is only logged.
        /// </summary>
        public static void WTxt(string str)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str + "\r\n");
            FileStream fs;
            try
            {
                string pa = "DAT\\";
                fs = System.IO.File.OpenWrite(pa + DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd") + ".AST");
                fs.Position = fs.Length;
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("WTxt");
            }
        }

        /// <summary>
        /// Reads DAT\UserPar.AST in full. There is no try here, so a missing file throws to the
        /// caller.
        /// </summary>
        public static string GetTaskTxt()
        {
            return System.IO.File.ReadAllText("DAT\\UserPar.AST");
        }

    }
}
