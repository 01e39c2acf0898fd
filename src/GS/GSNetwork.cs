using FenmeTec.CP;
using FenmeTec.Network;
using SharpDX.DirectInput;
using System;
using System.Text;
using System.Windows.Forms;
using static MAVLink;

namespace FenmeTec.GS
{
    public class GSNetwork
    {
        TextBox? __console = null;
        ToolStripMenuItem? __menuItem;

        public bool HIDUsing => _hid.IsDevice;
        public UIControl.CPGList? ViewParamTree { get; set; }
        /// <summary>
        /// Setting it also assigns the same TextBox to _wsl.ViewConsole, so both refer to one
        /// control.
        /// </summary>
        public TextBox? ViewWSLConsole
        {
            get { return __console; }
            set
            {
                __console = value;
                _wsl.ViewConsole = value;
            }
        }
        public ToolStripMenuItem? MenuItem  
        { 
            get { return __menuItem; } 
            set { 
                __menuItem = value;
            } 
        }

        protected CPMavlinkTCP _mav = new CPMavlinkTCP();
        protected Consoletest.CPWSL _wsl = new Consoletest.CPWSL();
        protected HIDDriverCGPT _hid = new HIDDriverCGPT();

        private CP_Timer _timer = new CP_Timer();
        public event EventHandler? OnHIDConnected;
        public event EventHandler? OnHIDDisconnected;
        public GSNetwork()
        {
            _wsl.OnSITLStarted += _wsl_OnSITLStarted;
            _wsl.OnSITLClosed += _wsl_OnSITLClosed;

            _mav.OnConnected += _mav_OnConnected;
            _mav.OnClosed += _mav_OnClosed;
            _mav.OnMavlinkParsed += _mav_OnMavlinkParsed;

            _timer.Tick += _timer_Tick;
            _timer.Interval = 30;
        }

        /// <summary>
        /// Runs on a thread-pool task that the link starts after each batch of parsed packets. It
        /// drains the link's message queue until Count reaches zero, pausing 10 ms before handling
        /// each message.
        /// </summary>
        private void _mav_OnMavlinkParsed(object? sender, EventArgs e)
        {
            while (_mav.Count > 0)
            {
                var msg = _mav.POP();
                System.Threading.Thread.Sleep(10);
                parseMessage(msg);
            }
        }
        /// <summary>
        /// Only PARAM_VALUE changes anything; PARAM_REQUEST_READ is cast and dropped, and HEARTBEAT
        /// or any other id is ignored.
        /// </summary>
        private void parseMessage(MAVLink.MAVLinkMessage msg)
        {
            switch (msg.msgid)
            {
                case (uint)MAVLINK_MSG_ID.PARAM_REQUEST_READ:
                    MAVLink.mavlink_param_request_read_t r =
                        (MAVLink.mavlink_param_request_read_t)msg.data;
                    break;
                case (uint)MAVLINK_MSG_ID.PARAM_VALUE:
                    MAVLink.mavlink_param_value_t p =
                        (MAVLink.mavlink_param_value_t)msg.data;

                    // param_id is a fixed 16-byte field padded with zeros, so removing the NULs
                    // leaves just the name and a repeated parameter matches its existing row.
                    string paramid = Encoding.UTF8.GetString(p.param_id).Replace("\0", "");
                    // The value is a float and is shown with its default ToString formatting.
                    showParam(paramid, p.param_value.ToString());
                    break;

                case (uint)MAVLink.MAVLINK_MSG_ID.HEARTBEAT:
                    //mavlink message Type: MAV_TYPE_GCS (has no targets)
                    break;
            }
        }


        /// <summary>
        /// One row per parameter name; a repeat only updates the value cell.
        /// </summary>
        private void showParam(string name, string value)
        {
            var list = ViewParamTree;
            if (list == null || list.IsDisposed) return;
            // BeginInvoke posts the update to the list's UI thread without waiting. The lookup
            // compares column 1 (Name), and a new row is numbered Items.Count+1, so the fourth
            // distinct name is numbered 4 and gets an empty Desc cell.
            list.BeginInvoke(new Action(() =>
            {
                var row = list.Items.Cast<ListViewItem>().FirstOrDefault(x => x.SubItems[1].Text == name);
                if (row == null)
                    list.Items.Add(new ListViewItem(new[] { (list.Items.Count + 1).ToString(), name, value, "" }));
                else
                    row.SubItems[2].Text = value;
            }));
        }

