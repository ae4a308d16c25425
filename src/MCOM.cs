/*
 * Runs a Modbus RTU master on one serial port. The constructor opens the port from a text setting
 * and starts runwhile on its own thread. runwhile takes one request at a time, from WTXD first and
 * otherwise from the per-PLC slots of RTXD, turns it into a frame with MCMD.TxdFormat, adds the
 * CRC and writes it. OnDataReceived passes incoming bytes to RXD, which collects them until a
 * frame with the expected slave number passes the CRC check, then stores it as text in RDT for
 * that PLC. SENDSW and OTIM link the two sides: a good reply or the ITIM timeout frees the loop
 * for the next request.
 */
using System;
using System.Threading;
using System.IO.Ports;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GARSATEC
{
    public class MCOM
    {
        public static int[] SCOUNT = new int[256];
        /// <summary>
        /// Holds the last reply per PLC number as comma-separated decimal bytes, such as 1,3,2,0,5
        /// followed by the two CRC bytes, or OUTTIME! when no reply came. It is static, so every
        /// MCOM shares it.
        /// </summary>
        public static string[] RDT = new string[256];
        public bool ISOPEN;
        public SerialPort serialPort;
        /// <summary>
        /// Queued requests in the form plc;command, such as 2;GET-DT,D,100,2, served in order and
        /// ahead of RTXD.
        /// </summary>
        public List<string> WTXD = new List<string>();
        /// <summary>
        /// One pending request per slot, in the same form as WTXD; runwhile visits only slots 0 to
        /// 10 and clears a slot once it takes it.
        /// </summary>
        public string[] RTXD = new string[256];
        /// <summary>
        /// Counts loop passes since the last send; the count is compared with ITIM, the current
        /// PLC's timeout taken from COM.OUTTIM.
        /// </summary>
        public int OTIM;//OUT_TIME_STR
        public int ITIM;//OUT_TIME_END
        public byte[] RxData;
        private int PLC;
        private int SN;
        /// <summary>
        /// True from a write until a good reply arrives or the timeout passes.
        /// </summary>
        private bool SENDSW;
        object LockRXD = new object();
        /// <summary>
        /// COMNBR holds up to five comma-separated numbers: port number, baud rate, parity, data
        /// bits and stop bits, with COM= allowed before a number. Missing fields keep the defaults,
        /// so COM=3,9600 opens COM3 at 9600 baud. A non-numeric field throws out of the
        /// constructor.
        /// </summary>
        public MCOM(string COMNBR)
        {
            serialPort = new SerialPort();
            // The defaults are COM1, 115200 baud, parity 0 (None), 8 data bits and 1 stop bit.
            int[] PMTS = new int[5] { 1, 115200, 0, 8, 1 };
            string[] WD = COMNBR.Split(new char[] {','});
            for (int t = 0; t < WD.Length && t < 5; t++)
            {
                PMTS[t] = Convert.ToInt32(WD[t].Replace("COM=", ""));
            }
            serialPort = SET(PMTS[0], PMTS[1], PMTS[2], PMTS[3], PMTS[4]);
            if (serialPort != null)
            {
                ISOPEN = true;
                // The send loop starts only when the port opened; otherwise PClass.ERR records the
                // failure.
                Thread generalThread = new Thread(new ThreadStart(runwhile));//实例化线程
                generalThread.Start();
            }
            if (!ISOPEN)
            {
                PClass.ERR = "COM" + PMTS[0] + "opening failed!!";
            }
            for (int i = 0; i < 256; i++)
            {
                RTXD[i] = "";
            }
        }
        /// <summary>
        /// Casts the numbers to Parity (0 None, 1 Odd, 2 Even) and StopBits (1 One), and attaches
        /// OnDataReceived before opening. Any failure, such as a busy or missing port, returns
        /// null.
        /// </summary>
        public SerialPort SET(int ComNumber,int Baud, int ParityBit, int dataBit, int stopBit)
        {
            SerialPort ComObj = new SerialPort();
            try
            {
                if (ComObj.IsOpen)
                {
                    ComObj.Close();
                }

                ComObj = new System.IO.Ports.SerialPort("COM" + ComNumber, Baud, (Parity)ParityBit, dataBit, (StopBits)stopBit); 

                ComObj.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);
                ComObj.Open();
            }
            catch (Exception ex)
            {
                return null;
            }
            return ComObj;
        }
        /// <summary>
        /// Reads everything buffered and passes it to RXD; read errors are dropped.
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int n = serialPort.BytesToRead;
                byte[] buf = new byte[n];
                serialPort.Read(buf, 0, n);
                RXD(buf);
            }
            catch (Exception er)
            {
            } 
        
        }

        public void RXD(byte[] Data)
        {
            lock (LockRXD)
            {
                RxData = AddiTionalBytes(RxData, Data);
                try
                {
                    // Bytes build up across events until the buffer starts with the slave number
                    // and passes the check. Running CRC16 over a frame that already ends in its
                    // correct CRC gives a zero CRC, so the two appended bytes are both 0 only for
                    // a complete, intact frame.
                    if (RxData != null && RxData.Length >= 5 && RxData[0] == SN)
                    {
                        byte[] DATC = CRC16(RxData);
                        if (DATC[DATC.Length - 2] == 0 && DATC[DATC.Length - 1] == 0)
                        {
                            string DA = "";
                            for (int i = 0; i < RxData.Length; i++)
                            {
                                DA += RxData[i].ToString() + ",";
                            }
                            RxData = null;
                            OTIM = 0;
                            // Clearing SENDSW and OTIM lets the send loop move on at its next pass
                            // instead of waiting for the timeout, so the reply is stored first.
                            RDT[PLC] = DA.TrimEnd(',');
                            SENDSW = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    new PClass().WErrTxt("MODBUS-RXD():" + e.ToString());
                }
            }

        }

        public void runwhile()
        {
            while (true)
            {
                // Once the main control is disposed, this thread ends the whole process.
                if (PClass.CTRL.IsDisposed)
                {
                    Environment.Exit(0);
                }
                Thread.Sleep(1);
                OTIM++;
                // While a request waits, each pass sleeps 1 ms and comes back here until OTIM
                // passes ITIM or RXD clears SENDSW.
                if (OTIM <= ITIM)
                {
                    if (SENDSW)
                    {
                        continue;
                    }
                }
                // Partial bytes from a late or broken reply are dropped before the next request.
                RxData = null;
                // SENDSW still set here means the request sent got no reply in time, because a
                // good reply clears it. It is set again only when a request is framed to go out.
                if (SENDSW)
                {
                    RDT[PLC] = "OUTTIME!";
                }
                SENDSW = false;

                string WR = "";
                if (WTXD.Count > 0)
                {
                    WR = WTXD[0];
                    WTXD.RemoveAt(0);
                }
                else
                {
                    // With WTXD empty, the slots after the last PLC are searched in turn, wrapping
                    // after 10, and the first nonempty slot is taken.
                    for (int i = 0; i < 256; i++)
                    {
                        PLC++;//这样保证了任何情况下PLC就算未执行 RXD(byte[] Data) 但是计数还是会发送，避免卡死发送线程！
                        if (PLC > 10)
                        {
                            PLC = 0;
                        }
                        if (RTXD[PLC].Length > 0)
                        {
                            WR = RTXD[PLC];
                            RTXD[PLC] = "";
                            break;
                        }
                    }
                }

                if (WR.Length > 0)
                {
                    // A request without exactly one ; is dropped.
                    string[] PW = WR.Split(new char[] {';'});
                    if (PW.Length == 2)
                    {
                        OTIM = 0;
                        // PLC, SN and ITIM switch to this request's PLC, so RXD accepts only
                        // replies from its slave number.
                        PLC = Convert.ToInt32(PW[0]);
                        SN = COM.SN[PLC];
                        ITIM = COM.OUTTIM[PLC];

                        byte[] DX = new MCMD().TxdFormat(PLC, Encoding.Default.GetBytes(PW[1]));
                        string DATSTR = Encoding.Default.GetString(DX);
                        if (DATSTR == "Wnull")
                        {
                            continue;
                        }
                        if (DATSTR == "Rnull")
                        {
                            continue;
                        }
                        DX = CRC16(DX);
                        // SENDSW is set even when the port is closed, so such a request ends as
                        // OUTTIME!.
                        SENDSW = true;
                        if (ISOPEN)
                        {
                            try
                            {
                                serialPort.Write(DX, 0, DX.Length);
                            }
                            catch (Exception e)
                            {
                                ISOPEN = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns DT1 followed by DT2 in a new array; when DT1 is null, DT2 itself is returned.
        /// </summary>
        public byte[] AddiTionalBytes(byte[] DT1, byte[] DT2)//DT1是前面的
        {
            if (DT1 != null)
            {
                byte[] DATA = new byte[DT1.Length + DT2.Length];
                int SMB = 0;
                for (int i = 0; i < DT1.Length; i++)
                {
                    DATA[i] = DT1[SMB];
                    SMB++;
                }
                SMB = 0;
                for (int i = DT1.Length; i < DATA.Length; i++)
                {
                    DATA[i] = DT2[SMB];
                    SMB++;
                }
                return DATA;
            }
            else
            {
                return DT2;
            }
        }

        /// <summary>
        /// Appends the Modbus CRC-16 (start value 0xFFFF, reflected polynomial 0xA001) to a copy of
        /// data, low byte first, so 01 03 00 00 00 01 becomes 01 03 00 00 00 01 84 0A. Empty input
        /// returns null.
        /// </summary>
        public byte[] CRC16(byte[] data)
        {
            if (data.Length==0)
            {
                return null;
            }
            byte[] FRAME = new byte[data.Length + 2];
            UInt32 i, j;
            UInt16 cw = 0xFFFF;
            uint n = (uint)data.Length;
            n--;
            for (i = 0; i <= n; i++)
            {
                cw ^= data[i];
                for (j = 0; j <= 7; j++)
                {
                    if ((cw & 1) != 0)
                    {
                        cw = (UInt16)((cw >> 1) ^ 0xA001);
                    }
                    else
                    {
                        cw >>= 1;
                    }
                }
            }

            byte H = (byte)((cw & 0xFF00) >> 8);
            byte L = (byte)(cw);
            for (int y = 0; y < data.Length; y++)
            {
                FRAME[y] = data[y];
            }
            FRAME[FRAME.Length - 2] = L;
            FRAME[FRAME.Length - 1] = H;
            return FRAME;
        }
    }
}
