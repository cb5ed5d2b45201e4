using System.ComponentModel;
using System.Configuration;

namespace bralaVo.Properties
{
    /// <summary>
    /// The gateway's user settings; defaults in the DefaultSettingValue attributes (Mono never saves
    /// over a value kept in app.config). The Setup grids show this object, so
    /// each setting's DisplayName is the label that the grids' handlers compare.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono writes a setting still at its default as an empty value, which reads back as "":
        /// setting each one first makes every value be written in full.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];

            base.Save();
        }

        [UserScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />"),
            DisplayName("Device List")]
        public System.Collections.Specialized.StringCollection DeviceList
        {
            get { return (System.Collections.Specialized.StringCollection)this["DeviceList"]; }
            set { this["DeviceList"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("127.0.0.1:9100"), DisplayName("TCP/IP Server URL")]
        public string TCPIP_Server_URL
        {
            get { return (string)this["TCPIP_Server_URL"]; }
            set { this["TCPIP_Server_URL"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1000"), DisplayName("Check Frequency (ms)")]
        public int defaultFrequency
        {
            get { return (int)this["defaultFrequency"]; }
            set { this["defaultFrequency"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1000"), DisplayName("Screen Update Frequency (ms)")]
        public int screenFrequency
        {
            get { return (int)this["screenFrequency"]; }
            set { this["screenFrequency"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1"), DisplayName("Screen Size")]
        public int screenSize
        {
            get { return (int)this["screenSize"]; }
            set { this["screenSize"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("240"), DisplayName("Screen Width")]
        public int screenWidth
        {
            get { return (int)this["screenWidth"]; }
            set { this["screenWidth"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("400"), DisplayName("Screen Height")]
        public int screenHeight
        {
            get { return (int)this["screenHeight"]; }
            set { this["screenHeight"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False"), DisplayName("Show Properties")]
        public bool showPropertiesScreen
        {
            get { return (bool)this["showPropertiesScreen"]; }
            set { this["showPropertiesScreen"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False"), DisplayName("Show Properties on Start")]
        public bool showProperties
        {
            get { return (bool)this["showProperties"]; }
            set { this["showProperties"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False"), DisplayName("Show Device Screen")]
        public bool visibleScreen
        {
            get { return (bool)this["visibleScreen"]; }
            set { this["visibleScreen"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Gateway"), DisplayName("Machine Name")]
        public string machineName
        {
            get { return (string)this["machineName"]; }
            set { this["machineName"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue(""), DisplayName("Translator Definition")]
        public string translationDefinition
        {
            get { return (string)this["translationDefinition"]; }
            set { this["translationDefinition"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue(""), DisplayName("Translation Folder")]
        public string translationForlder
        {
            get { return (string)this["translationForlder"]; }
            set { this["translationForlder"] = value; }
        }
    }
}
