/*
 * Shows the shared serial console. Once the control is created, it follows the global CPSerial's
 * connect and close events and registers its text box as the view CPSerial writes into. On connect
 * it shows the disconnect label, syncs the baud list to the port's rate and enables itself; on
 * close it reverts the label and disables itself. Choosing a baud saves console_baud and applies
 * the rate to an open port.
 */
using System;
using System.Windows.Forms;

namespace FenmeTec.Serial
{
    public partial class CVConsole : UserControl
    {
        public CVConsole()
        {
            InitializeComponent();
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if(_global.Serial!=null)
            {
                _global.Serial.OnConnected += Serial_OnConnected;
                _global.Serial.OnClosed += Serial_OnClosed;
                // The serial object outlives this control, so a disposed control stops following it.
                var serial = _global.Serial;
                Disposed += (s, e) => { serial.OnConnected -= Serial_OnConnected; serial.OnClosed -= Serial_OnClosed; };
            }
            // ConsoleView is a single static, so the most recently created console replaces any
            // earlier one. This line runs even when no serial object exists.
            CPSerial.ConsoleView = __textBox;   // 이 폼이 locate되면 콘솔 뷰로 등록
        }
        void Serial_OnClosed(object sender, EventArgs e)
        {
            Action action = delegate
            {
                __connect_button.Text = "연결";
                this.Enabled = false;
            };
            // These events fire on whichever thread calls Connect or Close, so the UI update is
            // queued onto the control's thread when needed.
            if (__connect_button.InvokeRequired) { __connect_button.BeginInvoke(action); }
            else { action(); }
        }
        /// <summary>
        /// Setting SelectedIndex fires __baud_SelectedIndexChanged. A rate not in the list is added
        /// first, so an item always matches; that handler saves the setting and leaves the port
        /// alone because its baud already equals the value.
        /// </summary>
        void Serial_OnConnected(object sender, EventArgs e)
        {
            System.Action action = delegate
            {
                __connect_button.Text = "끊기";
                int baud = _global.Serial.Baud;
                if (baud > 0)
                {
                    int index = -1;
                    foreach (string tmp in __baud.Items)
                    {
                        index++;
                        if (tmp == baud.ToString())
                        {
                            __baud.SelectedIndex = index;
                            break;
                        }
                    }
                    // For example, 57600 matches the third item and is selected in the loop.
                    // 250000 matches no item, so it is appended and selected here.
                    if (__baud.Text != baud.ToString()) __baud.SelectedIndex = __baud.Items.Add(baud.ToString());
                    __connect_button.Text = "끊기";
                    this.Enabled = true;
                }
            };
            if (__connect_button.InvokeRequired) { __connect_button.BeginInvoke(action); }
            else { action(); }
        }

        private void __connect_button_Click(object sender, EventArgs e)
        {
            // Acts only when the label is the one Serial_OnConnected sets; when it shows the label
            // Serial_OnClosed sets, a click does nothing here.
            if (__connect_button.Text == "끊기")
            {
                _global.Serial.Close();
            }
        }

        private void __baud_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.TryParse(__baud.Text, out int baud) == false) { return; }
            if (Properties.Settings.Default.console_baud != baud)
            {
                Properties.Settings.Default.console_baud = baud;
                Properties.Settings.Default.Save();
            }
            // Skipping equal rates is what lets Serial_OnConnected select an item without touching
            // the port. While the port is closed, a new rate is only saved.
            if (_global.Serial == null || _global.Serial.Baud == baud) { return; }
            if (_global.Serial.IsConnected == true)
            {
                
                _global.Serial.SetBaud(baud);
            }
        }
    }
}
