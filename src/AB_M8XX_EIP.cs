using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace GARSATEC
{
    /// <summary>
    /// AB Micro800 EtherNet/IP 通道（CIP），参数为该通道的配置字符串 "AB_CIP;IP;端口"（端口缺省 44818）。
    /// 注册会话后，后台线程按 CIPs.DAT[pid] 登记的标签与个数循环读取（Read Tag），结果存入 CIPs 缓存；
    /// EIP_CIP 的写入（Write Tag）也经 SEND 走同一会话。
    /// </summary>
    public class AB_M8XX_EIP
    {
        int PlcNumber;
        string IP = "";
        int PORT = 44818;
        Socket S = null;
        uint Session = 0;
        object LockSEND = new object();

        public AB_M8XX_EIP(int pid, string ComTxt)
        {
            PlcNumber = pid;
            String[] MD = ComTxt.Split(';');
            IP = MD.Length > 1 ? MD[1] : "";
            // On a malformed third field TryParse sets PORT to 0, not 44818.
            if (MD.Length > 2) int.TryParse(MD[2], out PORT);
            // A background thread, so this loop never keeps the process alive after the main
            // window closes.
            Thread SthT = new Thread(runwhile);
            SthT.IsBackground = true;
            SthT.Start();
        }

        //后台循环读取登记的标签
        void runwhile()
        {
            // The loop runs until PClass.CTRL is disposed, then drops the connection.
            while (!PClass.CTRL.IsDisposed)
            {
                try
                {
                    // Until CIPs.DAT has a list for this PLC number, each pass only sleeps.
                    if (CIPs.DAT.Count > PlcNumber)
                    {
                        List<string[]> D = CIPs.DAT[PlcNumber];
                        for (int i = 0; i < D.Count; i++)
                        {
                            string ADDR = D[i][1];
                            // D[i][1] is the tag and D[i][3] the element count; an empty or
                            // non-numeric count throws into the catch below.
                            byte[] R = SEND(new EIP_CIP().READ_TAG(ADDR, Convert.ToUInt16(D[i][3])));
                            // 回复: CC 00 状态 附加状态字数 [附加状态] 类型(2) 数据
                            int p = 4 + R[3] * 2;
                            // p skips 4 reply header bytes plus R[3] extra status words. For
                            // example, R[3]=1 gives p=6, with the type at 6-7 and data from 8.
                            // Error replies are not cached, so the previous value stays.
                            if (R[0] == 0xCC && R[2] == 0 && R.Length >= p + 2)
                            {
                                byte[] V = new byte[R.Length - p - 2];
                                Array.Copy(R, p + 2, V, 0, V.Length);
                                CIPs.SETVAL(PlcNumber, ADDR, (R[p] + (R[p + 1] << 8)).ToString("X"), V);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // SEND has already closed the socket, so after this one-second pause the next
                    // pass reconnects and registers again.
                    Thread.Sleep(1000);
                }
                Thread.Sleep(50);
            }
            Close();
        }

        /// <summary>
        /// 经 SendRRData 的 Unconnected Send 发出一条 CIP 请求，返回目标的 CIP 回复。
        /// 未连接时先连接并注册会话；出错时断开并抛出，下次再连。
        /// </summary>
        public byte[] SEND(byte[] REQ)
        {
            lock (LockSEND)
            {
                try
                {
                    if (S == null)
                    {
                        // The connection and session are made lazily under the lock, so the
                        // polling thread and writers share one session.
                        S = new TimeOutSocket().Connect(IP, PORT, 1000);
                        S.ReceiveTimeout = 1000;
                        // RegisterSession (0x65) with protocol version 1 and no options; EXCHANGE
                        // stores the returned session handle.
                        EXCHANGE(0x65, new byte[] { 1, 0, 0, 0 });
                    }
                    // Unconnected Send 到 Connection Manager (20 06 24 01)，路由 端口1 槽0
                    List<byte> U = new List<byte> { 0x52, 0x02, 0x20, 0x06, 0x24, 0x01, 0x0A, 0x0E, (byte)REQ.Length, (byte)(REQ.Length >> 8) };
                    U.AddRange(REQ);
                    // An odd-length request gets one pad byte, while the length field above keeps
                    // the unpadded size.
                    if (REQ.Length % 2 == 1) U.Add(0);
                    // Route path of one word: port 1, slot 0.
                    U.AddRange(new byte[] { 0x01, 0x00, 0x01, 0x00 });
                    // 接口句柄(4) 超时(2) 项数2: 空地址项 + 未连接数据项 B2
                    List<byte> D = new List<byte> { 0, 0, 0, 0, 0x0A, 0, 2, 0, 0, 0, 0, 0, 0xB2, 0, (byte)U.Count, (byte)(U.Count >> 8) };
                    D.AddRange(U);
                    // SendRRData (0x6F).
                    byte[] R = EXCHANGE(0x6F, D.ToArray());
                    int n = 8, len = 0;
                    // Items start after the interface handle (4), timeout (2) and item count (2).
                    // Each item is type(2) length(2) data, and the loop stops at the B2 data item.
                    for (int i = 0; i < R[6] + (R[7] << 8); i++)
                    {
                        len = R[n + 2] + (R[n + 3] << 8);
                        if (R[n] == 0xB2) break;
                        n += 4 + len;
                    }
                    byte[] RET = new byte[len];
                    Array.Copy(R, n + 4, RET, 0, len);
                    return RET;
                }
                catch (Exception)
                {
                    // Any error drops both socket and session so the next call registers afresh,
                    // then rethrows to the caller.
                    Close();
                    throw;
                }
            }
        }

        //发一个封装帧，返回回复的数据部分
        byte[] EXCHANGE(ushort CMD, byte[] DAT)
        {
            // A 24-byte encapsulation header. Status, sender context and options stay zero.
            byte[] H = new byte[24 + DAT.Length];
            H[0] = (byte)CMD; H[1] = (byte)(CMD >> 8);
            H[2] = (byte)DAT.Length; H[3] = (byte)(DAT.Length >> 8);
            BitConverter.GetBytes(Session).CopyTo(H, 4);
            DAT.CopyTo(H, 24);
            S.Send(H);
            byte[] RH = RECV(24);
            uint ST = BitConverter.ToUInt32(RH, 8);
            // A nonzero encapsulation status at offset 8 aborts the exchange, and SEND's catch
            // then closes the connection.
            if (ST != 0) throw new Exception("EIP status " + ST.ToString("X"));
            if (CMD == 0x65) Session = BitConverter.ToUInt32(RH, 4);
            // Reply data length is read from header bytes 2-3, little-endian.
            return RECV(RH[2] + (RH[3] << 8));
        }

        byte[] RECV(int LEN)
        {
            byte[] B = new byte[LEN];
            int n = 0;
            while (n < LEN)
            {
                int r = S.Receive(B, n, LEN - n, SocketFlags.None);
                // Receive returning 0 means the peer closed, which is treated as an error.
                if (r <= 0) throw new SocketException();
                n += r;
            }
            return B;
        }

        void Close()
        {
            // Close takes the same lock as SEND, so it cannot drop the socket mid-exchange.
            // Re-entry from SEND's catch is allowed by Monitor.
            lock (LockSEND)
            {
                if (S != null) { try { S.Close(); } catch (Exception) { } }
                S = null;
                Session = 0;
            }
        }
    }
}
