/*
 * Serial-port transport for the MAVLink loop: Connect opens a fresh port and hands it to the base,
 * and Close stops the loop before releasing the port.
 */
using System;
using System.IO.Ports;

namespace FenmeTec.Network
{
    public class CPMavlinkCOM : CPMavlinkBase
    {
        private SerialPort _serial = new SerialPort();
        public CPMavlinkCOM() : base()
        {
            this.IsCom = true;
        }

        /// <summary>
        /// Polled each second by the base timer; a disposed port counts as disconnected, which
        /// closes the loop.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                try { return _serial.IsOpen; }
                catch (ObjectDisposedException)
                {                // 포트를 Dispose 한 직후 접근하면 발생
                    return false;
                }
            }
        }
        public void Close()
        {
            // close() runs first, so the loop stops and OnClosed fires before the port is closed.
            close();
            try
            {
                _serial.Close();
                _serial.Dispose();
            }
            catch { }
        }
        public void ChangeBaud(int baud)
        {
            try { this._serial.BaudRate = baud; } catch (ObjectDisposedException) { }
        }
        /// <summary>
        /// SetPort Connect
        /// </summary>
        public bool Connect(string port, int baudRate = 115200)
        {
            // Any earlier port is discarded and a new SerialPort gets the settings, since a
            // disposed port cannot be opened again.
            try { _serial.Dispose(); }
            catch { }
            _serial = new SerialPort();

            _serial.WriteBufferSize = 1024 * 50;
            _serial.ReadBufferSize = 1024 * 50;
            _serial.WriteTimeout = 2000;
            _serial.ReadTimeout = 1000;

            try
            {
                _serial.BaudRate = baudRate;
                _serial.PortName = port;
                _serial.Open();

                // setup with a serial port also sets IsSBUS when the rate is 100000 baud.
                setup(null, _serial);
            }
            catch (Exception ex)
            {
                // On failure the loop is not started, and LastError holds the port name and the
                // reason.
                LastError = string.Format("{0} 열기 실패: {1}", port, ex.Message);
                return false;
            }
            LastError = "";
            connect();
            return true;
        }
    }
}
