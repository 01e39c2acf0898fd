// Stand-in for System.Management (WMI: Windows' device manager as queries and events see it).
// This machine has no WMI and Mono's System.Management throws NotImplementedException, so:
//   Win32_Processor                         -> one object per CPU package, NumberOfCores from /proc/cpuinfo
//   Win32_PnPEntity + Ports ClassGuid       -> the serial devices listed in the file named by FENMETEC_WMI_PORTS
//                                              (lines "caption<TAB>pnp id<TAB>manufacturer<TAB>port path"; # comments),
//                                              each port path written as PortName under
//                                              HKLM\System\CurrentControlSet\Enum\<pnp id>\Device Parameters
//   any other query                         -> empty
//   Win32_DeviceChangeEvent watcher         -> EventArrived whenever that file changes (polled every 500 ms)
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.Management
{
    public class PropertyData
    {
        internal PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public class ManagementObject
    {
        readonly List<PropertyData> _props = new List<PropertyData>();

        internal ManagementObject Add(string name, object value) { _props.Add(new PropertyData(name, value)); return this; }

        public object this[string propertyName] => GetPropertyValue(propertyName);

        /// <summary>
        /// A property that was never set gives null here, while System.Management throws
        /// ManagementException for a name the object lacks.
        /// </summary>
        public object GetPropertyValue(string propertyName) =>
            _props.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase))?.Value;

        public IEnumerable<PropertyData> Properties => _props;
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
    {
        readonly List<ManagementObject> _items;
        internal ManagementObjectCollection(List<ManagementObject> items) { _items = items; }
        public int Count => _items.Count;
        public IEnumerator<ManagementObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        internal const string PortsClassGuid = "{4D36E978-E325-11CE-BFC1-08002BE10318}";
        internal const string PortsFileVariable = "FENMETEC_WMI_PORTS";
        readonly string _query;

        public ManagementObjectSearcher(string queryString) { _query = queryString ?? ""; }

        public ManagementObjectCollection Get()
        {
            var items = new List<ManagementObject>();
            // Only words in the query count here, so its WHERE clause and select list are ignored,
            // where WMI would evaluate them.
            if (Names("Win32_Processor"))
                items.AddRange(Processors());
            else if (Names("Win32_PnPEntity") && Names(PortsClassGuid))
                items.AddRange(Ports());
            return new ManagementObjectCollection(items);
        }

        public void Dispose() { }

        bool Names(string word) => _query.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;

        static IEnumerable<ManagementObject> Processors()
        {
            // "cpu cores" per distinct "physical id" in /proc/cpuinfo.
            var cores = new Dictionary<string, int>();
            try
            {
                string id = "0";
                foreach (var line in File.ReadAllLines("/proc/cpuinfo"))
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    string key = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                    if (key == "physical id") id = value;
                    else if (key == "cpu cores" && int.TryParse(value, out int n)) cores[id] = n;
                }
            }
            catch (Exception) { }
            if (cores.Count == 0) cores["0"] = Environment.ProcessorCount;
            return cores.OrderBy(c => c.Key).Select(c => new ManagementObject().Add("NumberOfCores", (uint)c.Value));
        }

        static IEnumerable<ManagementObject> Ports()
        {
            var list = new List<ManagementObject>();
            string path = Environment.GetEnvironmentVariable(PortsFileVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return list;
            string[] lines;
            try { lines = File.ReadAllLines(path); } catch (IOException) { return list; }
            foreach (var raw in lines)
            {
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                string[] f = raw.Split('\t');
                string caption = f[0].Trim();
                string id = f.Length > 1 ? f[1].Trim() : "";
                string manufacturer = f.Length > 2 ? f[2].Trim() : "";
                string port = f.Length > 3 ? f[3].Trim() : "";
                list.Add(new ManagementObject()
                    .Add("Caption", caption).Add("Name", caption).Add("Description", caption)
                    .Add("PNPDeviceID", id).Add("Manufacturer", manufacturer)
                    .Add("ClassGuid", PortsClassGuid));
                if (id.Length > 0)
                {
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(
                            $@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Enum\{id}\Device Parameters", "PortName", port);
                    }
                    catch (Exception) { }
                }
            }
            return list;
        }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName) { QueryString = queryOrEventClassName ?? ""; }
        public string QueryString { get; }
    }

    /// <summary>
    /// This has no NewEvent, unlike System.Management, whose arguments carry the event object.
    /// </summary>
    public class EventArrivedEventArgs : EventArgs { }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher : IDisposable
    {
        readonly WqlEventQuery _query;
        Timer _timer;
        string _last;
        int _busy;

        public ManagementEventWatcher(WqlEventQuery query) { _query = query; }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            if (_timer != null) return;
            // Any other event query starts nothing and never raises EventArrived, where WMI would
            // deliver that class's events.
            if (_query == null || _query.QueryString.IndexOf("Win32_DeviceChangeEvent", StringComparison.OrdinalIgnoreCase) < 0) return;
            _last = Snapshot();
            _timer = new Timer(Tick, null, 500, 500);
        }

        public void Stop()
        {
            var t = _timer;
            _timer = null;
            t?.Dispose();
        }

        public void Dispose() => Stop();

        void Tick(object state)
        {
            if (Interlocked.Exchange(ref _busy, 1) == 1) return;
            try
            {
                string now = Snapshot();
                if (now == _last || _timer == null) return;
                _last = now;
                EventArrived?.Invoke(this, new EventArrivedEventArgs());
            }
            catch (Exception) { }
            finally { _busy = 0; }
        }

        // mtime, size and contents of the ports file ("" when absent).
        static string Snapshot()
        {
            string path = Environment.GetEnvironmentVariable(ManagementObjectSearcher.PortsFileVariable);
            if (string.IsNullOrEmpty(path)) return "";
            try
            {
                var fi = new FileInfo(path);
                if (!fi.Exists) return "";
                return fi.LastWriteTimeUtc.Ticks + "|" + fi.Length + "|" + File.ReadAllText(path);
            }
            catch (IOException) { return "?"; }
            catch (UnauthorizedAccessException) { return "?"; }
        }
    }
}
