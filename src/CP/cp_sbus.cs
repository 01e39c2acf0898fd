/*
 * Reads SBUS frames from a serial port and decodes each into 16 channel values. The constructor
 * opens nothing; Start and Stop open and close the port, and handlers for SbusDataReceived should
 * attach before Start. Each DataReceived call, which SerialPort raises on a worker thread,
 * consumes whole 25-byte frames that start with 0x0F. It raises the event at most once per call,
 * after the last frame it decodes.
 */
using System;
using System.IO.Ports;

namespace FenmeTec.CP
{
    public class cp_sbus
    {
        private const int SbusPacketSize = 25; // SBUS 패킷 크기 (바이트)
        private const byte SbusHeader = 0x0F; // SBUS 패킷 헤더

        private byte[] sbusData; // SBUS 데이터 버퍼
        private int sbusIndex;   // SBUS 데이터 인덱스
        private bool sbusFlag;   // SBUS 데이터 패킷 시작 플래그
        private SerialPort serialPort; // 시리얼 포트

        private const int SBUS_PACKET_SIZE = 25; // SBUS 패킷 크기 (바이트)
        private const int SBUS_NUM_CHANNELS = 16; // SBUS 채널 개수
        private const int SBUS_START_BYTE = 0x0F; // SBUS 패킷의 시작 바이트
        private const int SBUS_END_BYTE = 0x00;  // SBUS 패킷의 끝 바이트

        private ushort[] Channels = new ushort[SBUS_NUM_CHANNELS]; // SBUS 채널 값 저장 배열

        public cp_sbus(string portName, int baudRate)
        {
            serialPort = new SerialPort(portName, baudRate);
            serialPort.DataReceived += SerialPort_DataReceived;

            sbusData = new byte[SbusPacketSize];
            sbusIndex = 0;
            sbusFlag = false;
        }

        public void Start()
        {
            serialPort.Open();
        }

        public void Stop()
        {
            serialPort.Close();
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort serialPort = (SerialPort)sender;
            int bytesAvailable = serialPort.BytesToRead;
            bool flag = false;
            // Runs only while a full frame's 25 bytes are buffered; a shorter tail waits for the
            // next event.
            while (bytesAvailable >= SBUS_PACKET_SIZE)
            {
                // SBUS 패킷 시작 바이트 확인
                sbusData[0] = (byte)serialPort.ReadByte();
                // Any other byte is dropped, so the reader moves forward one byte at a time until
                // it meets a header.
                if (sbusData[0] == SBUS_START_BYTE)
                {
                    // 나머지 24바이트 읽기
                    serialPort.Read(sbusData, 1, SBUS_PACKET_SIZE - 1);

                    // 16개의 채널 값 추출
                    // Channels 배열에 매핑
                    Channels[0] = (ushort)(((sbusData[1] | (sbusData[2] << 8)) & 0x07FF));
                    // Channels are packed as 11-bit values, least significant bit first, in bytes
                    // 1 to 22. Channel 1 starts at bit 11, so it takes the top 5 bits of byte 2
                    // and byte 3 shifted left 5, masked to 11 bits.
                    Channels[1] = (ushort)(((sbusData[2] >> 3) | (sbusData[3] << 5)) & 0x07FF);
                    // Channel 2 starts at bit 22 and spans three bytes: 2 bits of byte 3, all of
                    // byte 4 and 1 bit of byte 5.
                    Channels[2] = (ushort)(((sbusData[3] >> 6) | (sbusData[4] << 2) | (sbusData[5] << 10)) & 0x07FF);
                    Channels[3] = (ushort)(((sbusData[5] >> 1) | (sbusData[6] << 7)) & 0x07FF);
                    Channels[4] = (ushort)(((sbusData[6] >> 4) | (sbusData[7] << 4)) & 0x07FF);
                    Channels[5] = (ushort)(((sbusData[7] >> 7) | (sbusData[8] << 1) | (sbusData[9] << 9)) & 0x07FF);
                    Channels[6] = (ushort)(((sbusData[9] >> 2) | (sbusData[10] << 6)) & 0x07FF);
                    Channels[7] = (ushort)(((sbusData[10] >> 5) | (sbusData[11] << 3)) & 0x07FF);
                    // Eight channels fill exactly 88 bits, which is 11 bytes, so channel 8 starts
                    // again at byte 12 and the shift pattern repeats. Bytes 23 and 24 are read but
                    // not decoded.
                    Channels[8] = (ushort)(((sbusData[12] | (sbusData[13] << 8)) & 0x07FF));
                    Channels[9] = (ushort)(((sbusData[13] >> 3) | (sbusData[14] << 5)) & 0x07FF);
                    Channels[10] = (ushort)(((sbusData[14] >> 6) | (sbusData[15] << 2) | (sbusData[16] << 10)) & 0x07FF);
                    Channels[11] = (ushort)(((sbusData[16] >> 1) | (sbusData[17] << 7)) & 0x07FF);
                    Channels[12] = (ushort)(((sbusData[17] >> 4) | (sbusData[18] << 4)) & 0x07FF);
                    Channels[13] = (ushort)(((sbusData[18] >> 7) | (sbusData[19] << 1) | (sbusData[20] << 9)) & 0x07FF);
                    Channels[14] = (ushort)(((sbusData[20] >> 2) | (sbusData[21] << 6)) & 0x07FF);
                    Channels[15] = (ushort)(((sbusData[21] >> 5) | (sbusData[22] << 3)) & 0x07FF);

                    flag = true;
                }
                bytesAvailable = serialPort.BytesToRead;
            }
            // SBUS 데이터 수신 이벤트 발생
            if (flag)
            {
                // The args hold the same Channels array that this object keeps writing into, so a
                // subscriber that reads it later may see newer values.
                SbusDataReceived?.Invoke(this, new SbusDataEventArgs(Channels));
            }
        }

        // SBUS 데이터 수신 이벤트
        public event EventHandler<SbusDataEventArgs> SbusDataReceived;

        // SBUS 데이터 수신 이벤트 인수
        public class SbusDataEventArgs : EventArgs
        {
            public ushort[] Channels;

            public SbusDataEventArgs(ushort[] channels)
            {
                Channels = channels;
            }
        }

        private struct s_parse
        {
            bool stx;
        }
    }
}
