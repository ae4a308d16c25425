using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// Modbus as the example host runs it: the TCP masters of PLC 0, 13 (MITSUBISHI_FX preset) and
    /// 14 (DELTA_AS preset) against the stand-in, the RTU frames of PLC 1 and 2 on the shared
    /// line COM7 (Mono drives no serial port here), and the Modbus TCP server on port 5502.
    /// </summary>
    [Collection("HMI")]
    public class ModbusTests
    {
        [Fact]
        public void 写入模式_经DCON到达PLC()
        {
            var form = HMI.Form;
            string[] 位 = { "置位", "复位", "置位", "瞬动", "反转", "反转" };
            // Each step starts from the previous one: on, off, on, pulse ends off, toggled on,
            // toggled off.
            int[] 位后 = { 1, 0, 1, 0, 1, 0 };
            for (int i = 0; i < 位.Length; i++)
            {
                DCON.Send_Control(0, "M20.1", 位[i], "");                   // coil 20 * 16 + 1
                Assert.True(HMI.Until(() => HMI.读位(321) == 位后[i]), 位[i]);
            }

            // D30 starts at 0x0100, so each bit write must keep the other bits. Bit 3 adds 0x0008,
            // giving 0x0108.
            HMI.写字(30, 0x0100);
            string[] 字位 = { "置位", "复位", "反转" };
            int[] 字位后 = { 0x0108, 0x0100, 0x0108 };
            for (int i = 0; i < 字位.Length; i++)
            {
                DCON.Send_Control(0, "D30.3", 字位[i], "");
                Assert.True(HMI.Until(() => HMI.读字(30) == 字位后[i]), "D30.3 " + 字位[i]);
            }
            DCON.Send_Control(14, "D30.12", "置位", "");                      // PLC 14 (DELTA_AS): bits in decimal
            // Decimal bit 12 adds 0x1000 to the 0x0108 left by the loop above, giving 0x1108.
            Assert.True(HMI.Until(() => HMI.读字(30) == 0x1108));

            // D32 and D33 hold the double word 0x1FFFF, low word first.
            HMI.写字(31, 10); HMI.写字(32, 0xFFFF); HMI.写字(33, 1);
            var 字 = new[]
            {
                new { 模式 = "字加", 地址 = "D31", 值 = "5", 结果 = new[] { 31, 15 } },
                new { 模式 = "字减", 地址 = "D31", 值 = "3", 结果 = new[] { 31, 12 } },
                new { 模式 = "双字加", 地址 = "D32", 值 = "1", 结果 = new[] { 32, 0, 2 } },          // 0x1FFFF + 1, low word first
                new { 模式 = "双字减", 地址 = "D32", 值 = "2", 结果 = new[] { 32, 0xFFFE, 1 } },
                new { 模式 = "字写入", 地址 = "D34", 值 = "-1", 结果 = new[] { 34, 0xFFFF } },
                new { 模式 = "双字写入", 地址 = "D35", 值 = "305419896", 结果 = new[] { 35, 0x5678, 0x1234 } },
                new { 模式 = "多字写入", 地址 = "D37", 值 = "1,2,3", 结果 = new[] { 37, 1, 2, 3 } },
                new { 模式 = "字符串写入", 地址 = "D44", 值 = "ABC", 结果 = new[] { 44, 0x4241, 0x0043 } },
            };
            foreach (var w in 字)
            {
                DCON.Send_Control(0, w.地址, w.模式, w.值);
                // 结果[0] is the first register and the rest are the words expected from it onward.
                Assert.True(HMI.Until(() => Enumerable.Range(1, w.结果.Length - 1).All(n => HMI.读字(w.结果[0] + n - 1) == w.结果[n])), w.模式);
            }

            // U5=10, U6=0, U7=1. U6/U7 is the double word 0x10000, so subtracting 2 gives 0xFFFE.
            // These are checked without waiting because the U registers are not sent.
            REG.SET_WORDs(0, "U5", new ushort[] { 10, 0, 1 });                // U registers stay in REG
            DCON.Send_Control(0, "U5", "字减", "3");
            DCON.Send_Control(0, "U6", "双字减", "2");
            Assert.Equal(7, REG.GET_WORD(0, "U5"));
            Assert.Equal(0xFFFEu, REG.GET_DWORD(0, "U6"));
        }

        [Fact]
        public void 位读入REG_程序的SEND_和预设的偏移()
        {
            var form = HMI.Form;
            // Function 5 writes coil 50 * 16 + 2 = 802. 0xFF00 means on.
            HMI.Modbus(HMI.MODBUS, 5, 50 * 16 + 2, 0xFF00);
            Assert.True(HMI.Until(() => REG.GET_BIT(0, "M50.2") == 1));
            REG.SEND_WBit(0, "M50.5", 1);
            // M50.5 maps to coil 50 * 16 + 5 = 805.
            Assert.True(HMI.Until(() => HMI.读位(805) == 1));
            REG.SEND_DWord(0, "D60", 0x12345678);
            // The double word is sent low word first.
            Assert.True(HMI.Until(() => HMI.读字(60) == 0x5678 && HMI.读字(61) == 0x1234));
            HMI.写字(62, 777);
            REG.SEND_RDs(0, "D62", 1);
            // SEND_RDs asks for a read, and the word lands in REG.DT.
            Assert.True(HMI.Until(() => REG.DT[0, 62] == 777));
            HMI.Modbus(HMI.MODBUS, 5, 70 * 16 + 3, 0xFF00);                    // PLC 0 reads X and M words as coils
            HMI.Modbus(HMI.MODBUS, 5, 116 * 16 + 1, 0xFF00);
            REG.SEND_RDs(0, "X70", 1);
            REG.SEND_RDs(0, "M100", 17);                                       // 16 words, then M116
            // X70.3 gives word value 8 and M116.1 gives 2. A 17-word read from M100 reaches M116.
            Assert.True(HMI.Until(() => REG.WX[0, 70] == 8 && REG.WR[0, 116] == 2));
            HMI.写字(63, 0x0100);
            REG.SEND_WBit(0, "D63.2", 1);
            // 0x0100 with bit 2 set is 0x0104.
            Assert.True(HMI.Until(() => HMI.读字(63) == 0x0104));

            HMI.写字(2012, 555);                                               // PLC 13: D at 2000, M coils at 1000
            Assert.True(HMI.Until(() => REG.GET_WORD(13, "D12") == 555));
            REG.SEND_WDs(13, "D13", new ushort[] { 66 });
            REG.SEND_WBit(13, "M3", 1);
            // D13 lands at 2013 and M3 at 1003.
            Assert.True(HMI.Until(() => HMI.读字(2013) == 66 && HMI.读位(1003) == 1));
            HMI.Modbus(HMI.MODBUS, 5, 24576 + 31, 0xFF00);                     // PLC 14: X coils at 24576, X1.15 is bit 31
            Assert.True(HMI.Until(() => REG.GET_BIT(14, "X1.15") == 1));
        }

        static byte[] 帧(params byte[] b) { return b; }
        static byte[] 码(string s) { return Encoding.Default.GetBytes(s); }

        [Fact]
        public void RTU_共用串口的帧_站号_CRC_功能码()
        {
            var form = HMI.Form;
            MCOM 线 = PControl.mcom[7];                                        // PLC 1 (SN=2) and 2 (XINJE_XC, SN=3) share COM7
            Assert.NotNull(线);
            // Station 2, function 3, start 10, count 2, with the CRC low byte first.
            Assert.Equal(帧(2, 3, 0, 10, 0, 2, 0xE4, 0x3A), 线.CRC16(new MCMD().TxdFormat(1, 码("GET-DT,D,10,2"))));
            // Function 16 writes 2 registers (4 bytes) with the values 0x0001 and 0x002A.
            Assert.Equal(帧(2, 0x10, 0, 5, 0, 2, 4, 0, 1, 0, 0x2A, 0xEC, 0xCB), 线.CRC16(new MCMD().TxdFormat(1, 码("SET-DT,D,0005,0001002A"))));
            Assert.Equal(帧(3, 1, 0x40, 0, 0, 16, 0x29, 0xE4), 线.CRC16(new MCMD().TxdFormat(2, 码("GET-DT,X,0,1"))));
            // Y coils start at 0x4800. The 16 coils carry 0x1234 low byte first.
            Assert.Equal(帧(3, 0x0F, 0x48, 0, 0, 16, 2, 0x34, 0x12, 0xA5, 0x89), 线.CRC16(new MCMD().TxdFormat(2, 码("SET-DT,Y,0,1234"))));
            REG.SEND_WBit(2, "Y13", 1);                                       // octal Y13 is bit 11, Y coils at 18432
            string 命令 = DCON.Read(2).Split('_')[0];
            DCON.RemoveAt(2);
            Assert.Equal("SET-BIT,Y,11,1", 命令);
            // Function 5 on 0x4800 + 11 = 0x480B.
            Assert.Equal(帧(3, 5, 0x48, 0x0B, 0xFF, 0, 0xEB, 0xBA), 线.CRC16(new MCMD().TxdFormat(2, 码(命令))));

            var C = new COM(1);
            var M = new ALL_MODBUS(1, C);
            byte[] 答 = 帧(2, 3, 4, 0, 10, 0, 20, 0xE9, 0x3E);
            // A partial frame gives nothing until the remaining bytes arrive.
            Assert.Equal("", M.RXD(C, 答.Take(4).ToArray()));                 // the rest of the frame is still on its way
            // The read words 10 and 20 come back as hex 000A and 0014.
            Assert.Equal("%01$RD000A0014**\r", M.RXD(C, 答.Skip(4).ToArray()));
            // One flipped CRC bit makes the reply rejected.
            答[8] ^= 1;
            Assert.Equal("", M.RXD(C, 答));
            M.RxData = null;                                                    // as TXD does before the next request
            Assert.Equal("", M.RXD(C, 线.CRC16(帧(3, 3, 2, 0, 10))));          // another station's reply
            M.RxData = null;
            // A write acknowledgement becomes a WD reply.
            Assert.Equal("%01$WD**\r", M.RXD(C, 线.CRC16(帧(2, 0x10, 0, 5, 0, 2))));
            Assert.Equal("%01$RC0F00**\r", M.RXD(C, 线.CRC16(帧(2, 1, 2, 0x0F, 0))));

            var 空线 = new MCOM("COM=99");                                     // no such port: its loop runs here
            var 环 = new Thread(空线.runwhile) { IsBackground = true };
            环.Start();
            try
            {
                空线.WTXD.Add("0;GET-DT,D,10,2");
                Assert.True(HMI.Until(() => 空线.WTXD.Count == 0));
                byte[] 答0 = 线.CRC16(帧(COM.SN[0], 3, 4, 0, 10, 0, 20));
                空线.RXD(答0);
                Thread.Sleep(2000);                                             // then idle, past the time limit
                // The reply is stored as its bytes in decimal, joined by commas.
                Assert.Equal(string.Join(",", 答0), MCOM.RDT[0]);
                Assert.DoesNotContain("OUTTIME!", MCOM.RDT);
            }
            finally { 环.Abort(); }
        }

        /// <summary>One request with transaction id 0x1234 to the example's Modbus TCP server; empty when it does not answer.</summary>
        static byte[] 请求(int port, params byte[] pdu)
        {
            try
            {
                using (var c = new TcpClient("127.0.0.1", port))
                {
                    byte[] q = new byte[7 + pdu.Length];
                    // MBAP header: transaction 0x1234, protocol 0, length = unit id + PDU, unit 1.
                    q[0] = 0x12; q[1] = 0x34; q[5] = (byte)(pdu.Length + 1); q[6] = 1;
                    Array.Copy(pdu, 0, q, 7, pdu.Length);
                    c.GetStream().Write(q, 0, q.Length);
                    byte[] r = new byte[260];
                    // Poll takes microseconds, so this waits 3 s for a reply.
                    if (!c.Client.Poll(3000000, SelectMode.SelectRead)) return new byte[0];
                    int n = c.GetStream().Read(r, 0, r.Length);
                    Array.Resize(ref r, n);
                    return r;
                }
            }
            catch (Exception e) when (e is SocketException || e is IOException) { return new byte[0]; }
        }

        [Fact]
        public void ModbusTCP服务器_答以PLC的值_写入的线圈和寄存器读回()
        {
            var form = HMI.Form;
            var 设置 = form.config.MODBUS_TCP服务器设置.设置端口对应的PLC[0];   // PLC 9 (Mewtocol) on port 5502
            int port = (int)设置.端口号;
            基恩士松下Tests.MEW("WDD0007000070E110");                            // DT70 = 4321 on the PLC
            byte[] r = null;
            // Register values arrive big-endian in r[9] and r[10].
            Assert.True(HMI.Until(() => (r = 请求(port, 3, 0, 70, 0, 1)).Length == 11 && r[9] * 256 + r[10] == 4321), BitConverter.ToString(r));
            // Length 5 = unit + function + byte count + two data bytes.
            Assert.Equal(帧(0x12, 0x34, 0, 0, 0, 5, 1, 3, 2), r.Take(9).ToArray());

            Assert.Equal(帧(0x12, 0x34, 0, 0, 0, 6, 1, 0x10, 0, 71, 0, 2), 请求(port, 0x10, 0, 71, 0, 2, 4, 0, 9, 0, 10));
            Assert.Equal(帧(0x12, 0x34, 0, 0, 0, 6, 1, 5, 0, 2, 0xFF, 0), 请求(port, 5, 0, 2, 0xFF, 0));      // coil 2: Y2
            // 0x8F is function 0x0F with the exception bit set, and code 2 is an illegal data
            // address.
            Assert.Equal(帧(0x12, 0x34, 0, 0, 0, 3, 1, 0x8F, 2), 请求(port, 0x0F, 0, 3, 0, 1, 1, 1));         // coil 3 alone is not written: no success reply
            Assert.True(HMI.Until(() => (r = 请求(port, 3, 0, 71, 0, 2)).Length == 13 && r[10] == 9 && r[12] == 10), BitConverter.ToString(r));
            // Coils 0..15: r[9] = 4 means only coil 2 (Y2) is on in the first byte.
            Assert.True(HMI.Until(() => (r = 请求(port, 1, 0, 0, 0, 16)).Length == 11 && r[9] == 4 && r[10] == 0), BitConverter.ToString(r));
            Assert.Equal("9 10", 基恩士松下Tests.字(基恩士松下Tests.MEW("RDD0007100072")));

            r = 请求(port, 1, 0, 0, 0, 8);                                      // 8 coils: one data byte
            // Length 4 = unit + function + count + one coil byte.
            Assert.Equal(帧(0x12, 0x34, 0, 0, 0, 4, 1, 1, 1), r.Take(9).ToArray());
            Assert.Equal(10, r.Length);
            r = 请求(port, 1, 0, 2, 0, 8);                                      // coils 2..9: Y2 is the first
            Assert.Equal(1, r.Length == 10 ? r[9] & 1 : -1);

            for (int k = 0; k < 10; k++)                                       // clients connecting together: each is served and closed
            {
                var 多 = Enumerable.Range(0, 8).Select(n => new TcpClient("127.0.0.1", port)).ToArray();
                foreach (var c in 多) c.GetStream().Write(帧(0x12, 0x34, 0, 0, 0, 6, 1, 3, 0, 70, 0, 1), 0, 12);
                // Closing the send side must still get an answer, followed by the server closing
                // the connection.
                foreach (var c in 多) c.Client.Shutdown(SocketShutdown.Send);
                // 11 bytes = 9 header bytes + one register.
                Assert.All(多, c => Assert.Equal(11, c.Client.Poll(3000000, SelectMode.SelectRead) ? c.GetStream().Read(new byte[260], 0, 260) : 0));
                // Receiving 0 bytes means the server closed the connection.
                Assert.All(多, c => Assert.True(c.Client.Poll(3000000, SelectMode.SelectRead) && c.Client.Receive(new byte[1]) == 0));
                foreach (var c in 多) c.Close();
            }
        }
    }
}
