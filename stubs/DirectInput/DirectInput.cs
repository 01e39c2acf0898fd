// Stand-in for SharpDX.DirectInput (Windows' DirectInput API over a joystick device; neither exists here).
//   FENMETEC_JOYSTICK       product name of the one joystick listed (unset or empty: none);
//                           InstanceName is the same name, the Guids are derived from it.
//   FENMETEC_JOYSTICK_STATE text file read on every Poll, one key=value per line:
//                           X, Y, Z, RotationX = 0..65535 and buttons=1,4 (indexes pressed).
//                           Missing file or key: sticks centred (32767), buttons up.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SharpDX.DirectInput
{
    public class DeviceInstance
    {
        public string ProductName { get; set; }
        public string InstanceName { get; set; }
        public Guid ProductGuid { get; set; }
        public Guid InstanceGuid { get; set; }
    }

    public class DirectInput : IDisposable
    {
        public IList<DeviceInstance> GetDevices()
        {
            var list = new List<DeviceInstance>();
            string name = Environment.GetEnvironmentVariable("FENMETEC_JOYSTICK");
            if (!string.IsNullOrEmpty(name))
                list.Add(new DeviceInstance
                {
                    ProductName = name,
                    InstanceName = name,
                    ProductGuid = GuidOf("product:" + name),
                    InstanceGuid = GuidOf("instance:" + name),
                });
            return list;
        }

        public void Dispose() { }

        static Guid GuidOf(string text)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }

    public class JoystickState
    {
        public int X { get; set; } = 32767;
        public int Y { get; set; } = 32767;
        public int Z { get; set; } = 32767;
        public int RotationX { get; set; } = 32767;
        public bool[] Buttons { get; } = new bool[128];
    }

    public class Joystick : IDisposable
    {
        JoystickState _state = new JoystickState();

        // A device is opened by the instance GUID that GetDevices lists, as DirectInput does.
        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            if (!directInput.GetDevices().Any(d => d.InstanceGuid == deviceGuid))
                throw new InvalidOperationException("DIERR_DEVICENOTREG: no device has this instance GUID");
        }

        public void Acquire() { }
        public void Unacquire() { }
        public void Dispose() { }

        public void Poll() => _state = Read(Environment.GetEnvironmentVariable("FENMETEC_JOYSTICK_STATE"));

        public JoystickState GetCurrentState() => _state;

        static JoystickState Read(string path)
        {
            var s = new JoystickState();
            string[] lines;
            try { lines = string.IsNullOrEmpty(path) ? new string[0] : File.ReadAllLines(path); }
            catch (Exception) { return s; }
            foreach (var line in lines)
            {
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string key = line.Substring(0, eq).Trim().ToLowerInvariant(), value = line.Substring(eq + 1).Trim();
                if (key == "buttons")
                {
                    foreach (var part in value.Split(','))
                        if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int b) && b >= 0 && b < s.Buttons.Length)
                            s.Buttons[b] = true;
                    continue;
                }
                if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) continue;
                v = Math.Max(0, Math.Min(65535, v));
                if (key == "x") s.X = v;
                else if (key == "y") s.Y = v;
                else if (key == "z") s.Z = v;
                else if (key == "rotationx") s.RotationX = v;
            }
            return s;
        }
    }
}
