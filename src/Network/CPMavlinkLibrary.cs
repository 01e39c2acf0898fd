/*
 * Base-class helpers for MAVLink mission work, chiefly a method that writes a fixed four-point
 * waypoint list straight to a stream.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using static MAVLink;

namespace FenmeTec.Network
{
    //http://ardupilot.org/dev/docs/mavlink-get-set-home-and-origin.html


    public class CPMavlinkLibrary
    {
        /// <summary>
        /// One waypoint's latitude, longitude and altitude as floats, in that order.
        /// </summary>
        public struct s_locations
        {
            public float lat, lon, alt;

            public s_locations(float lat, float lon, float alt)
            {
                this.lat = lat;
                this.lon = lon;
                this.alt = alt;
            }
        }
        public void TestMission1()
        {

        }
        /// <summary>
        /// Writes four MISSION_ITEM packets, seq 0 to 3, directly to the given stream on the
        /// caller's thread, bypassing the write queue and loop of CPMavlinkBase. Each is a MAVLink
        /// 2 packet from system 255, component 255 to system 1, component 1.
        /// </summary>
        public void SendMissionWaypoint1(Stream stream)
        {
            byte sysid = 1;
            byte compid = 1;
            byte mysysid = 255;
            byte mycompid = 255;
            //37.519928, 126.61007
            s_locations[] _locations = new s_locations[] {
                new s_locations(37.519913f, 126.609580f, 10),
                new s_locations(37.519500f, 126.609540f, 20),
                new s_locations(37.519500f, 126.610054f, 30),
                new s_locations(37.519928f, 126.610070f, 40)
            };
            for (int n = 0; n < 4; n++)
            {

                // Only the first item is marked current, and autocontinue is set on every item;
                // altitudes step from 10 to 40.
                mavlink_mission_item_t p = new mavlink_mission_item_t()
                {
                    target_system = sysid,
                    target_component = compid,
                    command = (ushort)MAV_CMD.WAYPOINT,
                    seq = (ushort)n,
                    current = (byte)(n == 0 ? 1 : 0),
                    autocontinue = 1,
                    frame = 6,
                    param1 = 0,
                    param2 = 0,
                    param3 = 0,
                    param4 = 0,
                    x = _locations[n].lat,
                    y = _locations[n].lon,
                    z = _locations[n].alt
                };
                MavlinkUtil.StructureToByteArray(p);
                MavlinkParse parser = new MavlinkParse();
                byte[] sendData = parser.GenerateMAVLinkPacket20(MAVLink.MAVLINK_MSG_ID.MISSION_ITEM, p,
                    false,
                    mysysid,
                    mycompid
                    );
                stream.Write(sendData, 0, sendData.Length);
                // Each packet is flushed before the next is built.
                stream.Flush();
            }
        }
        protected void generatePacket()
        {
        }

    }
}
