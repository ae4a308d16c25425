using System;
using System.Net.Sockets;

namespace GARSATEC
{
    /// <summary>
    /// 在限定的毫秒数内连接TCP，超时抛出异常。
    /// </summary>
    public class TimeOutSocket
    {
        public Socket Connect(string ip, int port, int ms)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IAsyncResult ar = socket.BeginConnect(ip, port, null, null);
            if (!ar.AsyncWaitHandle.WaitOne(ms))
            {
                socket.Close();
                throw new TimeoutException("TimeOutSocket " + ip + ":" + port);
            }
            socket.EndConnect(ar);
            return socket;
        }

        /// <summary>
        /// Sends one frame and receives until the reply's last byte is END (line protocols such as
        /// the Keyence host link and Mewtocol); a closed connection throws.
        /// </summary>
        public static byte[] SendUntil(Socket socket, byte[] WDT, byte END, int max)
        {
            socket.Send(WDT);
            byte[] GetData = new byte[max];
            int Rxd = 0;
            while (Rxd == 0 || GetData[Rxd - 1] != END)
            {
                int N = socket.Receive(GetData, Rxd, GetData.Length - Rxd, SocketFlags.None);
                if (N == 0) throw new SocketException((int)SocketError.ConnectionReset);
                Rxd += N;
            }
            byte[] data = new byte[Rxd]; Array.Copy(GetData, 0, data, 0, Rxd);
            return data;
        }
    }
}
