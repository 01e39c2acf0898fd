// Stand-in for the ArduPilot SITL simulator (TCP ports 5760...) and, given a port path, for the flight controller on a serial line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using static MAVLink;

static class Program
{
    static readonly int[] DefaultPorts = { 5760, 5762, 5763, 5765, 5766, 5767 };
    static readonly object Sync = new object();
    static readonly List<Link> Links = new List<Link>();
    // Parameter table: index order is list order.
    static readonly List<string> ParamNames = new List<string>();
    static readonly Dictionary<string, float> ParamValues = new Dictionary<string, float>();

    static int Main(string[] args)
    {
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        foreach (var p in new[] { ("SYSID_THISMAV", 1f), ("SYSID_MYGCS", 255f), ("FRAME_CLASS", 1f), ("FRAME_TYPE", 1f),
                                  ("ARMING_CHECK", 1f), ("BATT_MONITOR", 4f), ("SERIAL1_BAUD", 57f), ("WPNAV_SPEED", 500f) })
            SetParam(p.Item1, p.Item2);

        if (args.Length > 0 && !args[0].All(char.IsDigit))
            return SerialMode(args[0]);

        int[] ports = args.Length > 0 ? args.Select(int.Parse).ToArray() : DefaultPorts;
        foreach (int port in ports)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Background(() => Accept(listener, port));
        }
        Print($"SITL stand-in listening on {string.Join(",", ports)} (GCS link expects source_system=255)");
        Background(Heartbeats);

        string line;
        while ((line = Console.ReadLine()) != null)
            Command(line.Trim());
        // A closed pipe ends the simulator; with /dev/null or a file as stdin it runs until killed.
        if (StdinIsPipe()) return 0;
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    // Flight controller on a pseudo-terminal (socat raw,echo=0): heartbeats out, one line per message in.
    static int SerialMode(string path)
    {
        var input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
        var output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        var link = new Link("serial " + path, output);
        lock (Sync) Links.Add(link);
        Print($"flight controller stand-in on {path}");
        Background(Heartbeats);
        Receive(link, input);
        Print($"serial {path}: closed");
        return 1;
    }

