/*
 * Bridges a serial MAVLink link and a TCP link to a simulator. Raw bytes from each side are
 * written straight to the other. Separately, parsed messages from each side are popped by a
 * dedicated background thread, logged, and re-raised as `OnMavlinkParsed` with their direction.
 * `Start` opens serial first and then TCP, sets `_running`, and starts both pump threads plus a
 * WinForms timer. That timer flushes buffered log text and the rate label on the UI thread.
 * `Close` clears `_running`, which ends the pump loops, closes both links and raises
 * `OnDisconnected`. A close event from either link, or serial data arriving while TCP is down,
 * also ends in `Close`.
 */
using FenmeTec.Network;
using FenmeTec.Serial;
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Action  = System.Action;

namespace deepbridge{
    public class MavBridge{
        /// <summary>
        /// Carries the bridge's `ID` to `OnConnected` handlers.
        /// </summary>
        public class BridgeEventArgs : EventArgs{
            public BridgeEventArgs(int id){
                ID = id;
            }
            public int ID{ get; set; }
        }

        /// <summary>
        /// Pairs a parsed message with the side it came from; `Side` tells handlers the direction.
        /// </summary>
        public class MavlinkArgs : EventArgs{
            public MAVLink.MAVLinkMessage Message;
            public EDirection Side;
            public MavlinkArgs(MAVLink.MAVLinkMessage msg, EDirection side){
                Message = msg;
                Side = side;
            }

        }

        public TextBox ConsoleView{ get; set; }
        public System.Windows.Forms.Label RateView { get; set; }
        public FenmeTec.DockerForm.BridgeDockBase BridgeDock { get; set; }


        public int Port{ get; set; }
        public int ID{ get; set; }

        /// <summary>
        /// All traffic figures come from the serial link object, not the TCP one.
        /// </summary>
        public long ComRxBytes{ get { return _mavcom.RxBytes; } }
        public long ComTxBytes{ get { return _mavcom.TxBytes; } }
        public double ComRxBytesPerSec{ get { return _mavcom.RxBytesPerSec; } }
        public double ComTxBytesPerSec{ get { return _mavcom.TxBytesPerSec; } }
        /// <summary>
        /// "up" is the serial receive rate and "down" is the serial transmit rate.
        /// </summary>
        public string RateText{ get { return string.Format("up {0}/s  down {1}/s", formatRate(ComRxBytesPerSec), formatRate(ComTxBytesPerSec)); } }

        /// <summary>
        /// Uses 1024-based thresholds. For example, 1536 gives "1.5K", 3145728 gives "3.0M", and
        /// 512.4 gives "512". The decimal separator follows the current culture.
        /// </summary>
        private static string formatRate(double bps){
            if(bps >= 1024*1024) return (bps/1024/1024).ToString("F1") + "M";
            else if(bps >= 1024) return (bps/1024).ToString("F1") + "K";
            return Math.Round(bps).ToString("F0");
        }

        public void TestMission(){
            _mavtcp.TestMission();
        }

        /// <summary>
        /// Clearing `_running` first makes this run once. Re-entrant calls from the links'
        /// `OnClosed` handlers, which fire during the closes below, find it false and return.
        /// </summary>
        public void Close(bool autoConnect = false){
            if(_running){
                _running = false;
                Thread.Sleep(10);
                _mavtcp.Close();
                Thread.Sleep(10);
                _mavcom.Close();
                Thread.Sleep(10);
                if(OnDisconnected != null){
                    OnDisconnected(this, new EventArgs());
                }
                Thread.Sleep(10);

                 // Clears the `Uart` of the entry at this bridge's `ID` in the shared `mavBridge`
                 // collection.
                 FenmeTec._global.mavBridge[ID].Uart = "";    
            }
        }

        public bool IsRunning{ get{ return _running;} }
        /// <summary>
        /// Reports 0 whenever the bridge is not running, even if `ChangeBaud` stored a value.
        /// </summary>
        public int Baud{ get{   if(_running) return _baud; else return 0; } }

