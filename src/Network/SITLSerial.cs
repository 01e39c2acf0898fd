/*
 * Keeps a static table of the TCP ports on which SITL exposes its serial links, each paired with
 * its serial number, and refreshes which of those ports have a local listener. It also answers
 * whether a port is already taken by an entry in _global.mavBridge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenmeTec.Network
{
    //mavlinkbridge는 9개까지만 Serial MavData를 리턴
    //SITL은 Serial 0~7이기 때문에 바인딩이 필요하다
    public class SITLSerial
    {
        //SITL should bind following port  
        private static c_ports[] _ports = new c_ports[] {
            new c_ports(5760, 0),   //config serial
            new c_ports(5762, 1),   //config serial
            new c_ports(5763, 2),
            new c_ports(5765, 5),
            new c_ports(5766, 6),
            new c_ports(5767, 7),
        }; //SITL basic 
        public class c_ports
        {
            private int _serial;
            private int _port;
            private bool _opened;

            public int Port { get { return _port; } }
            /// <summary>
            /// Write-only; the value is read back through Opened.
            /// </summary>
            public bool IsOpen { set { _opened = value; } }
            public int Serial { get { return _serial; } }
            public bool Opened { get { return _opened; } }

            public c_ports(int port, int serial, bool opened = false)
            {
                this._port = port;
                this._serial = serial;
                this._opened = opened;
            }
        }
        public SITLSerial() { }
        //ports
        public static c_ports[] Ports { get { return _ports; } }

        /// <summary>
        /// Marks each table entry open exactly when a local TCP listener exists on its port.
        /// </summary>
        public static void UpdatePorts()
        {
            HashSet<int> openPorts = CPTcpIP.GetListeningPorts();

            for (int n = 0; n < _ports.Length; n++)
            {
                _ports[n].IsOpen = openPorts.Contains(_ports[n].Port);
            }

        }

        //port가 이미 어떤 MavData에 연결되어 있기 때문
        public static bool IsOpenedPort(int port)
        {
            for (int n = 0; n < _global.mavBridge.Length; n++)
            {
                // A port counts as taken only when an entry has that port and a non-empty Uart.
                if (_global.mavBridge[n].Port == port && _global.mavBridge[n].Uart != "") 
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the position in the table, not the serial number: 5765 gives 3 although its
        /// Serial is 5, and a port missing from the table gives -1.
        /// </summary>
        public static int GetSerialIndexByPort(int port)
        {
            for (int n = 0; n < _ports.Length; n++)
            {
                if (_ports[n].Port == port) return n;
            }
            return -1;
        }
    }
}
