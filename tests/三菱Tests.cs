using System;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// Mitsubishi channels of the example (PLC 3: Q over MC 3E, PLC 4: FX over 3E, PLC 5: FX over
    /// 1E) against stubs/mc_plc.py, and the frames of the FX programming port.
    /// </summary>
    [Collection("HMI")]
    public class 三菱Tests
    {
        /// <summary>One word of the stand-in at a device number, as a second MC client reads or writes it.</summary>
        static ushort 字(int port, char dev, int n, int? val = null)
        {
            // Port 5032 is PLC 5's 1E server and gets the short frame; the other ports get a 3E
            // frame.
            byte[] q;
            if (port == 5032)
            {
                // The first byte picks read or write, n goes low byte first, and the device letter
                // goes in as its ASCII code.
                q = new byte[] { (byte)(val == null ? 1 : 3), 0xFF, 10, 0, (byte)n, (byte)(n >> 8), 0, 0, 0x20, (byte)dev, 1, 0 };
            }
            else
            {
                // X, Y and M have their own codes; every other letter, D in these tests, takes the
                // last one.
                byte code = dev == 'X' ? (byte)0x9C : dev == 'Y' ? (byte)0x9D : dev == 'M' ? (byte)0x90 : (byte)0xA8;
                // Read and write frames differ only in the length byte and the command byte; the
                // length grows by 2 for the data word added below.
                q = new byte[] { 0x50, 0, 0, 0xFF, 0xFF, 3, 0, (byte)(val == null ? 12 : 14), 0, 0x10, 0, 1, (byte)(val == null ? 4 : 0x14), 0, 0, (byte)n, (byte)(n >> 8), 0, code, 1, 0 };
            }
            // A write carries one word after the request, low byte first, cut to 16 bits.
            if (val != null) q = q.Concat(new[] { (byte)val, (byte)(val >> 8) }).ToArray();
            using (var c = new TcpClient("127.0.0.1", port))
            {
                c.GetStream().Write(q, 0, q.Length);
                byte[] r = new byte[64];
                // One Read call, so the whole reply has to arrive in a single segment.
                int k = c.GetStream().Read(r, 0, r.Length);
                // The word read is the last two bytes of the reply, low byte first; a write always
                // returns 0, not the PLC's answer.
                return val != null ? (ushort)0 : (ushort)(r[k - 2] + (r[k - 1] << 8));
            }
        }

        /// <summary>Device number of a REG address: X/Y hex on the Q, octal on the FX; M and D decimal.</summary>
        static int 号(int pid, string a) { return Convert.ToInt32(a.Substring(1), "XY".Contains(a[0]) ? (pid == 3 ? 16 : 8) : 10); }

        /// <summary>
        /// Bit value is the lowest bit of the word read at that device number.
        /// </summary>
        static int 位(int pid, int port, string a) { return 字(port, a[0], 号(pid, a)) & 1; }

        [Theory]
        [InlineData(3, 5030, "X1A", "Y11", "Y1F", "Y20")]      // Q: X and Y in hex
        [InlineData(4, 5031, "X17", "Y101", "Y107", "Y20")]    // FX: X and Y in octal
        [InlineData(5, 5032, "X17", "Y101", "Y107", "Y20")]
        public void 通道把XYMD读进REG_各写入方式到达PLC(int pid, int port, string x, string y, string y邻, string y字)
        {
            var form = HMI.Form;
            // These writes go straight to the PLC, so only the channel's polling can bring them
            // into REG.
            字(port, 'D', 100, 1234);
            字(port, x[0], 号(pid, x), 1);
            字(port, 'M', 35, 1);
            // The neighbour bit is set on the PLC so that the writes to y below can be shown to
            // leave it alone.
            字(port, 'Y', 号(pid, y邻), 1);
            Assert.True(HMI.Until(() => REG.GET_WORD(pid, "D100") == 1234 && REG.GET_BIT(pid, x) == 1
                && REG.GET_BIT(pid, "M35") == 1 && REG.GET_BIT(pid, y邻) == 1));

            DCON.Send_Control(pid, x, "置位", "");                 // X is only read; the channel goes on
            DCON.Send_Control(pid, y, "置位", "");
            Assert.Equal(1, REG.GET_BIT(pid, y邻));                 // the local set keeps the other bits
            Assert.True(HMI.Until(() => 位(pid, port, y) == 1));
            // Momentary ends at 0, so after the set above the wait is for 0.
            DCON.Send_Control(pid, y, "瞬动", "");
            Assert.True(HMI.Until(() => 位(pid, port, y) == 0));
            // The toggle starts from 0, so both the PLC and REG must read 1.
            DCON.Send_Control(pid, y, "反转", "");
            Assert.True(HMI.Until(() => 位(pid, port, y) == 1 && REG.GET_BIT(pid, y) == 1));
            DCON.Send_Control(pid, y, "复位", "");
            DCON.Send_Control(pid, "M35", "反转", "");
            Assert.True(HMI.Until(() => 位(pid, port, y) == 0 && 字(port, 'M', 35) == 0 && REG.GET_BIT(pid, "M35") == 0));
            // The neighbour set at the start survives every bit write to y.
            Assert.Equal(1, 位(pid, port, y邻));

            DCON.Send_Control(pid, "D400.A", "置位", "");
            DCON.Send_Control(pid, "D401.3", "反转", "");
            // D300: -2 is stored as 65534, +3 gives 1, and -2 gives 65535.
            DCON.Send_Control(pid, "D300", "字写入", "-2");
            DCON.Send_Control(pid, "D300", "字加", "3");
            DCON.Send_Control(pid, "D300", "字减", "2");
            // 305419896 is 0x12345678; +1 then -2 gives 0x12345677, with low word 0x5677 in D302
            // and 0x1234 in D303.
            DCON.Send_Control(pid, "D302", "双字写入", "305419896");
            DCON.Send_Control(pid, "D302", "双字加", "1");
            DCON.Send_Control(pid, "D302", "双字减", "2");
            DCON.Send_Control(pid, "D310", "多字写入", "1,2,3");
            DCON.Send_Control(pid, "D320", "字符串写入", "ABC");
            DCON.Send_Control(pid, "M48", "字写入", "258");
            DCON.Send_Control(pid, y字, "字写入", "32769");
            // The reads below come only after this wait on the last write, so the earlier writes
            // must have reached the PLC by then.
            Assert.True(HMI.Until(() => 字(port, 'Y', 号(pid, y字)) == 0x8001));
            // D400.A is bit 10 (0x400), and the toggle of D401.3 from 0 gives 8; "ABC" packs 'A'
            // into the low byte, giving 0x4241 and 0x43.
            Assert.Equal(new ushort[] { 0x400, 8, 65535, 0x5677, 0x1234, 1, 2, 3, 0x4241, 0x43, 258 },
                new[] { 字(port, 'D', 400), 字(port, 'D', 401), 字(port, 'D', 300), 字(port, 'D', 302), 字(port, 'D', 303),
                    字(port, 'D', 310), 字(port, 'D', 311), 字(port, 'D', 312), 字(port, 'D', 320), 字(port, 'D', 321), 字(port, 'M', 48) });
            // This changes only the low word on the PLC, so REG must combine the new low word with
            // the old high one: 0x1234 << 16 | 7.
            字(port, 'D', 302, 7);
            Assert.True(HMI.Until(() => REG.GET_DWORD(pid, "D302") == 0x12340007 && REG.GET_STRING(pid, "D320", 3) == "ABC"));
        }

        /// <summary>
        /// Calls a public method by name through reflection, for types the test reaches only
        /// through the assembly.
        /// </summary>
        static object 调(object o, string m, params object[] a) { return o.GetType().GetMethod(m).Invoke(o, a); }

        [Fact]
        public void FX编程口_帧和分段的回应()
        {
            var asm = typeof(COM).Assembly;
            // true lets Activator use a non-public constructor.
            var fx = Activator.CreateInstance(asm.GetType("GARSATEC.FX_SERIAL"), true);
            Func<string, object[], string> 帧 = (m, a) =>
            {
                var r = (byte[])调(fx, m, a);
                // Invoke copies ref and out arguments back into a, so a[3] holds the method's flag
                // after the call.
                Assert.True((bool)a[3]);
                // STX and ETX are shown as < and > to keep the expected frames readable.
                return Encoding.ASCII.GetString(r).Replace('\x02', '<').Replace('\x03', '>');
            };
            Assert.Equal("<010C802>71", 帧("R_DT", new object[] { "D", "100", 1, false }));
            Assert.Equal("<000A102>67", 帧("R_DT", new object[] { "Y", "10", 1, false }));     // Y10 octal: byte 1
            Assert.Equal("<10102023412>23", 帧("S_DT", new object[] { "M", "16", "3412", false }));
            Assert.Equal("<70B05>11", 帧("SR_BIT", new object[] { "Y", "13", 1u, false }));
            Assert.Equal("<80808>0B", 帧("SR_BIT", new object[] { "M", "8", 0u, false }));

            // GetUninitializedObject runs no constructor, so no port is opened; only ComType is
            // set.
            var C = (COM)FormatterServices.GetUninitializedObject(typeof(COM));
            C.ComType = new[] { "MITSUBISHI_FX_SERIAL", "1,9600,2,7,1", "0", "1" };
            var mc = Activator.CreateInstance(asm.GetType("GARSATEC.MITSUBISHI_FX_MC_QNA_3E_COM"), 0, C);
            Func<string, string> 收 = s => (string)调(mc, "RXD", C, Encoding.ASCII.GetBytes(s));
            // Fed in three pieces, the joined results must give the converted reply exactly once.
            Assert.Equal("%01$RD3412**\r", 收("\x02" + "34") + 收("12\x03" + "6") + 收("6"));
            // NAK followed by ACK must yield a single write acknowledgement.
            Assert.Equal("%01$WD**\r", 收("\x15") + 收("\x06"));
        }

        [Fact]
        public void FX编程口_COM从通讯配置取串口设置()
        {
            var form = HMI.Form;
            const int pid = 1;                                   // an RTU station of COM7, not driven here
            string 原 = CONFIG.MOD_IP_PORT_COM[pid];
            PClass.SystemRun = false;                            // the constructor then opens no port
            try
            {
                // The part before ';' becomes ComType[0], and the text after "COM=" becomes
                // COMNBR.
                CONFIG.MOD_IP_PORT_COM[pid] = "MITSUBISHI_FX_SERIAL;COM=3,9600,2,7,1";
                var C = new COM(pid);
                Assert.Equal("MITSUBISHI_FX_SERIAL", C.ComType[0]);
                Assert.Equal("3,9600,2,7,1", C.COMNBR);
            }
            finally { CONFIG.MOD_IP_PORT_COM[pid] = 原; PClass.SystemRun = true; }
        }
    }
}
