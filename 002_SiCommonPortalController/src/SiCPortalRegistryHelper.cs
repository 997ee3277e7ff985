using Microsoft.Win32;

namespace SiCommonPortalController
{
    public static class SiCPortalRegistryHelper
    {
        public enum SiERegistryScope { System }

        /// <summary>
        /// The settings key, with "/" between its parts and a trailing "/".
        /// </summary>
        public static string basePath;

        /// <summary>
        /// Reads valueName under basePath + subKey, in LocalMachine for System scope. Returns null
        /// when the key or the value is absent.
        /// </summary>
        public static string GetConfigString(SiERegistryScope scope, string subKey, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey((basePath + subKey).Replace('/', '\\')))
            {
                return key?.GetValue(valueName) as string;
            }
        }
    }
}
