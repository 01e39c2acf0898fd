/*
 * Hosts the UI for one bridge slot in _global.mavBridge, picked by ID: a baud list, a
 * connect/disconnect button, a rate label and a console text box. UpdateMdiDock subscribes this
 * control to the slot's connect and disconnect events and hands the slot its text box and label,
 * so ID must be set first. A connection re-enables the control and syncs the baud list; the button
 * click closes the bridge and resets the UI.
 */
using System;
using System.Windows.Forms;

namespace FenmeTec.Bridge
{
    public partial class CVBridge : UserControl
    {
        public bool IsMavBridge;

        public CVBridge()
        {
            InitializeComponent();

            // Stays disabled, so the baud list and button can't be used, until the bridge raises
            // OnConnected.
            Enabled = false;
        }

        /// <summary>
        /// 연결된 시리얼포트 화면에 표시
        /// </summary>
        public void UpdateMdiDock()
        {
            if(_global.mavBridge[ID] != null) {
                _global.mavBridge[ID].OnConnected += Bridge_OnConnected;
                _global.mavBridge[ID].OnDisconnected += Bridge_OnDisconnected;
                
                _global.mavBridge[ID].ConsoleView = this.__textBox;
                _global.mavBridge[ID].RateView = this.__label;

                // Windows > Reset disposes this panel while the bridge lives on, so it stops calling it.
                var bridge = _global.mavBridge[ID];
                // The bridge is held in a local, so the unsubscribe reaches the same instance even
                // if the slot is later replaced.
                Disposed += (s, e) => { bridge.OnConnected -= Bridge_OnConnected; bridge.OnDisconnected -= Bridge_OnDisconnected; };
            }
        }

        public int ID { get; set; }
        public TextBox ConsoleView => __textBox;
        public Label RateView => __label;

        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;

        private void TcpBridge_OnDisconnected(object sender, EventArgs e)
        {
            Action act = () =>
            {
                this.__connect_button.Text = "연결";
                this.Enabled = false;
            };
            if (this.__connect_button.InvokeRequired)
                this.__connect_button.BeginInvoke(act);
            else
                act();
        }

        private void __baud_SelectedIndexChanged(object sender, EventArgs e)
        {
            int baud = int.Parse(this.__baud.Text);
            // Bridge_OnConnected sets SelectedIndex to the current baud, which fires this handler;
            // the guard keeps that from calling ChangeBaud again.
            if (_global.mavBridge[ID].Baud != baud)
            {
                _global.mavBridge[ID].ChangeBaud(baud);
            }
        }

        private void Bridge_OnDisconnected(object sender, EventArgs e)
        {
            Action act = () =>
            {
                this.__connect_button.Text = "연결";
                this.Enabled = false;
            };

            // Bridge events may arrive off the UI thread, so the reset is posted to the button's
            // thread when needed.
            if (this.__connect_button.InvokeRequired)
                this.__connect_button.BeginInvoke(act);
            else
                act();
        }

        private void Bridge_OnConnected(object sender, EventArgs e)
        {
            Action act = () =>
            {
                this.Enabled = true;
                int baud = _global.mavBridge[ID].Baud;

                // A baud of zero or less leaves the control enabled but skips the list, the button
                // text and OnConnected.
                if (baud > 0)
                {
                    int index = this.__baud.Items.IndexOf(baud.ToString());

                    // A rate that isn't listed is appended; for example, 250000 becomes item 8
                    // after the eight presets.
                    if (index < 0)
                        index = this.__baud.Items.Add(baud.ToString());

                    this.__baud.SelectedIndex = index;
                    this.__connect_button.Text = "끊기";

                    if (OnConnected != null)
                        OnConnected(this, EventArgs.Empty);
                }
            };
            this.BeginInvoke(act);
        }

        private void __connect_button_Click(object sender, EventArgs e)
        {
            // Only the disconnect state acts here; a click while the button reads 연결 does nothing.
            if (this.__connect_button.Text != "연결")
            {
                _global.mavBridge[ID].Close(false);

                if (OnDisconnected != null)
                    OnDisconnected(this, EventArgs.Empty);

                this.Bridge_OnDisconnected(this, e);
            }
        }
    }
}
