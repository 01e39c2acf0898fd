/*
 * Lists the local TCP ports on which some process is listening.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace FenmeTec.Network
{
    public class CPTcpIP
    {
        public static HashSet<int> GetListeningPorts()
        {
            HashSet<int> openPorts = new HashSet<int>();
            IPEndPoint[] endPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            foreach (IPEndPoint endPoint in endPoints)
            {
                // A port listened on over both IPv4 and IPv6 appears once, because the set ignores
                // duplicates.
                openPorts.Add(endPoint.Port);
            }

            return openPorts;
        }
    }
}
