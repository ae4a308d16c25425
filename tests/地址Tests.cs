using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// A channel's COM reads the presets that TOANY appends (COM.Translate), and MREG then reads
    /// the register images in REG through those names (MARP.UNIFY).
    /// </summary>
    [Collection("HMI")]
    public class 地址Tests
    {
        [Fact]
        public void FX预设_八进制X和十六进制D位()
        {
            var form = HMI.Form;                          // PLC 13: MITSUBISHI_FX_MODBUS_TCP
            Assert.Equal("ANY_MODBUS_TCP", PControl.PNA[13]);
            Assert.True(COM.IS02MOD[13]);
            Assert.Equal(2000, new MCMD().OFFSET(13, "D"));
            Assert.True(new MREG().IS7BIT(13, "X"));

            REG.WX[13, 0] = 0x8000;                       // X17 octal is bit 15: byte 1, bit 7
            Assert.Equal(1, new MREG().GET_Bit(13, "X17"));
            Assert.Equal(0, new MREG().GET_Bit(13, "X16"));
            REG.DT[13, 100] = 0x8000;
            Assert.Equal(1, new MREG().GET_Bit(13, "D100.F"));
            Assert.Null(new MARP().UNIFY(13, "X18"));      // 8 is no octal digit
        }

        [Fact]
        public void 字点位预设_和无预设通道()
        {
            var form = HMI.Form;                          // PLC 14: DELTA_AS_MODBUS_TCP
            Assert.Equal(24576, new MCMD().OFFSET(14, "X"));
            Assert.Equal(new[] { "X", "31" }, new MARP().UNIFY(14, "X1.15"));
            Assert.Equal(new[] { "D", "7.F" }, new MARP().UNIFY(14, "D7.15"));
            Assert.Null(new MARP().UNIFY(14, "X1.16"));

            Assert.Equal(0, new MCMD().OFFSET(0, "D"));   // PLC 0: ANY_MODBUS_TCP, no preset
            Assert.Equal(new[] { "M", "35" }, new MARP().UNIFY(0, "M2.3"));
            Assert.Equal(new[] { "A", "12" }, new MARP().UNIFY(0, "A12"));
            Assert.False(new MREG().IS7BIT(0, "D"));

            REG.WR[0, 201] = 0x1234;                      // M200 is bit 3200, the start of word 200
            REG.SET_WORD(0, "M200", 5);
            Assert.Equal(0x1234, REG.WR[0, 201]);         // was cleared
            REG.AD[0, 12] = 0;
            REG.SET_BIT(0, "A12.3", 1);                   // was not written
            Assert.Equal(8, REG.AD[0, 12]);
        }

        [Fact]
        public void 键入中的地址_不合格式而不抛出()
        {
            Assert.False(new IS_ADDR().IF(true, "DM10.A"));      // threw FormatException
            Assert.False(new IS_ADDR().IF(true, "U10."));
        }
    }
}
