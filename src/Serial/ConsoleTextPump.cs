using System.Text;
using System.Windows.Forms;

namespace FenmeTec.Serial
{
    /// <summary>
    /// 콜백 스레드에서 받은 텍스트 청크를 모아 두었다가, IntervalMs가 지난 뒤에만
    /// 한 번에 꺼내게 해주는 유틸.
    /// 스레드 세이프는 이 클래스 내부에서 처리한다.
    /// </summary>
    public class ConsoleTextPump
    {
        private readonly StringBuilder _buf = new StringBuilder();
        private readonly object _lock = new object();
        private DateTime _lastFlush;

        /// <summary>배출 간격(ms). 기본 1000 = 1초.</summary>
        public int IntervalMs { get; set; } = 1000;
        /// <summary>버퍼 최대 글자수. 초과 시 가장 오래된 글자부터 버린다.</summary>
        public int MaxChars { get; set; } = 256 * 1024;
        /// <summary>상한 초과로 버린 누적 글자 수 관측용.</summary>
        public long DroppedChars { get; private set; }
        /// <summary>TakeIfDue에 쌓인 미배출 글자 수(읽기 전용 스냅샷). 테스트·진단용.</summary>
        public int PendingChars { get { lock (_lock) { return _buf.Length; } } }

        public ConsoleTextPump()
        {
            // Starting the clock here makes the first flush wait a full interval.
            _lastFlush = DateTime.Now;
        }

        /// <summary>콜백 스레드에서 호출. 텍스트를 버퍼 끝에 붙인다.</summary>
        public void Add(string text)
        {
            if (string.IsNullOrEmpty(text)) { return; }
            lock (_lock)
            {
                _buf.Append(text);
                // Keeps only the newest MaxChars. With the default 262,144, a buffer of 262,200
                // loses its oldest 56 characters and DroppedChars grows by 56.
                if (_buf.Length > MaxChars)
                {
                    int d = _buf.Length - MaxChars;
                    _buf.Remove(0, d);       // 앞(오래된) 글자부터 버림
                    DroppedChars += d;
                }
            }
        }

        /// <summary>
        /// 배출 시각이 됐고 버퍼가 비어있지 않을 때만 버퍼를 비우고 내용을 돌려준다
        /// (UI 스레드에서 빈번히 호출). 배출 안 할 때는 null.
        /// </summary>
        public string TakeIfDue(DateTime now)
        {
            lock (_lock)
            {
                if ((now - _lastFlush).TotalMilliseconds < IntervalMs) { return null; }
                // An empty check still restarts the clock, so the next text waits a full interval.
                if (_buf.Length == 0) { _lastFlush = now; return null; }
                string s = _buf.ToString();
                _buf.Clear();
                _lastFlush = now;
                return s;
            }
        }

        /// <summary>
        /// TextBox에 텍스트를 덧붙이되, 길이가 maxChars를 넘으면 마지막 keepChars만 남긴다.
        /// null안전. 간격 배치와 별개로 무한 성장을 막는 보호망(UI 스레드에서만 호출).
        /// </summary>
        public static void AppendTrimmed(TextBox view, string text, int maxChars = 60_000, int keepChars = 50_000)
        {
            if (view == null || string.IsNullOrEmpty(text)) { return; }
            // Below maxChars the cheap AppendText path is used. Otherwise the whole text is
            // rebuilt and cut to the last keepChars: 59,000 shown plus 2,000 new gives 61,000,
            // trimmed to 50,000. The 10,000 gap keeps rebuilds rare.
            if (view.TextLength + text.Length <= maxChars)
            {
                view.AppendText(text);
                return;
            }
            string merged = view.Text + text;
            if (merged.Length > keepChars) { merged = merged.Substring(merged.Length - keepChars); }
            view.Text = merged;
            // Replacing Text moves the caret to the start; this puts it back at the end.
            view.SelectionStart = view.TextLength;
        }

        public void Reset()
        {
            // Clears the dropped counter too and restarts the interval from now.
            lock (_lock) { _buf.Clear(); DroppedChars = 0; _lastFlush = DateTime.Now; }
        }
    }
}
