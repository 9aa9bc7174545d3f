using System;
using System.Diagnostics;
using System.IO;
using IESecurityZones;
using Microsoft.Win32;
using Xunit;

namespace Suite.Tests
{
    /// <summary>Runs IESecurityZones.exe with a config of its own, as its user does, and reads the registry it wrote.</summary>
    public class IESecurityZonesTests
    {
        /// <summary>
        /// This path is relative to HKEY_CURRENT_USER, the hive every Entry names.
        /// </summary>
        const string ZoneMap = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\";

        static string NewDomain()
        {
            // Each call makes a new name, so tests and reruns never see each other's keys.
            return "t" + Guid.NewGuid().ToString("N") + ".test";
        }

        static string Entry(string key, string website, string zone, string action)
        {
            return string.Format("<add key=\"{0}\" website=\"{1}\" zone=\"{2}\" action=\"{3}\" hive=\"HKEY_CURRENT_USER\"/>", key, website, zone, action);
        }

        /// <summary>
        /// The program prints only what it fails on, so an empty return means that every entry was
        /// applied.
        /// </summary>
        static string Run(params string[] entries)
        {
            string dir = Path.Combine(Path.GetTempPath(), "iesz-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string exe = Path.Combine(dir, "IESecurityZones.exe");
                // The assembly is copied under the exe name, because .NET reads the config file
                // named after the executable, next to it.
                File.Copy(typeof(ConfigHelper).Assembly.Location, exe);
                File.WriteAllText(exe + ".config", "<configuration><configSections><section name=\"ZoneMapSection\" type=\"IESecurityZones.ConfigHelper, IESecurityZones\"/></configSections>"
                    + "<ZoneMapSection><ZoneMappings>" + string.Concat(entries) + "</ZoneMappings></ZoneMapSection></configuration>");
                // UseShellExecute must be false for standard output to be redirected.
                using (Process p = Process.Start(new ProcessStartInfo(exe) { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    Assert.True(p.WaitForExit(60000));
                    return p.StandardOutput.ReadToEnd();
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        static RegistryKey Open(string list, string path)
        {
            // OpenSubKey returns null when the key is absent, which the Delete test relies on.
            return Registry.CurrentUser.OpenSubKey(ZoneMap + list + "\\" + path);
        }

        static void Clean(string domain)
        {
            // Both lists are cleaned. A list that is missing gives null, and DeleteSubKeyTree with
            // false does not throw for a missing domain.
            foreach (string list in new[] { "Domains", "EscDomains" })
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ZoneMap + list, true))
                    if (key != null) key.DeleteSubKeyTree(domain, false);
        }

        [Fact]
        public void CreateWritesTheZoneUnderDomainsAndEscDomains()
        {
            string domain = NewDomain();
            try
            {
                Assert.Equal("", Run(Entry("1", "https://www." + domain, "URLZONE_TRUSTED", "CREATE")));
                foreach (string list in new[] { "Domains", "EscDomains" })
                    using (RegistryKey key = Open(list, domain + "\\www"))
                        Assert.Equal(2, key.GetValue("https"));
            }
            finally
            {
                Clean(domain);
            }
        }

        [Fact]
        public void DeleteRemovesTheDomainFromDomainsAndEscDomains()
        {
            string domain = NewDomain();
            try
            {
                // The DELETE names another scheme and zone than the CREATEs, yet the whole domain
                // key, the * entry with it, goes from both lists.
                Assert.Equal("", Run(Entry("1", "http://" + domain, "URLZONE_INTRANET", "CREATE"),
                    Entry("2", "http://*." + domain, "URLZONE_INTRANET", "CREATE"),
                    Entry("3", "https://" + domain, "URLZONE_TRUSTED", "DELETE")));
                Assert.Null(Open("Domains", domain));
                Assert.Null(Open("EscDomains", domain));
            }
            finally
            {
                Clean(domain);
            }
        }

        [Fact]
        public void InvalidEntriesAndFailedEntriesAreReported()
        {
            string written = NewDomain(), absent = NewDomain();
            try
            {
                // Entry 2 deletes a domain that was never written, so it fails. Entry 3 has a zone
                // and an action the program does not know.
                string output = Run(Entry("1", "https://" + written, "URLZONE_TRUSTED", "CREATE"),
                    Entry("2", "https://" + absent, "URLZONE_TRUSTED", "DELETE"),
                    Entry("3", "https://" + absent, "URLZONE_BAD", "MOVE"));
                Assert.Contains("Error processing website=\"https://" + absent + "\" zone=\"URLZONE_TRUSTED\" action=\"DELETE\" hive=\"HKEY_CURRENT_USER\"", output);
                Assert.Contains("Invalid configuration info: URLZONE_BAD, MOVE" + Environment.NewLine, output);
            }
            finally
            {
                // Only written is cleaned, because absent is never created.
                Clean(written);
            }
        }
    }
}
