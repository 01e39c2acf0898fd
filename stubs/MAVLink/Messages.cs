// Stand-in for the C# MAVLink library's generated message definitions: the six messages the program uses, wire order.
using System;
using System.Runtime.InteropServices;

public partial class MAVLink
{
    public const byte MAVLINK_IFLAG_SIGNED = 0x01;

    public enum MAVLINK_MSG_ID : uint
    {
        HEARTBEAT = 0,
        PARAM_REQUEST_READ = 20,
        PARAM_VALUE = 22,
        MISSION_ITEM = 39,
        RC_CHANNELS_OVERRIDE = 70,
        COMMAND_LONG = 76,
    }

    public enum MAV_CMD : ushort
    {
        WAYPOINT = 16,
        DO_SET_SERVO = 183,
    }

    public struct message_info
    {
        public uint msgid;
        public string name;
        public byte crc;
        public uint minlength;
        public uint length;
        public Type type;

        public message_info(uint msgid, string name, byte crc, uint minlength, uint length, Type type)
        {
            this.msgid = msgid;
            this.name = name;
            this.crc = crc;
            this.minlength = minlength;
            this.length = length;
            this.type = type;
        }

        public override string ToString() => name;
    }

    /// <summary>
    /// Any id outside these six parses with data null and msgtypename UNKNOWN, and a packet built
    /// for it gets CRC extra 0, where the full library knows every message of its dialects.
    /// </summary>
    public static message_info[] MAVLINK_MESSAGE_INFOS = new message_info[]
    {
        new message_info(0, "HEARTBEAT", 50, 9, 9, typeof(mavlink_heartbeat_t)),
        new message_info(20, "PARAM_REQUEST_READ", 214, 20, 20, typeof(mavlink_param_request_read_t)),
        new message_info(22, "PARAM_VALUE", 220, 25, 25, typeof(mavlink_param_value_t)),
        new message_info(39, "MISSION_ITEM", 254, 37, 38, typeof(mavlink_mission_item_t)),
        new message_info(70, "RC_CHANNELS_OVERRIDE", 124, 18, 38, typeof(mavlink_rc_channels_override_t)),
        new message_info(76, "COMMAND_LONG", 152, 33, 33, typeof(mavlink_command_long_t)),
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 9)]
    public struct mavlink_heartbeat_t
    {
        public uint custom_mode;
        public byte type;
        public byte autopilot;
        public byte base_mode;
        public byte system_status;
        public byte mavlink_version;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 20)]
    public struct mavlink_param_request_read_t
    {
        public mavlink_param_request_read_t(short param_index, byte target_system, byte target_component, byte[] param_id)
        {
            this.param_index = param_index;
            this.target_system = target_system;
            this.target_component = target_component;
            this.param_id = param_id;
        }

        public short param_index;
        public byte target_system;
        public byte target_component;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] param_id;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 25)]
    public struct mavlink_param_value_t
    {
        public float param_value;
        public ushort param_count;
        public ushort param_index;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] param_id;
        public byte param_type;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 38)]
    public struct mavlink_mission_item_t
    {
        public float param1;
        public float param2;
        public float param3;
        public float param4;
        public float x;
        public float y;
        public float z;
        public ushort seq;
        public ushort command;
        public byte target_system;
        public byte target_component;
        public byte frame;
        public byte current;
        public byte autocontinue;
        public byte mission_type;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 38)]
    public struct mavlink_rc_channels_override_t
    {
        public ushort chan1_raw;
        public ushort chan2_raw;
        public ushort chan3_raw;
        public ushort chan4_raw;
        public ushort chan5_raw;
        public ushort chan6_raw;
        public ushort chan7_raw;
        public ushort chan8_raw;
        public byte target_system;
        public byte target_component;
        public ushort chan9_raw;
        public ushort chan10_raw;
        public ushort chan11_raw;
        public ushort chan12_raw;
        public ushort chan13_raw;
        public ushort chan14_raw;
        public ushort chan15_raw;
        public ushort chan16_raw;
        public ushort chan17_raw;
        public ushort chan18_raw;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 33)]
    public struct mavlink_command_long_t
    {
        public float param1;
        public float param2;
        public float param3;
        public float param4;
        public float param5;
        public float param6;
        public float param7;
        public ushort command;
        public byte target_system;
        public byte target_component;
        public byte confirmation;
    }
}
