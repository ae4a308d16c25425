using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// KEYENCE KV host link (PLC 8) and Panasonic Mewtocol (PLC 9) over TCP against their stand-ins,
    /// and the serial forms through their frames.
    /// </summary>
    [Collection("HMI")]
    public class 基恩士松下Tests
    {
        /// <summary>
        /// PLC numbers of the KEYENCE and Panasonic channels.
        /// </summary>
        const int 基恩士 = 8, 松下 = 9;

        /// <summary>One request to a stand-in, as a second client would send it.</summary>
        static string 问(int port, string frame)
        {
            using (var c = new TcpClient("127.0.0.1", port))
            {
                byte[] q = Encoding.ASCII.GetBytes(frame), r = new byte[1024];
                c.GetStream().Write(q, 0, q.Length);
                // One Read call, so a reply split over segments would come back cut short.
                return Encoding.ASCII.GetString(r, 0, c.GetStream().Read(r, 0, r.Length));
            }
        }
        /// <summary>
        /// Host link commands end in CR; TrimEnd drops the line end of the reply.
        /// </summary>
        static string KV(string cmd) { return 问(5501, cmd + "\r").TrimEnd(); }
        /// <summary>
        /// Station 01, with ** in the BCC place.
        /// </summary>
        internal static string MEW(string body) { return 问(5094, "%01#" + body + "**\r"); }
        /// <summary>Words of a Mewtocol read reply, low byte first, as decimal text.</summary>
        internal static string 字(string reply)
        {
            string s = "";
            // Words start after the six characters "%01$RD" and stop before the last three
            // characters; each word is four hex characters, low byte first, so "D204" gives 0x04D2
            // = 1234.
            for (int i = 6; i < reply.Length - 3; i += 4) s += " " + System.Convert.ToUInt16(reply.Substring(i + 2, 2) + reply.Substring(i, 2), 16);
            return s.Trim();
        }

        /// <summary>
        /// Same sequence for both PLCs. With DM10..13 / DT10..13 preset to 1234, 10, 65535, 0: W11
        /// becomes 10+5-2 = 13, and W12 as a double word goes 65535 → 65538 → 65537, read back as
        /// words 1 and 1.
        /// </summary>
        static void 各写入模式(int pid, string W, string B1, string B2, string B3, string B4, string D)
        {
            DCON.Send_Control(pid, W + "20", "字写入", "42");
            DCON.Send_Control(pid, W + "21", "双字写入", "70000");
            // 70000 is 65536 + 4464, so the double word at W21 reads back as 4464 and 1.
            DCON.Send_Control(pid, W + "23", "多字写入", "1,2,3");
            DCON.Send_Control(pid, W + "26", "字符串写入", "ABC");
            DCON.Send_Control(pid, W + "11", "字加", "5");
            DCON.Send_Control(pid, W + "11", "字减", "2");
            DCON.Send_Control(pid, W + "12", "双字加", "3");
            DCON.Send_Control(pid, W + "12", "双字减", "1");
            DCON.Send_Control(pid, B1, "置位", "");
            DCON.Send_Control(pid, B2, "复位", "");
            DCON.Send_Control(pid, B3, "反转", "");
            DCON.Send_Control(pid, B4, "瞬动", "");
            DCON.Send_Control(pid, D + ".3", "置位", "");
            // Bit 10 is ".A" on Panasonic and ".10" on KEYENCE; with bit 3 this gives 8 + 1024 =
            // 1032.
            DCON.Send_Control(pid, D + (pid == 松下 ? ".A" : ".10"), "反转", "");
        }

        [Fact]
        public void 基恩士TCP_读进REG_各写入模式到达PLC()
        {
            var form = HMI.Form;
            // Presets for the bit modes: R501 is reset so the toggle gives 1, and R502 is set so
            // the momentary write must bring it back to 0.
            KV("WRS DM10.U 4 1234 10 65535 0"); KV("WR DM40.U 0"); KV("ST R1015"); KV("ST MR1014"); KV("RS R501"); KV("ST R502");
            Assert.True(HMI.Until(() => REG.GET_WORD(基恩士, "DM10") == 1234 && REG.GET_BIT(基恩士, "R1015") == 1));

            各写入模式(基恩士, "DM", "R500", "MR1014", "R501", "R502", "DM40");
            Assert.True(HMI.Until(() => KV("RDS DM20.U 8") == "00042 04464 00001 00001 00002 00003 16961 00067"
                && KV("RDS DM11.U 3") == "00013 00001 00001" && KV("RD DM40.U") == "01032"
                && KV("RDS R500 3") == "1 1 0" && KV("RD MR1014") == "0"));
            // The value written must also come back into REG through polling.
            Assert.True(HMI.Until(() => REG.GET_WORD(基恩士, "DM11") == 13));
        }

        [Fact]
        public void 松下TCP_读进REG_各写入模式到达PLC()
        {
            var form = HMI.Form;
            // "3412" writes WR5 low byte first, as 0x1234; R54 is its bit 4, which is 1.
            MEW("WDD0001000013D2040A00FFFF0000"); MEW("WDD00040000400000"); MEW("WCCR000500053412");
            MEW("WCSR001F1"); MEW("WCSR00200"); MEW("WCSY00211");
            Assert.True(HMI.Until(() => REG.GET_WORD(松下, "DT10") == 1234 && REG.GET_WORD(松下, "WR5") == 0x1234 && REG.GET_BIT(松下, "R54") == 1));

            各写入模式(松下, "DT", "Y1A", "R1F", "R20", "Y21", "DT40");
            // Y1A is bit A of word 1, giving 1024; R1F was set and is then reset, and R20 is
            // toggled from 0, so the R words read "0 1".
            Assert.True(HMI.Until(() => 字(MEW("RDD0002000027")) == "42 4464 1 1 2 3 16961 67"
                && 字(MEW("RDD0001100013")) == "13 1 1" && 字(MEW("RDD0004000040")) == "1032"
                && 字(MEW("RCCY00010002")) == "1024 0" && 字(MEW("RCCR00010002")) == "0 1"));
            Assert.True(HMI.Until(() => REG.GET_WORD(松下, "DT11") == 13));
        }

        /// <summary>A COM of a serial type, without opening a port (Mono cannot drive one here).</summary>
        static COM 串口(string type)
        {
            // No constructor runs, so no serial port is opened.
            var c = (COM)FormatterServices.GetUninitializedObject(typeof(COM));
            c.ComType = new[] { type, "1,9600,1,8", "5", "1" };
            return c;
        }
        static byte[] B(string s) { return Encoding.ASCII.GetBytes(s); }

        [Fact]
        public void 基恩士串口_命令行_分段应答_错误应答()
        {
            var C = 串口("KEYENCE_HOSTLINK_COM");
            var KE = new KEYENCE_HOSTLINK_COM(31, C);
            Assert.Equal("RDS R1000.U 2\r", KE.CMD("GET-DT,Y,1000,2"));
            Assert.Equal("WRS DM100.U 2 10 65535\r", KE.CMD("SET-DT,D,100,000AFFFF"));
            Assert.Equal("ST MR1015\r", KE.CMD("SET-BIT,M,1015,1"));
            Assert.Equal("RS R005\r", KE.CMD("SET-BIT,Y,005,0"));
            // No host link form: a DM bit, the X area. COM drops these and moves on.
            Assert.Equal("Wnull", Encoding.ASCII.GetString(KE.TXD(C, B("SET-BIT,D,100.3,1"))));
            Assert.Equal("Rnull", Encoding.ASCII.GetString(KE.TXD(C, B("GET-DT,X,0,1"))));
            Assert.Equal("COM_SEND_OK", Encoding.ASCII.GetString(KE.TXD(C, B("GET-DT,D,0,1"))));

            Assert.Equal("", KE.RXD(C, B("CC\r\n")));               // answer to "CR", no reply for COM
            // Read reply pieces return nothing until the line ends with "\n"; the words 10 and
            // 65535 then come out as hex 000AFFFF.
            Assert.Equal("", KE.RXD(C, B("000")));
            Assert.Equal("", KE.RXD(C, B("10 65535\r")));
            Assert.Equal("%01$RD000AFFFF**\r", KE.RXD(C, B("\n")));
            Assert.Equal("%01$WD**\r", KE.RXD(C, B("OK\r\n")));
            // An error reply returns nothing to COM.
            Assert.Equal("", KE.RXD(C, B("E0\r\n")));
            Assert.Equal("%01$RD0001**\r", KE.RXD(C, B("00001\r\n")));  // nothing left over from the error
        }

        [Fact]
        public void 松下串口_站号_BCC_分段应答_错误应答()
        {
            // Station number 5 of channel 31 appears as %05 in every frame.
            COM.SN[31] = 5;
            var C = 串口("PANASONIC_MEWTOCOL_COM");
            var PNC = new PANASONIC_COM(31, C);
            Assert.Equal("%05#RDD001000010150\r", PNC.CMD("GET-DT,D,100,2"));
            Assert.Equal("%05#WCCY00010002341200000A\r", PNC.CMD("SET-DT,Y,1,34120000"));
            Assert.Equal("%05#RCCR0005000600\r", PNC.CMD("GET-DT,M,5,2"));
            Assert.Equal("%05#WCSY001A15C\r", PNC.CMD("SET-BIT,Y,1.A,1"));
            Assert.Equal("Wnull", Encoding.ASCII.GetString(PNC.TXD(C, B("SET-BIT,D,100.3,1"))));

            Assert.Equal("", PNC.RXD(C, B("%05$RD3412")));
            // The reply completes at CR, and COM gets it with station 01 whatever station
            // answered.
            Assert.Equal("%01$RD34120100**\r", PNC.RXD(C, B("010017\r")));
            Assert.Equal("%01$WC**\r", PNC.RXD(C, B("%05$WC10\r")));
            Assert.Equal("", PNC.RXD(C, B("%05$WC12\r")));          // BCC wrong
            Assert.Equal("", PNC.RXD(C, B("%05!6106\r")));          // error reply
        }
    }
}
