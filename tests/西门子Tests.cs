using System;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// PLC 6 (SIEMENS_S7) against stubs/s7_plc.py: GARSATEC's S7comm channel (SIEMENS_S7_COM, SIEMENS_S7)
    /// polls the areas REG asks for and sends DCON's writes. The test reads and writes the PLC's memory
    /// as a second S7 client, with its own frames.
    /// </summary>
    [Collection("HMI")]
    public class 西门子Tests
    {
        /// <summary>
        /// The S7 PLC index and the port of the S7 server it polls.
        /// </summary>
        const int P = 6, PORT = 5102;
        /// <summary>
        /// S7 area codes for inputs, outputs, flags and data blocks.
        /// </summary>
        const byte I = 0x81, Q = 0x82, M = 0x83, DB = 0x84;

        /// <summary>Connect (COTP, setup communication), one job; the reply's bytes from the data part on.</summary>
        static byte[] 作业(byte[] param, byte[] data)
        {
            // Each job uses a new connection, separate from the channel's own.
            using (var c = new TcpClient("127.0.0.1", PORT))
            {
                var s = c.GetStream();
                // TPKT plus a COTP connection request; S7 frames are accepted only after it.
                帧(s, new byte[] { 3, 0, 0, 22, 17, 0xE0, 0, 0, 0, 1, 0, 0xC0, 1, 0x0A, 0xC1, 2, 1, 0, 0xC2, 2, 1, 1 });
                // Setup communication: one job at a time each way, PDU length 0x01E0 = 480.
                帧(s, S7(new byte[] { 0xF0, 0, 0, 1, 0, 1, 1, 0xE0 }, new byte[0]));
                byte[] r = 帧(s, S7(param, data));
                // Offset 21 = TPKT 4 + COTP 3 + ack header 12 + function and item count 2.
                Assert.Equal(0xFF, r[21]);                                  // item return code: success
                // Four more bytes (return code, transport size, length) precede the data; a write
                // reply has none, so this is empty.
                return r.Skip(25).ToArray();
            }
        }
        static byte[] S7(byte[] param, byte[] data)
        {
            // 17 = TPKT 4 + COTP data 3 + S7 job header 10.
            var f = new byte[17 + param.Length + data.Length];
            // The parameter and data lengths go in single bytes with the high byte 0, so each must
            // be under 256.
            new byte[] { 3, 0, (byte)(f.Length >> 8), (byte)f.Length, 2, 0xF0, 0x80, 0x32, 1, 0, 0, 0, 1, 0, (byte)param.Length, 0, (byte)data.Length }.CopyTo(f, 0);
            param.CopyTo(f, 17);
            data.CopyTo(f, 17 + param.Length);
            return f;
        }
        /// <summary>
        /// Reads the 4-byte TPKT header, then grows the buffer once to the total length it gives;
        /// the header is included in the result.
        /// </summary>
        static byte[] 帧(NetworkStream s, byte[] f)
        {
            s.Write(f, 0, f.Length);
            var r = new byte[4];
            int n = 0;
            while (n < r.Length)
            {
                n += s.Read(r, n, r.Length - n);
                if (n == 4 && r.Length == 4) Array.Resize(ref r, (r[2] << 8) + r[3]);
            }
            return r;
        }
        /// <summary>
        /// n bytes at a bit address of addr × 8 in three bytes; addr 100 gives bit 800, bytes 00 03
        /// 20.
        /// </summary>
        static byte[] 项(byte fun, byte area, int db, int addr, int n) =>
            new byte[] { fun, 1, 0x12, 0x0A, 0x10, 2, 0, (byte)n, (byte)(db >> 8), (byte)db, area, (byte)(addr >> 13), (byte)(addr >> 5), (byte)(addr << 3) };
        static byte[] 读(byte area, int db, int addr, int n) => 作业(项(4, area, db, addr, n), new byte[0]);
        static void 写(byte area, int db, int addr, params byte[] v)
        {
            var d = new byte[4 + v.Length];
            // Return code 0, transport size 4 and the length in bits; 2 bytes give 16.
            d[1] = 4; d[3] = (byte)(v.Length * 8);
            v.CopyTo(d, 4);
            作业(项(5, area, db, addr, v.Length), d);
        }
        static string 十六进制(byte[] b) => BitConverter.ToString(b).Replace("-", "");

        [Fact]
        public void PLC的I_Q_M_V_DB读进REG()
        {
            var form = HMI.Form;
            Assert.Equal("SIEMENS_S7", PControl.PNA[P]);
            // 0x81 sets bits 7 and 0 of I2.
            写(I, 0, 2, 0x81);
            写(Q, 0, 3, 0x12, 0x34);
            写(M, 0, 20, 0x05);
            写(DB, 1, 100, 0xBE, 0xEF);                                     // V is DB1, as on an S7-200
            写(DB, 2, 10, 0xAB, 0xCD, 0x00, 0x01);
            Assert.True(HMI.Until(() => REG.GET_BIT(P, "I2.7") == 1 && REG.GET_BIT(P, "I2.0") == 1 && REG.GET_BIT(P, "I2.1") == 0));
            Assert.True(HMI.Until(() => REG.GET_WORD(P, "Q3") == 0x1234));
            Assert.True(HMI.Until(() => REG.GET_BIT(P, "M20.2") == 1 && REG.GET_BIT(P, "M20.1") == 0));
            Assert.True(HMI.Until(() => REG.GET_WORD(P, "V100") == 0xBEEF));
            // The four bytes read big-endian.
            Assert.True(HMI.Until(() => REG.GET_DWORD(P, "DB2.10") == 0xABCD0001));
        }

        [Fact]
        public void Send_Control的每种写入到达PLC并读回REG()
        {
            var form = HMI.Form;
            写(M, 0, 30, 0x00);
            DCON.Send_Control(P, "M30.1", "置位", "");
            DCON.Send_Control(P, "M30.3", "置位", "");
            DCON.Send_Control(P, "M30.1", "复位", "");
            DCON.Send_Control(P, "M30.0", "反转", "");                      // read from the PLC, then the opposite written
            DCON.Send_Control(P, "DB2.31.6", "瞬动", "");                   // 1 then 0
            DCON.Send_Control(P, "DB2.20", "字写入", "100");
            DCON.Send_Control(P, "DB2.20", "字加", "5");
            DCON.Send_Control(P, "DB2.20", "字减", "3");
            DCON.Send_Control(P, "DB2.24", "双字写入", "65535");
            DCON.Send_Control(P, "DB2.24", "双字加", "2");
            DCON.Send_Control(P, "DB2.24", "双字减", "1");
            DCON.Send_Control(P, "Q8", "字写入", "-2");
            DCON.Send_Control(P, "V200", "多字写入", "1,2,515");
            // The checks below assume the writes arrive in queue order, so the last one arriving
            // means all have.
            Assert.True(HMI.Until(() => 十六进制(读(DB, 1, 200, 6)) == "000100020203"));
            // M30.1 set then reset, M30.3 set, M30.0 flipped from 0: 0b00001001.
            Assert.Equal("09", 十六进制(读(M, 0, 30, 1)));
            Assert.Equal("00", 十六进制(读(DB, 2, 31, 1)));
            // 100 + 5 − 3 = 102 = 0x0066.
            Assert.Equal("0066", 十六进制(读(DB, 2, 20, 2)));
            // 65535 + 2 − 1 = 65536.
            Assert.Equal("00010000", 十六进制(读(DB, 2, 24, 4)));
            // −2 as a 16-bit word is 0xFFFE.
            Assert.Equal("FFFE", 十六进制(读(Q, 0, 8, 2)));
            Assert.True(HMI.Until(() => REG.GET_WORD(P, "DB2.20") == 102 && REG.GET_DWORD(P, "DB2.24") == 0x10000 && REG.GET_BIT(P, "M30.0") == 1));

            REG.SEND_WBit(P, "DB2.31.2", 1);
            REG.SEND_DWord(P, "M40", 0x01020304);
            // DB2.31 is 0 after the pulse, so setting bit 2 gives 0x04.
            Assert.True(HMI.Until(() => 十六进制(读(M, 0, 40, 4)) == "01020304" && 十六进制(读(DB, 2, 31, 1)) == "04"));
        }

        [Fact]
        public void 字符串和SIEMENS_String()
        {
            var form = HMI.Form;
            DCON.Send_Control(P, "DB3.0", "字符串写入", "ABC");
            REG.SEND_SIEMENS_STRING(P, "DB3.10", "Hi!");                     // FE, length, text
            Assert.True(HMI.Until(() => 十六进制(读(DB, 3, 10, 5)) == "FE03486921"));
            Assert.Equal("ABC", Encoding.ASCII.GetString(读(DB, 3, 0, 3)));

            写(DB, 3, 40, 0xFE, 2, (byte)'O', (byte)'K', (byte)'X');
            // The 0 ends the plain string.
            写(M, 0, 50, (byte)'S', (byte)'7', 0);
            Assert.True(HMI.Until(() => REG.GET_SIEMENS_STRING(P, "DB3.40", 10) == "OK"));
            VAR.V = new[,] { { "6", "TEXT", "DB3.40", "" } };               // a tag table as VAR.LOAD fills it
            VAR.INDEXS[P * 256 + 3, 1] = 1;
            Assert.Equal("OK", new VAR().GET_SIEMENS_STRING(P, "U:TEXT", 10));   // was read at "U:TEXT"
            Assert.True(HMI.Until(() => REG.GET_STRING(P, "M50", 10) == "S7"));
        }

        [Fact]
        public void PLC拒绝的读写被放下_通道不停()
        {
            var form = HMI.Form;
            // DB99 does not exist on the server; both the read and the write are refused, and M60
            // shows the channel still runs.
            REG.GET_WORD(P, "DB99.0");                                      // the stand-in has DB1..DB16
            DCON.Send_Control(P, "DB99.4", "字写入", "7");
            写(M, 0, 60, 0x5A);
            Assert.True(HMI.Until(() => REG.GET_BYTE(P, "M60") == 0x5A));
            // 258 = 0x0102, high byte first.
            DCON.Send_Control(P, "M61", "字写入", "258");
            Assert.True(HMI.Until(() => 十六进制(读(M, 0, 61, 2)) == "0102"));
        }

        /// <summary>
        /// SIEMENS over Modbus TCP (an S7-200: V byte n in register n / 2, Q byte n in coils 8n…8n+7)
        /// against the Modbus stand-in: PLC 1, an RTU station not driven here, is made such a
        /// channel, and its queue is sent request by request.
        /// </summary>
        [Fact]
        public void S7_200经Modbus的位_多字_双字减到达PLC()
        {
            var form = HMI.Form;
            const int pid = 1;
            string 原 = CONFIG.MOD_IP_PORT_COM[pid], 名 = PControl.PNA[pid];
            try
            {
                CONFIG.MOD_IP_PORT_COM[pid] = "SIEMENS_MODBUS_TCP;127.0.0.1;" + HMI.MODBUS;
                PControl.PNA[pid] = "SIEMENS_MODBUS_TCP";
                PClass.SystemRun = false;                                   // the constructor then starts no thread
                var C = new COM(pid);
                PClass.SystemRun = true;
                HMI.写字(150, 1); HMI.写字(151, 0); HMI.写字(152, 0);         // VD300 = 0x00010000, VW304 = 0
                // Q90.5 is coil 8 × 90 + 5.
                REG.SEND_WBit(pid, "Q90.5", 1);                             // coil 725
                // V304 is the high byte of register 152, so its bit 3 is bit 11 = 0x0800.
                REG.SEND_WBit(pid, "V304.3", 1);                            // bit 3 of byte V304, the high byte
                REG.SEND_WDs(pid, "Q120", new ushort[] { 0x1234, 0x5678 });  // coils 960…991
                // 0x00010000 − 1 = 0x0000FFFF: register 150 becomes 0 and 151 becomes 0xFFFF.
                DCON.Send_Control(pid, "V300", "双字减", "1");
                var 发 = typeof(COM).GetMethod("IFRW", BindingFlags.NonPublic | BindingFlags.Instance);
                // IFRW is private; each call sends one queued request, at most eight in all.
                for (int i = 0; i < 8 && DCON.Count(pid) > 0; i++) 发.Invoke(C, new object[] { pid });
                Assert.Equal(1, HMI.读位(725));
                Assert.Equal(0x0800, HMI.读字(152));
                // Skip(9) drops the 7-byte MBAP header, the function code and the byte count.
                Assert.Equal("12345678", 十六进制(HMI.Modbus(HMI.MODBUS, 1, 960, 32).Skip(9).ToArray()));
                Assert.Equal(new[] { 0, 0xFFFF }, new int[] { HMI.读字(150), HMI.读字(151) });
            }
            finally
            {
                while (DCON.Count(pid) > 0) DCON.RemoveAt(pid);
                // The queue is emptied first, so no leftover request reaches the restored channel.
                CONFIG.MOD_IP_PORT_COM[pid] = 原; PControl.PNA[pid] = 名; PClass.SystemRun = true;
            }
        }
    }
}
