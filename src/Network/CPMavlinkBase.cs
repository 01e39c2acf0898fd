/*
 * Moves MAVLink traffic over either a serial port or a TCP stream on one background thread. A
 * subclass opens the port or socket, hands it over with setup and then calls connect, which starts
 * the loop. Each pass reads what is available, parses it into the message queue and raises
 * OnMavlinkParsed on a task, then sends queued outgoing packets as one batch. Senders only enqueue
 * copies under _writeQueueLock, so any thread may send while the loop alone touches the wire. A
 * one-second timer checks IsConnected, and close stops the loop, closes the stream and raises
 * OnClosed once.
 */
using FenmeTec.CP;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static MAVLink;

namespace FenmeTec.Network
{
    public class CPMavlinkBase : CPMavlinkLibrary
    {
        //======================================================
        //Mavlink Serial/Network Communication Base Class
        //======================================================

        //event
        public event EventHandler OnConnected;
        public event EventHandler OnClosed;
        public event EventHandler OnMavlinkParsed;
        public event EventHandler OnByteDataReceived;
        /// <summary>
        /// Carries bytes that were read or, for SBUS over TCP, bytes just written. dat is the
        /// shared read or write buffer, so only the first size bytes are valid and a handler must
        /// copy them before returning.
        /// </summary>
        public class ByteEventArgs : EventArgs
        {
            public int size { get; set; }
            public byte[]? dat { get; set; }

            public ByteEventArgs(byte[] dat, int size)
            {
                this.dat = dat;
                this.size = size;
            }
        }
        /// <summary>
        /// Filled by the loop thread and emptied through POP; both sides lock on the queue object
        /// itself.
        /// </summary>
        protected Queue<MAVLink.MAVLinkMessage> _messages = new Queue<MAVLink.MAVLinkMessage>();
        /// <summary>
        /// Idle delay used when a serial pass reads nothing and when a serial pass has nothing to
        /// write.
        /// </summary>
        private const int __sleep_ms = 10;
        private string _name = "";
        private object _lock_stream = new object();
        /// <summary>
        /// Chooses the serial path over the TCP path in every read, write and send. CPMavlinkCOM
        /// sets it true; otherwise it stays false.
        /// </summary>
        public bool IsCom = false;
        /// <summary>
        /// Set by setup when the serial port runs at 100000 baud. On the TCP path it makes each
        /// written batch echo through OnByteDataReceived.
        /// </summary>
        public bool IsSBUS = false;
        protected NetworkStream? _stream;
        /// <summary>
        /// Loop flag: connect sets it, close clears it, and the thread exits after finishing its
        /// current pass.
        /// </summary>
        protected bool _running = false;
        protected Thread? _thread;
        public string LastError { get; protected set; } = "";

        //net statistic
        private System.Threading.Timer? _connectionTestTimer;
        /// <summary>
        /// Running byte totals since the last connect, added to with Interlocked from the loop
        /// thread.
        /// </summary>
        private long _rx_total, _tx_total;
        /// <summary>
        /// Totals at the last rate update; each rate is the growth since these marks.
        /// </summary>
        private long _rx_mark, _tx_mark;
        private double _rx_rate, _tx_rate;
        private DateTime _rate_at = DateTime.Now;
        private readonly object _rate_lock = new object();
        public virtual bool IsConnected => false;
        public virtual bool GetConnected()
        {
            return false;
        }
        public int GetMavlinkMessageCount()
        {
            return _messages.Count;
        }
        public int GetWriteQueueCount()
        {
            return _writeQueue.Count;
        }
        public long RxBytes => System.Threading.Interlocked.Read(ref _rx_total);
        public long TxBytes => System.Threading.Interlocked.Read(ref _tx_total);
        /// <summary>
        /// Reading either rate may first recompute both, so the rates update on demand rather than
        /// on a timer.
        /// </summary>
        public double RxBytesPerSec { get { updateRates(); return _rx_rate; } }
        public double TxBytesPerSec { get { updateRates(); return _tx_rate; } }
        private void resetRates()
        {
            lock (_rate_lock)
            {
                Interlocked.Exchange(ref _rx_total, 0);
                Interlocked.Exchange(ref _tx_total, 0);

                _rx_mark = 0; _tx_mark = 0;
                _rx_rate = 0; _tx_rate = 0;
                _rate_at = DateTime.Now;
            }
        }
        /// <summary>
        /// Recomputes at most every 250 ms, and a read sooner returns the previous rate. For
        /// example, 5000 newly received bytes over 500 ms give 5000*1000/500 = 10000 bytes per
        /// second.
        /// </summary>
        private void updateRates()
        {
            lock (_rate_lock)
            {
                var ms = (DateTime.Now - _rate_at).TotalMilliseconds;
                if (ms < 250) return; // 최소 갱신 주기

                long rx = Interlocked.Read(ref _rx_total);
                long tx = Interlocked.Read(ref _tx_total);
                _rx_rate = (rx - _rx_mark) * 1000.0 / ms;
                _tx_rate = (tx - _tx_mark) * 1000.0 / ms;
                _rx_mark = rx;
                _tx_mark = tx;
                _rate_at = DateTime.Now;
            }
        }

