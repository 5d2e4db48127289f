using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace NCheckTray.Properties
{


    [GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        public static Settings Default
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StartServiceOnNextRun
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return ((bool)(this["StartServiceOnNextRun"]));
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                this["StartServiceOnNextRun"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RunAtStartUp
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return ((bool)(this["RunAtStartUp"]));
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                this["RunAtStartUp"] = value;
            }
        }
    }
}
