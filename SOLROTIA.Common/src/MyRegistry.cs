using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace SOLROTIA.Common
{
    public static class MyRegistry
    {
        /// <summary>The value under root\software\registryWy, null when the key or value is missing.</summary>
        public static string GetRegKey(RegistryKey root, string software, string registryWy, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(software + @"\" + registryWy))
            {
                return key == null ? null : Convert.ToString(key.GetValue(valueName));
            }
        }

        /// <summary>
        /// The values in the order of valueNames (empty for a missing value), or an empty list when
        /// the key is missing.
        /// </summary>
        public static List<string> GetRegKeys(RegistryKey root, string software, string registryWy, List<string> valueNames)
        {
            List<string> values = new List<string>();
            using (RegistryKey key = root.OpenSubKey(software + @"\" + registryWy))
            {
                if (key != null)
                {
                    foreach (string valueName in valueNames)
                    {
                        values.Add(Convert.ToString(key.GetValue(valueName, string.Empty)));
                    }
                }
            }
            return values;
        }
    }
}
