using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;

namespace GARSATEC
{
    class MITSUBISHI_Q_MC_QNA_3E_COM
    {
        public static string RTXT = "", WTXT = "";

        private int PID; private bool IsRun = false;
        /// <summary>
        /// ComType[1] is the IP address and ComType[2] the port. No connection is opened until the
        /// first send.
        /// </summary>
        public MITSUBISHI_Q_MC_QNA_3E_COM(int pid, COM C)
        {
            PID = pid;
            IP = C.ComType[1]; Port = Convert.ToInt32(C.ComType[2]);
        }

        public byte[] TXD(COM C, byte[] TxData)
        {
            lock (LockTXD)
            {
                return new MC_QNA_3E().TXD(this, C, TxData);
            }
        }
        private string IP = "127.0.0.1";
        private int Port = 102; private object LockSEND = new object();
        private Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        bool OutTime = true;
        public byte[] TSEND(byte[] WDT)
        {
            // Every call is counted, even one refused with null because a send is still running.
            COM.SendCount[PID]++; if (IsRun == true) { return null; } IsRun = true; //计数发送次数
            try
            {
                //TCP通讯,最多接收500个字节数据，超过数据需要修改此处
                byte[] GetData = new byte[500];
                // OutTime starts true and is set again after any failure, so the socket is
                // reconnected here with a 1 s connect timeout.
                if (OutTime == true)
                {
                    OutTime = false;
                    socket.Dispose();
                    socket = new TimeOutSocket().Connect(IP, Port, 1000);//连接远程服务器           
                    socket.SendTimeout = 1000; socket.ReceiveTimeout = 1000;    //超时为1秒
                }
                socket.BeginSend(WDT, 0, WDT.Length, SocketFlags.None, null, null);//发送数据

                // Each Receive waits at most 1 s. A 3E reply (D0) gives in bytes 7-8 the length of
                // what follows them, so a reply split over segments is read to its end.
                int Rxd = socket.Receive(GetData);
                for (int n = 1; n > 0 && Rxd >= 9 && GetData[0] == 0xD0 && Rxd < 9 + GetData[7] + GetData[8] * 256; Rxd += n)
                    n = socket.Receive(GetData, Rxd, GetData.Length - Rxd, SocketFlags.None);
                byte[] data = new byte[Rxd]; Array.Copy(GetData, 0, data, 0, data.Length);//从指定位置拷贝指定长度到另一数组
                IsRun = false; return data;//返回接收到的数据
            }
            catch (Exception ex)
            {
                // The socket is dropped and IsRun cleared, so the next call reconnects instead of
                // being refused. SendCount[2 + PID] counts failures.
                socket.Dispose(); OutTime = true; IsRun = false; COM.SendCount[2 + PID]++;
                COM.ErrTxt += DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + " : " + IsRun + ex.Message + "\r\n";
                // The caller holds LockTXD here, so queued commands wait out this pause too.
                Thread.Sleep(2000);//通讯失败，等待2秒
            }
            return null;
        }

        private object LockTXD = new object();
        private object LockRXD = new object();
        /// <summary>
        /// A null reply or one under 11 bytes gives "". An 11-byte reply gives "%01$WD**\r". A
        /// longer one becomes "%01$RD" plus four hex digits per byte pair from byte 11.
        /// </summary>
        public string RXD(COM C, byte[] RxData)
        {
            lock (LockRXD)
            {
                string RxTXT = "";
                try
                {
                    if ((RxData != null) && (RxData.Length >= 11))
                    {
                        if (RxData[0] == 0xD0 && RxData[9] == 0x00 && RxData[10] == 0x00)
                        {
                            if (RxData.Length > 11)
                            {
                                RxTXT = "%01$RD";
                                for (int i = 11; i < RxData.Length; i = i + 2)
                                {
                                    RxTXT += RxData[i].ToString("X2") + RxData[i + 1].ToString("X2");
                                }
                                RxTXT += "**\r";
                            }
                            if (RxData.Length == 11)
                            {
                                RxTXT = "%01$WD**\r";
                            }
                        }
                        else
                        {
                            // Any other header is shown as an error and yields "".
                            MessageBox.Show("通讯错误！->" + (new REG()).ByteToHexTxt(RxData, RxData.Length));
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "MC_QNA_3E-RXD()"); new PClass().WErrTxt("MC_QNA_3E-RXD():" + ex.ToString());
                }
                return RxTXT;
            }
        }
    }
}
