using System;
using System.Net.Sockets;
using System.Text;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// PLC 7 (OMRON_FINS_TCP) against stubs/fins_plc.py: words read into REG, every write mode of
    /// DCON.Send_Control reaching the PLC; then the FINS commands and replies and the Host Link
    /// frames (serial, so checked as frames) that the channels rest on.
    /// </summary>
    [Collection("HMI")]
    public class 欧姆龙Tests
    {
        const int PLC = 7;

        /// <summary>One FINS/TCP memory area command (0101 read, 0102 write) to the stand-in, as a
        /// second client sends it; returns the response data after the end code.</summary>
        static byte[] FINS(byte src, byte area, int addr, int bit, int n, params byte[] data)
        {
            using (var c = new TcpClient("127.0.0.1", 5600))
            {
                var s = c.GetStream();
                // 34 bytes: a 16-byte FINS/TCP header, a 10-byte FINS header and 8 command bytes,
                // with the data after them.
                byte[] q = new byte[34 + data.Length];
                Encoding.ASCII.GetBytes("FINS").CopyTo(q, 0);
                // The length field counts the bytes after the first 8: 20 - 8 = 12.
                q[7] = 12;
                s.Write(q, 0, 20);                                     // node address handshake
                // The 24-byte handshake reply is read and dropped.
                Read(s, 24);
                // The length again counts everything after the first 8 bytes: 34 + data - 8.
                q[7] = (byte)(26 + data.Length); q[11] = 2; q[16] = 0x80; q[18] = 2;
                // Address and count go high byte first.
                new byte[] { 1, src, area, (byte)(addr >> 8), (byte)addr, (byte)bit, (byte)(n >> 8), (byte)n }.CopyTo(q, 26);
                data.CopyTo(q, 34);
                s.Write(q, 0, q.Length);
                byte[] h = Read(s, 8);
                // Bytes 6..7 of the header give the length of the rest.
                byte[] r = Read(s, (h[6] << 8) + h[7]);
                // The end code sits at 20..21 of the rest (8 header bytes + 10 FINS header bytes +
                // 2 command bytes); a sum of 0 means both bytes are 0.
                Assert.Equal(0, r[20] + r[21]);                         // end code
                return new DCON().BytesIntercept(r, 22, r.Length - 22);
            }
        }
        static byte[] Read(NetworkStream s, int n)
        {
            byte[] b = new byte[n];
            // NetworkStream.Read can return fewer bytes than asked, so the loop reads until all n
            // have arrived.
            for (int i = 0; i < n;) i += s.Read(b, i, n - i);
            return b;
        }
        /// <summary>
        /// FINS words are big-endian.
        /// </summary>
        static ushort 读字(byte area, int addr) { byte[] r = FINS(1, area, addr, 0, 1); return (ushort)((r[0] << 8) + r[1]); }
        static void 写字(byte area, int addr, ushort v) { FINS(2, area, addr, 0, 1, (byte)(v >> 8), (byte)v); }
        /// <summary>
        /// A bit read returns one byte per bit.
        /// </summary>
        static int 读位(byte area, int addr, int bit) { return FINS(1, area, addr, bit, 1)[0]; }

        [Fact]
        public void 通道把CIO_W_D读进REG()
        {
            var form = HMI.Form;
            写字(0xB0, 100, 1111);
            写字(0xB1, 10, 2222);
            写字(0x82, 100, 3333);
            // D101 = 4 has only bit 2 set.
            写字(0x82, 101, 4);
            Assert.True(HMI.Until(() => REG.GET_WORD(PLC, "100") == 1111 && REG.GET_WORD(PLC, "W10") == 2222
                && REG.GET_WORD(PLC, "D100") == 3333 && REG.GET_BIT(PLC, "D101.2") == 1));
        }

        [Fact]
        public void Send_Control的每种写入都到达PLC()
        {
            var form = HMI.Form;
            Action<string, string, string, Func<bool>> 写 = (addr, mod, v, done) =>
            {
                DCON.Send_Control(PLC, addr, mod, v);
                Assert.True(HMI.Until(done), mod + " " + addr);
            };
            // Bits are read with their own area codes, not the word codes of the same area.
            写("120.3", "置位", "", () => 读位(0x30, 120, 3) == 1);
            写("120.3", "复位", "", () => 读位(0x30, 120, 3) == 0);
            写("W12.15", "反转", "", () => 读位(0x31, 12, 15) == 1);
            // Setting bit 2 of D120 gives 4; the toggle brings it back to 0.
            写("D120.2", "置位", "", () => 读字(0x82, 120) == 4);
            写("D120.2", "反转", "", () => 读字(0x82, 120) == 0);
            // The bit is set directly, so the momentary write's return to 0 is what gets seen.
            FINS(2, 0x30, 120, 4, 1, 1);
            写("120.4", "瞬动", "", () => 读位(0x30, 120, 4) == 0);

            DCON.Send_Control(PLC, "121", "字写入", "7");
            Assert.Equal(7, REG.WY[PLC, 121]);                          // REG's image at once, CIO 121 itself
            Assert.True(HMI.Until(() => 读字(0xB0, 121) == 7));
            写("D130", "字写入", "1000", () => 读字(0x82, 130) == 1000);
            写("D130", "字加", "5", () => 读字(0x82, 130) == 1005);
            写("D130", "字减", "3", () => 读字(0x82, 130) == 1002);
            Func<uint> 双字 = () => 读字(0x82, 132) + ((uint)读字(0x82, 133) << 16);   // low word first
            写("D132", "双字写入", "70000", () => 双字() == 70000);
            // 70000 + 100000 = 170000, and 170000 - 70001 = 99999.
            写("D132", "双字加", "100000", () => 双字() == 170000);
            写("D132", "双字减", "70001", () => 双字() == 99999);
            写("W20", "多字写入", "1,2,3", () => 读字(0xB1, 20) == 1 && 读字(0xB1, 22) == 3);
            // 'A' goes in the low byte: 0x4241, then 0x43.
            写("D140", "字符串写入", "ABC", () => 读字(0x82, 140) == 0x4241 && 读字(0x82, 141) == 0x43);

            DCON.Send_Control(PLC, "D40000", "字写入", "1");              // the PLC answers: address range
            写("D150", "字写入", "9", () => 读字(0x82, 150) == 9);         // the channel goes on
        }

        [Fact]
        public void FINS命令和回复()
        {
            Func<string, string> 命令 = t => new REG().ByteToHexTxt(OMRON_FINS_TCP_COM.FINS_CMD(t.Split(',')));
            // 100 goes out as 0x0064.
            Assert.Equal("0101820064000002", 命令("GET-DT,D,100,2"));
            Assert.Equal("0102B1000A000002000A00FF", 命令("SET-DT,M,10,000A00FF"));
            Assert.Equal("01023000640A000101", 命令("SET-BIT,Y,100.A,1"));
            Assert.Equal("01020200640F000100", 命令("SET-BIT,D,100.F,0"));
            // X has no FINS form here, so no command is built.
            Assert.Null(OMRON_FINS_TCP_COM.FINS_CMD("GET-DT,X,0,1".Split(',')));

            // From byte 26: command code, end code, data.
            Func<int, byte[], string> 回复 = (end, data) =>
            {
                byte[] r = new byte[30 + data.Length];
                // Byte 27 is 1 for a read reply and 2 for a write reply; the end code follows high
                // byte first.
                r[26] = 1; r[27] = (byte)(data.Length > 0 ? 1 : 2); r[28] = (byte)(end >> 8); r[29] = (byte)end;
                data.CopyTo(r, 30);
                return OMRON_FINS_TCP_COM.FINS_RXD(r, 26);
            };
            Assert.Equal("%01$RD12340005**\r", 回复(0, new byte[] { 0x12, 0x34, 0, 5 }));
            Assert.Equal("%01$RD1234**\r", 回复(0x0040, new byte[] { 0x12, 0x34 }));   // non-fatal CPU error flag only
            Assert.Equal("%01$WD**\r", 回复(0, new byte[0]));
            Assert.Equal("", 回复(0x1103, new byte[0]));                                // address range
        }

        [Fact]
        public void HostLink帧_FCS和分段回复()
        {
            var hl = new OMRON_HOSTLINK_COM(20, null);
            COM.SN[20] = 5;
            // Station 5 appears as @05; the data word 04D2 is 1234.
            Assert.Equal("@05FA000000000010282006400000104D20A*\r", Encoding.ASCII.GetString(hl.FRAME("SET-DT,D,100,04D2".Split(','))));
            Assert.Equal("Rnull", Encoding.ASCII.GetString(hl.TXD(null, Encoding.ASCII.GetBytes("GET-DT,X,0,1"))));

            Func<string, string> 收 = t => hl.RXD(null, Encoding.ASCII.GetBytes(t));
            Assert.Equal("", 收("@05FA00400000000101"));                               // part of a reply
            // This piece completes the part above, and the word 04D2 comes through.
            Assert.Equal("%01$RD04D2**\r", 收("000004D234*\r"));
            Assert.Equal("", 收("@05FA00400000000101000004D235*\r"));                   // wrong FCS
            Assert.Equal("", 收("@05FA1345*\r"));                                      // Host Link end code 13
        }
    }
}