        public string URL{ get; set; } = "";
        public string Uart{ get; set; } = "";
        public string LastError{ get; private set; } = "";

        private CPMavlinkCOM _mavcom = new CPMavlinkCOM();
        private CPMavlinkTCP _mavtcp = new CPMavlinkTCP();
        private DateTime _lastConsoleTime  = DateTime.Now;
        private Thread _thread_mavtcpmsg;
        private Thread _thread_mavcommsg;

        private int _mavcom_size = 0;

        private System.Windows.Forms.Timer _update_timer = new System.Windows.Forms.Timer();
        private DateTime _lastConsoleUpdated = DateTime.Now;


        /// <summary>
        /// Worker threads only add text here. The timer tick is the only code that takes the text
        /// out and writes it to the TextBox.
        /// </summary>
        private readonly ConsoleTextPump _console = new ConsoleTextPump
        {
            IntervalMs = 0,
            MaxChars = 60_000,
        };

        /// <summary>
        /// `_update_millis` is the minimum gap between console flushes. The other two limits are
        /// handed to `AppendTrimmed` on each flush.
        /// </summary>
        private int _update_millis = 50;
        private int _max_textlen  = 60000;
        private int _rem_textlen = 50000;

        /// <summary>
        /// Highest queue depth seen on each side by its pump thread.
        /// </summary>
        private int max_tcp = 0;
        private int max_com = 0;

        /// <summary>
        /// Both pump threads are created here but not started. `Start` replaces them with fresh
        /// threads, because a finished `Thread` cannot be restarted.
        /// </summary>
        public MavBridge(int id){
            _mavcom.OnMavlinkParsed += _mavcom_OnMavlinkParsed;
            _mavcom.OnClosed        += _mavcom_OnClosed;

            _mavtcp.OnClosed += _mavtcp_OnClosed;
            _mavtcp.OnByteDataReceived += _mavtcp_OnByteDataReceived;
            _mavcom.OnByteDataReceived += _mavcom_OnByteDataReceived;

            ID = id;

            _update_timer.Tick += _update_timer_Tick;

            _thread_mavtcpmsg = new Thread( thread_mavtcpparsed);
            _thread_mavtcpmsg.IsBackground = true;
            _thread_mavcommsg = new Thread( thread_mavcomparsed);
            _thread_mavcommsg.IsBackground = true;

        }

        private DateTime _mavcom_updated  = DateTime.Now;
        /// <summary>
        /// Each serial chunk is forwarded to TCP unchanged. If TCP has dropped, the whole bridge is
        /// closed and the chunk is discarded. At most once every 500 ms, the size of the current
        /// chunk is logged; `_mavcom_size` keeps the running total.
        /// </summary>
        private void _mavcom_OnByteDataReceived(object sender, EventArgs e){
        
            if(_mavtcp.IsConnected == false){
                Close(true);
                return;
            }            

            CPMavlinkBase.ByteEventArgs pArgs = (CPMavlinkBase.ByteEventArgs)e;

            _mavtcp.WriteBuffer(pArgs.dat, pArgs.size);


            DateTime now_time = DateTime.Now;
            TimeSpan diff = now_time - _mavcom_updated;
            _mavcom_size += pArgs.size;
            if(diff.TotalMilliseconds > 500)
            {
                string str = String.Format("com->sitl: {0}\r\n", pArgs.size);
                appendConsole(ConsoleView, str);
                _mavcom_updated = now_time;
            }
        }

        /// <summary>
        /// TCP to serial direction. Unlike the serial side, it forwards without checking the other
        /// link's state.
        /// </summary>
        private void _mavtcp_OnByteDataReceived(object sender, EventArgs e){
            CPMavlinkBase.ByteEventArgs pArgs = (CPMavlinkBase.ByteEventArgs)e;
            _mavcom.WriteBuffer(pArgs.dat, pArgs.size);
        }

        private void _mavtcp_OnClosed(object sender, EventArgs e){
            Close(false);
        }

