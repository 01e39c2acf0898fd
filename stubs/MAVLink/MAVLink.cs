// Stand-in for the C# MAVLink library's frame parsing, packet building, CRC and struct helpers (only what the program uses).
using System;
using System.Runtime.InteropServices;

public partial class MAVLink
{
    public MAVLink() { }

    /// <summary>One whole v1 (0xFE) or v2 (0xFD) frame, header fields and the decoded payload struct.</summary>
    public class MAVLinkMessage
    {
        public byte[] buffer;
        public byte header;
        public byte payloadlength;
        public byte incompat_flags;
        public byte compat_flags;
        public byte seq;
        public byte sysid;
        public byte compid;
        public uint msgid;
        public ushort crc16;
        public bool ismavlink2;
        public string msgtypename = "UNKNOWN";
        public object data;

        public int Length => payloadlength;

        public MAVLinkMessage(byte[] buffer)
        {
            this.buffer = buffer;
            if (buffer == null || buffer.Length < 2) return;
            header = buffer[0];
            payloadlength = buffer[1];
            int start;
            if (header == 0xFD)
            {
                if (buffer.Length < 10) return;
                ismavlink2 = true;
                incompat_flags = buffer[2];
                compat_flags = buffer[3];
                seq = buffer[4];
                sysid = buffer[5];
                compid = buffer[6];
                msgid = (uint)(buffer[7] | buffer[8] << 8 | buffer[9] << 16);
                start = 10;
            }
            else
            {
                if (buffer.Length < 6) return;
                seq = buffer[2];
                sysid = buffer[3];
                compid = buffer[4];
                msgid = buffer[5];
                start = 6;
            }
            int end = start + payloadlength;
            if (buffer.Length >= end + 2)
                crc16 = (ushort)(buffer[end] | buffer[end + 1] << 8);

            message_info info = MavlinkUtil.GetMessageInfo(MAVLINK_MESSAGE_INFOS, msgid);
            if (info.type == null) return;
            msgtypename = info.name;
            // A short (v2-truncated) payload is zero-filled up to the struct size.
            byte[] payload = new byte[Marshal.SizeOf(info.type)];
            Array.Copy(buffer, start, payload, 0, Math.Max(0, Math.Min(payload.Length, Math.Min(payloadlength, buffer.Length - start))));
            data = MavlinkUtil.ByteArrayToStructure(payload, info.type);
        }
    }

    /// <summary>Builds v2 frames; the parser subclass counts bad CRCs in badCRC. Signing is not supported.</summary>
    public class MavlinkParse
    {
        public int badCRC = 0;
        private byte _sequence;

        public MavlinkParse(bool signing = false) { }

        public byte[] GenerateMAVLinkPacket20(MAVLINK_MSG_ID messageType, object indata, bool sign = false,
            byte sysid = 255, byte compid = 190, int sequence = -1)
        {
            byte[] payload = MavlinkUtil.StructureToByteArray(indata);
            int len = payload.Length;
            while (len > 1 && payload[len - 1] == 0) len--;

            byte[] pkt = new byte[10 + len + 2];
            pkt[0] = 0xFD;
            pkt[1] = (byte)len;
            pkt[2] = 0;
            pkt[3] = 0;
            pkt[4] = sequence == -1 ? _sequence++ : (byte)sequence;
            pkt[5] = sysid;
            pkt[6] = compid;
            uint id = (uint)messageType;
            pkt[7] = (byte)id;
            pkt[8] = (byte)(id >> 8);
            pkt[9] = (byte)(id >> 16);
            Array.Copy(payload, 0, pkt, 10, len);

            ushort crc = MavlinkCRC.crc_calculate(pkt, 10 + len);
            crc = MavlinkCRC.crc_accumulate(MavlinkUtil.GetMessageInfo(MAVLINK_MESSAGE_INFOS, id).crc, crc);
            pkt[10 + len] = (byte)crc;
            pkt[11 + len] = (byte)(crc >> 8);
            return pkt;
        }
    }
}

/// <summary>X.25 / CRC-16-MCRF4XX as MAVLink uses it.</summary>
public static class MavlinkCRC
{
    public static ushort crc_accumulate(byte b, ushort crc)
    {
        byte t = (byte)(b ^ (byte)(crc & 0xff));
        t ^= (byte)(t << 4);
        return (ushort)((crc >> 8) ^ (t << 8) ^ (t << 3) ^ (t >> 4));
    }

    /// <summary>CRC from 0xFFFF over buf[1..len-1]: the start byte buf[0] is skipped.</summary>
    public static ushort crc_calculate(byte[] buf, int len)
    {
        ushort crc = 0xFFFF;
        for (int i = 1; i < len; i++)
            crc = crc_accumulate(buf[i], crc);
        return crc;
    }
}

public static class MavlinkUtil
{
    /// <summary>Unknown ids give an empty info (crc 0, type null).</summary>
    public static MAVLink.message_info GetMessageInfo(MAVLink.message_info[] source, uint msgid)
    {
        foreach (var info in source)
            if (info.msgid == msgid) return info;
        return new MAVLink.message_info();
    }

    public static byte[] StructureToByteArray(object obj)
    {
        int size = Marshal.SizeOf(obj);
        byte[] bytes = new byte[size];
        IntPtr ptr = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(obj, ptr, false);
            Marshal.Copy(ptr, bytes, 0, size);
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
        return bytes;
    }

    public static object ByteArrayToStructure(byte[] bytes, Type type)
    {
        GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        try
        {
            return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
        }
        finally
        {
            handle.Free();
        }
    }
}
