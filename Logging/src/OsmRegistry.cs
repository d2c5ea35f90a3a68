using System;

namespace OsmRegistry
{
    /// <summary>
    /// The program's settings sections, under HKEY_CURRENT_USER\Software\DordeRix.
    /// </summary>
    public enum RegistrySection
    {
        DORDERIX,
        CurrentUser,
        HKEY_CURRENT_USER,
        LocalMachine,
        LOCAL_MACHINE,
        PHONE_LINK,
        PhoneBookMaintenance,
        AnAppPersProfileIF,
        OSM_COMMUNICATION,
        OUTLOOK
    }

    /// <summary>
    /// Reads and writes the program's settings through Microsoft.Win32.Registry.
    /// </summary>
    public static class Registry
    {
        private const string ROOT = "Software\\DordeRix";

        private static Microsoft.Win32.RegistryKey OpenSection(RegistrySection section, bool write)
        {
            // The program's own settings (Culture, LoggingDirectory …) are one key, whichever name
            // a part uses for it; the other sections are keys below it.
            string path = ROOT;
            switch (section)
            {
                case RegistrySection.DORDERIX:
                case RegistrySection.CurrentUser:
                case RegistrySection.HKEY_CURRENT_USER:
                case RegistrySection.LocalMachine:
                case RegistrySection.LOCAL_MACHINE:
                case RegistrySection.PHONE_LINK:
                    break;
                default:
                    path = ROOT + "\\" + section.ToString();
                    break;
            }
            Microsoft.Win32.RegistryKey hive = Microsoft.Win32.Registry.CurrentUser;
            return write ? hive.CreateSubKey(path) : hive.OpenSubKey(path);
        }

        /// <summary>
        /// The value, or null where the section or the value is missing.
        /// </summary>
        public static object getValue(string name, RegistrySection section)
        {
            using (Microsoft.Win32.RegistryKey key = OpenSection(section, false))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        public static void setValue(string name, object value, RegistrySection section)
        {
            using (Microsoft.Win32.RegistryKey key = OpenSection(section, true))
            {
                key.SetValue(name, value);
            }
        }

        public static void setDwordValue(string name, object value, RegistrySection section)
        {
            using (Microsoft.Win32.RegistryKey key = OpenSection(section, true))
            {
                key.SetValue(name, Convert.ToInt32(value), Microsoft.Win32.RegistryValueKind.DWord);
            }
        }
    }
}
