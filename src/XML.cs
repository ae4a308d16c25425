using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace GARSATEC
{
    /// <summary>
    /// 通讯配置文件：&lt;PLC 通讯配置="ANY_MODBUS_TCP;127.0.0.1;502"/&gt; 每个节点一个通讯，按顺序为 PLC 0、1、2…
    /// </summary>
    public class XML
    {
        /// <summary>
        /// 返回名为 节点名、其 条件属性名 等于 条件属性值 (条件属性名为空时不限) 的节点的 返回属性名 值。
        /// </summary>
        public static List<string> SELECT(string url, XML_SELECT_WHERE W)
        {
            List<string> R = new List<string>();
            foreach (XElement E in XDocument.Load(url).Descendants(W.节点名))
            {
                if (W.条件属性名.Length > 0 && (string)E.Attribute(W.条件属性名) != W.条件属性值) continue;
                if (E.Attribute(W.返回属性名) != null) R.Add(E.Attribute(W.返回属性名).Value);
            }
            W.匹配结果 = R.Count > 0;
            return R;
        }

        /// <summary>
        /// 从文件载入通讯配置到 CONFIG.MOD_IP_PORT_COM；文件不存在或没有通讯时保持 MOD 不变。
        /// </summary>
        public static void LOAD_PLC_CONFIG(string[] MOD, string url)
        {
            string path = Path.Combine(Application.StartupPath, url);
            if (!File.Exists(path)) return;
            XML_SELECT_WHERE W = new XML_SELECT_WHERE();
            W.节点名 = "PLC";
            W.返回属性名 = "通讯配置";
            List<string> R = SELECT(path, W);
            CONFIG.MOD_IP_PORT_COM = W.匹配结果 ? R.ToArray() : MOD;
            // Mono may have sized these per-PLC tables from the default list before START ran.
            COM.SENDTXTs = new string[CONFIG.MOD_IP_PORT_COM.Length];
            REG.IS_UR_UP = new bool[CONFIG.MOD_IP_PORT_COM.Length];
        }
    }
}
