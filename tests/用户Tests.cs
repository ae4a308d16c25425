using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// Users, passwords and authority, panel functions, recipes and the run limit, as the running
    /// example host does them: dialogs open on its UI thread and are filled in from here.
    /// </summary>
    [Collection("HMI")]
    public class 用户Tests
    {
        /// <summary>
        /// The host's main form; every UI call below is marshalled onto its thread.
        /// </summary>
        static Form F { get { return HMI.Form; } }
        /// <summary>
        /// Blocks until the action has run on the UI thread, so its effects are visible on return.
        /// </summary>
        static void 在(Action a) { F.Invoke(a); }
        /// <summary>Starts open on the UI thread (it may run a modal dialog) and returns at once.</summary>
        static IAsyncResult 开(Action open) { return F.BeginInvoke(open); }
        /// <summary>
        /// Polls until a visible form of type T, other than the main form, passes the filter; fails
        /// with the type's name.
        /// </summary>
        static T 等<T>(Func<T, bool> which = null) where T : Form
        {
            T d = null;
            // Application.OpenForms is read inside Invoke so the lookup runs on the UI thread; d
            // keeps the last form found.
            Assert.True(HMI.Until(() => (d = (T)F.Invoke(new Func<T>(() => Application.OpenForms.OfType<T>().FirstOrDefault(x => x != F && x.Visible && (which == null || which(x)))))) != null), typeof(T).Name);
            return d;
        }
        /// <summary>
        /// Searches nested controls too; [0] throws if no control has that name.
        /// </summary>
        static void 填(Form d, string name, string text) { 在(() => d.Controls.Find(name, true)[0].Text = text); }
        static void 按(Form d, string name) { 在(() => ((Button)d.Controls.Find(name, true)[0]).PerformClick()); }
        /// <summary>
        /// The BeginInvoke'd call returns only when its modal dialog closes, so this waits up to 10
        /// s for that.
        /// </summary>
        static void 关了(IAsyncResult r) { Assert.True(r.AsyncWaitHandle.WaitOne(10000), "dialog still open"); }
        /// <summary>
        /// Login, edit mode, logout timer and login type are static and shared by the "HMI"
        /// collection, so each test resets them.
        /// </summary>
        static void 清理()
        {
            // ToList copies the list first, because closing a form changes OpenForms during the
            // loop.
            在(() => { foreach (Form x in Application.OpenForms.Cast<Form>().ToList()) if (x != F && x.Visible) x.Close(); });
            PClass.Authority = 0; PClass.UserName = ""; 权限修改.EditAuthority = false; 标准键盘.注销时间 = 0;
            CONFIG.log_type = CONFIG.LOGType.快速登录;
        }
        static void 面板(OpSet.SW sw, string arg = "") { new DCON().Send_Dt_Wdt(0, Point.Empty, "", "Bit", null, new OpSet { 开关 = new[] { sw }, 扩展 = new[] { arg } }, 1); }
        /// <summary>
        /// The stored user table, one "name,password,level" line per user.
        /// </summary>
        static string 用户 { get { return new PClass().RUData("USER"); } }

        [Fact]
        public void 用户表_快速登录_密码修改_无操作注销()
        {
            var f = HMI.Form;
            try
            {
                var r = 开(() => new UserPwdEdit().EditValue(null, null, "编辑"));
                var d = 等<Form>(x => x.Text == "编辑用户密码");
                // The level "x" is not a number and is saved as 0.
                在(() => { var g = (DataGridView)d.Controls.Find("用户", true)[0]; g.Rows.Clear(); g.Rows.Add("管理员", "123", "5"); g.Rows.Add("操作员", "1", "x"); });
                按(d, "确定"); 关了(r);
                Assert.Equal("管理员,123,5\r\n操作员,1,0", 用户);

                // Quick login asks only for a password; 999 matches no user, so the keyboard stays
                // open.
                r = 开(PClass.Login);
                var k = 等<标准键盘>();
                填(k, "TXT", "999"); 按(k, "确定");
                Assert.Equal(0u, PClass.Authority);                       // wrong password: still open
                填(k, "TXT", "123"); 按(k, "确定"); 关了(r);
                Assert.Equal(5u, PClass.Authority); Assert.Equal("管理员", PClass.UserName);

                r = 开(() => 面板(OpSet.SW.密码修改));
                var p = 等<密码修改>();
                填(p, "原密码", "123"); 填(p, "新密码", "456"); 填(p, "确认密码", "456"); 按(p, "确定"); 关了(r);
                Assert.StartsWith("管理员,456,5", 用户);

                标准键盘.注销时间 = 1;                                     // CONFIG.快速登录注销时间, seconds
                // Four seconds leave room for the one-second idle logout.
                Assert.True(HMI.Until(() => PClass.Authority == 0, 4000));
            }
            finally { 清理(); }
        }

        [Fact]
        public void 用户登录_用户密码修改()
        {
            var f = HMI.Form;
            try
            {
                // In 用户登录 mode the name and password must both match, so 管理员 with password 1 is
                // refused.
                new PClass().WUData("USER", "管理员,123,5\r\n操作员,1,1");
                CONFIG.log_type = CONFIG.LOGType.用户登录;
                var r = 开(PClass.Login);
                var d = 等<密码登录>();
                填(d, "用户名", "管理员"); 填(d, "密码", "1"); 按(d, "确定");
                Assert.Equal(0u, PClass.Authority);
                填(d, "用户名", "操作员"); 填(d, "密码", "1"); 按(d, "确定"); 关了(r);
                Assert.Equal(1u, PClass.Authority); Assert.Equal("操作员", PClass.UserName);

                r = 开(PClass.UpPwd);
                var p = 等<用户密码修改>();
                填(p, "原密码", "1"); 填(p, "新密码", "2"); 填(p, "确认密码", "3"); 按(p, "确定");
                Assert.True(p.Visible);                                    // confirmation differs
                填(p, "确认密码", "2"); 按(p, "确定"); 关了(r);
                // Only the logged-in user's line changes.
                Assert.Equal("管理员,123,5\r\n操作员,2,1", 用户);
            }
            finally { 清理(); }
        }

        [Fact]
        public void 权限修改在操作前_按IDTxt保存即生效_权限不够先登录()
        {
            var f = HMI.Form;
            按钮 b = null;                                                  // not the example's: their levels are saved by IDTxt
            数据显示器 s = null;
            // Controls are created on the UI thread.
            在(() => { b = new 按钮 { IDTxt = "用户Tests按钮", 安全级别 = 2 }; s = new 数据显示器 { IDTxt = "用户Tests显示器", 监控地址 = "D130" }; });
            try
            {
                new PClass().WUData("USER", "管理员,123,5\r\n操作员,456,1");
                // Modbus function 5 with value 0 clears coil 2, so the bit starts at 0.
                HMI.Modbus(HMI.MODBUS, 5, 2, 0);
                b.开关功能 = new OpSet { 开关 = new[] { OpSet.SW.置位 }, 地址 = new[] { "M0.2" }, PLC = new uint[] { 0 }, 扩展 = new[] { "" } };
                面板(OpSet.SW.权限修改);                                    // the next press edits that control's level
                var r = 控件Tests.操作(b, "OnMouseDown", 控件Tests.鼠标);
                var d = 等<权限修改>();
                填(d, "安全级别", "1"); 按(d, "确定"); 关了(r);
                // One press ends edit mode, and that press only edits the level; it does not set
                // the bit.
                Assert.False(权限修改.EditAuthority);
                Assert.Equal(0, HMI.读位(2));

                面板(OpSet.SW.权限修改);                                    // a display: the dialog, not a keyboard
                r = 控件Tests.操作(s, "OnClick", EventArgs.Empty);
                d = 等<权限修改>();
                Assert.Empty(Application.OpenForms.OfType<数字键盘>());
                填(d, "安全级别", "3"); 按(d, "确定"); 关了(r);
                // Reloads the saved levels; the saved level wins over the level passed in (0 gives
                // 3, 2 gives 1).
                权限修改.RAuthority();
                Assert.Equal(3u, 权限修改.UpAuthority(s.IDTxt, 0));
                Assert.Equal(1u, 权限修改.UpAuthority(b.IDTxt, 2));

                r = 控件Tests.操作(b, "OnMouseDown", 控件Tests.鼠标);        // level 0 < 1: login first
                var k = 等<标准键盘>();
                按(k, "取消"); 关了(r);
                // Gives a cancelled press time to set the bit, if it wrongly would.
                System.Threading.Thread.Sleep(500);
                Assert.Equal(0, HMI.读位(2));
                r = 控件Tests.操作(b, "OnMouseDown", 控件Tests.鼠标);        // 操作员 (1) meets the lowered level at once
                k = 等<标准键盘>();
                填(k, "TXT", "456"); 按(k, "确定"); 关了(r);
                Assert.True(HMI.Until(() => HMI.读位(2) == 1));
            }
            finally
            {
                // Empties the saved levels and reloads them, so later tests see none.
                new PClass().WUData("Authority", ""); 权限修改.RAuthority();
                清理();
            }
        }

        [Fact]
        public void 通讯配置改通讯列表并写回文件()
        {
            var f = HMI.Form;
            // Both the in-memory list and the file are restored in finally.
            string[] old = CONFIG.MOD_IP_PORT_COM;
            string file = Path.Combine(Application.StartupPath, CONFIG.configurl), txt = File.ReadAllText(file);
            try
            {
                var r = 开(() => 面板(OpSet.SW.通讯配置));
                var d = 等<UpConfig>();
                // The trailing line break adds no empty entry, as the Concat of one item shows.
                在(() => d.Controls.Find("通讯配置", true)[0].Text += "\r\nANY_MODBUS_TCP;127.0.0.1;5999\r\n");
                按(d, "确定"); 关了(r);
                Assert.Equal(old.Concat(new[] { "ANY_MODBUS_TCP;127.0.0.1;5999" }), CONFIG.MOD_IP_PORT_COM);
                // The list is also written to the file's PLC node.
                Assert.Equal(CONFIG.MOD_IP_PORT_COM, XML.SELECT(file, new XML_SELECT_WHERE { 节点名 = "PLC", 返回属性名 = "通讯配置" }));
            }
            finally { CONFIG.MOD_IP_PORT_COM = old; File.WriteAllText(file, txt); 清理(); }
        }

        [Fact]
        public void 配方保存_选择调用_删除()
        {
            var f = HMI.Form;
            // The definition "0,D300,3" names PLC 0 and three words from D300; the saved file
            // takes its name from the string at D310.
            string def = 配方.DIR + "测试.txt", saved = 配方.DIR + "测试/R1.txt";
            try
            {
                Directory.CreateDirectory(配方.DIR);
                File.WriteAllText(def, "0,D300,3\r\n");
                HMI.写字(300, 11); HMI.写字(301, 12); HMI.写字(302, 13);
                Assert.True(HMI.Until(() => REG.GET_WORDs(0, "D300", 3).SequenceEqual(new ushort[] { 11, 12, 13 })));
                // The name is padded with NULs to the four bytes given by "D310,4"; the padding is
                // dropped when read back.
                DCON.Send_Control(0, "D310", "字符串写入", "R1\0\0");
                Assert.True(HMI.Until(() => REG.GET_STRING(0, "D310", 4) == "R1"));
                new 配方().SAVE_TECH("D310,4,测试");
                // Saved as PLC, start address, then the values.
                Assert.Equal("0,D300,11,12,13", File.ReadAllText(saved).Trim());

                // D300 and D302 are cleared so the recall must write them back.
                HMI.写字(300, 0); HMI.写字(302, 0);
                DCON.Send_Control(0, "D310", "字符串写入", "XY\0\0");
                Assert.True(HMI.Until(() => REG.GET_STRING(0, "D310", 4) == "XY"));
                在(() =>
                {
                    var s = new SELECT_TECHS(new Point(10, 10), "D310,4,测试");
                    // The menu is a private field, so it is reached by reflection.
                    var m = (ContextMenuStrip)typeof(SELECT_TECHS).GetField("CMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s);
                    // One item per saved file, named after it.
                    Assert.Equal(new[] { "R1" }, m.Items.Cast<ToolStripItem>().Select(i => i.Text));
                    m.Items[0].PerformClick(); m.Close();
                });
                // The recall restores the values and the name.
                Assert.True(HMI.Until(() => HMI.读字(300) == 11 && HMI.读字(302) == 13 && REG.GET_STRING(0, "D310", 4) == "R1"));

                new 配方().DEL_TECH("D310,4,测试");
                Assert.False(File.Exists(saved));
            }
            finally { File.Delete(def); if (Directory.Exists(配方.DIR + "测试")) Directory.Delete(配方.DIR + "测试", true); 清理(); }
        }

        [Fact]
        public void 界面弹窗_画面打印到PDF打印机_预览()
        {
            var f = HMI.Form;
            try
            {
                在(() => 面板(OpSet.SW.界面弹窗, "GARSATEC.Example.弹窗"));
                var d = 等<Form>(x => x.GetType().Name == "弹窗");
                在(d.Close);

                HMI.Modbus(HMI.MODBUS, 5, 0, 0xFF00);                      // 按钮1 shows M0.0 ON in LimeGreen
                Assert.True(HMI.Until(() => f.按钮1.BackColor == Color.LimeGreen));
                System.Threading.Thread.Sleep(2000);                           // until the window has painted it
                string pdf = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");   // stubs/pdf_printer.sh: cups-pdf makes it with its first job
                // The one-second margin still skips PDFs left by earlier runs.
                DateTime t = DateTime.Now.AddSeconds(-1);
                在(() => 面板(OpSet.SW.画面打印));
                FileInfo 页 = null;
                // Length > 0 skips a file that is still being created.
                Assert.True(HMI.Until(() => Directory.Exists(pdf) && (页 = new DirectoryInfo(pdf).GetFiles("*.pdf").FirstOrDefault(x => x.LastWriteTime > t && x.Length > 0)) != null, 30000), "no PDF in " + pdf);
                System.Threading.Thread.Sleep(500);
                string png = Path.Combine(Path.GetTempPath(), "garsatec-print");
                // Renders the single page at 50 dpi to png + ".png".
                System.Diagnostics.Process.Start("pdftoppm", "-png -r 50 -singlefile \"" + 页.FullName + "\" " + png).WaitForExit();
                using (var b = new Bitmap(png + ".png"))                       // the page shows the controls, not only the form's background
                    Assert.Contains(Enumerable.Range(0, b.Width * b.Height).Select(i => b.GetPixel(i % b.Width, i / b.Width)), c => c.G > 200 && c.R < 60 && c.B < 60);

                var r = 开(() => 面板(OpSet.SW.画面打印预览));
                var v = 等<PrintPreviewDialog>();
                在(v.Close); 关了(r);
            }
            finally { 清理(); }
        }

        [Fact]
        public void 运行限制倒数_错误解锁码不通过()
        {
            var f = HMI.Form;
            // A nonzero count in D60/D61 for the limit to lower.
            HMI.写字(60, 100); HMI.写字(61, 0);
            // Cryptos is not public; its constructor starts the timer that counts down.
            var t = typeof(CONFIG).Assembly.GetType("GARSATEC.Cryptos");
            var c = Activator.CreateInstance(t, new limits { PLC = 0, 地址 = "D60", 限制类型 = limits.LimitType.时间限制 });
            try
            {
                uint v = 0;
                Assert.True(HMI.Until(() => (v = REG.GET_DWORD(0, "D60")) != 0));
                // v is the first nonzero value read.
                Assert.True(HMI.Until(() => REG.GET_DWORD(0, "D60") == v - 1, 8000));  // one 6 s tick
            }
            finally { ((System.Timers.Timer)t.GetField("t", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).Enabled = false; }

            try
            {
                在(() => new 次数限制().Show());
                var d = 等<次数限制>();
                // Each code is refused, and the dialog stays open with the message.
                foreach (string code in new[] { "1234567890123456", "0000000000000000", "abc" })
                {
                    填(d, "解锁码", code); 按(d, "确定");
                    Assert.True(d.Visible);
                    Assert.Equal("解锁码错误", d.Controls.Find("MSG", true)[0].Text);
                }
            }
            finally { 清理(); }
        }
    }
}
