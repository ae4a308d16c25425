using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// Modbus TCP 服务器：每个端口对应一个PLC的数据。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class MODBUS_TCP_SERVER
    {
        /// <summary>
        /// One port entry. The port defaults to 502, the standard Modbus TCP port.
        /// </summary>
        [ToolboxItem(true)]
        [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
        public class PORT_PLC
        {
            uint plc = 0;
            uint port = 502;
            public uint PLC { get { return plc; } set { plc = value; } }
            public uint 端口号 { get { return port; } set { port = value; } }
            /// <summary>
            /// Shown in the property grid as "PLC:port", for example "0:502".
            /// </summary>
            public override string ToString() { return PLC + ":" + 端口号; }
        }
        String ip = "";
        PORT_PLC[] ports;

        public String 服务器IP地址 { get { return ip; } set { ip = value; } }
        public PORT_PLC[] 设置端口对应的PLC { get { return ports; } set { ports = value; } }
        public override string ToString() { return 服务器IP地址; }
    }
}
