// Stand-in for an OPC client and the OPC server it reaches, which this machine lacks (OPC DA is
// Windows COM, and no OPC UA client package is served here). A server is named by its address
// (the OPC UA endpoint URL, or host and ProgID for OPC DA); its items are kept in memory, so what
// is written to an item reads back, for every client connected to that server.
using System.Collections.Generic;

namespace OPC
{
    public class OpcClient
    {
        static readonly Dictionary<string, Dictionary<string, string>> servers = new Dictionary<string, Dictionary<string, string>>();
        Dictionary<string, string> items;

        public void Connect(string server, string user, string password)
        {
            lock (servers)
            {
                if (!servers.TryGetValue(server, out items)) servers[server] = items = new Dictionary<string, string>();
            }
        }

        /// <summary>The item's value as text, or null while nothing was written to it.</summary>
        public string Read(string item)
        {
            lock (items) return items.TryGetValue(item, out string v) ? v : null;
        }

        public void Write(string item, string value)
        {
            lock (items) items[item] = value;
        }
    }
}
