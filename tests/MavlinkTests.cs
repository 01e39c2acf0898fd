/*
 * Checks the MAVLink byte handling at three levels: the frame parser, the TCP and serial links
 * that send commands, and small helper functions. The parser tests feed hand-built byte arrays,
 * including split, v1, noisy, corrupted and signed frames, to one parser instance and read back
 * decoded heartbeats. The link tests connect to a local listener or a pseudo-terminal and decode
 * what arrives on the far end with a collector. Frames come from the shared frame builder, and the
 * CRC is recomputed wherever a test changes the bytes.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using FenmeTec.CP;
using FenmeTec.Network;
using Xunit;
using static MAVLink;

namespace Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Builds a v2 heartbeat frame whose custom mode identifies it in the asserts; the second
        /// argument is passed on to the frame builder.
        /// </summary>
        static byte[] Heartbeat(uint mode = 7, byte seqSys = 1) =>
            Support.Frame(MAVLINK_MSG_ID.HEARTBEAT, new mavlink_heartbeat_t { custom_mode = mode, type = 2, autopilot = 3, mavlink_version = 3 }, seqSys);

        static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>The same message as a v1 frame: FE len seq sys comp id payload crc.</summary>
        static byte[] V1(byte[] v2)
        {
            var payload = new byte[9];
            // In a v2 frame the payload starts after a ten-byte header and byte 1 holds its
            // length, which can be shorter than 9 once trailing zeros are trimmed. The rest of the
            // 9-byte v1 payload stays zero.
            Array.Copy(v2, 10, payload, 0, v2[1]);
            // Copies the sequence, system, component and the low byte of the message id out of the
            // v2 header.
            var f = Cat(new byte[] { 0xFE, 9, v2[4], v2[5], v2[6], v2[7] }, payload, new byte[2]);
            // 50 is the heartbeat's CRC extra byte from the MAVLink message definitions,
            // accumulated after the header and payload as the standard requires.
            ushort crc = MavlinkCRC.crc_accumulate(50, MavlinkCRC.crc_calculate(f, f.Length - 2));
            f[f.Length - 2] = (byte)crc; f[f.Length - 1] = (byte)(crc >> 8);
            return f;
        }

        [Fact]
        public void WholeSplitV1AndGarbageFramesDecode()
        {
            var p = new cp_mavlinkParser();
            var hb = Heartbeat(1234);

            var whole = p.ParseBytes(hb, hb.Length);
            Assert.Single(whole);
            Assert.Equal("HEARTBEAT", whole[0].msgtypename);
            Assert.Equal(1234u, ((mavlink_heartbeat_t)whole[0].data).custom_mode);

            // Seven bytes are only part of a frame and produce nothing, but the parser keeps them,
            // so the remaining bytes complete exactly one message.
            Assert.Empty(p.ParseBytes(hb.Take(7).ToArray(), 7));
            var rest = hb.Skip(7).ToArray();
            Assert.Single(p.ParseBytes(rest, rest.Length));

            var v1 = V1(hb);
            var got = p.ParseBytes(v1, v1.Length);
            Assert.Single(got);
            Assert.Equal(0xFE, got[0].header);
            Assert.Equal((byte)2, ((mavlink_heartbeat_t)got[0].data).type);

            // Four leading bytes that start no frame must be skipped before the real frame is
            // found.
            var noisy = Cat(new byte[] { 0x00, 0x55, 0x12, 0x01 }, hb);
            Assert.Single(p.ParseBytes(noisy, noisy.Length));
        }

        [Fact]
        public void CorruptedCrcIsSkippedAndTheNextFrameDecodes()
        {
            var p = new cp_mavlinkParser();
            var bad = Heartbeat(1);
            // Flipping the last CRC byte makes the first frame fail its check, and the parser must
            // resynchronise on the frame that follows.
            bad[bad.Length - 1] ^= 0xFF;
            var good = Heartbeat(2);
            var got = p.ParseBytes(Cat(bad, good), bad.Length + good.Length);
            Assert.Single(got);
            Assert.Equal(2u, ((mavlink_heartbeat_t)got[0].data).custom_mode);
        }

        [Fact]
        public void SignedV2FrameDecodesAndTheNextFrameFollows()
        {
            var hb = Heartbeat(9);
            // Sets the signed flag in the incompatibility byte. That byte is covered by the CRC,
            // so the CRC is recomputed below.
            hb[2] |= MAVLINK_IFLAG_SIGNED;
            ushort crc = MavlinkCRC.crc_accumulate(50, MavlinkCRC.crc_calculate(hb, hb.Length - 2));
            hb[hb.Length - 2] = (byte)crc; hb[hb.Length - 1] = (byte)(crc >> 8);
            // A v2 signature is 13 bytes long and sits after the CRC, so the parser must skip
            // exactly that many to reach the next heartbeat. Filler bytes are accepted as the
            // signature here.
            var signedThenPlain = Cat(hb, Enumerable.Repeat((byte)0xAA, 13).ToArray(), Heartbeat(10));
            var got = new cp_mavlinkParser().ParseBytes(signedThenPlain, signedThenPlain.Length);
            Assert.Equal(new uint[] { 9, 10 }, got.Select(m => ((mavlink_heartbeat_t)m.data).custom_mode));
        }

        [Fact]
        public void ShortV2PayloadIsZeroFilled()
        {
            var f = Support.Frame(MAVLINK_MSG_ID.HEARTBEAT, new mavlink_heartbeat_t { custom_mode = 5 });
            Assert.Equal(1, f[1]);   // trailing zeros dropped by the sender
            var m = new cp_mavlinkParser().ParseBytes(f, f.Length).Single();
            var hb = (mavlink_heartbeat_t)m.data;
            Assert.Equal(5u, hb.custom_mode);
            // Fields cut off with the trimmed payload read back as zero.
            Assert.Equal(0, hb.type);
        }
    }

    public class TcpLinkTests
    {
        [Fact]
        public void RequestParamAndTestMissionArriveAsMavlink()
        {
            // A free port and a loopback listener give the link a real peer whose byte stream the
            // collector decodes.
            int port = Support.FreePort();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var link = new CPMavlinkTCP();
            try
            {
                Assert.True(link.Connect("127.0.0.1", port), link.LastError);
                using (var peer = listener.AcceptTcpClient())
                using (var c = new Collector(peer.GetStream()))
                {
                    link.RequestParam("SYSID_THISMAV");
                    var req = (mavlink_param_request_read_t)c.WaitFor((uint)MAVLINK_MSG_ID.PARAM_REQUEST_READ, 1).Single().data;
                    // An index of -1 asks for the parameter by name rather than by position.
                    Assert.Equal(-1, req.param_index);
                    // param_id is a fixed 16-byte field padded with nulls, so the padding is
                    // trimmed before comparing.
                    Assert.Equal("SYSID_THISMAV", Encoding.ASCII.GetString(req.param_id).TrimEnd('\0'));

                    link.TestMission();
                    // TestMission sends four waypoints numbered 0 to 3, with altitudes 10 to 40,
                    // and marks the first one current.
                    var items = c.WaitFor((uint)MAVLINK_MSG_ID.MISSION_ITEM, 4).Select(m => (mavlink_mission_item_t)m.data).ToList();
                    Assert.Equal(4, items.Count);
                    Assert.Equal(37.519913f, items[0].x);
                    Assert.Equal(126.610070f, items[3].y);
                    Assert.Equal(new float[] { 10, 20, 30, 40 }, items.Select(i => i.z));
                    Assert.Equal(new ushort[] { 0, 1, 2, 3 }, items.Select(i => i.seq));
                    Assert.Equal(new byte[] { 1, 0, 0, 0 }, items.Select(i => i.current));
                    Assert.All(items, i => Assert.Equal((ushort)MAV_CMD.WAYPOINT, i.command));
                    Assert.All(items, i => Assert.Equal((1, 0f, 0f, 0f), (i.autocontinue, i.param1, i.param2, i.param3)));
                }
            }
            finally { link.Close(); listener.Stop(); }
        }

        [Fact]
        public void SerialLinkSendsParamRequestsAndRcOverrides()
        {
            // The pseudo-terminal pair gives the link a port name to open, and its far end carries
            // the bytes to the collector.
            using (var pty = new PtyPair())
            {
                var link = new CPMavlinkCOM();
                Assert.True(link.Connect(pty.Port, 57600), link.LastError);
                try
                {
                    using (var c = new Collector(pty.OpenFar()))
                    {
                        link.RequestParam("FENCE_RADIUS");
                        link.OverrideRC(new ushort[] { 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800 });
                        var req = (mavlink_param_request_read_t)c.WaitFor((uint)MAVLINK_MSG_ID.PARAM_REQUEST_READ, 1).Single().data;
                        Assert.Equal("FENCE_RADIUS", Encoding.ASCII.GetString(req.param_id).TrimEnd('\0'));
                        var rc = (mavlink_rc_channels_override_t)c.WaitFor((uint)MAVLINK_MSG_ID.RC_CHANNELS_OVERRIDE, 1).Single().data;
                        // Eight values fill channels 1 to 8; channel 9 is left at 0.
                        Assert.Equal(new ushort[] { 1100, 1500, 1800, 0 }, new[] { rc.chan1_raw, rc.chan5_raw, rc.chan8_raw, rc.chan9_raw });
                    }
                }
                finally { link.Close(); }
            }
        }

        [Fact]
        public void ConnectToAClosedPortFailsWithTheReason()
        {
            var link = new CPMavlinkTCP();
            // Nothing listens on a newly freed port, so the connect is refused and returns false.
            Assert.False(link.Connect("127.0.0.1", Support.FreePort()));
            // LastError has to carry the expected failure text, not just any message.
            Assert.Contains("접속 실패", link.LastError);
        }
    }

    public class LibraryTests
    {
        [Fact]
        public void ComPortAndMapHelpers()
        {
            Assert.Equal("COM12", cp_lib.ExtractComPort("USB-Enhanced-SERIAL-A CH344 (COM12)"));
            // Without a "(COMn)" part the helper returns this fixed message instead of null or an
            // empty string.
            Assert.Equal("No COM port found.", cp_lib.ExtractComPort("ttyUSB0"));
            // 32767.5 is the middle of 0 to 65535, so the linear map gives the middle of 1000 to
            // 2000, compared to three decimal places.
            Assert.Equal(1500, CP_Math.smap(32767.5, 0, 65535, 1000, 2000), 3);
        }
    }
}
