using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// The example's controls against the Modbus TCP stand-in (PLC 0): what they show comes from
    /// the PLC through READ_DAT or their own timers, what the operator does reaches the PLC.
    /// </summary>
    [Collection("HMI")]
    public class 控件Tests
    {
        /// <summary>
        /// Modbus function 5 (write single coil): 0xFF00 turns the coil on, and 0 turns it off.
        /// </summary>
        static void 写位(int addr, bool on) { HMI.Modbus(HMI.MODBUS, 5, addr, on ? 0xFF00 : 0); }

        /// <summary>Runs a protected On* handler of the control on the UI thread, as a mouse would.</summary>
        internal static IAsyncResult 操作(Control c, string on, EventArgs e, Action before = null)
        {
            // The parameter type has to match the handler's exactly, for example MouseEventArgs
            // for OnMouseDown.
            MethodInfo m = c.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null);
            // BeginInvoke, so a handler that opens a modal dialog does not block the test thread;
            // before runs in the same UI call, just ahead of the handler.
            return HMI.Form.BeginInvoke(new Action(() => { before?.Invoke(); m.Invoke(c, new object[] { e }); }));
        }
        internal static readonly MouseEventArgs 鼠标 = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);

        /// <summary>Waits for the dialog of type T that a click opened, then presses keys or sets Txt.</summary>
        static T 键盘<T>() where T : Form
        {
            T k = null;
            // Application.OpenForms is read on the UI thread, and the wait lasts until the dialog
            // has opened.
            Assert.True(HMI.Until(() => (k = (T)HMI.Form.Invoke(new Func<T>(() => Application.OpenForms.OfType<T>().FirstOrDefault()))) != null));
            return k;
        }
        static void 按键(数字键盘 k, params string[] keys)
        {
            HMI.Form.Invoke(new Action(() =>
            {
                // First throws if no button carries that text.
                foreach (string s in keys) k.Controls.OfType<Button>().First(b => b.Text == s).PerformClick();
            }));
        }

        [Fact]
        public void 按钮反转_图片瞬动_互锁()
        {
            var f = HMI.Form;
            写位(0, true);
            Assert.True(HMI.Until(() => f.按钮1.Text == "M0.0 ON" && f.按钮1.BackColor == Color.LimeGreen));
            // A toggle button pressed while M0.0 is 1 must write 0.
            操作(f.按钮1, "OnMouseDown", 鼠标); 操作(f.按钮1, "OnMouseUp", 鼠标);
            Assert.True(HMI.Until(() => HMI.读位(0) == 0 && f.按钮1.Text == "M0.0 OFF"));

            // The picture is momentary: its bit is 1 while the button is held and 0 after release.
            操作(f.图片1, "OnMouseDown", 鼠标);
            Assert.True(HMI.Until(() => HMI.读位(1) == 1 && f.图片1.BackColor == Color.Red));
            操作(f.图片1, "OnMouseUp", 鼠标);
            Assert.True(HMI.Until(() => HMI.读位(1) == 0 && f.图片1.BackColor == Color.Black));

            // 互锁地址 M0.2 为 1 时按下不执行
            f.按钮1.互锁 = new 按钮.互锁设置 { 互锁地址 = "M0.2" };
            写位(2, true);
            // The press is made only after the interlock value has reached the control.
            Assert.True(HMI.Until(() => f.按钮1.LockValue == 1));
            操作(f.按钮1, "OnMouseDown", 鼠标); 操作(f.按钮1, "OnMouseUp", 鼠标);
            // Nothing changes when the press is blocked, so a fixed wait stands in for a
            // condition.
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(0, HMI.读位(0));
            写位(2, false);
            Assert.True(HMI.Until(() => f.按钮1.LockValue == 0));
            // Removes the interlock, so later presses of 按钮1 are not blocked.
            f.按钮1.互锁 = new 按钮.互锁设置();
        }

        [Fact]
        public void 数据显示器和标签_按类型显示_数字键盘写入()
        {
            var f = HMI.Form;
            HMI.写字(10, 1234);
            Assert.True(HMI.Until(() => f.标签1.Text == "D10=123.4 ℃"));
            操作(f.标签1, "OnClick", EventArgs.Empty);
            // C clears the pad; 5.5 at one decimal is written as 55.
            按键(键盘<数字键盘>(), "C", "5", ".", "5", "Enter");
            Assert.True(HMI.Until(() => HMI.读字(10) == 55));

            // INT16 with one decimal: the sign comes from the word, and "-4.5" is written as -45
            f.数据显示器1.数据类型 = 数据显示器.DatType.INT16;
            f.数据显示器1.小数位数 = 1;
            // -123 goes in as its 16-bit pattern, and INT16 with one decimal shows it as -12.3.
            HMI.写字(11, unchecked((ushort)-123));
            Assert.True(HMI.Until(() => f.数据显示器1.Text == "-12.3"));
            操作(f.数据显示器1, "OnClick", EventArgs.Empty);
            var k = 键盘<数字键盘>();
            Assert.Equal("-12.3", k.Txt);
            按键(k, "4", "←", "-", "4", ".", "5", "Enter");
            Assert.True(HMI.Until(() => HMI.读字(11) == unchecked((ushort)-45) && f.数据显示器1.Text == "-4.5"));
            // Restores the display's type and decimals, since the form is shared by the other
            // tests.
            f.数据显示器1.数据类型 = 数据显示器.DatType.UINT16;
            f.数据显示器1.小数位数 = 0;
        }

        [Fact]
        public void 字符串标签_空字符显示_标准键盘写入()
        {
            var f = HMI.Form;
            var t = new 标签 { 功能 = 标签.FunType.数值显示, 数据类型 = 标签.DatType.String, 监控地址 = "D30", 字符串长度 = 6, 前缀 = "<", 后缀 = ">", 空字符显示 = "-" };
            f.Invoke(new Action(() => f.Controls.Add(t)));
            PControl.FindSendComTxt(t, 0, "标签字符显示器", "String", "D30", 6, "实时");
            // A zero first word is an empty string, shown as 空字符显示 between the prefix and suffix.
            HMI.写字(30, 0);
            Assert.True(HMI.Until(() => t.Text == "<->"));
            // Low byte first: 0x4241 0x43 reads as "ABC".
            HMI.写字(30, 0x4241); HMI.写字(31, 0x43);
            Assert.True(HMI.Until(() => t.Text == "<ABC>"));

            操作(t, "OnClick", EventArgs.Empty);
            var k = 键盘<标准键盘>();
            // On the UI thread; setting DialogResult closes the modal dialog and hands "X" back.
            f.Invoke(new Action(() => { Assert.Equal("ABC", k.Txt); k.Txt = "X"; k.DialogResult = DialogResult.OK; }));
            // Writing the shorter "X" zeroes D31, the rest of the six characters.
            Assert.True(HMI.Until(() => t.Text == "<X>" && HMI.读字(30) == 0x58 && HMI.读字(31) == 0));
        }

        [Fact]
        public void 滑块_IO监控_报警窗口_日期时间_触发器()
        {
            var f = HMI.Form;
            HMI.写字(12, 30);
            Assert.True(HMI.Until(() => f.滑块1.Value == 30));
            // The value is set in the same UI call, just before OnScroll, so the handler writes
            // 70.
            操作(f.滑块1, "OnScroll", EventArgs.Empty, () => f.滑块1.Value = 70);
            Assert.True(HMI.Until(() => HMI.读字(12) == 70));

            写位(5, true);                                   // M0.5: first lamp of the second column
            Func<Color> 灯 = () => (Color)f.Invoke(new Func<Color>(() =>
            {
                // The control is drawn off-screen and one lamp pixel is sampled; colours are
                // compared by ToArgb because Color equality also compares names.
                using (var b = new Bitmap(f.IO监控1.Width, f.IO监控1.Height))
                {
                    f.IO监控1.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
                    return b.GetPixel(74 + 8, 28 + 8);
                }
            }));
            Assert.True(HMI.Until(() => 灯().ToArgb() == Color.Lime.ToArgb()));
            写位(5, false);
            Assert.True(HMI.Until(() => 灯().ToArgb() == Color.DarkGray.ToArgb()));

            // A channel's link message is listed (PLC 11, MQTT, has no COM to clear it); an alarm
            // table row shows while its bit is 1
            var list = (ListBox)f.报警窗口1.Controls[0];
            Func<string[]> 报警 = () => (string[])f.Invoke(new Func<string[]>(() => list.Items.Cast<string>().ToArray()));
            报警窗口.Messages[11] = "PLC11,communication timeout！";
            Assert.True(HMI.Until(() => 报警().Contains("PLC11,communication timeout！")));
            // Cleared, so the message does not stay for later tests.
            报警窗口.Messages[11] = "";
            f.Invoke(new Action(() =>
            {
                // ErrTable is shared, so its columns are added only once.
                if (PClass.ErrTable.Columns.Count == 0) foreach (string c in new[] { "PLC", "地址", "文本" }) PClass.ErrTable.Columns.Add(c);
                PClass.ErrTable.Rows.Add("0", "M0.6", "报警六");
            }));
            写位(6, true);
            Assert.True(HMI.Until(() => 报警().Contains("报警六")));
            写位(6, false);
            Assert.True(HMI.Until(() => !报警().Contains("报警六")));

            Assert.True((DateTime.Now - DateTime.Parse(f.日期时间1.Text)).TotalSeconds < 3);

            // 触发器: M0.3 rising edge, confirmed by 复位; a second one keeps its own list (M0.4) and
            // stops once disposed
            var t2 = new 触发器 { 触发功能 = new[] { new CQ { PLC = 0, 地址 = "M0.4", 触发确认 = new CQ.CONFIRM { 地址 = "M0.4" } } } };
            写位(3, true); 写位(4, true);
            // Each trigger confirms by resetting its own bit, and REG follows.
            Assert.True(HMI.Until(() => HMI.读位(3) == 0 && HMI.读位(4) == 0 && REG.GET_BIT(0, "M0.4") == 0));
            System.Threading.Thread.Sleep(300);
            // Once t2 is disposed, setting M0.4 must stay set.
            t2.Dispose();
            写位(4, true);
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(1, HMI.读位(4));
            // Clears M0.4 for later tests.
            写位(4, false);
        }

        [Fact]
        public void 开关功能_本地U寄存器字加字减()
        {
            var f = HMI.Form;
            REG.SET_WORDs(0, "U5", new ushort[] { 0 });
            var op = new OpSet { 开关 = new[] { OpSet.SW.字加, OpSet.SW.字减 }, 地址 = new[] { "U5", "U5" }, PLC = new uint[] { 0, 0 }, 扩展 = new[] { "10", "3" } };
            new DCON().Send_Dt_Wdt(0, Point.Empty, "U5", "UINT16", null, op, 1);
            // U is local, so 0 + 10 - 3 = 7 is there at once, with no wait.
            Assert.Equal(7, REG.GET_WORD(0, "U5"));
        }

        [Fact]
        public void ButtonTxtForm_表格编辑显示内容()
        {
            var e = new Employee { 状态切换条件 = Employee.STSW.按范围值切换状态, 状态文本 = new[] { new ST_SW_IF { Txt0 = "关", MaxVal = 9, BkColor = Color.Red } } };
            Employee r = null;
            HMI.Form.Invoke(new Action(() =>                             // on the UI thread, as the editor opens
            {
                using (var form = new ButtonTxtForm(e))
                {
                    // The grid row adds a second state: #00FF00 becomes its text colour, with
                    // Lime's ARGB, and 10 its MinVal.
                    form.Controls.OfType<DataGridView>().Single().Rows.Add("开", "On", "", "", "", "", "", "", "#00FF00", "", "10", "20");
                    // Read before the form is disposed.
                    r = form.GetEmployee;
                }
            }));
            Assert.Equal(Employee.STSW.按范围值切换状态, r.状态切换条件);
            Assert.Equal(new[] { "关", "开" }, r.状态文本.Select(s => s.Txt0));
            // Compared by ToArgb, since Color equality also compares names.
            Assert.Equal(Color.Red.ToArgb(), r.状态文本[0].BkColor.ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), r.状态文本[1].TxtColor.ToArgb());
            Assert.Equal(9UL, r.状态文本[0].MaxVal);
            Assert.Equal("On", r.状态文本[1].Txt1);
            Assert.Equal(10UL, r.状态文本[1].MinVal);
            Assert.Null(new ButtonTxt().EditValue(null, null, null));    // no value yet: handed back, no dialog
        }
    }
}