        // NetworkStream.Socket is protected on .NET Framework, so the read pass reaches it by reflection.
        private static readonly System.Reflection.PropertyInfo? _socketProperty = typeof(NetworkStream).GetProperty("Socket", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        private SerialPort? _serialPort;
        private int _write_count = 0;
        private int _error_count = 0;

        public int WriteErrorCount => _error_count;
        /// <summary>
        /// Stores the transport the loop will use; IsCom decides which of the two is used. IsSBUS
        /// is recomputed only when a serial port is passed.
        /// </summary>
        protected void setup(NetworkStream? stream = null, SerialPort? serial = null)
        {
            this._stream = stream;
            this._serialPort = serial;

            if (this._serialPort != null)
            {
                if (_serialPort.BaudRate == 100000)
                {
                    this.IsSBUS = true;
                }
                else
                {
                    this.IsSBUS = false;
                }
            }
        }
        public int Count => _messages.Count;
        //mavlink commands
        //전송
        private void sendMessage(MAVLink.MAVLINK_MSG_ID msgid, Object data, bool sign = false, byte sysid = 0xff, byte compid = 0xbe, int sequence = -1)
        {
            // With no writable stream or open port the message is dropped without error.
            if (IsCom ? _serialPort == null || !_serialPort.IsOpen : _stream == null || !_stream.CanWrite) return;

            // Each message becomes a MAVLink 2 packet, unsigned by default and from system 0xff,
            // component 0xbe, and it is queued rather than written here.
            MavlinkParse parser = new MavlinkParse();
            Byte[] sendData = parser.GenerateMAVLinkPacket20(msgid, data, sign, sysid, compid, sequence);

            writeStream(sendData);
        }

        /// <summary>
        /// Sends channels[0..17] as chan1..chan18 to system 1, component 1; a channel the array
        /// does not hold is sent as 0.
        /// </summary>
        public void OverrideRC(ushort[] channels)
        {
            mavlink_rc_channels_override_t r = new mavlink_rc_channels_override_t();
            r.target_component = 1;
            r.target_system = 1;
            r.chan1_raw = channels.ElementAtOrDefault(0);
            r.chan2_raw = channels.ElementAtOrDefault(1);
            r.chan3_raw = channels.ElementAtOrDefault(2);
            r.chan4_raw = channels.ElementAtOrDefault(3);
            r.chan5_raw = channels.ElementAtOrDefault(4);
            r.chan6_raw = channels.ElementAtOrDefault(5);
            r.chan7_raw = channels.ElementAtOrDefault(6);
            r.chan8_raw = channels.ElementAtOrDefault(7);
            r.chan9_raw = channels.ElementAtOrDefault(8);
            r.chan10_raw = channels.ElementAtOrDefault(9);
            r.chan11_raw = channels.ElementAtOrDefault(10);
            r.chan12_raw = channels.ElementAtOrDefault(11);
            r.chan13_raw = channels.ElementAtOrDefault(12);
            r.chan14_raw = channels.ElementAtOrDefault(13);
            r.chan15_raw = channels.ElementAtOrDefault(14);
            r.chan16_raw = channels.ElementAtOrDefault(15);
            r.chan17_raw = channels.ElementAtOrDefault(16);
            r.chan18_raw = channels.ElementAtOrDefault(17);
            sendMessage(MAVLINK_MSG_ID.RC_CHANNELS_OVERRIDE, r);
        }
        /// <summary>
        /// Builds PARAM_REQUEST_READ with index -1, which under MAVLink makes the target look the
        /// parameter up by its name.
        /// </summary>
        public void RequestParam(string paramid, byte targetID = 1, byte targetComp = 1)
        {
            Byte[] buf = Encoding.ASCII.GetBytes(paramid);
            // param_id is a fixed 16 bytes: a longer name is cut to 16 and a shorter one is
            // zero-padded, so the 15-byte 'SERVO1_FUNCTION' gets one trailing zero.
            Byte[] cp = new Byte[16];

            int len = buf.Length > 16 ? 16 : buf.Length;
            Array.Copy(buf, cp, len);
            mavlink_param_request_read_t r = new mavlink_param_request_read_t(-1, targetID, targetComp, cp);

            sendMessage(MAVLink.MAVLINK_MSG_ID.PARAM_REQUEST_READ,
                r,
                false,
                0xff,
                0xbe
                );

        }

        /// <summary>
        /// Outgoing packets, each a private copy, guarded by _writeQueueLock.
        /// </summary>
        private Queue<byte[]> _writeQueue = new Queue<byte[]>();
        private readonly object _writeQueueLock = new object();    //writeQueue 동시 자원 사용을 막아야 한다.
        private cp_mavlinkParser _parser = new cp_mavlinkParser();
        /// <summary>
        /// Reused for every read, so data handed out through OnByteDataReceived is overwritten on
        /// the next pass.
        /// </summary>
        private byte[] _readBuf = new byte[1024 * 10];
        /// <summary>
        /// Batch buffer for direct_write; it grows when a single packet exceeds it and never
        /// shrinks.
        /// </summary>
        private byte[] _writeBuf = new byte[1024 * 64];

        /// <summary>
        /// Queue에 Write할 데이타를 넣고 write 메서드에서 쓰기를 동기화 한다.
        /// </summary>
        /// <param name="buffer"></param>
        private void writeStream(byte[] buffer, int size = 0)
        {
            // Copies the first size bytes, or the whole buffer when size is zero, negative or
            // larger than the buffer, so the caller may reuse its array at once. For example, a
            // 20-byte buffer passed with size 30 queues all 20 bytes.
            lock (_writeQueueLock)
            {
                //writeQueue 동시 자원 사용을 막아야 한다.
                int len = (size <= 0) || (size > buffer.Length) ? buffer.Length : size;
                byte[] temp = new byte[len];
                Array.Copy(buffer, 0, temp, 0, len);
                _writeQueue.Enqueue(temp);
            }
            // The queue length after enqueuing is stored in _global.com or _global.tcp, according
            // to the transport.
            if (this.IsCom)
            {
                _global.com.WriteQueueCount = _writeQueue.Count;
            }
            else
            {
                _global.tcp.WriteQueueCount = _writeQueue.Count;
            }
        }
        /// <summary>
        /// 패킷을 큐에 넣고 tread write 내부 함수에서 처리
        /// </summary>
        /// <param name="msg"></param>
        public void WriteMessage(MAVLinkMessage msg)
        {
            writeStream(msg.buffer);
        }
        /// <summary>
        /// 큐에 데이타를 넣고 write 메서드에서 비동기로 전송
        /// </summary>
        /// <param name="buffer"></param>
        public void WriteBuffer(byte[] buffer, int size)
        {
            writeStream(buffer, size);
        }
        /// <summary>
        /// Returns the oldest parsed message, or null when none is queued.
        /// </summary>
        public MAVLinkMessage? POP()
        {
            if (_messages.Count > 0)
            {
                lock (_messages)
                {
                    return _messages.Dequeue();
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Does nothing unless the loop is running. It closes the TCP stream but not a serial port,
        /// which the subclass Close disposes. OnClosed is raised synchronously while the lock on
        /// this object is held, so its handler runs on whichever thread called close: the loop
        /// thread, the timer thread or the caller's.
        /// </summary>
        protected void close()
        {
            if (this._running)
            {
                // _running is checked again under the lock, so of two threads passing the check
                // together only the first runs this block.
                lock (this)
                {
                    if (!this._running) return;
                    this._running = false;

                    try
                    {
                        if (this._stream != null)
                        {
                            this._stream.Close();
                            this._stream = null;
                        }
                    }
                    catch { }

                    if (this.OnClosed != null)
                    {
                        this.OnClosed(this, EventArgs.Empty);
                    }
                }

                // 연결 모니터 타이머 정지
                if (_connectionTestTimer != null)
                {
                    _connectionTestTimer.Dispose();
                    _connectionTestTimer = null;
                }
            }
        }
        /// <summary>
        /// One read step of the loop. Parsed packets are queued under the lock before
        /// OnMavlinkParsed is raised, so a handler that calls POP sees them.
        /// </summary>
        private void direct_read()
        {
            byte[] buffer = _readBuf;
            int? size = 0;
            int blen = buffer.Length;

            if (IsCom)
            {
                if (_serialPort == null || !_serialPort.IsOpen)
                {
                    close();
                    return;
                }
                try
                {
                    // Reads only what is already buffered, capped at the 10 KB read buffer, so
                    // this call does not wait out the read timeout.
                    blen = _serialPort.BytesToRead;
                    if (blen > buffer.Length) blen = buffer.Length;

                    if (blen > 0)
                    {
                        size = _serialPort.Read(buffer, 0, blen);
                        var parsed = _parser.ParseBytes(buffer, size.Value);

                        lock (_messages)
                        {
                            foreach (var msg in parsed)
                                _messages.Enqueue(msg);
                        }
                        // The task is not awaited: the loop goes on while the handler runs on the
                        // thread pool, and several handlers may overlap.
                        if (parsed.Count > 0) _ = RaiseOnMavlinkParsedAsync();
                    }
                }
                catch
                {
                    // 읽기 전용; 타임아웃은 정상
                }
            }
            else
            {
                try
                {
                    if (_stream == null)
                    { 
                        close(); 
                        return;
                    }

                    // When no bytes are buffered, the pass ends inside this block. It closes only
                    // when the socket reports readable yet yields zero bytes, and it skips the
                    // byte statistics and idle sleep below.
                    if (!_stream.DataAvailable)
                    {
                        // 이벤트가 드물게 밀리는 케이스 방어: Poll로 보강
                        try
                        {
                            var socket = (Socket?)_socketProperty?.GetValue(_stream);
                            if (socket == null) { Thread.Sleep(1); return; }

                            // 2ms 기다렸다 다시 검사
                            if (!socket.Poll(2000, System.Net.Sockets.SelectMode.SelectRead))
                                return;                      // 여전히 아무 이벤트가 없음 → 루프 계속

                            // 이벤트가 왔지만 여전히 DataAvailable==false 라면
                            // 0-바이트 peek로 원격 진짜 종료 확인
                            if (!_stream.DataAvailable)
                            {
                                var peek = new byte[1];
                                // A peek leaves any byte in the socket for the next Read; a result
                                // of 0 means the remote side shut down.
                                if (socket.Receive(peek,0,1,System.Net.Sockets.SocketFlags.Peek) == 0)
                                    close();
                            }
                        }
                        catch
                        {
                            // 소켓이 이미 해제된 경우 
                            close();
                        }
                        return; // 실제 데이터 준비 후 다음 루프에서 읽음
                    }
                    // ---------------------------------------

                    // 4) 데이터가 준비됨 ⇒ 블로킹-짧은 Read 수행
                    size = _stream.Read(buffer, 0, buffer.Length);

                    if (size == null || size <= 0)
                    {   // 원격이 정상 종료
                        close();                 // 스펙상 FIN 수신
                        return;
                    }

                    // ---------- 정상 데이터 ----------
                    var data = _parser.ParseBytes(buffer, size.Value);
                    lock (_messages)
                        foreach (var m in data) _messages.Enqueue(m);
                    if (data.Count > 0) _ = RaiseOnMavlinkParsedAsync();
                }
                catch
                {
                    // Any read failure on the TCP path ends the connection, unlike the serial
                    // path, where read errors are ignored.
                    close();
                    return;
                }
            }

            //parsing data
            if (size != null && size > 0)
            {
                // Only bytes actually read count towards the receive total and the raw byte event,
                // and the event gets _readBuf itself, valid up to size.
                System.Threading.Interlocked.Add(ref _rx_total, (long)size);
                OnByteDataReceived?.Invoke(this, new ByteEventArgs(buffer, size.Value));

            }
            else
            {
                //받은 Message가 없다면 thread delay
                System.Threading.Thread.Sleep(__sleep_ms);
            }
        }

        /// <summary>
        /// Sends as many whole queued packets as fit in _writeBuf with one write. With the 64 KB
        /// buffer, queued packets of 40000 and 30000 bytes go out in two passes, because the second
        /// would overrun after the first. A packet larger than the buffer on its own replaces the
        /// buffer with one of its size.
        /// </summary>
        private void direct_write()
        {
            int len = 0;

            if (_writeQueue.Count > 0)
            {
                lock (_writeQueueLock)
                {
                    //여러 패킷을 묶어서 보낸다.
                    while (_writeQueue.Count > 0 && len < _writeBuf.Length)
                    {
                        byte[] buf0 = _writeQueue.Peek();
                        if (len == 0 && buf0.Length > _writeBuf.Length)
                        {
                            _writeBuf = new byte[buf0.Length];
                        }
                        // A packet that would overrun stays queued for the next pass, so packets
                        // are never split and keep their order.
                        if (len + buf0.Length > _writeBuf.Length) break;

                        buf0 = _writeQueue.Dequeue();
                        Array.Copy(buf0, 0, _writeBuf, len, buf0.Length);
                        len += buf0.Length;
                    }
                }

                // The copy is made under the lock, but the wire writes below run outside it, so
                // senders are not held up by a slow port.
                byte[] buf = _writeBuf;

                if (this.IsCom)
                {
                    if (len > 0)
                    {
                        try
                        {
                            _serialPort?.BaseStream.Write(buf, 0, len);
                            _serialPort?.BaseStream.Flush();

                            // The send total grows only after a write that did not throw. A failed
                            // batch has already left the queue and is only counted in
                            // _error_count.
                            System.Threading.Interlocked.Add(ref _tx_total, len);
                            _write_count++;
                        }
                        catch (Exception ex)
                        {
                            _error_count++;
                        }
                    }
                }
                else
                {
                    try
                    {
                        if (len > 0)
                        {
                            _stream?.Write(buf, 0, len);
                            System.Threading.Interlocked.Add(ref _tx_total, len);

                            // On TCP with IsSBUS set, each sent batch is also reported through
                            // OnByteDataReceived, using _writeBuf valid up to len.
                            if (IsSBUS)
                            {
                                //SBUS Messages line98, 100
                                this.OnByteDataReceived?.Invoke(this, new ByteEventArgs(buf, len));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _error_count++;
                    }
                }
            }
            else
            {
                // Only the serial path sleeps when idle; on TCP the read step already waits up to
                // 2 ms in Poll on each pass.
                if (this.IsCom)
                {
                    System.Threading.Thread.Sleep(__sleep_ms);
                }
            }
        }



        /// <summary>
        /// Must follow setup. It drops packets queued before this connection, zeroes the
        /// statistics, and raises OnConnected on the caller's thread before _running is set and the
        /// loop thread starts, so that handler runs before any read.
        /// </summary>
        protected void connect()
        {
            this._writeQueue.Clear(); // 버퍼 초기화
            this.resetRates();
            this.raiseOnConnected();
            this._running = true;



            // System.Threading.Timer 사용하여 1초마다 연결 상태 체크
            _connectionTestTimer = new System.Threading.Timer(
                ConnectionTestCallback,
                null,
                1000,  // 첫 번째 호출까지 대기할 시간 (1초)
                1000);



            //connect write thread
            this._thread = new Thread(delegate ()
            {
                //main loop
                while (_running)
                {
                    direct_read();
                    direct_write();
                }
                _running = false;
            });
            // The thread name shows which transport it serves, e.g. TRANS_ISCOM_True for serial.
            this._thread.Name = "TRANS_ISCOM_" + IsCom.ToString();
            this._thread.IsBackground = true;
            this._thread.Start();
        }
        /// <summary>
        /// Runs on a thread-pool thread each second. The base IsConnected always reports false, so
        /// a subclass must override it or the link closes after about one second.
        /// </summary>
        protected virtual void ConnectionTestCallback(object? state)
        {
            if (!IsConnected)
            {
                close();
            }
        }
        public void MAV_CMD_DO_SET_SERVO(int ch, int pwm)
        {
            mavlink_command_long_t cmd = new mavlink_command_long_t();
            cmd.target_system = 0;
            cmd.target_component = 0;
            cmd.command = (ushort)MAVLink.MAV_CMD.DO_SET_SERVO;
            cmd.param1 = ch;
            cmd.param2 = pwm;

            MavlinkUtil.StructureToByteArray(cmd);
        }
        protected void raiseOnConnected()
        {
            if (this.OnConnected != null)
            {
                this.OnConnected(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// The handler runs on a pool thread through Task.Run. The caller discards the task, so the
        /// loop never observes an exception from the handler.
        /// </summary>
        protected async Task RaiseOnMavlinkParsedAsync()
        {
            if (this.OnMavlinkParsed != null)
            {
                await Task.Run(() =>
                {
                    this.OnMavlinkParsed(this, EventArgs.Empty);
                });
            }
        }
    }
}
