using System;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// The tag channels of the example: PLC 10 AB_CIP (stubs/cip_plc.py), PLC 11 MQTT (mosquitto on
    /// 127.0.0.1:1883), PLC 12 OPC_UA (stubs/OPC). Writes go through DCON.Send_Control and REG.SEND_*,
    /// reads through REG as the controls read.
    /// </summary>
    [Collection("HMI")]
    public class CIP_OPC_MQTTTests
    {
        /// <summary>
        /// These numbers must match the channel setup of the example configuration.
        /// </summary>
        const int CIP = 10, MQTT = 11, OPC = 12;
        /// <summary>A second client of the broker, kept for the whole run: its libmosquitto thread calls back into it.</summary>
        static readonly MQTTDLL 客户端 = new MQTTDLL(0, "MQTT;127.0.0.1;1883");

        [Fact]
        public void CIP_标签经会话读写_各写入方式()
        {
            var form = HMI.Form;
            DCON.Send_Control(CIP, "Count[2]", "字写入", "1234");
            // Writes reach CIP asynchronously, so each check polls until the value comes back.
            Assert.True(HMI.Until(() => REG.GET_WORD(CIP, "Count[2]") == 1234));
            DCON.Send_Control(CIP, "Count[2]", "字加", "6");
            // 1234 + 6 = 1240, then 1240 - 40 = 1200.
            Assert.True(HMI.Until(() => REG.GET_WORD(CIP, "Count[2]") == 1240));
            DCON.Send_Control(CIP, "Count[2]", "字减", "40");
            Assert.True(HMI.Until(() => REG.GET_WORD(CIP, "Count[2]") == 1200));
            DCON.Send_Control(CIP, "Count[4]", "多字写入", "7,8,9");
            // 7,8,9 go to consecutive elements Count[4..6]. The check covers both ends.
            Assert.True(HMI.Until(() => REG.GET_WORD(CIP, "Count[6]") == 9 && REG.GET_WORD(CIP, "Count[4]") == 7));

            DCON.Send_Control(CIP, "Total", "双字写入", "100000");
            Assert.True(HMI.Until(() => REG.GET_DWORD(CIP, "Total") == 100000));
            DCON.Send_Control(CIP, "Total", "双字减", "1");
            // 100000 - 1 = 99999.
            Assert.True(HMI.Until(() => REG.GET_DWORD(CIP, "Total") == 99999));

            DCON.Send_Control(CIP, "Run", "置位", "");
            Assert.True(HMI.Until(() => REG.GET_BIT(CIP, "Run") == 1));
            DCON.Send_Control(CIP, "Run", "反转", "");
            // Toggling from 1 gives 0.
            Assert.True(HMI.Until(() => REG.GET_BIT(CIP, "Run") == 0));

            DCON.Send_Control(CIP, "Name", "字符串写入", "Line A");
            Assert.True(HMI.Until(() => REG.GET_STRING(CIP, "Name", 20) == "Line A"));
            REG.SEND_INT16(CIP, "Count[0]", -5);
            Assert.True(HMI.Until(() => REG.GET_INT16(CIP, "Count[0]") == -5));
        }

        [Fact]
        public void MQTT_主题读写_另一客户端发布的值读入()
        {
            var form = HMI.Form;
            Assert.NotNull(PControl.MQTTC[MQTT]);
            DCON.Send_Control(MQTT, "garsatec/w", "字写入", "321");
            Assert.True(HMI.Until(() => REG.GET_WORD(MQTT, "garsatec/w") == 321));
            DCON.Send_Control(MQTT, "garsatec/w", "字加", "9");
            Assert.True(HMI.Until(() => REG.GET_WORD(MQTT, "garsatec/w") == 330));
            DCON.Send_Control(MQTT, "garsatec/b", "置位", "");
            Assert.True(HMI.Until(() => REG.GET_BIT(MQTT, "garsatec/b") == 1));
            DCON.Send_Control(MQTT, "garsatec/b", "反转", "");
            Assert.True(HMI.Until(() => REG.GET_BIT(MQTT, "garsatec/b") == 0));

            // A random value keeps a retained value from an earlier run from passing the check.
            string v = new Random().Next(1, 60000).ToString();
            客户端.SET_VAL("garsatec/device", v);
            // The value published by the second client must arrive through the HMI's own
            // subscription.
            Assert.True(HMI.Until(() => REG.GET_WORD(MQTT, "garsatec/device").ToString() == v));
        }

        [Fact]
        public void MQTT_数据显示器输入的字发布到代理()
        {
            var form = HMI.Form;
            var 显示器 = (数据显示器)form.Controls["通讯" + MQTT];             // garsatec/demo
            ushort v = (ushort)new Random().Next(1, 60000);              // broker keeps retained values between runs
            new DCON().Send_DtShow_Wdt(显示器, v);
            Assert.True(HMI.Until(() => 客户端.GET_VAL(显示器.监控地址) == v.ToString()));
            Assert.True(HMI.Until(() => 显示器.Text == v.ToString()));
        }

        [Fact]
        public void OPC_项写入后读回()
        {
            var form = HMI.Form;
            Assert.NotNull(PControl.OPCDA[OPC]);
            DCON.Send_Control(OPC, "Line1.Count", "字写入", "100");
            DCON.Send_Control(OPC, "Line1.Count", "字加", "5");
            // There is no polling here: the test expects OPC writes to read back as soon as
            // Send_Control returns. 100 + 5 = 105.
            Assert.Equal(105, REG.GET_WORD(OPC, "Line1.Count"));
            DCON.Send_Control(OPC, "Line1.Run", "置位", "");
            DCON.Send_Control(OPC, "Line1.Run", "反转", "");
            // 置位 followed by 反转 ends at 0.
            Assert.Equal(0, REG.GET_BIT(OPC, "Line1.Run"));
            DCON.Send_Control(OPC, "Line1.Name", "字符串写入", "abc");
            Assert.Equal("abc", REG.GET_STRING(OPC, "Line1.Name", 10));
            REG.SEND_INT32(OPC, "Line1.Total", -7);
            Assert.Equal(-7, REG.GET_INT32(OPC, "Line1.Total"));
        }

        [Fact]
        public void F32_CIP按REAL位型_MQTT与OPC按文本()
        {
            var form = HMI.Form;
            float f = new Random().Next(1, 1000) + 0.5f;                // broker keeps retained values between runs
            // bits is the IEEE 754 pattern of f, for example 1.5f is 0x3FC00000. GetValue must
            // return that pattern for every channel.
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(f), 0);
            REG.SEND_F32(CIP, "Speed", f);
            Assert.True(HMI.Until(() => REG.GET_F32(CIP, "Speed") == f));   // was the DWORD as a number
            Assert.Equal(bits, new PControl().GetValue(CIP, "Speed", "F32"));

            REG.SEND_F32(MQTT, "garsatec/f", f);                        // was parsed as int and dropped
            Assert.True(HMI.Until(() => REG.GET_F32(MQTT, "garsatec/f") == f));
            Assert.Equal(bits, new PControl().GetValue(MQTT, "garsatec/f", "F32"));   // was read through OPCDA

            REG.SEND_F32(OPC, "Line1.Speed", f);
            Assert.Equal(f, REG.GET_F32(OPC, "Line1.Speed"));
            Assert.Equal(bits, new PControl().GetValue(OPC, "Line1.Speed", "F32"));
        }

        [Fact]
        public void CIP_写入宽度按标签类型_未知标签不出错()
        {
            var form = HMI.Form;
            DCON.Send_Control(CIP, "Small", "字写入", "300");           // SINT: one byte
            // 300 in one byte keeps 300 - 256 = 44.
            Assert.True(HMI.Until(() => REG.GET_BYTE(CIP, "Small") == 44));
            REG.SEND_UINT16(CIP, "Total", 65535);                      // DINT: four bytes
            // 65535 in a four-byte tag stays 65535 rather than becoming -1.
            Assert.True(HMI.Until(() => REG.GET_DWORD(CIP, "Total") == 65535));
            REG.SET_LWORD(CIP, "Big", 0x0102030405060708UL);            // LINT: eight bytes
            Assert.True(HMI.Until(() => REG.GET_LWORD(CIP, "Big") == 0x0102030405060708UL));

            DCON.Send_Control(CIP, "NoSuchTag", "字写入", "1");        // logged, no exception
            // An unknown tag reads 0.
            Assert.Equal(0, REG.GET_WORD(CIP, "NoSuchTag"));
        }
    }
}
