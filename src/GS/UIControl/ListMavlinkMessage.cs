/*
 * Shows MAVLink messages from one selected bridge and direction, with one list row per message id
 * and a field dump of the selected message. A bridge's OnMavlinkParsed event queues matching
 * messages under a lock on _messages, and doParse starts a worker thread that drains the queue
 * into _views. The worker then calls update(), which starts a 500 ms one-shot timer on the UI
 * thread, and the tick copies _views into ListView rows. When a row is selected, its newest
 * message is shown through reflection, and later messages with the same id refresh the text. Both
 * combo selections are saved to and restored from settings.
 */
using static deepbridge.MavBridge;
using static MAVLink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FenmeTec.GS.UIControl
{
    public class ListMavlinkMessage : UserControl
    {
        /// <summary>
        /// True while a parse thread is active; doParse starts a new thread only when this is
        /// false.
        /// </summary>
        private bool _running = false;
        private Thread _thread = null;
        /// <summary>
        /// The event handler drops incoming messages once the queue holds this many.
        /// </summary>
        private const int MaxQueueSize = 1000;
        /// <summary>
        /// Also the lock object shared by the event handler, the parse thread, the timer tick and
        /// Clear.
        /// </summary>
        private Queue<MAVLinkMessage> _messages = new Queue<MAVLinkMessage>();
        /// <summary>
        /// One entry per distinct message id, in first-seen order; an entry's position plus one is
        /// the number shown in the row's first column.
        /// </summary>
        public List<sDataItem> _views = new List<sDataItem>();
        /// <summary>
        /// Works as a one-shot timer: update() starts it and each tick stops it.
        /// </summary>
        System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        // COM2SITL: COM -> SITL, SITL2COM: SITL -> COM
        private bool _isStart = false;
        bool _isCOM2SITL = true;
        /// <summary>
        /// Stops saveProperty while combo indexes are set by code; it stays true from construction
        /// until loadProperty finishes, so the constructor's index change does not overwrite the
        /// saved settings.
        /// </summary>
        bool _skip_event = true;

        private EDirection _dir = EDirection.COM2SITL;
        /// <summary>
        /// Message id to position in _views.
        /// </summary>
        private Dictionary<uint, int> _messageIndexMap = new Dictionary<uint, int>();
        /// <summary>
        /// Message id to its ListView row, so a tick can update counts in place.
        /// </summary>
        private readonly Dictionary<uint, ListViewItem> _rowByMsgId = new Dictionary<uint, ListViewItem>();
        /// <summary>
        /// Message whose id the detail box follows; null when no row is selected.
        /// </summary>
        private MAVLinkMessage _selected_Msg = null;

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Saved selections are restored once the control is created.
            loadProperty();
        }

        /// <summary>
        /// Static, so one flag is shared by every instance of this control; it keeps ticks from
        /// overlapping.
        /// </summary>
        private static bool _isUpdating = false;
        public class chistory
        {
            /// <summary>
            /// Keeps the newest messages and drops the oldest once Count reaches MaxCount.
            /// </summary>
            public void Add(MAVLinkMessage msg)
            {
                _messages.Enqueue(msg);
                if( _messages.Count >= MaxCount)
                {
                    _messages.Dequeue();
                }
            }
            /// <summary>
            /// The newest queued message; throws on an empty queue.
            /// </summary>
            public MAVLinkMessage LastMessage
            {
                get
                {
                    return _messages.Last();
                }
            }
            Queue<MAVLinkMessage> _messages = new Queue<MAVLinkMessage>();
            public int MaxCount = 10;
        }
        public class sDataItem
        {
            public int no;
            public string msgstr;
            public int count;
            public string desc;

            public bool Updated = false;

            public chistory mav_history;

            /// <summary>
            /// Reading returns the newest message; assigning appends to the history instead of
            /// replacing it.
            /// </summary>
            public MAVLinkMessage msg
            {
                get
                {
                    return mav_history.LastMessage;
                }
                set
                {
                    mav_history.Add(value);
                }
            }

            public sDataItem()
            {
                mav_history = new chistory();
            }
        }
        public ListMavlinkMessage()
        {
            InitializeComponent();


            // The tick writes the count into SubItems[2], so it depends on this column order.
            __listView.Columns.Add("No", 40);
            __listView.Columns.Add("Message", 160);
            __listView.Columns.Add("Count", 60);
            __listView.Columns.Add("MsgID", 60);
            // 
            _timer.Interval = 500;
            _timer.Enabled = true;
            _timer.Tick += _timer_Tick;


            // This fires the direction handler, which clears the list and sets _dir; _skip_event
            // is still true, so nothing is saved.
            __dir_comboBox.SelectedIndex = 0;
        }
        void saveProperty()
        {
            if (!_skip_event)
            {
                Properties.ListMavlinkMessage.Default.direction = __dir_comboBox.SelectedIndex;
                Properties.ListMavlinkMessage.Default.selectedCom = __bridge_comboBox.SelectedIndex;

                Properties.ListMavlinkMessage.Default.Save();
            }
        }
        void loadProperty()
        {
            _skip_event = true;

            // Clamping keeps a stale saved index from throwing on SelectedIndex; for example, with
            // 7 items a saved 9 becomes 0 and a saved 3 stays 3.
            __dir_comboBox.SelectedIndex  = ClampIndex(__dir_comboBox,  Properties.ListMavlinkMessage.Default.direction);
            __bridge_comboBox.SelectedIndex = ClampIndex(__bridge_comboBox, Properties.ListMavlinkMessage.Default.selectedCom);

            // force event
            __bridge_comboBox_SelectedIndexChanged(this, EventArgs.Empty);

            // Saving resumes only after both selections are restored.
            _skip_event = false;
        }

        // Clamp a saved (possibly stale, out-of-range) selection index into a valid range.
        // Returns -1 when the list is empty, 0 when the saved index is out of range, else the saved index.
        internal static int ClampIndex(ComboBox combo, int saved)
        {
            if (combo == null || combo.Items.Count == 0) return -1;
            if (saved < 0 || saved >= combo.Items.Count) return 0;
            return saved;
        }

        public void Clear()
        {
            // Clears the UI, the views and the queue together under the shared lock; it touches
            // controls, so it must run on the UI thread.
            lock (_messages)
            {
                __listView.Items.Clear();
                __msg_textBox.Clear();
                _views.Clear();
                _messages.Clear();
                _messageIndexMap.Clear();
                _rowByMsgId.Clear();
                _selected_Msg = null;
            }
        }
        public void Release()
        {
            if (_running)
            {
                // Only clears the flag; the worker loop checks it and stops draining after the
                // current message.
                _running = false;
            }
        }
        private void ListMavlinkMessage_OnMavlinkParsed(object? sender, EventArgs e)
        {
            MavlinkArgs arg = (MavlinkArgs)e;
            // Messages for the other direction are ignored.
            if (_dir == arg.Side)
            {

                var m = arg.Message;
                if (m == null)
                {
                    return;
                }
                lock (_messages)
                {

                    // When the queue is full, the message is dropped, but doParse still runs.
                    if (_messages.Count < MaxQueueSize)
                    {
                        _messages.Enqueue(m);

                        if (_selected_Msg != null)
                        {
                            if (_selected_Msg.msgid == m.msgid)
                            {
                                // The text is built on the event's thread, and BeginInvoke assigns
                                // it on the UI thread.
                                string msg = ConvertStructToText(m.data, "");

                                Action action = new Action(() =>
                                {
                                    __msg_textBox.Text = msg;
                                });
                                __msg_textBox.BeginInvoke(action);

                            }
                        }
                    }

                }
                // Called after the lock is released.
                doParse();
            }
        }
        void doParse()
        {
            if (!_running)
            {
                _thread = new Thread(threadParse);
                _running = true;
                _thread.Start();
                Thread.Sleep(10);
            }
        }
        void threadParse()
        {
            lock (_messages)
            {
                // Drains the queue, then calls update() to schedule a list refresh on the UI
                // thread; _running is cleared before the lock is released, so a message queued
                // after the drain starts a new thread.
                while (_running && _messages.Count > 0)
                {
                    var msg = _messages.Dequeue();
                    if (msg == null)
                    {
                        continue;
                    }
                    lock (_messages)
                    {
                        // An existing id gets its count raised and the message appended; a new id
                        // is appended and mapped. Example: ids 0, 30, 0 arriving give _views [id 0
                        // count 2, id 30 count 1] and the map {0→0, 30→1}.
                        if (_messageIndexMap.TryGetValue(msg.msgid, out var row))
                        {
                            _views[row].msgstr = msg.msgtypename;
                            _views[row].count++;
                            _views[row].desc = "Desc";
                            _views[row].msg = msg; // Update views
                            _views[row].Updated = true;
                        }
                        else
                        {
                            var item = new sDataItem()
                            {
                                no = _views.Count + 1,
                                msgstr = msg.msgtypename,
                                count = 1,
                                desc = "Description",
                                msg = msg
                            };
                            _views.Add(item);
                            _messageIndexMap[msg.msgid] = _views.Count - 1;
                        }
                    }
                    if (_messages.Count == 0)
                    {
                        Thread.Sleep(50);
                    }
                }

                // update
                update();
                _running = false;
            }
        }

        private void _timer_Tick(object? sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot; update() restarts it after the next drain.
            _timer.Stop();
            if (!_isUpdating)
            {
                _isUpdating = true;
                lock (_messages)
                {
                    // Cleared so the next update() may start the timer again.
                    _isStart = false;
                    __listView.BeginUpdate();
                    try
                    {
                        for (int i = 0; i < _views.Count; i++)
                        {
                            var item = _views[i];

                            if (item.msgstr != null)
                            {
                                string count = item.count.ToString();

                                // Existing rows only get their count text changed; a new row is
                                // numbered Items.Count + 1, which matches its _views position
                                // because both are built in the same order and cleared together.
                                if (_rowByMsgId.TryGetValue(item.msg.msgid, out var row))
                                {
                                    // Update the count cell in place (no Clear / rebuild flicker)
                                    if (row.SubItems[2].Text != count)
                                    {
                                        row.SubItems[2].Text = count;
                                    }
                                }
                                else
                                {
                                    row = new ListViewItem((__listView.Items.Count + 1).ToString());
                                    row.SubItems.Add(item.msgstr);
                                    row.SubItems.Add(count);
                                    row.SubItems.Add(item.msg.msgid.ToString());
                                    __listView.Items.Add(row);
                                    _rowByMsgId[item.msg.msgid] = row;
                                }
                            }
                        }
                    }
                    finally
                    {
                        __listView.EndUpdate();
                    }
                }
                _isUpdating = false;
                return;
            }
            // Reached only when an earlier tick is still running; the timer stays stopped until
            // the next update().
            Thread.Sleep(10);
        }
        public void update()
        {
            Action action = new Action(() =>
            {
                if (!_isStart)
                {
                    _timer.Start();
                    _isStart = true;
                }
            });

            // When called from the parse thread, BeginInvoke moves the timer start onto the UI
            // thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void __dir_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _timer.Stop();
            _isStart = false;
            // Combo index 0 maps to enum value 1 and index 1 to 2, so the item order must stay
            // aligned with EDirection.
            _dir = (EDirection)(__dir_comboBox.SelectedIndex + 1);
            // Rows from the old direction are discarded.
            Clear();
            saveProperty();
        }

        private void __bridge_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {


            // Index 0 ("N/A") does nothing, so any existing subscription remains.
            if (__bridge_comboBox.SelectedIndex > 0)
            {
                // Unsubscribes from every bridge first so the handler ends up on exactly one;
                // removing a handler that is not attached does nothing.
                for (int i = 0; i < _global.mavBridge.Length; i++)
                {
                    _global.mavBridge[i].OnMavlinkParsed -= ListMavlinkMessage_OnMavlinkParsed;
                }

                Clear();

                // Combo index minus one picks the bridge; for example, index 3 ("Serial2") picks
                // mavBridge[2], so item order must match the array.
                int index = __bridge_comboBox.SelectedIndex - 1;
                _global.mavBridge[index].OnMavlinkParsed += ListMavlinkMessage_OnMavlinkParsed;

                saveProperty();
            }

        }


        private static string ConvertStructToText<T>(T structure, string typeName)
        {
            // Using reflection to get the structure's fields and their values
            if (structure == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            // The first line is the value's ToString(), followed by one "name: value" line per
            // public field found by reflection.
            sb.AppendLine(structure.ToString());
            foreach (var field in structure.GetType().GetFields())
            {
                string fieldName = field.Name;
                string fieldValue = field.GetValue(structure)?.ToString() ?? "";


                // A param_id byte array is decoded as ASCII text instead of printing the array
                // type name.
                if (fieldName.Equals("param_id"))
                {
                    if (field.GetValue(structure) is byte[] property_param_id)
                    {
                        sb.AppendLine($"{fieldName}: {ASCIIEncoding.ASCII.GetString(property_param_id)}");
                        continue;
                    }
                }

                sb.AppendLine($"{fieldName}: {fieldValue}");
            }

            return sb.ToString();
        }
        private void __listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            int no = 0;
            if (__listView.SelectedItems.Count > 0)
            {
                // The first column holds the 1-based number, so no - 1 indexes back into _views.
                no = int.Parse(__listView.SelectedItems[0].Text);
                var select_item = _views[no - 1];

                // Shows the newest message in that id's history; setting _selected_Msg lets the
                // event handler refresh the text as more messages of that id arrive.
                var obj = select_item.mav_history.LastMessage.data;
                var msg = select_item.mav_history.LastMessage;
                __msg_textBox.Text = ConvertStructToText(obj, "");

                if (_selected_Msg != null)
                {
                    lock (_selected_Msg)
                    {
                        _selected_Msg = msg;
                    }
                }
                else
                {
                    _selected_Msg = msg;
                }
            }
            else
            {
                lock (_selected_Msg)
                {
                    _selected_Msg = null;
                }
            }
        }

        private System.ComponentModel.IContainer components = null;
        private SplitContainer splitContainer1;
        private ComboBox __bridge_comboBox;
        private ComboBox __dir_comboBox;
        private SplitContainer splitContainer2;
        private ListView __listView;
        private TextBox __msg_textBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Detaches from every bridge so their events no longer call into the disposed control.
            foreach (var bridge in _global.mavBridge) bridge.OnMavlinkParsed -= ListMavlinkMessage_OnMavlinkParsed;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Places the bridge and direction combos in the top panel, with the list above the detail
        /// text below them, and wires the combo and list handlers that drive the rest of the
        /// control.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.__dir_comboBox = new System.Windows.Forms.ComboBox();
            this.__bridge_comboBox = new System.Windows.Forms.ComboBox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.__listView = new System.Windows.Forms.ListView();
            this.__msg_textBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.__dir_comboBox);
            this.splitContainer1.Panel1.Controls.Add(this.__bridge_comboBox);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(763, 693);
            this.splitContainer1.SplitterDistance = 42;
            this.splitContainer1.TabIndex = 0;
            // 
            // __dir_comboBox
            // 
            this.__dir_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.__dir_comboBox.FormattingEnabled = true;
            this.__dir_comboBox.Items.AddRange(new object[] {
            "COM->SITL",
            "SITL->COM"});
            this.__dir_comboBox.Location = new System.Drawing.Point(164, 3);
            this.__dir_comboBox.Name = "__dir_comboBox";
            this.__dir_comboBox.Size = new System.Drawing.Size(155, 23);
            this.__dir_comboBox.TabIndex = 1;
            this.__dir_comboBox.SelectedIndexChanged += new System.EventHandler(this.__dir_comboBox_SelectedIndexChanged);
            // 
            // __bridge_comboBox
            // 
            this.__bridge_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.__bridge_comboBox.FormattingEnabled = true;
            this.__bridge_comboBox.Items.AddRange(new object[] {
            "N/A",
            "Serial0",
            "Serial1",
            "Serial2",
            "Serial5",
            "Serial6",
            "Serial7"});
            this.__bridge_comboBox.Location = new System.Drawing.Point(3, 3);
            this.__bridge_comboBox.Name = "__bridge_comboBox";
            this.__bridge_comboBox.Size = new System.Drawing.Size(155, 23);
            this.__bridge_comboBox.TabIndex = 0;
            this.__bridge_comboBox.SelectedIndexChanged += new System.EventHandler(this.__bridge_comboBox_SelectedIndexChanged);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.__listView);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.__msg_textBox);
            this.splitContainer2.Size = new System.Drawing.Size(763, 647);
            this.splitContainer2.SplitterDistance = 278;
            this.splitContainer2.TabIndex = 1;
            // 
            // __listView
            // 
            this.__listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.__listView.FullRowSelect = true;
            this.__listView.Location = new System.Drawing.Point(0, 0);
            this.__listView.Name = "__listView";
            this.__listView.Size = new System.Drawing.Size(763, 278);
            this.__listView.TabIndex = 1;
            this.__listView.UseCompatibleStateImageBehavior = false;
            this.__listView.View = System.Windows.Forms.View.Details;
            this.__listView.SelectedIndexChanged += new System.EventHandler(this.__listView_SelectedIndexChanged);
            // 
            // __msg_textBox
            // 
            this.__msg_textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.__msg_textBox.Location = new System.Drawing.Point(0, 0);
            this.__msg_textBox.Multiline = true;
            this.__msg_textBox.Name = "__msg_textBox";
            this.__msg_textBox.Size = new System.Drawing.Size(763, 365);
            this.__msg_textBox.TabIndex = 3;
            // 
            // ListMavlinkMessage
            // 
            this.Controls.Add(this.splitContainer1);
            this.Name = "ListMavlinkMessage";
            this.Size = new System.Drawing.Size(763, 693);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
