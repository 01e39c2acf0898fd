/*
 * Lists the serial ports of one USB adapter type, one row per port with number, port name,
 * description and state columns. It lets the user bind a row's port either to the main serial
 * connection or to one of the bridges in _global.mavBridge. A 500 ms one-shot WinForms timer runs
 * the port scan. UpdateComDevices starts it, and WMI device-change events call UpdateComDevices.
 * Each scan queries WMI and the registry, then adds new rows, removes vanished ones and renumbers
 * the rest. Right-click builds a context menu whose items carry a BridgeMenuTag, which Item_Click
 * uses to start a bridge. Connection events from the bridges and from _global.Serial recolor rows
 * and set the State text on the UI thread, and cp_device pairs a full device name with its derived
 * port name and a connection state.
 */
using FenmeTec.CP;
using FenmeTec.Network;
using FenmeTec.Serial;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using static FenmeTec.Network.SITLSerial;

namespace FenmeTec.GS.UIControl
{
    public class CPListview : ListView
    {
        /// <summary>
        /// Fixed baud for SBUS menu items; OnConnected also compares a bridge's Baud against it to
        /// tell an SBUS bridge (light blue, "SBUS n") from a UART bridge (light gray, "UART n").
        /// </summary>
        private const int SBUS_BAUD = 100000;
        /// <summary>
        /// A ListView has no row height property and its rows follow the small image list's image
        /// height, so _rowSizer, a 1-pixel-wide image list of this height, sets every row to 32 px.
        /// </summary>
        private const int ROW_HEIGHT = 32;
        private ImageList _rowSizer;
        /// <summary>
        /// Baud choices offered in each opened port's submenu; the one equal to the saved
        /// bridge_baud setting is shown checked.
        /// </summary>
        private static readonly int[] _bridge_bauds = new[] { 9600, 38400, 57600, 100000, 115200, 230400, 460800, 921600 };

        /// <summary>
        /// Stored in each bridge menu item's Tag so Item_Click knows which port to bind, at what
        /// baud, and whether the choice is SBUS, in which case the saved bridge_baud is left
        /// unchanged.
        /// </summary>
        private sealed class BridgeMenuTag
        {
            public int Port;
            public int Baud;
            public bool IsSbus;
            public BridgeMenuTag(int port, int baud, bool isSbus) { Port = port; Baud = baud; IsSbus = isSbus; }
        }

        /// <summary>
        /// Raised by Item_ClickSetter right after it shows a new SITL form.
        /// </summary>
        public event EventHandler OnShowGS;
        public bool COM_AutoUpdate = true;

        /// <summary>
        /// The Ports array from SITLSerial, reached through the using static import; the context
        /// menu reads Port, Serial and Opened from its entries.
        /// </summary>
        private c_ports[] _ports = Ports;
        /// <summary>
        /// Linear search for the entry whose Port equals the argument; e.g. with entries holding
        /// ports 10 and 20, portToIdx(20) returns 1 and portToIdx(30) returns -1.
        /// </summary>
        private int portToIdx(int port)
        {
            for (int n = 0; n < _ports.Length; n++)
            {
                if (_ports[n].Port == port)
                    return n;
            }
            return -1;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // '+' and '-' grow or shrink the font by one point; the lower bound of 1 keeps the
            // Font constructor from receiving a size of zero or less, which it rejects.
            if (e.KeyChar == '+')
                this.Font = new Font(this.Font.FontFamily, this.Font.Size + 1, this.Font.Style);
            else if (e.KeyChar == '-')
                this.Font = new Font(this.Font.FontFamily, Math.Max(1, this.Font.Size - 1), this.Font.Style);
        }
        /// <summary>
        /// Starts true so width changes made while the control is being built (columns added in the
        /// constructor, saved widths applied in loadUi) are not written back to settings; loadUi
        /// clears it once the saved widths are restored.
        /// </summary>
        private bool _lock_column_event = true;
        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);