        /// <summary>
        /// Drains parsed TCP-side messages while the queue is non-empty and sleeps 10 ms when it is
        /// empty. The loop ends soon after `Close` clears `_running`.
        /// </summary>
        private void thread_mavtcpparsed(){
            int count = 0; 
            while(_running){
                if(_mavtcp.Count > 0){
                    if(max_tcp < _mavtcp.Count){
                        max_tcp = _mavtcp.Count;
                    }
                    MAVLink.MAVLinkMessage msg = _mavtcp.POP();
                    if(msg != null){
                        count++;
                        if(ConsoleView != null && ConsoleView.IsDisposed == false){
                            // Produces a prefix such as "[09:05:07] " from the local time.
                            string time = string.Format("[{0:00}:{1:00}:{2:00}] ", DateTime.Now.Hour,
                                                                                DateTime.Now.Minute,
                                                                                DateTime.Now.Second);

                            appendConsole(ConsoleView, 
                                           time + "SIM->" + Uart + ": " + msg.msgtypename + "(" + msg.Length.ToString() + ")\r\n");

                        }
                        if(OnMavlinkParsed != null){
                            OnMavlinkParsed(this, new MavlinkArgs(msg, EDirection.SITL2COM));
                        }
                    }
                }
                else{
                    Thread.Sleep(10);
                }
            }            
        }


        /// <summary>
        /// Mirror of the TCP pump for serial-side messages, raised with direction `COM2SITL`.
        /// </summary>
        private void thread_mavcomparsed(){
            int count = 0; 
            while(_running){
                if(_mavcom.Count > 0){
                    if(_mavcom.Count > max_com){
                        max_com = _mavcom.Count;
                    }
                    MAVLink.MAVLinkMessage msg = _mavcom.POP();
                    if(msg != null){
                        count++;
                        if(ConsoleView != null && ConsoleView.IsDisposed == false){
                            string time = string.Format("[{0:00}:{1:00}:{2:00}] ", DateTime.Now.Hour,
                                                                                DateTime.Now.Minute,
                                                                                DateTime.Now.Second);
                            appendConsole(ConsoleView, 
                                        time + Uart + "-->SIM: " + msg.msgtypename + "(" + msg.Length.ToString() + ")\r\n");
                        }


                        if(OnMavlinkParsed != null){
                            OnMavlinkParsed(this, new MavlinkArgs(msg, EDirection.COM2SITL));
                        }
                    }
                }
                else{
                    Thread.Sleep(10);
                }
            }            
        }

        /// <summary>
        /// Each parse notification from the serial link restarts that side's pump thread if it has
        /// died while the bridge is still running. Only the serial side has this restart path.
        /// </summary>
        private void _mavcom_OnMavlinkParsed(object sender, EventArgs e){
            if(_thread_mavcommsg != null && _thread_mavcommsg.IsAlive == false && _running){
                _thread_mavcommsg = new Thread( thread_mavcomparsed);
                _thread_mavcommsg.IsBackground = true;
                _thread_mavcommsg.Start();
            }
        }

        private void _mavcom_OnClosed(object sender, EventArgs e){
            try{
                Close(false);
            }
            catch{ }
        }
        public event EventHandler? OnConnected;
        public event EventHandler? OnDisconnected;
        public event EventHandler? OnMavlinkParsed;


        public enum EDirection{
            COM2SITL = 1,
            SITL2COM,
        }




