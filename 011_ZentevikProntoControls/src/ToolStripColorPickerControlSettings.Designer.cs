namespace Zentevik.Pronto.Controls {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class ToolStripColorPickerControlSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ToolStripColorPickerControlSettings defaultInstance = ((ToolStripColorPickerControlSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ToolStripColorPickerControlSettings())));
        
        public static ToolStripColorPickerControlSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor1 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor1"]));
            }
            set {
                this["CustomColor1"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor2 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor2"]));
            }
            set {
                this["CustomColor2"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor3 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor3"]));
            }
            set {
                this["CustomColor3"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor4 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor4"]));
            }
            set {
                this["CustomColor4"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor5 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor5"]));
            }
            set {
                this["CustomColor5"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor6 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor6"]));
            }
            set {
                this["CustomColor6"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor7 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor7"]));
            }
            set {
                this["CustomColor7"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor8 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor8"]));
            }
            set {
                this["CustomColor8"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor9 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor9"]));
            }
            set {
                this["CustomColor9"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor10 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor10"]));
            }
            set {
                this["CustomColor10"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor11 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor11"]));
            }
            set {
                this["CustomColor11"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor12 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor12"]));
            }
            set {
                this["CustomColor12"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor13 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor13"]));
            }
            set {
                this["CustomColor13"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor14 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor14"]));
            }
            set {
                this["CustomColor14"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor15 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor15"]));
            }
            set {
                this["CustomColor15"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color CustomColor16 {
            get {
                return ((global::System.Drawing.Color)(this["CustomColor16"]));
            }
            set {
                this["CustomColor16"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeSettings {
            get {
                return ((bool)(this["UpgradeSettings"]));
            }
            set {
                this["UpgradeSettings"] = value;
            }
        }
    }
}
