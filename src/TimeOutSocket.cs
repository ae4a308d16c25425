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
    }
}