        /// <summary>
        /// The interval is reset to 1000 on entry and clamped to at most 100 at the end. It becomes
        /// 50 when more than five appends arrived since the last flush. So the tick runs every 50
        /// ms while busy and every 100 ms otherwise. An early return when the view is missing skips
        /// the clamp and leaves it at 1000.
        /// </summary>
        private void _update_timer_Tick(object sender, EventArgs e){
            _update_timer.Interval = 1000;
            if(_running == false){
                _update_timer.Stop();
                return;
            }
 
            System.TimeSpan diff = System.DateTime.Now - _lastConsoleUpdated;
            if(diff.TotalMilliseconds > _update_millis){
                if(_call_count > 5){
                    _update_timer.Interval = _update_millis;
                }
                var view = ConsoleView;
                if(view == null || view.IsDisposed) return;

                // `pending` can be null when nothing is due, but the rate label is still refreshed
                // in the same UI call.
                var pending = _console.TakeIfDue(System.DateTime.Now);
                Action act = () =>{
                    if (pending != null) {
                        try { ConsoleTextPump.AppendTrimmed(view, pending, _max_textlen, _rem_textlen); }
                        catch { }
                    }
                    if(RateView != null && RateView.IsDisposed == false){
                        RateView.Text = RateText;
                    }
                };
                view.BeginInvoke(act);
                _lastConsoleUpdated = System.DateTime.Now;
                // Resetting the count here makes the next busy check measure only the appends
                // since this flush.
                _call_count = 0;
            }

            _update_timer.Interval = Math.Min(_update_timer.Interval, 100);
        }

        /// <summary>
        /// Only buffers the text and counts the call; the `textbox` argument is not touched, and
        /// the timer does the actual write.
        /// </summary>
        private void appendConsole(TextBox textbox, string append_text){
            _call_count++;
            _console.Add(append_text);
        }

        /// <summary>
        /// Stores the new rate even when not running; `Baud` exposes it only while `_running` is
        /// true.
        /// </summary>
        public void ChangeBaud(int baud){
            _mavcom.ChangeBaud(baud);
            _baud = baud;
        }

        /// <summary>
        /// A running bridge is closed first, with a 1 s pause before reconnecting. Serial opens
        /// before TCP, and a TCP failure closes serial again, so a false return leaves neither link
        /// open and `LastError` set. The dock is enabled only when an `OnConnected` handler is
        /// attached.
        /// </summary>
        public bool Start(string host, int port, string com, int baud){
            if(_running){
                Close(false);
                Thread.Sleep(1000);
            }
            LastError = "";
            {
                var clearView = ConsoleView;
                if(clearView != null)
                    runOnConsoleView(() => clearView.Clear());
            }
            if(!_mavcom.Connect(com, baud)){
                LastError = _mavcom.LastError;
                return false;
            }
            if(!_mavtcp.Connect(host, port)){
                LastError = _mavtcp.LastError;
                _mavcom.Close();
                return false;
            }

            _running = true;
 
            _baud    = baud;
            Port     = port;
            URL      = host;
            Uart     = com;
            if(OnConnected != null){
                BridgeEventArgs e = new BridgeEventArgs(ID);
                OnConnected(this, e);
                runOnConsoleView(()=>{
                    if(BridgeDock != null) BridgeDock.Enabled = true;
                });
            }
 
            _thread_mavtcpmsg = new Thread( thread_mavtcpparsed);
             _thread_mavtcpmsg.IsBackground = true;
            _thread_mavtcpmsg.Start();

            _thread_mavcommsg = new Thread( thread_mavcomparsed);
             _thread_mavcommsg.IsBackground = true;
            _thread_mavcommsg.Start();

            // Starts at 100 ms; the first tick then settles the interval to 50 or 100 depending on
            // log volume.
            _update_timer.Interval = 100;
            _update_timer.Start();
            _update_timer.Enabled = true;
            return true;
        }

        private bool _running;
        private int _baud;
        private int _call_count = 0;

        // ConsoleView 가 비동기 업데이트(50ms)로 자신의 Handle 을 만들기 전에 Close/재연결
        // 이 일어나면 BeginInvoke 가 InvalidOperationException(Handle 없음)을 던져 항상
        // 붙잡아 막아 둔다 (호출부에 try/catch 가 없으면 UI 스레드/프로세스가 죽음).
        private void runOnConsoleView(System.Action act){
            // The property is read once, so the null and disposed checks and the later call all
            // use the same instance.
            TextBox? view = ConsoleView;
            if(view == null || view.IsDisposed) return;
            try{
                if(view.InvokeRequired) view.BeginInvoke(act);
                else act();
            }
            catch(ObjectDisposedException){ }
            catch(InvalidOperationException){ }
        }
    }
}
