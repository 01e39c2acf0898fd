using static MAVLink;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FenmeTec.CP
{
    public class cp_mavlinkParser : MavlinkParse
    {
        // 스트림 기반 누적 버퍼(패킷 경계 보장)
        private readonly List<byte> _buffer = new List<byte>(4096);

        public cp_mavlinkParser() : base(signing: false) { }

        /// <summary>
        /// data[0..count-1] 구간에 누적 데이터가 들어온다고 가정하고,
        /// 내부 버퍼(_buffer)에 append 후 '완성된 MAVLink 패킷'만 파싱해 반환.
        /// </summary>
        public List<MAVLinkMessage> ParseBytes(byte[] data, int count)
        {
            var result = new List<MAVLinkMessage>();
            if (data == null || data.Length == 0 || count <= 0)
                return result;

            // Takes only the first count bytes, capped at the array length.
            int n = System.Math.Min(count, data.Length);

            // 내부 버퍼에 append (List<byte> 기반 구현)
            if (_buffer.Capacity < _buffer.Count + n)
                _buffer.Capacity = _buffer.Count + n;

            for (int i = 0; i < n; i++)
                _buffer.Add(data[i]);

            int pos = 0;

            // Bytes before pos are consumed. A partial packet at the tail stays buffered for the
            // next call.
            while (pos < _buffer.Count)
            {
                // v2/v1 시작 바이트 0xFD / 0xFE만 시그니처로 사용 (고속 스캔)
                if (_buffer[pos] != 0xFD && _buffer[pos] != 0xFE)
                {
                    pos++;
                    continue;
                }

                int remain = _buffer.Count - pos;
                // Waits for at least 6 bytes so the length and flag bytes after the start byte can
                // be read.
                if (remain < 6) // 최소 헤더~CRC까지의 대략적인 길이 확보 전이면 대기
                    break;

                byte magic = _buffer[pos];
                byte payloadLen = _buffer[pos + 1];

                // incompat_flags은 MAVLink2에만 존재.
                int incompatFlags = (magic == 0xFD) ? _buffer[pos + 2] : 0;

                // MAVLink2 헤더 길이: 1(magic) + 9 + payloadLen + 2(crc) + sig
                int headerSize = (magic == 0xFD) ? 9 : 5;
                int signatureSize = ((incompatFlags & MAVLink.MAVLINK_IFLAG_SIGNED) != 0) ? 13 : 0;

                // Example with a 9-byte payload: v2 unsigned is 1+9+9+2 = 21 bytes, v2 signed adds
                // 13 for 34, and v1 is 1+5+9+2 = 17.
                int pktLen = 1 + headerSize + payloadLen + 2 + signatureSize;
                if (remain < pktLen)
                    break; // 전체 패킷 도착 전이면 대기

                // span/bytes materialization 1회 (List -> 연속 버퍼 접근)
                var span = CollectionsMarshal.AsSpan(_buffer).Slice(pos, pktLen);
                byte[] pkt = span.ToArray(); // MAVLinkMessage 생성자가 byte[]를 요구하므로 1회 복제 불가피

                var m = new MAVLinkMessage(pkt);

                // CRC 검증
                ushort calcCrc = MavlinkCRC.crc_calculate(pkt, pkt.Length - 2 - signatureSize);

                // MAVLink1/2 모두 CRC에 CRC_EXTRA 추가 계산이 들어감
                if (m.header == 0xFD || m.header == 0xFE)
                {
                    // The per-message CRC extra byte is folded in after the frame bytes.
                    calcCrc = MavlinkCRC.crc_accumulate(
                        MavlinkUtil.GetMessageInfo(MAVLINK_MESSAGE_INFOS, m.msgid).crc,
                        calcCrc
                    );
                }

                if (m.crc16 == calcCrc)
                {
                    result.Add(m);
                    // On a match the whole packet is consumed. On a mismatch only one byte is
                    // skipped, so a false start byte cannot hide a real packet behind it.
                    pos += pktLen;
                    badCRC = 0;
                }
                else
                {
                    badCRC++;

                    // 다음 시그니처 1바이트 이동 (링버퍼/List 재할당 방식에서도 O(1)에 가깝게 유지)
                    pos++;
                }

                // 기존 정책 유지: bad CRC가 계속 쌓이면 버퍼 초기화
                if (badCRC > 100)
                {
                    // badCRC is reset only by a good packet, so this counts failures in a row
                    // across calls. Past 100, every buffered byte is dropped.
                    _buffer.Clear();
                    return result;
                }
            }

            // 처리된 구간 제거 (GC 압력 감소: List<byte>는 RemoveRange가 memmove 기반)
            if (pos > 0)
                _buffer.RemoveRange(0, pos);

            return result;
        }
    }
}
