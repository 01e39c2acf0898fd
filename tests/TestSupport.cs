using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using static MAVLink;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Shared set-up and small tools for the tests.</summary>
    internal static class Support
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

        /// <summary>
        /// What Program.Main does before Application.Run: six bridges and the serial object. Made new
        /// for each test, so no handler of an earlier test's (disposed) controls stays attached.
        /// </summary>
        public static void InitGlobals()
        {
            for (int i = 0; i < FenmeTec._global.mavBridge.Length; i++)
                FenmeTec._global.mavBridge[i] = new deepbridge.MavBridge(i);
            FenmeTec._global.Serial = new FenmeTec.Serial.CPSerial();
        }

        public static byte[] Frame(MAVLINK_MSG_ID id, object msg, byte sysid = 1, byte compid = 1)
            => new MavlinkParse().GenerateMAVLinkPacket20(id, msg, false, sysid, compid);

        /// <summary>Pumps the UI queue of this thread until the condition holds or the time is up.</summary>
        public static bool WaitUntil(Func<bool> cond, int ms = 5000)
        {
            var sw = Stopwatch.StartNew();
            while (!cond())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }

    /// <summary>Reads a stream on a background thread and keeps the MAVLink messages parsed from it.</summary>
    internal sealed class Collector : IDisposable
    {
        private readonly Stream _s;
        private readonly List<MAVLinkMessage> _got = new List<MAVLinkMessage>();
        public long Bytes;

        public Collector(Stream s)
        {
            _s = s;
            new Thread(() =>
            {
                var parser = new FenmeTec.CP.cp_mavlinkParser();
                var buf = new byte[4096];
                try
                {
                    int n;
                    while ((n = _s.Read(buf, 0, buf.Length)) > 0)
                    {
                        Interlocked.Add(ref Bytes, n);
                        var msgs = parser.ParseBytes(buf, n);
                        lock (_got) _got.AddRange(msgs);
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        public List<MAVLinkMessage> Where(uint msgid) { lock (_got) return _got.Where(m => m.msgid == msgid).ToList(); }

        public List<MAVLinkMessage> WaitFor(uint msgid, int count, int ms = 5000)
        {
            Support.WaitUntil(() => Where(msgid).Count >= count, ms);
            return Where(msgid);
        }

        public void Dispose() { try { _s.Dispose(); } catch { } }
    }

    /// <summary>
    /// A socat pseudo-terminal pair: Port is opened by the program's SerialPort, Far is the device end.
    /// </summary>
    internal sealed class PtyPair : IDisposable
    {
        private readonly Process _socat;
        public readonly string Port, Far;

        public PtyPair()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fenmetec-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            Port = Path.Combine(dir, "port");
            Far = Path.Combine(dir, "far");
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Port} pty,raw,echo=0,link={Far}") { UseShellExecute = false });
            if (!Support.WaitUntil(() => File.Exists(Port) && File.Exists(Far), 5000))
                throw new InvalidOperationException("socat made no pseudo-terminals");
        }

        public FileStream OpenFar() => new FileStream(Far, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1, false);

        public void Dispose()
        {
            try { _socat.Kill(); _socat.WaitForExit(2000); } catch { }
        }
    }
}
