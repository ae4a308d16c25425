/*
 * Runs a Modbus TCP slave that serves requests from the program's register store through REG. Open
 * starts a background listener bound to the address read from UDTA/THIS_IP_ADDR.TXT. Each accepted
 * connection gets its own background thread in ServiceClient, which cuts the byte stream into
 * frames by the MBAP length and passes each frame to RECV. RECV answers function codes 0x01, 0x02,
 * 0x03, 0x05, 0x0F and 0x10 by reading or writing words and bits under the PID given to Open, with
 * Roffset and Yoffset choosing between the R and Y areas for coil addresses. All connection
 * threads share these fields, and an exception while building a reply is logged and answered with
 * a Modbus exception frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Data.Common;
using GARSATEC;


namespace GARSATEC
{
    class ModbusTCP
    {
        /// <summary>
        /// Changed only by the THIS_IP_ADDR setter; reading THIS_IP_ADDR goes to the file and never
        /// to this field.
        /// </summary>
        public static string This_Ip_Addr = "127.0.0.1";
        /// <summary>
        /// Station number passed to every REG call; set by Open.
        /// </summary>
        int PID;
        private int PORT = 502;
        ThreadStart start;
        Thread listenThread;
        /// <summary>
        /// Holds the most recently accepted socket, and each new connection overwrites it; the
        /// connection threads work on their own socket, not on this field.
        /// </summary>
        public System.Net.Sockets.Socket tempSocket;
        /// <summary>
        /// Counts failed listen attempts and is never reset, so the sixth failure in this object's
        /// life ends the listener thread.
        /// </summary>
        int ConNumber = 0;// 通讯失败次数记录
        /// <summary>
        /// Coil addresses at or above the larger of Yoffset and Roffset go to that area with the
        /// offset subtracted; lower addresses go to the other area unshifted. Yoffset starts at 0.
        /// </summary>
        public int Yoffset;
        /// <summary>
        /// With the defaults (2048 &gt; 0), coil 2050 maps to R bit 2 and coil 5 maps to Y bit 5.
        /// </summary>
        public int Roffset = 2048;
        /// <summary>
        /// Returns the first line of the IP file; an existing file with no lines makes v[0] throw.
        /// </summary>
        public string RUData()
        {
            List<string> v = IsUData();
            return v[0];
        }
        //IP设置对应的自定义系统寄存器编写
        public void WUData(string V)
        {
            // Without SystemRun the file is left unchanged, although the THIS_IP_ADDR setter has
            // already updated This_Ip_Addr.
            if (!PClass.SystemRun)
            {
                return;
            }
            // Only the first line is replaced, and any further lines are written back as read.
            List<string> v = IsUData();
            v[0] = V;
            File.WriteAllLines(Application.StartupPath + "/UDTA/" + "THIS_IP_ADDR.TXT", v.ToArray());
        }
        public static string THIS_IP_ADDR
        {
            get
            {
                // Creates a throwaway instance and rereads the file on every access.
                return new ModbusTCP().RUData();
            }
            set
            {
                This_Ip_Addr = value; (new ModbusTCP()).WUData(value);
            }
        }
        
        public List<string> IsUData()
        {
            string tmpPath = Application.StartupPath + "/UDTA/" + "THIS_IP_ADDR.TXT";
            string FV = "127.0.0.1";
            if (!File.Exists(tmpPath))
            {
                File.WriteAllText(tmpPath, FV, Encoding.UTF8);
            }
            return new List<string>(File.ReadAllLines(tmpPath));
        }
        /// <summary>
        /// Stores the station and port, then starts the listener on a background thread, so the
        /// call returns at once and the thread does not keep the process alive.
        /// </summary>
        public void Open(int pid, int port)
        {
            PID = pid; PORT = port;
            start = new ThreadStart(startListen);
            listenThread = new Thread(start); listenThread.IsBackground = true;
            listenThread.Start();
        }
        private void startListen()
        {
            while (true)
            {
                try
                {
                    // The address is reread from the file on each bind attempt, so a changed IP is
                    // used only after a failure forces a rebind.
                    IPEndPoint ipe = new IPEndPoint(IPAddress.Parse(THIS_IP_ADDR), PORT);
                    Socket tcpListener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    tcpListener.Bind(ipe);
                    tcpListener.Listen(10);
                    Socket tmpSocket;
                    while (true)
                    {
                        // Accept blocks. Any exception here or while binding drops to the catch,
                        // and the next pass binds a new socket.
                        tmpSocket = tcpListener.Accept();
                        tempSocket = tmpSocket;
                        //开启子线程处理这个连接的Socket
                        Thread thread = new Thread(new ParameterizedThreadStart(ServiceClient)); thread.IsBackground = true; thread.Start(tmpSocket);
                    }
                }
                catch
                {
                    // Waits 2 s between attempts; after six failures the loop exits and the server
                    // stops listening.
                    Thread.Sleep(2000); ConNumber++;
                    if (ConNumber > 5)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Serves one client until it closes or an error occurs, buffering partial data and handing
        /// each complete frame to RECV in arrival order on this thread.
        /// </summary>
        public void ServiceClient(object client)
        {
            Socket tmpSocket = (Socket)client;
            System.Net.IPEndPoint ipe = (IPEndPoint)tmpSocket.RemoteEndPoint;
            // The stream owns the socket, so closing it at the end also closes the connection.
            NetworkStream sw = new NetworkStream(tmpSocket, true);
            byte[] recvBytes = new byte[1024];
            int have = 0;//已收到未处理的字节数
            while (true)
            {
                try
                {
                    // Reads into the free tail of the buffer, after the bytes not yet processed.
                    int dtLen = sw.Read(recvBytes, have, recvBytes.Length - have);
                    if (dtLen > 0)
                    {
                        have += dtLen;
                        // A frame is the 6 header bytes plus the MBAP length in bytes 4-5, so 00
                        // 06 gives a 12-byte frame. If 24 bytes holding two such requests arrive
                        // together, the loop runs twice; a partial frame stays in the buffer until
                        // more bytes arrive.
                        while (have >= 6 && have >= (dtLen = 6 + (recvBytes[4] << 8) + recvBytes[5]))//每帧长度见MBAP头
                        {
                            byte[] tmpTCPData = new byte[dtLen];
                            for (int i = 0; i < dtLen; i++)
                            {
                                tmpTCPData[i] = recvBytes[i];
                            }
                            RECV(sw, tmpTCPData, dtLen);
                            // Moves the leftover bytes to the start so the next frame's header is
                            // again at index 0.
                            have -= dtLen; Array.Copy(recvBytes, dtLen, recvBytes, 0, have);
                        }
                    }
                    else
                    {
                        // Read returning 0 means the remote side closed the connection.
                        break;
                    }
                }
                catch
                {
                    break;
                }
            }
            sw.Close();//对远端断线进行善后处理
        }
        /// <summary>
        /// Builds the reply for one frame in Bs and writes it to the stream. Frames shorter than 12
        /// bytes, frames with a nonzero protocol id, unknown function codes and requests failing
        /// the 0x01/0x02/0x03/0x10 checks get no reply.
        /// </summary>
        private void RECV(NetworkStream sw, byte[] recvBytes, int dtlen)
        {
            try
            {
                byte[] Bs = null;
                if (dtlen >= 12 && recvBytes[2] == 0 && recvBytes[3] == 0)//0x00和0x00
                {
                    // Read holding registers: start address in bytes 8-9, quantity in bytes 10-11,
                    // and each register read as a DT word.
                    if (recvBytes[7] == 0x03 && ReadQuantity(recvBytes) >= 1 && ReadQuantity(recvBytes) <= 125)
                    {
                        int tmpLen = Convert.ToInt32(recvBytes[10]); tmpLen = (tmpLen << 8) + Convert.ToInt32(recvBytes[11]);
                        // The reply has 9 bytes of header, unit, function and byte count, plus 2
                        // per register. For 10 registers that is 29 bytes, with an MBAP length of
                        // 23 and a byte count of 20.
                        tmpLen = 9 + tmpLen * 2;
                        Bs = new byte[tmpLen];
                        uint rbyte0 = Convert.ToUInt32(recvBytes[0]);
                        rbyte0 = (rbyte0 << 8) + Convert.ToUInt32(recvBytes[1]);
                        // Echoes the transaction id.
                        Bs[0] = Convert.ToByte((rbyte0 >> 8) & 0xff); Bs[1] = Convert.ToByte(rbyte0 & 0xff);
                        Bs[2] = Convert.ToByte(recvBytes[2]); Bs[3] = Convert.ToByte(recvBytes[3]);
                        tmpLen = tmpLen - 6; Bs[4] = Convert.ToByte((tmpLen >> 8) & 0xFF); Bs[5] = Convert.ToByte(tmpLen & 0xFF);
                        Bs[6] = Convert.ToByte(recvBytes[6]);
                        Bs[7] = Convert.ToByte(recvBytes[7]); tmpLen = tmpLen - 3;
                        Bs[8] = Convert.ToByte(tmpLen & 0xFF);
                        uint beginAddr = Convert.ToUInt32(recvBytes[8]);
                        beginAddr = (beginAddr << 8) + Convert.ToUInt32(recvBytes[9]);
                        uint tmpD = 0;
                        for (int i = 9; i < tmpLen + 9; i = i + 2)
                        {
                            // The register address becomes a 5-digit DT name, e.g. 12 gives
                            // DT00012.
                            string tmpStr = "DT" + beginAddr.ToString().PadLeft(5, '0');
                            // A FindAddr failure is only shown in a message box, which holds this
                            // connection's thread until it is closed, and the read still goes
                            // ahead.
                            try{PControl.FindAddr(tmpStr);}
                            catch (Exception e) { MessageBox.Show(e.ToString()); }
                            tmpD = REG.GET_WORD(PID,tmpStr);
                            Bs[i] = Convert.ToByte((tmpD >> 8) & 0xff);Bs[i + 1] = Convert.ToByte(tmpD & 0xff);
                            beginAddr++;
                        }
                    }
                    // Read coils (0x01) or discrete inputs (0x02): bits come from 16-bit words and
                    // are packed 8 per byte, lowest coil first.
                    if ((recvBytes[7] == 0x01 || recvBytes[7] == 0x02) && ReadQuantity(recvBytes) >= 1 && ReadQuantity(recvBytes) <= 2000)//读线圈//读输入
                    {
                        int tmpLen = Convert.ToInt32(recvBytes[10]); tmpLen = (tmpLen << 8) + Convert.ToInt32(recvBytes[11]);
                        // The byte count rounds up: 20 coils need 3 bytes, so the reply is 12
                        // bytes with an MBAP length of 6.
                        tmpLen = 9 + tmpLen / 8 + (tmpLen % 8 > 0 ? 1 : 0);
                        Bs = new byte[tmpLen];
                        uint rbyte0 = Convert.ToUInt32(recvBytes[0]);
                        rbyte0 = (rbyte0 << 8) + Convert.ToUInt32(recvBytes[1]);
                        Bs[0] = Convert.ToByte((rbyte0 >> 8) & 0xff); Bs[1] = Convert.ToByte(rbyte0 & 0xff);
                        Bs[2] = Convert.ToByte(recvBytes[2]); Bs[3] = Convert.ToByte(recvBytes[3]);
                        tmpLen = tmpLen - 6; Bs[4] = Convert.ToByte((tmpLen >> 8) & 0xFF); Bs[5] = Convert.ToByte(tmpLen & 0xFF);
                        Bs[6] = Convert.ToByte(recvBytes[6]);
                        Bs[7] = Convert.ToByte(recvBytes[7]); tmpLen = tmpLen - 3;
                        Bs[8] = Convert.ToByte(tmpLen & 0xFF);
                        uint beginAddr = Convert.ToUInt32(recvBytes[8]);
                        beginAddr = (beginAddr << 8) + Convert.ToUInt32(recvBytes[9]);
                        string tmpBh="";
                        if (recvBytes[7] == 0x01)
                        {
                            if (Roffset > Yoffset)
                            {
                                if (beginAddr >= Roffset) { beginAddr = Convert.ToUInt32(beginAddr - Roffset); tmpBh = "WR"; }
                                else { tmpBh = "WY"; }
                            }
                            else
                            {
                                if (beginAddr >= Yoffset) { beginAddr = Convert.ToUInt32(beginAddr - Yoffset); tmpBh = "WY"; }
                                else { tmpBh = "WR"; }
                            }
                        }
                        // Discrete inputs always read the WX area with no offset.
                        string mldz = recvBytes[7] == 0x02 ? "WX" : tmpBh;
                        uint tmpD = 0;
                        // Each pass fills two bytes, or 16 coils; when the byte count is odd, the
                        // last pass writes only one byte.
                        for (int i = 9; i < tmpLen + 9; i = i + 2)
                        {
                            string tmpStr = mldz + (beginAddr / 16).ToString().PadLeft(4, '0');
                            try { PControl.FindAddr(tmpStr); }
                            catch (Exception e) { MessageBox.Show(e.ToString()); }
                            tmpD = REG.GET_WORD(PID,tmpStr);
                            // Joins this word with the next one as a 32-bit value and shifts it by
                            // the start bit, so the low 16 bits are the coils from beginAddr on.
                            // For example, beginAddr 20 reads words 0001 and 0002 and shifts right
                            // by 4.
                            tmpD = (tmpD | (uint)REG.GET_WORD(PID, mldz + (beginAddr / 16 + 1).ToString().PadLeft(4, '0')) << 16) >> (int)(beginAddr % 16);//起始地址在字内的位
                            Bs[i] = Convert.ToByte(tmpD & 0xff); if (i + 1 < Bs.Length) { Bs[i + 1] = Convert.ToByte((tmpD >> 8) & 0xff); }
                            beginAddr += 16;
                        }
                    }
                    // Write single coil: the reply is the 12-byte request echoed with length 6.
                    if (recvBytes[7] == 0x05)//写线圈
                    {
                        Bs = new byte[12];
                        uint rbyte0 = Convert.ToUInt32(recvBytes[0]);
                        rbyte0 = (rbyte0 << 8) + Convert.ToUInt32(recvBytes[1]);
                        Bs[0] = Convert.ToByte((rbyte0 >> 8) & 0xff); Bs[1] = Convert.ToByte(rbyte0 & 0xff);
                        Bs[2] = Convert.ToByte(recvBytes[2]); Bs[3] = Convert.ToByte(recvBytes[3]);
                        Bs[4] = 0x00;Bs[5] = 0x06;Bs[6] = Convert.ToByte(recvBytes[6]);Bs[7] = Convert.ToByte(recvBytes[7]);
                        Bs[8] = Convert.ToByte(recvBytes[8]); Bs[9] = Convert.ToByte(recvBytes[9]);Bs[10] = Convert.ToByte(recvBytes[10]); Bs[11] = Convert.ToByte(recvBytes[11]);
                        uint yAddr = Convert.ToUInt32(recvBytes[8]);
                        yAddr = (yAddr << 8) + Convert.ToUInt32(recvBytes[9]);
                        string tmpBh = "";
                        if (Roffset > Yoffset)
                        {
                            if (yAddr >= Roffset) { yAddr = Convert.ToUInt32(yAddr - Roffset); tmpBh = "R"; }
                            else { tmpBh = "Y"; }
                        }
                        else
                        {
                            if (yAddr >= Yoffset) { yAddr = Convert.ToUInt32(yAddr - Yoffset); tmpBh = "Y"; }
                            else { tmpBh = "R"; }
                        }
                        // The bit name is the word number in 3 digits plus the bit as one hex
                        // digit: coil 35 becomes Y0023, and with the default offsets coil 2083
                        // becomes R0023.
                        string tmpAddr = (yAddr / 16).ToString().PadLeft(3, '0');
                        tmpAddr = tmpBh + tmpAddr + (yAddr % 16).ToString("X1");
                        uint tmpYZ = Convert.ToUInt32(recvBytes[10]);
                        tmpYZ = (tmpYZ << 8) + Convert.ToUInt32(recvBytes[11]);
                        // Any nonzero value sets the bit to 1, and 0 clears it.
                        REG.SEND_WBit(PID,tmpAddr, tmpYZ == 0 ? ((ushort)0) : ((ushort)1));
                    }
                    // Write multiple coils: only whole 16-bit words are accepted.
                    if (recvBytes[7] == 0x0F)//写线圈
                    {
                        Bs = new byte[12];
                        uint rbyte0 = Convert.ToUInt32(recvBytes[0]);
                        rbyte0 = (rbyte0 << 8) + Convert.ToUInt32(recvBytes[1]);
                        Bs[0] = Convert.ToByte((rbyte0 >> 8) & 0xff); Bs[1] = Convert.ToByte(rbyte0 & 0xff);
                        Bs[2] = Convert.ToByte(recvBytes[2]); Bs[3] = Convert.ToByte(recvBytes[3]);
                        Bs[4] = 0x00; Bs[5] = 0x06; Bs[6] = Convert.ToByte(recvBytes[6]); Bs[7] = Convert.ToByte(recvBytes[7]);
                        Bs[8] = Convert.ToByte(recvBytes[8]); Bs[9] = Convert.ToByte(recvBytes[9]); Bs[10] = Convert.ToByte(recvBytes[10]); Bs[11] = Convert.ToByte(recvBytes[11]);
                        uint wAddr = Convert.ToUInt32(recvBytes[8]);
                        wAddr = (wAddr << 8) + Convert.ToUInt32(recvBytes[9]);
                        int Nums= Convert.ToInt32(recvBytes[10]);
                        Nums = (Nums << 8) + Convert.ToInt32(recvBytes[11]);
                        // Start and count must be multiples of 16, the count must be 1 to 1968,
                        // and byte 12 must equal count/8 with that many bytes present; otherwise
                        // the reply is exception code 2 with function 0x8F.
                        if (wAddr % 16 == 0 && Nums % 16 == 0 && Nums >= 1 && Nums <= 1968 && HasPayload(recvBytes, dtlen, Nums / 8))
                        {
                            string tmpBh = "";
                            if (Roffset > Yoffset)
                            {
                                if (wAddr >= Roffset) { wAddr = Convert.ToUInt32(wAddr - Roffset); tmpBh = "WR"; }
                                else { tmpBh = "WY"; }
                            }
                            else
                            {
                                if (wAddr >= Yoffset) { wAddr = Convert.ToUInt32(wAddr - Yoffset); tmpBh = "WY"; }
                                else { tmpBh = "WR"; }
                            }
                            byte[] payload = new byte[recvBytes[12]];
                            int n = 0;
                            for (int i = 13; i < (13 + payload.Length) && i < recvBytes.Length; i++) { payload[n] = recvBytes[i]; n++; }
                            Nums = Nums / 16;//线圈内长度为16个B
                            ushort[] Data = new ushort[Nums];
                            // Each byte pair becomes one word with the first byte low, matching
                            // coil order: bytes 01 80 give 0x8001, meaning coils 0 and 15 are set.
                            for (int i = 0; i < payload.Length; i = i + 2) { int word = i / 2; Data[word] = payload[i + 1]; Data[word] = (ushort)(Data[word] << 8); if (i + 1 < payload.Length) { Data[word] += payload[i]; } }
                            // Writes from the word index of the mapped address; with the default
                            // offsets, address 2064 gives WR0001.
                            REG.SEND_WDs(PID, tmpBh + (wAddr / 16).ToString().PadLeft(4, '0'), Data);
                        }
                        else { Bs = new byte[] { Bs[0], Bs[1], 0, 0, 0, 3, Bs[6], 0x8F, 2 }; }//只写整字:异常应答
                    }
                    // Write multiple registers: quantity 1 to 123, byte count equal to twice the
                    // quantity with all data present; the reply echoes the address and quantity.
                    if (recvBytes[7] == 0x10 && ReadQuantity(recvBytes) >= 1 && ReadQuantity(recvBytes) <= 123 && HasPayload(recvBytes, dtlen, ReadQuantity(recvBytes) * 2))//写寄存器
                    {
                        Bs = new byte[12];
                        uint rbyte0 = Convert.ToUInt32(recvBytes[0]);
                        rbyte0 = (rbyte0 << 8) + Convert.ToUInt32(recvBytes[1]);
                        Bs[0] = Convert.ToByte((rbyte0 >> 8) & 0xff); Bs[1] = Convert.ToByte(rbyte0 & 0xff);
                        Bs[2] = Convert.ToByte(recvBytes[2]); Bs[3] = Convert.ToByte(recvBytes[3]);
                        Bs[4] = 0x00; Bs[5] = 0x06; Bs[6] = Convert.ToByte(recvBytes[6]); Bs[7] = Convert.ToByte(recvBytes[7]);
                        Bs[8] = Convert.ToByte(recvBytes[8]); Bs[9] = Convert.ToByte(recvBytes[9]); Bs[10] = Convert.ToByte(recvBytes[10]); Bs[11] = Convert.ToByte(recvBytes[11]);
                        uint wAddr = Convert.ToUInt32(recvBytes[8]);
                        wAddr = (wAddr << 8) + Convert.ToUInt32(recvBytes[9]);
                        byte[] payload = new byte[recvBytes[12]];
                        int n = 0;
                        for (int i = 13; i < (13 + payload.Length) && i < recvBytes.Length; i++) { payload[n] = recvBytes[i]; n++; }
                        int wordCount = (recvBytes[10] << 8) + recvBytes[11];
                        ushort[] Data = new ushort[wordCount];
                        // Registers are big-endian: bytes 12 34 become 0x1234.
                        for (int i = 0; i < payload.Length; i = i + 2) { int word = i / 2; Data[word] = payload[i]; Data[word] = (ushort)(Data[word] << 8); if (i + 1 < payload.Length) { Data[word] += payload[i + 1]; } }
                        REG.SEND_WDs(PID, "DT" + wAddr.ToString().PadLeft(5, '0'), Data);
                    }
                }
                // Bs stays null when no branch built a reply, so nothing is sent.
                if (Bs != null && Bs.Length > 0)
                {
                    sw.Write(Bs, 0, Bs.Length);
                }
            }
            catch (Exception e)
            {
                new PClass().WErrTxt("ModbusTCP RECV:" + e.Message);
                // This write sits outside the try, so if it fails the exception reaches
                // ServiceClient, which then closes the connection.
                sw.Write(new byte[] { recvBytes[0], recvBytes[1], 0, 0, 0, 3, recvBytes[6], (byte)(recvBytes[7] | 0x80), 4 }, 0, 9);//异常应答:从站设备故障
            }
        }
        /// <summary>
        /// Big-endian quantity from bytes 10-11; it is only called after the 12-byte minimum has
        /// been checked.
        /// </summary>
        private static int ReadQuantity(byte[] frame)
        {
            return (frame[10] << 8) + frame[11];
        }
        private static bool HasPayload(byte[] frame, int dtlen, int byteCount)
        {
            // True when byte 12 equals the expected byte count and the whole payload follows the
            // 13-byte header; for example, 2 registers need byte 12 = 4 and at least 17 bytes.
            return dtlen > 12 && frame[12] == byteCount && dtlen >= 13 + byteCount;
        }
        #region 获得本机无线连接IP地址
        /// <summary>
        /// 获得本机无线连接IP地址
        /// </summary>

        public string GetWirelessIp()
        {

            // Returns the first IPv4 unicast address of the first adapter whose name equals a
            // fixed name or contains WLAN, or an empty string when there is none.
            try
            {
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                int count = adapters.Length;
                for (int i = 0; i < count; i++)
                {
                    NetworkInterface adapter = adapters[i];
                    if (adapter.Name == "无线网络连接" || adapter.Name.IndexOf("WLAN") > -1)
                    {
                        foreach (var info in adapter.GetIPProperties().UnicastAddresses)
                        {
                            if (info.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                return info.Address.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Errors are logged, and the method then returns the empty string.
                new PClass().WErrTxt("GetWirelessIp");
            }
            return "";

        }

        #endregion 获得本机无线连接IP地址
    }
}
