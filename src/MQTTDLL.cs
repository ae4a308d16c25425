using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace GARSATEC
{
    /// <summary>
    /// MQTT 客户端，通道配置 "MQTT;IP;端口[;用户;密码]"，地址即主题。经 libmosquitto（Debian libmosquitto1，
    /// Windows 为 mosquitto.dll）连接代理：GET_VAL 首次读一个主题时订阅它，返回该主题最后收到的文本（未收到为 ""）；
    /// SET_VAL 把文本作为保留消息发布到该主题。断线由 libmosquitto 的网络线程自动重连，重连后重新订阅。
    /// </summary>
    public class MQTTDLL
    {
        const string LIB = "mosquitto";
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void ON_CONNECT(IntPtr mosq, IntPtr obj, int rc);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void ON_MESSAGE(IntPtr mosq, IntPtr obj, IntPtr msg);
        /// <summary>
        /// The field order must match libmosquitto's message struct. retain is a one-byte C bool.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MESSAGE
        {
            public int mid;
            public IntPtr topic;
            public IntPtr payload;
            public int payloadlen;
            public int qos;
            [MarshalAs(UnmanagedType.I1)] public bool retain;
        }
        [DllImport(LIB)] static extern int mosquitto_lib_init();
        [DllImport(LIB)] static extern IntPtr mosquitto_new(string id, [MarshalAs(UnmanagedType.I1)] bool clean_session, IntPtr obj);
        [DllImport(LIB)] static extern int mosquitto_username_pw_set(IntPtr mosq, string username, string password);
        [DllImport(LIB)] static extern void mosquitto_connect_callback_set(IntPtr mosq, ON_CONNECT cb);
        [DllImport(LIB)] static extern void mosquitto_message_callback_set(IntPtr mosq, ON_MESSAGE cb);
        [DllImport(LIB)] static extern int mosquitto_connect_async(IntPtr mosq, string host, int port, int keepalive);
        [DllImport(LIB)] static extern int mosquitto_loop_start(IntPtr mosq);
        [DllImport(LIB)] static extern int mosquitto_subscribe(IntPtr mosq, IntPtr mid, byte[] sub, int qos);
        [DllImport(LIB)] static extern int mosquitto_publish(IntPtr mosq, IntPtr mid, byte[] topic, int payloadlen, byte[] payload, int qos, [MarshalAs(UnmanagedType.I1)] bool retain);

        /// <summary>
        /// mosquitto_lib_init must run before any mosquitto_new, so it runs on first use of the
        /// class.
        /// </summary>
        static MQTTDLL() { mosquitto_lib_init(); }

        IntPtr MOSQ;
        //回调委托保存在字段中，免被回收
        ON_CONNECT OnConnect;
        ON_MESSAGE OnMessage;
        //主题 -> 最后收到的值
        Dictionary<string, string> VAL = new Dictionary<string, string>();

        public MQTTDLL(int pid, string ComTxt)
        {
            String[] MD = ComTxt.Split(';');
            // With a null id and a clean session, the library generates a client id.
            MOSQ = mosquitto_new(null, true, IntPtr.Zero);
            if (MD.Length > 4) mosquitto_username_pw_set(MOSQ, MD[3], MD[4]);
            OnConnect = Connected;
            OnMessage = Received;
            mosquitto_connect_callback_set(MOSQ, OnConnect);
            mosquitto_message_callback_set(MOSQ, OnMessage);
            // The port defaults to 1883 and keepalive is 60 seconds. The connect is asynchronous,
            // and loop_start runs the network thread that makes it.
            mosquitto_connect_async(MOSQ, MD[1], MD.Length > 2 ? Convert.ToInt32(MD[2]) : 1883, 60);
            mosquitto_loop_start(MOSQ);
        }

        void Connected(IntPtr mosq, IntPtr obj, int rc)
        {
            lock (VAL)
            {
                // This runs on the network thread after every connect, including the first, so
                // topics added by GET_VAL before the link was up get subscribed here.
                foreach (string T in VAL.Keys) mosquitto_subscribe(MOSQ, IntPtr.Zero, TOPIC(T), 0);
            }
        }

        void Received(IntPtr mosq, IntPtr obj, IntPtr msg)
        {
            // The topic is a NUL-terminated C string, but the payload is only length-delimited, so
            // the topic length is scanned by hand.
            MESSAGE m = (MESSAGE)Marshal.PtrToStructure(msg, typeof(MESSAGE));
            int n = 0;
            while (Marshal.ReadByte(m.topic, n) != 0) n++;
            byte[] T = new byte[n];
            Marshal.Copy(m.topic, T, 0, n);
            byte[] P = new byte[m.payloadlen];
            // A zero-length payload stores "".
            if (m.payloadlen > 0) Marshal.Copy(m.payload, P, 0, m.payloadlen);
            lock (VAL)
            {
                VAL[Encoding.UTF8.GetString(T)] = Encoding.UTF8.GetString(P);
            }
        }

        //以 0 结尾的 UTF-8 主题
        static byte[] TOPIC(string T)
        {
            // Topics go as byte[] so that non-ASCII text reaches the library as UTF-8.
            return Encoding.UTF8.GetBytes(T + "\0");
        }

        public string GET_VAL(string ADDR)
        {
            lock (VAL)
            {
                if (!VAL.ContainsKey(ADDR))
                {
                    // The key is added before subscribing so Connected resubscribes it after
                    // reconnects. Callers get "" until a message arrives.
                    VAL[ADDR] = "";
                    mosquitto_subscribe(MOSQ, IntPtr.Zero, TOPIC(ADDR), 0);
                }
                return VAL[ADDR];
            }
        }

        public void SET_VAL(string ADDR, string VAL)
        {
            byte[] P = Encoding.UTF8.GetBytes(VAL);
            // QoS 0 and retained, so a later subscriber gets the last value at once. VAL here is
            // the parameter, not the dictionary.
            mosquitto_publish(MOSQ, IntPtr.Zero, TOPIC(ADDR), P.Length, P, 0, true);
        }
    }
}
