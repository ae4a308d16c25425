using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// CONFIG.START as the example host runs it, against the Modbus TCP stand-in.
    /// </summary>
    [Collection("HMI")]
    public class 启动Tests
    {
        [Fact]
        public void 通道把PLC的字读进REG_REG的写入到达PLC()
        {
            var form = HMI.Form;
            HMI.写字(10, 1234);
            Assert.True(HMI.Until(() => REG.GET_WORD(0, "D10") == 1234));
            REG.SEND_WDs(0, "D20", new ushort[] { 42 });
            Assert.True(HMI.Until(() => HMI.读字(20) == 42));
        }

        [Fact]
        public void 控件_画面_心跳_PC时间和刷新()
        {
            var form = HMI.Form;
            HMI.写字(11, 77);
            Assert.True(HMI.Until(() => form.数据显示器1.Value == 77));   // READ_DAT hands it to RH_TBOX_CTR

            int heart = HMI.读位(160);                                      // 心跳位 M10.0 (coil 160) is toggled
            Assert.True(HMI.Until(() => HMI.读位(160) != heart, 5000));
            Assert.True(HMI.Until(() => HMI.读字(40) + HMI.读字(41) + HMI.读字(42) + HMI.读字(43) > 0));

            var 画面 = form.config.画面[0].OBJ;
            bool 线程外 = false;                                            // shown and hidden on the UI thread
            画面.VisibleChanged += (s, e) => 线程外 |= 画面.InvokeRequired;
            HMI.写字(0, 0);
            Assert.True(HMI.Until(() => 画面.Visible));
            HMI.写字(0, 1);
            Assert.True(HMI.Until(() => !画面.Visible));
            Assert.False(线程外);
            HMI.写字(0, 0);

            int ticks = form.刷新次数;
            Assert.True(HMI.Until(() => form.刷新次数 > ticks));
        }
    }
}
