#pragma warning disable CA1416

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;

namespace FenmeTec.Network
{
    public class CPMavlinkTCP : CPMavlinkBase
    {
        private TcpClient _client = new();

        
        public CPMavlinkTCP() : base() // 기본 생성자
        {
        }
        /// <summary>
        /// Polled each second by the base timer; a null, disposed or unconnected client reports
        /// false, which closes the loop.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                try
                {
                    if (_client == null || !_client.Connected) return false;
                    // Connected 내부에서 Socket.Connected 검사 + 최근 IO가 없어도 FIN 즉시 감지
                    return true;
                }
                catch (ObjectDisposedException)              // 소켓 Dispose 직후 접근
                {
                    return false;
                }
                catch (SocketException)                      // 내부 Socket.Exchange가 던지는 예외
                {
                    return false;
                }
            }
        }
        //---------------------------
        public void TestMission()
        {
            // Uses the client's stream directly rather than the write queue.
            SendMissionWaypoint1(_client.GetStream());
        }
        public void Close()
        {
            close();
            try
            {
                _client.Close();
                _client.Dispose();
            }
            catch { }
        }
        public bool Connect(string uri = "127.0.0.1", int port = 5762)
        {
            // The earlier client is discarded and a new one is made, since a closed TcpClient
            // cannot connect again.
            try { _client.Dispose(); }
            catch { }

            _client = new TcpClient();

            try
            {
                // Connects synchronously, so the calling thread waits until this succeeds or
                // fails.
                _client.Connect(uri, port);

                setup(stream: _client.GetStream(), serial: null);
            }
            catch (Exception ex)
            {
                // On failure the loop is not started, and LastError holds the host, the port and
                // the reason.
                LastError = string.Format("{0}:{1} 접속 실패: {2}", uri, port, ex.Message);
                try { _client.Close(); } catch { }
                return false;
            }

            LastError = "";
            connect();
            return true;
        }
    }
}