        private void _wsl_OnSITLClosed(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raised on the I/O or timer thread, not the UI thread, so the change is posted to the
        /// list's thread. ViewParamTree must be set before any link event.
        /// </summary>
        private void _mav_OnClosed(object? sender, EventArgs e)
        {
            ViewParamTree.BeginInvoke(new Action(() => ViewParamTree.Enabled = false));
        }

        private void _mav_OnConnected(object? sender, EventArgs e)
        {
            ViewParamTree.BeginInvoke(new Action(() => ViewParamTree.Enabled = true));
        }

        private void _wsl_OnSITLStarted(object? sender, EventArgs e)
        {
            // This port is the one the SITLSerial table pairs with serial 1. Connect blocks this
            // event's thread until the TCP connect succeeds or fails.
            _mav.Connect("127.0.0.1", 5762);
        }


        /// <summary>
        /// With no device open, this stops the timer instead, so it also halts channel sending.
        /// OnHIDConnected is raised only when a device is present.
        /// </summary>
        public void StartHID()
        {
            if (_hid.IsDevice)
            {
                _timer.Start();
                if (OnHIDConnected != null) OnHIDConnected(this,EventArgs.Empty);
            }
            else _timer.Stop();
        }

        /// <summary>
        /// 별도의 쓰레드서 실행
        /// </summary>
        public void WSLStart()
        {
            // The Running check prevents a second start while one is active.
            if (_wsl.Running) return;

            //별쓰레드 실행 
            var thd = new System.Threading.Thread(() =>
            {
                _wsl.Start(FenmeTec.Properties.Settings.Default.gswslpath);
            })
            { IsBackground = true };
            thd.Start();
        }

        /// <summary>
        /// Runs every 30 ms on the timer's thread. Controller channel index n becomes the command
        /// 'rc n+1 value'; for example, ch[2] = 1500 sends 'rc 3 1500', and the eight commands go
        /// out one at a time.
        /// </summary>
        private void _timer_Tick(object? sender, EventArgs e)
        {
            try
            {
                //channel영역 참고: https://ardupilot.org/rover/docs/common-rc-transmitter-flight-mode-configuration.html

                ushort[] ch = _hid.GetChannels();
                //rc ch1~ch8
                for (int n = 0; n < 8; n++)
                {
                    var cmd = string.Format("rc {0} {1}", n + 1, ch[n]);
                    _wsl.Command(cmd);
                }
            }
            catch (Exception ex)
            {
                // Only an exception whose message contains 'dierr', in any case, counts as a lost
                // controller: the timer stops and OnHIDDisconnected fires. Any other exception is
                // swallowed and the next tick tries again.
                if (ex.Message.ToLower().IndexOf("dierr") > -1)
                {
                    _timer.Stop();
                    if (OnHIDDisconnected != null) OnHIDDisconnected(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Channel sending stops first, so no rc command goes to the console while the link and
        /// console are torn down.
        /// </summary>
        public void Close()
        {
            _timer.Stop();
            _mav.Close();
            _wsl.Release();
        }

        /// <summary>
        /// Rebuilds the menu from scratch on each call, and MenuItem must be set first. Each item's
        /// text is a device's instance name, which Item_Click later uses to open that device.
        /// </summary>
        public void UpdateHID()
        {
            var l = HIDDriverCGPT.GetDevices();
            this.MenuItem.DropDownItems.Clear();

            foreach (var device in l)
            {
                this.MenuItem.DropDownItems.Add(device.InstanceName).Click += Item_Click;
            }
        }

        private void Item_Click(object? sender, EventArgs e)
        {
            // The clicked item's string form is its text, the instance name it was added with. The
            // timer starts only if that device opens.
            if (_hid.StartWithName(sender.ToString())) _timer.Start();
        }

    }
}