    static void Accept(TcpListener listener, int port)
    {
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var link = new Link("port " + port, client.GetStream());
            lock (Sync) Links.Add(link);
            Print($"port {port}: client connected");
            Background(() =>
            {
                Receive(link, link.Stream);
                client.Close();
                Print($"port {port}: client disconnected");
            });
        }
    }

    static void Receive(Link link, Stream input)
    {
        var parser = new FrameParser();
        var buf = new byte[4096];
        try
        {
            int n;
            while ((n = input.Read(buf, 0, buf.Length)) > 0)
                foreach (var msg in parser.Feed(buf, n))
                    Handle(link, msg);
        }
        catch (Exception) { }
        link.Close();
    }

    static void Handle(Link link, MAVLinkMessage msg)
    {
        string text = $"{link.Name}: {msg.msgtypename}";
        switch (msg.data)
        {
            case mavlink_mission_item_t m:
                text += FormattableString.Invariant($" seq={m.seq} x={m.x} y={m.y} z={m.z}");
                break;
            case mavlink_param_request_read_t r:
                string name = Id(r.param_id);
                int index;
                lock (Sync) index = r.param_index >= 0 ? r.param_index : ParamNames.IndexOf(name.ToUpperInvariant());
                text += r.param_index >= 0 ? $" index={r.param_index}" : $" {name}";
                if (index >= 0 && index < ParamNames.Count) link.Send(MAVLINK_MSG_ID.PARAM_VALUE, ParamValue(index));
                else text += " (unknown)";
                break;
        }
        Print(text);
    }

    static void Command(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        if (w.Length == 4 && w[0] == "param" && w[1] == "set"
            && float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            int index = SetParam(w[2], value);
            Print($"param {w[2].ToUpperInvariant()} = {value.ToString(CultureInfo.InvariantCulture)}");
            var pv = ParamValue(index);
            foreach (var link in Snapshot()) link.Send(MAVLINK_MSG_ID.PARAM_VALUE, pv);
        }
        else if (w.Length == 3 && w[0] == "rc" && int.TryParse(w[1], out int ch) && int.TryParse(w[2], out int pwm))
            Print($"rc {ch} {pwm}");
        else
            Print("unknown command: " + line);
    }

    static int SetParam(string name, float value)
    {
        name = name.ToUpperInvariant();
        lock (Sync)
        {
            if (!ParamValues.ContainsKey(name)) ParamNames.Add(name);
            ParamValues[name] = value;
            return ParamNames.IndexOf(name);
        }
    }

    static mavlink_param_value_t ParamValue(int index)
    {
        lock (Sync)
        {
            var id = new byte[16];
            byte[] name = Encoding.ASCII.GetBytes(ParamNames[index]);
            Array.Copy(name, id, Math.Min(16, name.Length));
            return new mavlink_param_value_t
            {
                param_value = ParamValues[ParamNames[index]],
                param_count = (ushort)ParamNames.Count,
                param_index = (ushort)index,
                param_id = id,
                param_type = 9, // MAV_PARAM_TYPE_REAL32
            };
        }
    }

    static void Heartbeats()
    {
        // Quadrotor (type 2), ArduPilot (autopilot 3), standby.
        var hb = new mavlink_heartbeat_t { type = 2, autopilot = 3, base_mode = 0x51, system_status = 3, mavlink_version = 3 };
        while (true)
        {
            foreach (var link in Snapshot()) link.Send(MAVLINK_MSG_ID.HEARTBEAT, hb);
            Thread.Sleep(1000);
        }
    }

    static Link[] Snapshot() { lock (Sync) return Links.ToArray(); }

    static void Remove(Link link) { lock (Sync) Links.Remove(link); }

    static string Id(byte[] id) => id == null ? "" : Encoding.ASCII.GetString(id).Split('\0')[0];

    static void Print(string line) { lock (Console.Out) Console.WriteLine(line); }

    static void Background(ThreadStart body) => new Thread(body) { IsBackground = true }.Start();

    [DllImport("libc")]
    static extern int readlink(string path, byte[] buf, int size);

    static bool StdinIsPipe()
    {
        var buf = new byte[256];
        int n = readlink("/proc/self/fd/0", buf, buf.Length);
        return n > 0 && Encoding.ASCII.GetString(buf, 0, n).StartsWith("pipe:");
    }

    /// <summary>One connected peer: a TCP client or the serial line. Sends as system 1, component 1.</summary>
    class Link
    {
        public readonly string Name;
        public readonly Stream Stream;
        readonly MavlinkParse _gen = new MavlinkParse();
        bool _closed;

        public Link(string name, Stream stream) { Name = name; Stream = stream; }

        public void Send(MAVLINK_MSG_ID id, object data)
        {
            lock (this)
            {
                if (_closed) return;
                try
                {
                    byte[] pkt = _gen.GenerateMAVLinkPacket20(id, data, false, 1, 1);
                    Stream.Write(pkt, 0, pkt.Length);
                    Stream.Flush();
                }
                catch (Exception) { Close(); }
            }
        }

        public void Close()
        {
            lock (this)
            {
                if (_closed) return;
                _closed = true;
                try { Stream.Close(); } catch (Exception) { }
            }
            Remove(this);
        }
    }

    /// <summary>Finds whole v1/v2 frames with a good CRC in a byte stream; partial frames wait for more bytes.</summary>
    class FrameParser
    {
        readonly List<byte> _buf = new List<byte>();

        public List<MAVLinkMessage> Feed(byte[] data, int count)
        {
            var result = new List<MAVLinkMessage>();
            for (int k = 0; k < count; k++) _buf.Add(data[k]);
            int i = 0;
            while (i < _buf.Count)
            {
                byte magic = _buf[i];
                if (magic != 0xFD && magic != 0xFE) { i++; continue; }
                if (_buf.Count - i < 3) break;
                int len = _buf[i + 1];
                int head = magic == 0xFD ? 10 : 6;
                int sig = magic == 0xFD && (_buf[i + 2] & MAVLINK_IFLAG_SIGNED) != 0 ? 13 : 0;
                int total = head + len + 2 + sig;
                if (_buf.Count - i < total) break;
                byte[] pkt = _buf.GetRange(i, total).ToArray();
                var msg = new MAVLinkMessage(pkt);
                ushort crc = MavlinkCRC.crc_calculate(pkt, head + len);
                crc = MavlinkCRC.crc_accumulate(MavlinkUtil.GetMessageInfo(MAVLINK_MESSAGE_INFOS, msg.msgid).crc, crc);
                if (crc == msg.crc16) { result.Add(msg); i += total; }
                else i++;
            }
            _buf.RemoveRange(0, i);
            return result;
        }
    }
}