            // Once unlocked, any single column resize stores all four widths in grid1..grid4 and
            // saves, so loadUi restores the same layout next time.
            if (_lock_column_event == false)
            {
                Properties.Settings.Default.grid1 = this.Columns[0].Width;
                Properties.Settings.Default.grid2 = this.Columns[1].Width;
                Properties.Settings.Default.grid3 = this.Columns[2].Width;
                Properties.Settings.Default.grid4 = this.Columns[3].Width;
                Properties.Settings.Default.Save();
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Left click on a bound row brings the dock of the bridge using that port to the front
            // and clears the selection; a row bound to the main serial matches no bridge, so
            // nothing happens and it stays selected.
            if (e.Button == MouseButtons.Left)
            {
                if (this.SelectedItems.Count == 0)
                    return;

                // Only OnConnected gives a row a back color other than SystemColors.Window, so
                // this test means the row's port is bound to a bridge or to the main serial.
                if (SelectedItems[0].BackColor != SystemColors.Window)
                {
                    string portName = SelectedItems[0].SubItems[1].Text;
                    foreach (deepbridge.MavBridge item in _global.mavBridge)
                    {
                        if (item.Uart == portName)
                        {
                            item.BridgeDock?.Activate();
                            SelectedItems.Clear();
                            return;
                        }
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (this.SelectedItems.Count == 0)
                    return;

                // A new menu is built on every right click; a bound row gets only a disconnect
                // item, an unbound row gets bridge and console items.
                ContextMenuStrip cms = new ContextMenuStrip();

                if (SelectedItems[0].BackColor != SystemColors.Window)
                    cms.Items.Add(String.Format("끊기({0})", SelectedItems[0].SubItems[1].Text))
                        .Click += new EventHandler(this.Item_disconnect);
                else
                {
                    ToolStripItem tsi = null;

                    // 브리지 있으면
                    bool bEnableItem = false;
                    // Bridge items are offered only when at least one bridge in _global.mavBridge
                    // is not running.
                    for (int n = 0; n < _global.mavBridge.Length; n++)
                    {
                        if (_global.mavBridge[n].IsRunning == false)
                        {
                            bEnableItem = true;
                            break;
                        }
                    }

                    if (bEnableItem)
                    {
                        // Refreshes SITLSerial's port state before Opened and IsOpenedPort are
                        // read below.
                        SITLSerial.UpdatePorts();

                        int currentBaud = Properties.Settings.Default.bridge_baud;
                        // One submenu per opened port, titled with its serial number, port and the
                        // saved baud, with one child per entry of _bridge_bauds; e.g. with
                        // bridge_baud 57600 the 57600 child is checked. The whole submenu is
                        // disabled when IsOpenedPort reports the port already in use.
                        for (int n = 0; n < _ports.Length; n++)
                        {
                            if (_ports[n].Opened)
                            {
                                var baudMenu = new ToolStripMenuItem(
                                    String.Format("Serial{0}({1}) - {2} bps", _ports[n].Serial, _ports[n].Port, currentBaud));
                                foreach (int baud in _bridge_bauds)
                                {
                                    var sub = new ToolStripMenuItem(baud.ToString());
                                    sub.Tag = new BridgeMenuTag(_ports[n].Port, baud, false);
                                    sub.Checked = (baud == currentBaud);
                                    sub.Click += new EventHandler(this.Item_Click);
                                    baudMenu.DropDownItems.Add(sub);
                                }
                                if (SITLSerial.IsOpenedPort(_ports[n].Port))
                                    baudMenu.Enabled = false;
                                cms.Items.Add(baudMenu);
                                tsi = baudMenu;
                            }
                        }

                        // A second pass adds one flat SBUS item per opened port, fixed at
                        // SBUS_BAUD and flagged IsSbus, disabled under the same IsOpenedPort
                        // check.
                        for (int n = 0; n < _ports.Length; n++)
                        {
                            if (_ports[n].Opened)
                            {
                                tsi = cms.Items.Add(String.Format("SBUS Serial{0}({1})", _ports[n].Serial, _ports[n].Port));
                                tsi.Tag = new BridgeMenuTag(_ports[n].Port, SBUS_BAUD, isSbus:true);
                                tsi.Click += new EventHandler(this.Item_Click);
                                if (SITLSerial.IsOpenedPort(_ports[n].Port))
                                    tsi.Enabled = false;
                            }
                        }
                    }

                    // 본체가 연결 안되 있으면
                    if (_global.Serial.IsConnected == false)
                    {
                        // Console View is offered only while the main serial is not connected;
                        // Item_ClickConsoleView checks this again when clicked.
                        tsi = cms.Items.Add("Console View");
                        tsi.Click += new EventHandler(this.Item_ClickConsoleView);
                    }

                    // _updateTimer_Tick draws rows of ports missing from the scan in gray, so for
                    // those rows the whole menu is disabled.
                    if (SelectedItems[0].ForeColor != Color.Black)
                        cms.Enabled = false;
                    else
                        cms.Enabled = true;
                }
                // Shown at the mouse position in the control's client coordinates.
                cms.Show(this, e.X, e.Y);
            }
        }
        private void Item_ClickSetter(object sender, EventArgs e)
        {
            Forms.SITLForm uf = new Forms.SITLForm();
            uf.Show();

            OnShowGS?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the text inside the first pair of parentheses, e.g. "USB Serial (COM7)" gives
        /// "COM7"; the loop returns on the first match, and "" comes back when there are no
        /// parentheses.
        /// </summary>
        private string parseCOMString(string str)
        {
            var regtag = new System.Text.RegularExpressions.Regex(@"\(([^)]*)\)");
            foreach (System.Text.RegularExpressions.Match m in regtag.Matches(str)) // 찾은 인덱스를 순회
            {
                return m.Groups[1].Value; // 1은 첫번째 그룹을 의미 (첫번째 캡쳐 그룹)
            }
            return "";
        }
        /// <summary>
        /// Acts on every row whose port name equals the selected row's, resetting its color and
        /// State text. It closes the first bridge using that port and clears the bridge's Uart so
        /// later name lookups no longer match it. Only when no bridge matched and the main serial
        /// uses that port is the main serial closed.
        /// </summary>
        private void Item_disconnect(object sender, EventArgs e)
        {
            String strUart = SelectedItems[0].SubItems[1].Text;

            foreach (ListViewItem item in Items)
            {
                if (item.SubItems[1].Text == strUart)
                {
                    item.BackColor = SystemColors.Window;
                    item.SubItems[3].Text = "";

                    // 브릿지
                    bool isClosed = false;
                    for (int n = 0; n < _global.mavBridge.Length; n++)
                    {
                        if (_global.mavBridge[n].Uart == strUart)
                        {
                            _global.mavBridge[n].Close(false);
                            _global.mavBridge[n].Uart = "";
                            isClosed = true;
                            break;
                        }
                    }
                    // 본체
                    if (isClosed == false && _global.Serial.Uart == strUart)
                    {
                        _global.Serial.Close();
                        isClosed = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Connects the main serial to the selected row's port at the saved console_baud and shows
        /// LastError if Connect fails; the row is recolored by OnConnected when the serial raises
        /// that event.
        /// </summary>
        private void Item_ClickConsoleView(object sender, EventArgs e)
        {
            if (_global.Serial.IsConnected == false)
            {
                // 본체
                String strCom = SelectedItems[0].SubItems[1].Text;
                int nBaud = Properties.Settings.Default.console_baud;

                if (_global.Serial.Connect(strCom, nBaud) == false)
                {
                    MessageBox.Show(_global.Serial.LastError, "콘솔 연결 실패", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            SelectedItems.Clear();
        }

        /// <summary>
        /// Shared click handler for the baud submenu children and the SBUS items; all the routing
        /// data comes from the item's BridgeMenuTag.
        /// </summary>
        private void Item_Click(object sender, EventArgs e)
        {
            // 메뉴 항목의 Tag 에 담긴 (포트, 보레이트) 사용
            var tag = ((ToolStripItem)sender).Tag as BridgeMenuTag;
            // A sender without a tag, or a menu outliving the selection, only clears the
            // selection.
            if (tag == null || this.SelectedItems.Count == 0)
            {
                this.SelectedItems.Clear();
                return;
            }
            String strUart = this.SelectedItems[0].SubItems[1].Text;
            int nBaud = tag.Baud;
            int nPort = tag.Port;
            // SBUS 는 전용 보레이트(100000) 고정 → bridge_baud 설정을 덮어쓰지 않음
            if (tag.IsSbus == false)
            {
                // Only non-SBUS choices update the saved bridge_baud, so the next menu title and
                // check mark still show the last UART baud.
                Properties.Settings.Default.bridge_baud = nBaud;
                Properties.Settings.Default.Save();
            }

            // 포트 번호로 해당 시리얼 슬롯·브릿지 찾기
            int serialIdx = SITLSerial.GetSerialIndexByPort(nPort);

            // The bridge is the one at the serial slot index SITLSerial maps from the port; a port
            // of zero or less does nothing but clear the selection, and an index outside mavBridge
            // shows an error instead.
            if (nPort > 0)
            {
                if (serialIdx < 0 || serialIdx >= _global.mavBridge.Length)
                {
                    MessageBox.Show($"포트 {nPort}에 해당하는 시리얼 슬롯이 없습니다.",
                        "브릿지 연결 실패", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.SelectedItems.Clear();
                    return;
                }

                deepbridge.MavBridge br = _global.mavBridge[serialIdx];
                // Start receives the loopback address, the port number, the selected COM name and
                // the baud; row coloring is left to OnConnected when the bridge raises that event.
                if (br.Start("127.0.0.1", nPort, strUart, nBaud) == false)
                {
                    MessageBox.Show(br.LastError, "브릿지 연결 실패", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            SelectedItems.Clear();
        }
        
        // UPDATE
        protected List<sdevice> _devices = new List<sdevice>();
        /// <summary>
        /// One scanned port: Name holds the registry PortName such as "COM7", Caption the display
        /// text, Exist whether the latest scan found it, and Item the row that shows it.
        /// </summary>
        protected class sdevice
        {
            public string Name { get; set; }
            public string Caption { get; set; }
            public string Description { get; set; }
            public string Manufact { get; set; }
            public string DeviceID { get; set; }
            public Boolean Exist { get; set; }
            public ListViewItem Item { get; set; }
            public cp_device Info { get; set; }
        }

        /// <summary>
        /// Used as a one-shot: each tick stops it first, and Start on a running WinForms timer does
        /// not restart it, so several UpdateComDevices calls within 500 ms lead to a single scan.
        /// </summary>
        private System.Windows.Forms.Timer _updateTimer = new System.Windows.Forms.Timer();

        public CPListview()
        {
            // The timer is left stopped here; the first scan is scheduled from OnCreateControl.
            this._updateTimer.Tick += new System.EventHandler(this._updateTimer_Tick);
            this._updateTimer.Interval = 500;
            this._updateTimer.Stop();

            this.Items.Clear();
            this.View = View.Details;
            // Row height comes from this image list, see ROW_HEIGHT.
            _rowSizer = new ImageList();
            _rowSizer.ImageSize = new Size(1, ROW_HEIGHT);
            this.SmallImageList = _rowSizer;

            this.Columns.Add("No");
            this.Columns.Add("Name");
            this.Columns.Add("Desc");
            this.Columns.Add("State");
        }

        /// <summary>
        /// Subscribes to the connection events of every bridge and of the main serial. It then
        /// starts a WMI watcher for the two device change event types in the query, applies the
        /// saved column widths and schedules the first scan. Any exception in this setup is
        /// swallowed, so the steps after a failing one are skipped.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            try
            {
                for (int n = 0; n < _global.mavBridge.Length; n++)
                {
                    _global.mavBridge[n].OnConnected += OnConnected;
                    _global.mavBridge[n].OnDisconnected += OnDisconnected;
                }
                _global.Serial.OnConnected += OnConnected;
                _global.Serial.OnClosed += OnDisconnected;

                var query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 or EventType = 3");
                _eventWatcher = new ManagementEventWatcher(query);
                _eventWatcher.EventArrived += new EventArrivedEventHandler(this.SerialPortChangedEvent);
                _eventWatcher.Start();

                loadUi();
                UpdateComDevices();

                FullRowSelect = true;
            }
            catch
            {; }
        }


        /// <summary>
        /// Column width changes made here are ignored by OnColumnWidthChanged because of the lock,
        /// so restoring widths does not save them again.
        /// </summary>
        private void loadUi()
        {
            _lock_column_event = true;
            Columns[0].Width = Properties.Settings.Default.grid1;
            Columns[1].Width = Properties.Settings.Default.grid2;
            Columns[2].Width = Properties.Settings.Default.grid3;
            Columns[3].Width = Properties.Settings.Default.grid4;
            _lock_column_event = false;
        }







        /// <summary>
        /// Takes the port name from the sender when it is a bridge or a CPSerial; any other sender
        /// leaves "", which matches only rows with an empty port name. The name is read before
        /// marshalling, and BeginInvoke runs the row reset on the UI thread when the event comes
        /// from another thread.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e)
        {
            string strUart = "";

            if (sender is deepbridge.MavBridge)
            {
                deepbridge.MavBridge br = (deepbridge.MavBridge)sender;
                strUart = br.Uart;
            }
            else if (sender is CPSerial)
            {
                CPSerial br = (CPSerial)sender;
                strUart = br.Uart;
            }

            Action eventHandler = () =>
            {
                foreach (ListViewItem item in Items)
                {
                    if (item.SubItems[1].Text == strUart)
                    {
                        item.BackColor = SystemColors.Window;
                        item.SubItems[3].Text = "";
                    }
                }
            };
            if (this.InvokeRequired)
                this.BeginInvoke(eventHandler);
            else
                eventHandler.Invoke();
        }
        /// <summary>
        /// A row matching the main serial's port turns pink with "Monitor". Otherwise the first
        /// bridge using the port decides the color, and n is that bridge's index in mavBridge; e.g.
        /// the third bridge running at SBUS_BAUD shows "SBUS2", and at any other baud "UART2".
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            string strUart = "";

            if (sender is deepbridge.MavBridge)
            {
                deepbridge.MavBridge br = (deepbridge.MavBridge)sender;
                strUart = br.Uart;
            }
            else if (sender is CPSerial)
            {
                CPSerial br = (CPSerial)sender;
                strUart = br.Uart;
            }

            Action eventHandler = () =>
            {
                foreach (ListViewItem item in Items)
                {
                    String temp = item.SubItems[1].Text;
                    if (strUart == temp)
                    {
                        if (temp == _global.Serial.Uart)
                        {
                            item.BackColor = Color.LightPink;
                            item.SubItems[3].Text = "Monitor";
                        }
                        else
                        {
                            int n = 0;
                            foreach (var br in _global.mavBridge)
                            {
                                if (br.Uart == temp)
                                {
                                    if (br.Baud == SBUS_BAUD)
                                    {
                                        item.BackColor = Color.LightBlue;
                                        item.SubItems[3].Text = $"SBUS{n}";
                                    }
                                    else
                                    {
                                        item.BackColor = Color.LightGray;
                                        item.SubItems[3].Text = $"UART{n}";
                                    }
                                    break;
                                }
                                n++;
                            }
                        }
                    }
                }
            };
            if (this.InvokeRequired)
                this.BeginInvoke(eventHandler);
            else
                eventHandler.Invoke();
        }


        /// <summary>
        /// Stopping first makes each Start produce exactly one scan.
        /// </summary>
        private void _updateTimer_Tick(object sender, EventArgs e)
        {
            _updateTimer.Stop();

            // Get a List of COM Ports currently attached to the Windows PC
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_PnPEntity WHERE ClassGuid = '{4D36E978-E325-11CE-BFC1-08002BE10318}'"))
            {
                List<sdevice> exist_list = new List<sdevice>();
                List<sdevice> new_list = new List<sdevice>();

                foreach (ManagementObject device in searcher.Get())
                {
                    var classGuid = device.GetPropertyValue("ClassGuid");
                    // The class GUID is checked again, case-insensitively via ToUpper, on each
                    // returned device before it is used.
                    if (classGuid == null || classGuid.ToString().ToUpper() != "{4D36E978-E325-11CE-BFC1-08002BE10318}")
                        continue;

                    var caption = device.GetPropertyValue("Caption");
                    // Only captions containing both marker substrings are listed; the SERIAL-A to
                    // SERIAL-D variants are replaced by fixed labels (the B check includes a
                    // trailing space), and other matches keep their caption.
                    if (caption != null && caption.ToString().IndexOf(" CH344") != -1 && caption.ToString().IndexOf("USB-Enhanced-SERIAL-") != -1)
                    {
                        var capString = caption.ToString();
                        if (capString.IndexOf("SERIAL-A") > 0)
                        {
                            capString = "Vandi Link SBUS";

                        }
                        else if (capString.IndexOf("SERIAL-D") > 0)
                        {
                            capString = "Vandi Link Serial3";
                        }
                        else if (capString.IndexOf("SERIAL-C") > 0)
                        {
                            capString = "Vandi Link Serial2";
                        }
                        else if (capString.IndexOf("SERIAL-B ") > 0)
                        {
                            capString = "Vandi Link Serial1";
                        }

                        var manufacturer = device.GetPropertyValue("Manufacturer");
                        var deviceID = device.GetPropertyValue("PnpDeviceID");
                        if (deviceID != null)
                        {
                            string strManufacturer = (manufacturer == null) ? "" : manufacturer.ToString();
                            string strID = deviceID.ToString();
                            // The port name is read from PortName under the device's Enum registry
                            // key; Registry.GetValue returns null when the key is absent, and that
                            // device is then skipped.
                            object re = Microsoft.Win32.Registry.GetValue($@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Enum\{strID}\Device Parameters", "PortName", "");
                            if (re != null)
                            {
                                string strDevName = re.ToString();

                                // Cuts a trailing " (COM..." part from a caption that was not
                                // replaced, e.g. "Port X (COM7)" becomes "Port X"; an index of 0
                                // or -1 leaves it as is.
                                int idx = capString.IndexOf(" (COM");
                                if (idx > 0)
                                    capString = capString.Substring(0, idx);

                                sdevice device2 = new sdevice();
                                device2.Name = strDevName;
                                device2.Manufact = strManufacturer;
                                device2.DeviceID = strID;
                                device2.Caption = capString;
                                device2.Exist = true;

                                exist_list.Add(device2);
                            }
                        }
                    }
                }

                // Merges scanned devices into new_list by Name, so a later device reporting an
                // already added port name is dropped.
                new_list.ForEach(x => { x.Exist = false; });
                foreach (sdevice device in exist_list)
                {
                    bool isExist = false;
                    new_list.ForEach(x => { if (x.Name == device.Name) { x.Exist = true; isExist = true; } });
                    if (isExist) continue;
                    new_list.Add(device);
                }

                int i = 1;
                // Rows are added in caption order, and only for captions not already in _devices.
                // A port whose caption is unchanged keeps its old row, even if its COM name
                // changed. The numbers given here are provisional; the renumbering pass below sets
                // the final ones.
                new_list = new_list.OrderBy(x => x.Caption).ToList();
                bool updated = false;
                foreach (sdevice device in new_list)
                {
                    if (_devices.Any(x => x.Caption == device.Caption) == false)
                    {
                        ListViewItem item = new ListViewItem((i++).ToString());
                        item.SubItems.Add(device.Name);
                        // Columns are number, port name, caption without "(name)", and State,
                        // which is "" for a present device drawn black or "N/C" for a missing one
                        // drawn gray.
                        item.SubItems.Add(device.Caption.Replace("(" + device.Name + ")", ""));
                        if (device.Exist)
                        {
                            item.SubItems.Add("");
                            item.ForeColor = Color.Black;
                        }
                        else
                        {
                            item.SubItems.Add("N/C");
                            item.ForeColor = Color.Gray;
                        }

                        device.Item = item;
                        Items.Add(item);
                        _devices.Add(device);
                        updated = true;
                    }
                }

                i = 0;
                List<sdevice> temp_device = new List<sdevice>();
                // Keeps only devices whose caption appears in this scan, removing the rows of the
                // rest.
                foreach (sdevice device in _devices)
                {
                    i++;
                    if (new_list.Any(x => x.Caption == device.Caption) == false)
                    {
                        Items.Remove(device.Item);
                        updated = true;
                    }
                    else temp_device.Add(device);
                }
                _devices = temp_device;

                // After any add or removal, rows are numbered 1..n in display order, writing only
                // the cells whose number differs.
                if (updated)
                {
                    int count = 0;
                    foreach (ListViewItem item in Items)
                    {
                        String str = item.SubItems[0].Text;
                        int seq = ++count;
                        if (str != seq.ToString())
                            item.SubItems[0].Text = count.ToString();
                    }
                }
            }

        }

        /// <summary>
        /// The scan does not run here; it runs on the timer's next tick, about 500 ms later, on the
        /// UI thread.
        /// </summary>
        public void UpdateComDevices()
        {
            _updateTimer.Start();
        }

        /// <summary>
        /// Header background is filled dark gray before the default header text is drawn over it.
        /// </summary>
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            base.OnDrawColumnHeader(e);

            e.Graphics.FillRectangle(Brushes.DarkGray, e.Bounds);

            e.DrawText();
        }

        /// <summary>
        /// Finds a PnP entity whose Name contains "(portName)" and returns the description of the
        /// first match, or "Unknown device" when none matches. Backslashes are doubled and single
        /// quotes escaped so the name fits inside the WQL string literal.
        /// </summary>
        private static String GetSerialPortDescription(string portName)
        {
            string safeName = (portName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(" + safeName + ")%'");
            ManagementObjectCollection ManageObjCol = searcher.Get();
            if (ManageObjCol.Count == 0)
            {
                return "Unknown device";
            }
            foreach (ManagementObject manageObj in ManageObjCol)
            {
                return manageObj["description"].ToString();
            }
            return "Unknown device";
        }

        /// <summary>
        /// For each USB controller device, joins its non-null property values with ", " into a
        /// local string.
        /// </summary>
        private void debug()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_USBControllerDevice");

            foreach (ManagementObject device in searcher.Get())
            {

                string str = "";
                foreach (PropertyData key in device.Properties)
                {
                    if (key.Value == null)
                        continue;

                    str += key.Value?.ToString() + ", ";

                }
            }
        }

        /// <summary>
        /// Created in OnCreateControl and torn down in OnHandleDestroyed.
        /// </summary>
        private ManagementEventWatcher _eventWatcher = null;

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            // The field is cleared before teardown so a repeated call returns early; each step
            // sits in its own try so a failing Stop still lets the unsubscribe and Dispose run.
            var w = _eventWatcher;
            _eventWatcher = null;
            if (w == null) return;

            try { w.Stop(); } catch { }
            try { w.EventArrived -= new EventArrivedEventHandler(this.SerialPortChangedEvent); } catch { }
            try { w.Dispose(); } catch { }
        }
        /// <summary>
        /// WMI raises this on a worker thread, so the call is posted to the UI thread, where the
        /// WinForms timer is started.
        /// </summary>
        private void SerialPortChangedEvent(object sender, EventArrivedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => UpdateComDevices()));
                return;
            }
            UpdateComDevices();
        }


        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // Whole items use default drawing; only sub-items get custom painting below.
            e.DrawDefault = true;
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            // For a selected row, the sub-item whose column index equals the first selected item's
            // index is painted with its background and left-aligned, vertically centred text;
            // every other sub-item uses default drawing.
            if (e.ItemState.HasFlag(ListViewItemStates.Selected) && e.ColumnIndex == this.SelectedIndices[0])
            {
                e.DrawBackground();
                e.DrawText(TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            else
                e.DrawDefault = true;
        }
    }



    /// <summary>
    /// PortName only changes through the FullName setter, which recomputes it with
    /// cp_lib.ExtractComPort, so the two stay in step.
    /// </summary>
    public class cp_device
    {
        private string _fullname = "";
        private string _portname = "";
        public string FullName
        {
            get { return _fullname; }
            set
            {
                _fullname = value;
                _portname = FenmeTec.CP.cp_lib.ExtractComPort(value);
            }
        }
        public string PortName { get { return _portname; } }

        public enum enum_connection_state
        {
            disconnected,
            telemetry,
            sbus,
            monitor
        }
        private enum_connection_state _state;
        public enum_connection_state State
        {
            get { return _state; }
            set { _state = value; }
        }
    }
}
