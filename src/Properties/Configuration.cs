/*
 * Declares two user-scoped settings classes built on ApplicationSettingsBase. Each exposes one
 * static, synchronized Default instance. Each property reads or writes the base indexer under its
 * own name and casts the stored object back to int, bool or string. A value that has never been
 * saved comes from the string in its DefaultSettingValue attribute, converted to the property's
 * type. Setters change only the in-memory value; it persists only when Save is called, as
 * CVConsole does after changing console_baud.
 */
using System.CodeDom.Compiler;
using System.Configuration;

namespace FenmeTec.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.12.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so its members can be used from several threads. The
        /// static initializer builds it once, when the type is first used.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                // Every caller gets this same instance, so a value set in one place is seen
                // everywhere in the process.
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("850")]
        public int window_width {
            get {
                // Returns 850 until another value is saved. The indexer yields object, so the cast
                // is an unboxing that throws InvalidCastException if something other than an int
                // is stored under this name.
                return ((int)(this["window_width"]));
            }
            set {
                this["window_width"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public int window_height {
            get {
                // Defaults to 450 and, like window_width, accepts any int because this class
                // applies no range check.
                return ((int)(this["window_height"]));
            }
            set {
                this["window_height"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("350")]
        public int split1_width {
            get {
                // Defaults to 350, and split2_width below defaults to 245. Neither is bounded or
                // related to the other by this class.
                return ((int)(this["split1_width"]));
            }
            set {
                this["split1_width"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("245")]
        public int split2_width {
            get {
                return ((int)(this["split2_width"]));
            }
            set {
                this["split2_width"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        public int window_top {
            get {
                // window_top and window_left both default to 80, and any int is accepted,
                // including negative values.
                return ((int)(this["window_top"]));
            }
            set {
                this["window_top"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        public int window_left {
            get {
                return ((int)(this["window_left"]));
            }
            set {
                this["window_left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("~/ardupilot")]
        public string gswslpath {
            get {
                // Defaults to a literal path that begins with a tilde. This class stores the text
                // as is and does not expand it.
                return ((string)(this["gswslpath"]));
            }
            set {
                this["gswslpath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool window_main_topmost {
            get {
                // The attribute text False is converted to the bool false on a first run.
                return ((bool)(this["window_main_topmost"]));
            }
            set {
                this["window_main_topmost"] = value;
            }
        }
        
      
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool window_sitl_topmost {
            get {
                // Stored separately from window_main_topmost, and both default to false.
                return ((bool)(this["window_sitl_topmost"]));
            }
            set {
                this["window_sitl_topmost"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int grid1 {
            get {
                // grid1 to grid4 default to 30, 60, 190 and 75. They are plain ints with no range
                // check here.
                return ((int)(this["grid1"]));
            }
            set {
                this["grid1"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int grid2 {
            get {
                return ((int)(this["grid2"]));
            }
            set {
                this["grid2"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("190")]
        public int grid3 {
            get {
                return ((int)(this["grid3"]));
            }
            set {
                this["grid3"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("75")]
        public int grid4 {
            get {
                return ((int)(this["grid4"]));
            }
            set {
                this["grid4"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool bridgeIsMavlink {
            get {
                // Among the bool settings in this class, this is the only one that defaults to
                // true.
                return ((bool)(this["bridgeIsMavlink"]));
            }
            set {
                this["bridgeIsMavlink"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("57600")]
        public int console_baud {
            get {
                // Read and written by the console's baud selector, which saves only when the
                // chosen rate differs from this value. Defaults to 57600.
                return ((int)(this["console_baud"]));
            }
            set {
                this["console_baud"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("57600")]
        public int bridge_baud {
            get {
                // Separate from console_baud, although both default to 57600; changing one does
                // not change the other.
                return ((int)(this["bridge_baud"]));
            }
            set {
                this["bridge_baud"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5.1.2")]
        public string last_version {
            get {
                // Stored as a plain string; nothing in this class parses or compares it.
                return ((string)(this["last_version"]));
            }
            set {
                this["last_version"] = value;
            }
        }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.7.0.0")]
    internal sealed partial class ListMavlinkMessage : global::System.Configuration.ApplicationSettingsBase {

        /// <summary>
        /// A second settings class with its own synchronized instance. Its values are saved only by
        /// calling Save on this instance, independently of Settings.Default.
        /// </summary>
        private static ListMavlinkMessage defaultInstance = ((ListMavlinkMessage)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ListMavlinkMessage())));

        public static ListMavlinkMessage Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int direction {
            get {
                // direction and selectedCom both default to 0 and are plain ints with no range
                // check.
                return ((int)(this["direction"]));
            }
            set {
                this["direction"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int selectedCom {
            get {
                return ((int)(this["selectedCom"]));
            }
            set {
                this["selectedCom"] = value;
            }
        }
    }
}
