using System.Collections.Generic;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// A channel's COM reads the presets that TOANY appends (COM.Translate), and MREG then reads
    /// the register images in REG through those names (MARP.UNIFY).
    /// </summary>
    public class 地址Tests
    {
        /// <summary>Builds channel pid as COM's constructor does before the system runs.</summary>
        internal static void Channel(int pid, string config)
        {
            Assert.False(PClass.SystemRun);
            // COM's poll lists are sized from the channel list, as XML.LOAD_PLC_CONFIG does.
            if (CONFIG.MOD_IP_PORT_COM.Length < 8)
            {
                CONFIG.MOD_IP_PORT_COM = new string[] { "", "", "", "", "", "", "", "" };
                COM.SENDTXTs = new string[8];
            }
            CONFIG.MOD_IP_PORT_COM[pid] = config;
            if (PControl.PNA.Length < 256) PControl.PNA = new string[256];
            PControl.PNA[pid] = config.Split(';')[0];
            COM.XOFFSET[pid] = new List<int[]>(); COM.YOFFSET[pid] = new List<int[]>();
            COM.MOFFSET[pid] = new List<int[]>(); COM.DOFFSET[pid] = new List<int[]>();
            new COM(pid);
        }

        [Fact]
        public void FX预设_八进制X和十六进制D位()
        {
            Channel(0, "MITSUBISHI_FX_MODBUS_TCP;127.0.0.1;502");
            Assert.Equal("ANY_MODBUS_TCP", PControl.PNA[0]);
            Assert.True(COM.IS02MOD[0]);
            Assert.Equal(2000, new MCMD().OFFSET(0, "D"));
            Assert.True(new MREG().IS7BIT(0, "X"));

            REG.WX[0, 0] = 0x8000;                       // X17 octal is bit 15: byte 1, bit 7
            Assert.Equal(1, new MREG().GET_Bit(0, "X17"));
            Assert.Equal(0, new MREG().GET_Bit(0, "X16"));
            REG.DT[0, 100] = 0x8000;
            Assert.Equal(1, new MREG().GET_Bit(0, "D100.F"));
            Assert.Null(new MARP().UNIFY(0, "X18"));       // 8 is no octal digit
        }

        [Fact]
        public void 字点位预设_和无预设通道()
        {
            Channel(1, "DELTA_AS_MODBUS_TCP;127.0.0.1;502");
            Assert.Equal(24576, new MCMD().OFFSET(1, "X"));
            Assert.Equal(new[] { "X", "31" }, new MARP().UNIFY(1, "X1.15"));
            Assert.Equal(new[] { "D", "7.F" }, new MARP().UNIFY(1, "D7.15"));
            Assert.Null(new MARP().UNIFY(1, "X1.16"));

            Channel(2, "ANY_MODBUS_TCP;127.0.0.1;502");
            Assert.Equal(0, new MCMD().OFFSET(2, "D"));
            Assert.Equal(new[] { "M", "35" }, new MARP().UNIFY(2, "M2.3"));
            Assert.Equal(new[] { "A", "12" }, new MARP().UNIFY(2, "A12"));
            Assert.False(new MREG().IS7BIT(2, "D"));
        }

        [Fact]
        public void 串口站号()
        {
            Channel(3, "ANY_MODBUS_COM;COM=1,9600,0,8;SN=7");
            Assert.Equal(7, COM.SN[3]);
        }
    }
}
