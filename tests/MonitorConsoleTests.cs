/*
 * Checks the message monitor panel and the serial console paths with live bridges,
 * pseudo-terminals and real forms. Private fields and handlers are reached by reflection: the
 * shared Field helper reads the panel's controls, and the console tests call the data-received
 * handlers themselves. Bytes written to a bridge's far serial end or to its TCP peer travel
 * through the bridge into the monitor, and port text travels through the text pump into a text
 * box. The pure pump and trimming helpers are then tested with fixed clocks and small limits.
 */
using System.IO.Ports;
using System.Reflection;
using deepbridge;
using FenmeTec;
using FenmeTec.CP;
using FenmeTec.GS.UIControl;
using FenmeTec.Network;
using FenmeTec.Serial;
using Xunit;
using static MAVLink;

namespace Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null, and the
        /// call then throws.
        /// </summary>
        internal static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        [Fact]
        public void MonitorCountsMessagesPerIdForTheChosenBridgeAndDirection()
        {
            Support.InitGlobals();
            // Running(4) starts bridge 4: Far is the far end of its serial side and Peer is its
            // TCP side.
            using (var r = new BridgeTests.Running(4))
            using (var form = new Form())
            {
                var mon = new ListMavlinkMessage { Dock = DockStyle.Fill };
                form.Controls.Add(mon);
                form.Show();
                var bridges = Field<ComboBox>(mon, "__bridge_comboBox");
                var dir = Field<ComboBox>(mon, "__dir_comboBox");
                var rows = Field<ListView>(mon, "__listView");
                bridges.SelectedItem = "Serial6";           // the dock named Serial6 is bridge 4
                dir.SelectedIndex = 0;                      // COM->SITL

                byte[] Hb(byte type) => Support.Frame(MAVLINK_MSG_ID.HEARTBEAT, new mavlink_heartbeat_t { type = type });
                // Heartbeat types 1, 2 and 3 are written apart from each other, so the newest one
                // on record is type 3.
                for (byte t = 1; t <= 3; t++) { var hb = Hb(t); r.Far.Write(hb, 0, hb.Length); r.Far.Flush(); Thread.Sleep(30); }
                // A PARAM_VALUE sent from the TCP side travels the other direction, so it must not
                // appear in the COM->SITL view.
                var pv = Support.Frame(MAVLINK_MSG_ID.PARAM_VALUE, new mavlink_param_value_t { param_value = 1, param_id = new byte[16] });
                r.Peer.GetStream().Write(pv, 0, pv.Length);

                // One row for HEARTBEAT with a count of 3 shows that messages are grouped per id
                // instead of listed one by one.
                Assert.True(Support.WaitUntil(() => rows.Items.Count == 1 && rows.Items[0].SubItems[2].Text == "3"));
                // Waits out the timeout so a late PARAM_VALUE row would have time to show up
                // before the next assert checks that it never does.
                Support.WaitUntil(() => false, 300);
                Assert.Single(rows.Items);
                Assert.Equal(new[] { "1", "HEARTBEAT", "3", "0" }, rows.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

                // Selecting the row shows the fields of its newest message, then of each new one.
                rows.Items[0].Selected = true;
                var text = Field<TextBox>(mon, "__msg_textBox");
                // The detail box shows the newest heartbeat, type 3, as soon as the row is
                // selected.
                Assert.Contains("type: 3", text.Text);
                var next = Hb(6);
                r.Far.Write(next, 0, next.Length); r.Far.Flush();
                Assert.True(Support.WaitUntil(() => text.Text.Contains("type: 6")));
                form.Close();
            }
        }

        [Fact]
        public void BridgeBoxNamesAndReachesTheBridgesThatExist()
        {
            Support.InitGlobals();
            using (var form = new Form())
            {
                var mon = new ListMavlinkMessage();
                form.Controls.Add(mon);
                form.Show();
                var bridges = Field<ComboBox>(mon, "__bridge_comboBox");
                // Item 0 is not a bridge; items 1 and on follow SITLSerial.Ports in order, so item
                // i is bridge i - 1.
                Assert.Equal(SITLSerial.Ports.Length + 1, bridges.Items.Count);
                for (int i = 1; i < bridges.Items.Count; i++)
                {
                    Assert.Equal($"Serial{SITLSerial.Ports[i - 1].Serial}", bridges.Items[i]);
                    bridges.SelectedIndex = i;
                    // Reads the field behind the private event to see which objects are subscribed
                    // to this bridge after the selection.
                    var handlers = (EventHandler)typeof(MavBridge).GetField("OnMavlinkParsed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_global.mavBridge[i - 1]);
                    Assert.Contains(handlers.GetInvocationList(), d => d.Target == mon);
                }
                // Selecting item 0 before closing leaves the panel watching no bridge.
                bridges.SelectedIndex = 0;
                form.Close();
            }
            // The closed panel no longer hears from the bridge it watched last.
            var last = (EventHandler)typeof(MavBridge).GetField("OnMavlinkParsed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_global.mavBridge[5]);
            // The loop ended on item 6, which is bridge index 5. A null delegate means that bridge
            // has no subscribers left after the close.
            Assert.Null(last);
        }

        [Fact]
        public void SavedIndexIsClamped()
        {
            var combo = new ComboBox();
            // An empty combo gives -1, since there is no valid item to select.
            Assert.Equal(-1, ListMavlinkMessage.ClampIndex(combo, 3));
            combo.Items.AddRange(new object[] { "a", "b", "c" });
            Assert.Equal(2, ListMavlinkMessage.ClampIndex(combo, 2));
            // An index of 3 with three items, like -1, is out of range and falls back to the first
            // item.
            Assert.Equal(0, ListMavlinkMessage.ClampIndex(combo, 3));
            Assert.Equal(0, ListMavlinkMessage.ClampIndex(combo, -1));
        }
    }

    public class ConsoleTests
    {
        // Mono never raises SerialPort.DataReceived: the tests call the handler the port would call.
        static void RaiseDataReceived(object owner, string handler, object port = null) =>
            owner.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new[] { port ?? owner, null });

        [Fact]
        public void ConsoleShowsPortTextInBatches()
        {
            using (var pty = new PtyPair())
            using (var far = pty.OpenFar())
            using (var form = new Form())
            {
                var box = new TextBox { Multiline = true };
                form.Controls.Add(box);
                form.Show();
                var serial = new CPSerial();
                CPSerial.ConsoleView = box;
                Assert.True(serial.Connect(pty.Port, 57600), serial.LastError);
                try
                {
                    serial.Pump.IntervalMs = 300;
                    // The sleep gives the bytes time to reach the port before the handler reads
                    // them.
                    void Send(string s) { var b = System.Text.Encoding.ASCII.GetBytes(s); far.Write(b, 0, b.Length); far.Flush(); Thread.Sleep(100); }
                    Send("hello ");
                    RaiseDataReceived(serial, "_serial_DataReceived");
                    Support.WaitUntil(() => false, 50);
                    // Only about 50 have passed against a 300 interval, so the text is still held
                    // back.
                    Assert.Equal("", box.Text);            // held until the interval has passed
                    Thread.Sleep(300);
                    Send("world");
                    RaiseDataReceived(serial, "_serial_DataReceived");
                    // After the interval, the held "hello " and the new "world" arrive together,
                    // so the first chunk was kept rather than dropped.
                    Assert.True(Support.WaitUntil(() => box.Text == "hello world"));
                    serial.SetBaud(115200);
                    Assert.Equal(115200, serial.Baud);
                }
                finally { serial.Close(); CPSerial.ConsoleView = null; }
                // Closing the port clears IsConnected.
                Assert.False(serial.IsConnected);
            }
        }

        [Fact]
        public void ConsoleViewShowsARateMissingFromItsListAndKeepsIt()
        {
            Support.InitGlobals();
            var settings = FenmeTec.Properties.Settings.Default;
            int kept = settings.console_baud;
            using (var pty = new PtyPair())
            using (var form = new Form())
            {
                var view = new CVConsole();
                form.Controls.Add(view);
                form.Show();
                // 250000 is not one of the combo's listed rates, so the test checks that the view
                // shows it anyway.
                settings.console_baud = 250000;
                Assert.True(_global.Serial.Connect(pty.Port, settings.console_baud), _global.Serial.LastError);
                try
                {
                    Assert.Equal("250000", MonitorTests.Field<ComboBox>(view, "__baud").Text);
                    Assert.Equal(250000, _global.Serial.Baud);
                    // The setting still holds 250000, meaning the view did not overwrite it with a
                    // listed rate.
                    Assert.Equal(250000, settings.console_baud);
                }
                finally { _global.Serial.Close(); settings.console_baud = kept; settings.Save(); }
            }
        }

        [Fact]
        public void PumpHoldsTextForTheIntervalAndCapsIt()
        {
            var pump = new ConsoleTextPump { IntervalMs = 1000, MaxChars = 5 };
            var t0 = DateTime.Now;
            pump.Add("abc");
            pump.Add("defg");
            // "abc" plus "defg" is 7 chars against a cap of 5, so the 2 oldest are dropped and
            // "cdefg" is kept.
            Assert.Equal(2, pump.DroppedChars);
            // 500 is less than the 1000 interval, so nothing is handed out yet.
            Assert.Null(pump.TakeIfDue(t0.AddMilliseconds(500)));
            Assert.Equal("cdefg", pump.TakeIfDue(t0.AddMilliseconds(1100)));
            Assert.Null(pump.TakeIfDue(t0.AddMilliseconds(2200)));    // empty: nothing, clock restarts
            pump.Add("x");
            // Worked clock: the empty take at 2200 restarted the interval, and 2500 - 2200 = 300
            // is less than 1000. Without that restart, 2500 - 1100 = 1400 would have made "x" due.
            Assert.Null(pump.TakeIfDue(t0.AddMilliseconds(2500)));
            // Reset clears the dropped count as well as the text.
            pump.Reset();
            Assert.Equal(0, pump.DroppedChars);
        }

        [Fact]
        public void AppendTrimmedKeepsTheTail()
        {
            var box = new TextBox { Multiline = true, MaxLength = 0 };
            // "abc" is 3 chars, within the limit of 10, so it is added unchanged.
            ConsoleTextPump.AppendTrimmed(box, "abc", 10, 6);
            Assert.Equal("abc", box.Text);
            // The text grows to "abcdefghijk", 11 chars, past the limit of 10, so only the last 6,
            // "fghijk", are kept.
            ConsoleTextPump.AppendTrimmed(box, "defghijk", 10, 6);
            Assert.Equal("fghijk", box.Text);
        }

        [Fact]
        public void SbusFrameDecodesSixteenChannelsAfterNoise()
        {
            using (var pty = new PtyPair())
            using (var far = pty.OpenFar())
            {
                // An SBUS frame is 25 bytes: 0x0F, then 16 channels of 11 bits each packed least
                // significant bit first from byte 1, and all other bytes stay zero.
                var frame = new byte[25];
                frame[0] = 0x0F;
                frame[1] = 0xFF; frame[2] = 0x07;                  // ch0 = 0x7FF
                frame[3] = 0xC0; frame[4] = 0xFF; frame[5] = 0x01; // ch2 spans three bytes = 0x7FF
                // Channel 8 covers bits 88 to 98, which is byte 12 bit 0. Byte 13's 0x04 sets
                // channel bit 10, so the channel reads 1024.
                frame[13] = 0x04;                                  // ch8 starts byte-aligned at byte 12: 0x400
                // Channel 15 starts at bit 165, which is byte 21 bit 5. The three high bits of
                // 0xE0 and the eight bits of 0xFF give all 11 bits set, 2047.
                frame[21] = 0xE0; frame[22] = 0xFF;                // ch15 = 0x7FF
                // 100000 baud is the standard SBUS line rate.
                var sbus = new cp_sbus(pty.Port, 100000);
                sbus.Start();
                ushort[] got = null;
                // The channels are copied at the moment of the event, so the assert sees the
                // decoded values.
                sbus.SbusDataReceived += (s, e) => got = (ushort[])e.Channels.Clone();
                // The three leading bytes contain no 0x0F, so the decoder has to skip them to find
                // the frame start.
                var data = new byte[] { 0x55, 0x0E, 0x00 }.Concat(frame).ToArray();
                far.Write(data, 0, data.Length); far.Flush();
                Thread.Sleep(200);
                // The handler is given the private serial port as its sender, because that is the
                // port it reads from.
                var port = typeof(cp_sbus).GetField("serialPort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sbus);
                RaiseDataReceived(sbus, "SerialPort_DataReceived", port);
                sbus.Stop();
                var expect = new ushort[16];
                expect[0] = 2047; expect[2] = 2047; expect[8] = 1024; expect[15] = 2047;
                Assert.Equal(expect, got);
            }
        }
    }
}
