/*
 * Reads one DirectInput joystick and turns its axes and buttons into ushort channel values for a
 * caller that polls GetChannels. The static GetDevices scans attached devices, keeps those whose
 * product name is in devStrings, and caches them in the static _lastDevices list. StartWithName
 * searches that list, so GetDevices must run first or StartWithName returns false. StartHid
 * releases any earlier device and acquires the new one. update then polls it into _state, which
 * the stick and switch accessors read, and Release nulls both handles so IsDevice and update treat
 * the driver as stopped.
 */
using System.Windows.Forms;
using SharpDX.DirectInput;
using static FenmeTec.CP.CP_Math;

namespace FenmeTec
{
    public class HIDDriverCGPT
    {
        JoystickState _state;
        Joystick? _joystick;
        DirectInput? _directInput;
        int _debugcounter;

        public void Release()
        {
            // The handles are copied to locals and the fields nulled first, so IsDevice and update
            // see the driver as stopped even if a disposal below throws. Each call has its own
            // catch, so a throwing Unacquire still lets Dispose run.
            Joystick? joy = _joystick;
            DirectInput? di = _directInput;
            _joystick = null;
            _directInput = null;
            if (joy != null)
            {
                try { joy.Unacquire(); } catch { }
                try { joy.Dispose(); } catch { }
            }
            if (di != null) { try { di.Dispose(); } catch { } }
        }
        ~HIDDriverCGPT()
        {
            try { Release(); }
            catch { }
        }
        Guid GetT18lite()
        {
            //T18lite.GUID = {745a17a0-74d3-11d0-b6fe-00a0c90f57da}
            Guid.TryParse("{745a17a0-74d3-11d0-b6fe-00a0c90f57da}", out Guid packet);
            return packet;
        }
        public static List<SharpDX.DirectInput.DeviceInstance> GetDevices()
        {
            using DirectInput dt = new DirectInput();
            List<DeviceInstance> tmp = new List<DeviceInstance>();
            // Devices are matched on ProductName, while StartWithName later looks them up by
            // InstanceName. The cached list is replaced on every call, even when the result is
            // empty, and the list is static, so all instances share it.
            foreach (DeviceInstance device in dt.GetDevices()) {
                if(devStrings.Contains(device.ProductName))
                    tmp.Add(device);
            }
            _lastDevices = tmp;
            return tmp;
        }

        public bool StartWithName(string name)
        {
            DeviceInstance? hd = _lastDevices.FirstOrDefault(x => x.InstanceName == name);
            if (hd != null)
            {
                StartHid(hd);
                return true;
            }
            return false;
        }
        public void StartHid(DeviceInstance device)
        {
            // Releases the previous joystick and DirectInput first. Acquire has no catch here, so
            // its exception reaches the caller with the new handles already stored in the fields.
            Release();
            _directInput = new DirectInput();
            _joystick = new Joystick(_directInput, device.InstanceGuid);
            _joystick.Acquire();
        }
        public bool IsDevice {
            get {
                if (_joystick != null) { return true; }
                return false;
            }
        }
        static string[] devStrings = { "BETAFPV LR3PRO Joystick" };
        static List<DeviceInstance> _lastDevices = new List<DeviceInstance>();

        public void update()
        {
            Joystick? joy = _joystick;
            if (joy == null) { return; }

            joy.Poll();

            // JoystickState is a reference type, so _state stays null until the first successful
            // update, and every accessor below returns 0 until then.
            _state = joy.GetCurrentState();
        }

        private ushort getStick(int value)
        {
            return (ushort)smap(value, 0, 65535, 1000, 2000);
        }
        public ushort Ail
        {
            get
            {
                if (_state == null) { return 0; }
                return getStick(_state.X);
            }
        }
        public ushort Ele
        {
            get
            {
                if (_state == null) { return 0; }
                return getStick(_state.Y);
            }
        }
        public ushort Thr
        {
            get
            {
                if (_state == null) { return 0; }
                return getStick(_state.Z);
            }
        }
        public ushort Rud
        {
            get
            {
                if (_state == null) { return 0; }
                return getStick(_state.RotationX);
            }
        }
        public ushort GetSW(int ch)
        {
            if (_state == null) { return 0; }
            // A pressed button gives 2000 and a released one 1000; ch indexes Buttons directly, so
            // a value outside the array throws.
            return (ushort)(_state.Buttons[ch] == true ? 2000 : 1000);
        }
        /// <summary>
        /// Polls, then builds 19 channels: four sticks, a fifth that repeats the X axis, then
        /// buttons 1 to 14. Button 0 is never sent. With no state yet every channel is 0.
        /// </summary>
        public ushort[] GetChannels()
        {
            update();

            return new ushort[]
                 {Ail,Ele,Thr,Rud,Ail,
                    GetSW(1),GetSW(2),GetSW(3),GetSW(4),GetSW(5),GetSW(6),GetSW(7),GetSW(8),GetSW(9),GetSW(10),GetSW(11),GetSW(12),GetSW(13),GetSW(14)};
        }

    }
}
