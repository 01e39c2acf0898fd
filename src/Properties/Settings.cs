using System.Configuration;

namespace FenmeTec.Properties
{
    // Mono's settings provider saves every setting that was not read in this run as an empty value,
    // which the next run reads back instead of the default. Setting each to its own value first saves it.
    internal sealed partial class Settings
    {
        public override void Save()
        {
            foreach (SettingsProperty p in Properties) { this[p.Name] = this[p.Name]; }
            base.Save();
        }
    }

    internal sealed partial class ListMavlinkMessage
    {
        public override void Save()
        {
            foreach (SettingsProperty p in Properties) { this[p.Name] = this[p.Name]; }
            base.Save();
        }
    }
}
