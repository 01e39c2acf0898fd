/*
 * Wraps a single SerialPort for a text console. Data arriving on the port's event thread is read
 * as text and always appended to a ConsoleTextPump. Only when a console TextBox is registered and
 * the pump reports that its interval has passed is the batch queued to the UI thread. Connect
 * configures and opens the port, raises OnConnected only on success, and stores a message in
 * LastError on failure; Close raises OnClosed.
 */
using System.IO.Ports;
using System.Windows.Forms;
using FenmeTec;
namespace FenmeTec.Serial
{
    public class CPSerial
    {
        SerialPort _serial = new SerialPort();
        public CPSerial()
        {   
            _serial.DataReceived += _serial_DataReceived;           
        }
        #region [Data In]
        readonly ConsoleTextPump _pump = new ConsoleTextPump();
        public ConsoleTextPump Pump { get { return _pump; } }
        public static TextBox? ConsoleView { get; set; } = null;   // CVConsole이 등록

        private void _serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string chunk;
            try { chunk = _serial.ReadExisting(); }
            catch { return; }

            _pump.Add(chunk);    // 항상 쌓음. 그리기는 DUE됐을 때만.

            TextBox? view = ConsoleView;
            if (view == null || view.IsDisposed) { return; }

            // With the pump's default 1000 ms interval, chunks arriving 200 ms and 500 ms after
            // the last flush only accumulate. A chunk arriving at 1100 ms returns all three joined
            // and restarts the interval.
            string due = _pump.TakeIfDue(DateTime.Now);
            if (due == null) { return; }   // 화면 갱신 불필요. UI 스레드 호출 자체를 안 함

            Action action = delegate {
                try { ConsoleTextPump.AppendTrimmed(view, due); }
                catch { }
            };
            // 컨트롤 상태(InvokeRequired/BeginInvoke)를 호출 전체에 걸쳐 가드한다:
            // 핸들이 풀리는 틈에 ObjectDisposedException이 시리얼 스레드로 번지지 않도록.
            try
            {
                // BeginInvoke queues the append without waiting, so UI work never holds up the
                // serial thread.
                if (view.InvokeRequired) { view.BeginInvoke(action); }
                else { action(); }
            }
            catch (ObjectDisposedException) {/* 폐기 경합. 폐기됐으니 안 그림 */}
            catch (InvalidOperationException) {/* 핸들이 막 풀림. 안 그림 */}
        }
    
        public void SetBaud(int baud)
        {
            _serial.BaudRate = baud;
        }
        public bool Connect(string port, int baud)
        {
            LastError = "";
            try
            {
                _serial.PortName = port;
                _serial.BaudRate = baud;
                // Like PortName, ReadBufferSize may only be changed while the port is closed.
                // Calling Connect on an open port therefore fails in this block and is reported
                // through LastError.
                _serial.ReadBufferSize = 51200;
                // Clears text left from a previous session before the new port starts delivering.
                _pump.Reset();
                _serial.Open();
            }
            catch (Exception e)
            {
                LastError = string.Format("{0} 열기 실패: {1}", port, e.Message);
                return false;
            }

            // Raised on the caller's thread, so the console's handlers marshal to the UI thread
            // themselves.
            if (OnConnected != null)
                OnConnected(this, EventArgs.Empty);
            return true;
        }
        public string LastError { get; private set; } = "";
        public void Close()
        {
            _serial.Close();
            if (OnClosed != null)
                OnClosed(this, EventArgs.Empty);
        }
        public event EventHandler OnConnected;
        public event EventHandler OnClosed;

        public bool IsConnected
        {
            get { return _serial.IsOpen; }
        }
        public string Uart
        {
            get { return _serial.PortName; }
        }
        public int Baud
        {
            get { return _serial.BaudRate; }
        }
        #endregion [Data In]
    }
}
