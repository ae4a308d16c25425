/*
 * Component that polls PLC bits on a 100 ms timer and, when a configured bit changes to 1, runs
 * the action named in that entry's 操作功能. Afterwards it may send a confirmation through
 * DCON.Send_Control. The timer starts in the constructor and ticks on thread-pool threads. Each
 * tick does nothing until PClass.SystemRun is true. Per-entry last values in oldcq make each
 * change act once, and any exception in a tick is shown in a message box.
 */
using System;
using System.ComponentModel;
using GARSATEC;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;


namespace GARSATEC
{
    [DefaultEvent(""), ToolboxBitmap(typeof(触发器), "图标.Triggering.bmp")]
    public class 触发器 : System.ComponentModel.Component
    {
        /// <summary>
        /// The timer is enabled here, so polling runs from construction until Dispose.
        /// </summary>
        public 触发器()
        {
            t.Elapsed += new System.Timers.ElapsedEventHandler(TIM);
            t.Enabled = true;
        }
        protected override void Dispose(bool disposing)
        {
            // Disposing the component stops its timer.
            if (disposing) t.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// The last bit value seen for each entry of 触发功能, index for index.
        /// </summary>
        private int[] oldcq;
        /// <summary>
        /// AutoReset stays at its default of true, so it fires every 100 ms even while an earlier
        /// tick is still running.
        /// </summary>
        System.Timers.Timer t = new System.Timers.Timer(1 * 100);
        [Category("CONFIG"), Description("监控一个PLC的位地址,当值为1时去完成一些功能操作,比如:打印、保存文件等一些操作")]
        public GARSATEC.CQ[] 触发功能
        {
            get {
                return cq;
            }
            set
            {
                cq = value;

            }

        }
        /// <summary>
        /// Set while PRINT runs; a tick that finds it set skips printing.
        /// </summary>
        bool ISP=false;
        public void TIM(Object source, System.Timers.ElapsedEventArgs e) {
            
           try{
            if (!PClass.SystemRun)
            {

                  return;
             }

            // Allocated at the first tick after actions exist, and again when a list of another
            // length is assigned. Entries start at 0, so a bit already on at startup fires once.
            if (触发功能 != null && (oldcq == null || oldcq.Length != 触发功能.Length))
            {
                oldcq = new int[触发功能.Length];
            }
            if (触发功能 == null || 触发功能.Length == 0)
            {
                return;
            }
            for (int ii = 0; ii < 触发功能.Length; ii++)
            {
                string MY_ACT = 触发功能[ii].ACT;
                // Entries whose ACT is shorter than 2 characters are skipped.
                if (MY_ACT.Length  > 1)
                {



                    int CQ = REG.GET_BIT((int)触发功能[ii].PLC, MY_ACT);


                    // Ticks overlap when one takes longer than 100 ms: only the tick that
                    // stores the change runs the actions.
                    if (Interlocked.Exchange(ref oldcq[ii], CQ) != CQ)
                    {

                        // Only a change to 1 runs the action. A change back to 0 is only stored,
                        // so the bit must drop and rise again to fire once more.
                        if (CQ == 1)
                        {
                            string GN = 触发功能[ii].操作功能.功能.ToString();
                            string CS = 触发功能[ii].操作功能.参数;



                            if (GN == "关闭程序") {

                                // Ends the process at once; later actions and the confirmation are
                                // not reached.
                                Environment.Exit(0);
                            }
                            if (GN == "最小化")
                            {
                                // Ticks run off the UI thread, so the window state is changed
                                // through BeginInvoke on PClass.CTRL.
                                PClass.CTRL.BeginInvoke(new Action(() => ((Form)PClass.CTRL).WindowState = FormWindowState.Minimized));
                            }
                            if (GN == "配方调用")
                            {

                                // 参数 holds three comma-separated parts: a PLC address, a length
                                // and a name passed on. For example, "D100,20,X" reads a string of
                                // length 20 at D100 and calls CALL_TECH("X", text). Fewer parts, a
                                // one-character address or a non-numeric length skip the call.
                                string[] STR = CS.Split(new char[] { ',' });
                                int LEN = 0;

                                if (STR.Length > 2 &&  STR[0].Length >1 && Int32.TryParse(STR[1],out LEN)){
                                    string TNAM = REG.GET_STRING((int)触发功能[ii].PLC, STR[0], LEN);

                                    new 配方().CALL_TECH(STR[2], TNAM);
                                }
                                    
                                
                            
                            }

                            if (GN == "关机")
                            {
                                ShutDownSys.DoExitWin(8);

                            }
                            if (GN == "配方保存"&& CONFIG.ISMAIN && CS.Length > 0)
                            {
                                new 配方().SAVE_TECH(CS);

                            }
                            if (GN == "配方保存" && CONFIG.ISMAIN && CS.Length > 0)
                            {
                                new 配方().SAVE_TECH(CS);

                            }
                            if (GN == "画面打印预览")
                            {
                                PRINT(CS,true);

                            }
                            if (GN == "画面打印")
                            {
                                PRINT(CS, false);

                            }
                            if (GN == "消息弹窗")
                            {
                                new OPENFORM().OPEN(CS, 0);

                            }
                            if (GN == "界面弹窗")
                            {
                                new OPENFORM().OPEN(CS, 0);

                            }
                            if (GN == "播放声音")
                            {

                                // A 参数 starting with <FILE/> plays the file whose path follows the
                                // tag; any other text goes to PClass.Speech.
                                if (CS.Length > 7 && CS.Substring(0, 7) == "<FILE/>") {

                                    System.Media.SoundPlayer sp = new System.Media.SoundPlayer();
                                       sp.SoundLocation =CS.Substring(7,CS.Length-7);
                                    sp.Load();
                                    // Play returns without waiting for the sound to finish.
                                    sp.Play();
                                }
                                else
                                {
                                    new PClass().Speech(CS);
                                }

                            }
                            if (GN == "调用程序")
                            {
                                if (CS.Length > 0) { 
                                    // A leading backslash makes the path relative to the startup
                                    // folder, so "\tools\a.exe" runs from under
                                    // Application.StartupPath.
                                    string CURL= (CS.Substring(0, 1) == "\\") ? Application.StartupPath + CS : CS;
                                    System.Diagnostics.Process pro = new System.Diagnostics.Process();
                                    pro.StartInfo.FileName = CURL;
                                    pro.Start();
                                }
                            }
                            // The confirmation is sent after the action returns, using the mode in
                            // 确认方式; an ACT shorter than 2 characters sends nothing.
                            string RMY_ACT = 触发功能[ii].触发确认.ACT;
                            if (RMY_ACT.Length >1)
                            {

                                DCON.Send_Control((int)触发功能[ii].PLC, RMY_ACT, 触发功能[ii].触发确认.确认方式.ToString(), "");
                            }
                        }
                    }


                }

            }
            }
           catch (Exception ERR){

               // Shown from the timer thread; the timer keeps firing afterwards.
               MessageBox.Show(ERR.ToString());
           }
        }

        //打印模块操作
        public void PRINT(string CS,bool SW) {
            //防止反复
            if (ISP)
            {
                return;
            }
            // Cleared in finally, so a failed print does not block later prints.
            ISP = true;
            try { new 打印机().Printk(CS,SW); }
            finally { ISP = false; }
        }

        private CQ[] cq;
    }


}
