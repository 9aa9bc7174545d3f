/*
 * Reads a "ZoneMapSection" configuration section of website, zone, action and hive entries, and
 * for each valid entry writes or deletes that site's zone number under the ZoneMap Domains and
 * EscDomains registry keys. Main turns each element's strings into a zone number, an action code
 * and a hive flag, and collects any unrecognised value in a StringBuilder. Only an entry with
 * nothing collected is split by ParseURL and handed to SetZoneMapping or ClearZoneMapping. Both
 * registry methods open the ZoneMap root through RegistryWOW64._openSubKey in the 64-bit view.
 * Each returns an exception message, or an empty string on success, which Main prints.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Security.Principal;

namespace IESecurityZones
{
    /// <summary>
    /// COM interface bound by its IID. Every method is PreserveSig, so a failing HRESULT comes back
    /// as the int result instead of being raised as an exception.
    /// </summary>
    [ComImport,
    Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInternetSecurityManager
    {
        //Interface for the internet security manager
        //http://msdn.microsoft.com/en-us/library/ms537182(VS.85).aspx

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int SetSecuritySite(
        //[in]  pointer to an IInternetSecurityMgrSite interface.
        [In] IntPtr pSite);

        /// <summary>
        /// With PreserveSig, the returned int is the HRESULT and must be checked by the caller.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetSecuritySite(
        [Out]  IntPtr pSite);

        /// <summary>
        /// Allows to map Urls to Zones
        /// </summary>
        /// <param name="pwszUrl">The Url.</param>
        /// <param name="pdwZone">The zone.</param>
        /// <param name="dwFlags">The flags.</param>
        /// <returns>Zero if successfull</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int MapUrlToZone(
            [In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
            out UInt32 pdwZone,
            UInt32 dwFlags);
        /// <summary>
        /// Gets the security id
        /// </summary>
        /// <param name="pwszUrl">The Url.</param>
        /// <param name="pbSecurityId">The pb security id.</param>
        /// <param name="pcbSecurityId">The PCB security id.</param>
        /// <param name="dwReserved">The dw reserved.</param>
        /// <returns>Zero if successfull</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetSecurityId(
            [MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
            [MarshalAs(UnmanagedType.LPArray)] byte[] pbSecurityId,
            ref UInt32 pcbSecurityId,
            UInt32 dwReserved);

        /// <summary>
        /// Processes the URL action.
        /// </summary>
        /// <param name="pwszUrl">The pwsz URL.</param>
        /// <param name="dwAction">The dw action.</param>
        /// <param name="pPolicy">The p policy.</param>
        /// <param name="cbPolicy">The cb policy.</param>
        /// <param name="pContext">The p context.</param>
        /// <param name="cbContext">The cb context.</param>
        /// <param name="dwFlags">The dw flags.</param>
        /// <param name="dwReserved">The dw reserved.</param>
        /// <returns>Zero if successfull</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int ProcessUrlAction(
            [In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
            UInt32 dwAction,
            out byte pPolicy,
            UInt32 cbPolicy,
            byte pContext,
            UInt32 cbContext,
            UInt32 dwFlags,
            UInt32 dwReserved);

        /// <summary>
        /// Policy and context are passed by reference as single bytes, not as buffers.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryCustomPolicy(
            [In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
            ref Guid guidKey,
            ref byte ppPolicy,
            ref UInt32 pcbPolicy,
            ref byte pContext,
            UInt32 cbContext,
            UInt32 dwReserved);

        /// <summary>
        /// Allows to set a Url to a zome mapping
        /// </summary>
        /// <param name="dwZone">The dw zone.</param>
        /// <param name="lpszPattern">The LPSZ pattern.</param>
        /// <param name="dwFlags">The dw flags.</param>
        /// <returns>Zero if successfull</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int SetZoneMapping(
            uint dwZone, 
            [In, MarshalAs(UnmanagedType.LPWStr)] string lpszPattern, 
            uint dwFlags);

        /// <summary>
        /// The mappings for a zone come back as a COM string enumerator.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetZoneMappings(
            uint dwZone,
            out IEnumString ppenumString,
            uint dwFlags);
    }


    /// <summary>
    /// Configuration section type; Main casts the section named "ZoneMapSection" to this type, so a
    /// section registered under that name with another type fails the cast.
    /// </summary>
    public class ConfigHelper : ConfigurationSection
    {
        /// <summary>
        /// The entries live in a child element named ZoneMappings, and each child element is a
        /// ZoneMapElement.
        /// </summary>
        [ConfigurationProperty("ZoneMappings")]
        public ZoneMapKeyCollection HashKeys
        {
            get
            {
                ZoneMapKeyCollection collection =
                    (ZoneMapKeyCollection)base["ZoneMappings"];
                return collection;
            }
        }
    }


    /// <summary>
    /// Collection of ZoneMapElement entries, which Main walks in order.
    /// </summary>
    [ConfigurationCollection(typeof(ZoneMapElement))]
    public class ZoneMapKeyCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ZoneMapElement();
        }

        /// <summary>
        /// Entries are identified by their key attribute, so that value, not the website, tells
        /// entries apart.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ZoneMapElement)element).Key;
        }

        /// <summary>
        /// Positional read access; Main itself only enumerates.
        /// </summary>
        public ZoneMapElement this[int idx]
        {
            get { return (ZoneMapElement)BaseGet(idx); }
        }
    }

    /// <summary>
    /// One configured mapping. All five attributes are required, so loading fails if any is
    /// missing. Zone, Action and Hive are plain strings that Main checks by exact, case-sensitive
    /// match.
    /// </summary>
    public class ZoneMapElement : ConfigurationElement
    {
        [ConfigurationProperty("key", IsRequired = true, IsKey = true)]
        public string Key
        {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }

        [ConfigurationProperty("website", IsRequired = true)]
        public string Website
        {
            get { return (string)this["website"]; }
            set { this["website"] = value; }
        }

        [ConfigurationProperty("zone", IsRequired = true)]
        public string Zone
        {
            get { return (string)this["zone"]; }
            set { this["zone"] = value; }
        }

        [ConfigurationProperty("action", IsRequired = true)]
        public string Action
        {
            get { return (string)this["action"]; }
            set { this["action"] = value; }
        }

        [ConfigurationProperty("hive", IsRequired = true)]
        public string Hive
        {
            get { return (string)this["hive"]; }
            set { this["hive"] = value; }

        }
    }



    class Program
    {
        /// <summary>
        /// Zone numbers written as the registry value data; the config names map to these by the
        /// switch in Main.
        /// </summary>
        const int URLZONE_LOCAL_MACHINE = 0;
        const int URLZONE_INTRANET = 1;
        const int URLZONE_TRUSTED = 2;
        const int URLZONE_INTERNET = 3;
        const int URLZONE_UNTRUSTED = 4;

        const int URLZONE_ESC_FLAG = 0x100; //256

        /// <summary>
        /// Splits a URL into protocol, optional subdomain and registrable domain. It throws when no
        /// protocol or host can be found.
        /// </summary>
        static void ParseURL(string url, out string protocol, out string subdomain, out string domain)
        {
            Match m = Regex.Match(url, @"\A(.+)://((.+)\.)?([^.]+\.[^.]+)\Z");

            // 1 = protocol
            // 3 = subdomain
            // 4 = domain
            string s1 = m.Groups[1].Value;
            // A failed match leaves every group value empty rather than null, so the checks below
            // also cover a non-matching URL.
            string s3 = m.Groups[3].Value;
            string s4 = m.Groups[4].Value;

            if (s4 == "")
            {
                m = Regex.Match(url, @"\A(.+)://(.+)\Z");

                s1 = m.Groups[1].Value;
                s3 = "";
                s4 = m.Groups[2].Value;
            }

            // Reached for input without "://", or with nothing before or after it.
            if (s1 == "" || s4 == "")
                throw new Exception("Invalid URL: " + url);

            protocol = s1;
            subdomain = s3;
            domain = s4;
        }

        /// <summary>
        /// Deletes the whole domain subtree, including every subdomain and protocol value under it,
        /// from Domains and then from EscDomains. Only domain and machine steer what is deleted.
        /// </summary>
        static string ClearZoneMapping(string protocol, string domain, string subdomain, int zone, bool machine)
        {
            string strErr = string.Empty;
            RegistryKey domainsKey = null;
            RegistryKey escDomainsKey = null;
            try
            {
                // true selects HKEY_LOCAL_MACHINE, false HKEY_CURRENT_USER; the two branches are
                // otherwise identical.
                if (machine == true)
                {
                    // Opened writable, so _openSubKey creates ZoneMap if it does not exist.
                    domainsKey = RegistryWOW64._openSubKey(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap",
                        true, RegistryWOW64.RegWow64Options.KEY_WOW64_64KEY);

                    if (domainsKey != null)
                    {
                        escDomainsKey = domainsKey.OpenSubKey("Domains", true);
                        // DeleteSubKeyTree throws when the domain key does not exist. The
                        // exception skips the EscDomains step and is returned as the error text.
                        if (escDomainsKey != null) escDomainsKey.DeleteSubKeyTree(domain);

                        escDomainsKey = domainsKey.OpenSubKey("EscDomains", true);
                        if (escDomainsKey != null) escDomainsKey.DeleteSubKeyTree(domain);
                    }
                }
                else
                {
                    domainsKey = RegistryWOW64._openSubKey(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap",
                        true, RegistryWOW64.RegWow64Options.KEY_WOW64_64KEY);

                    if (domainsKey != null)
                    {
                        escDomainsKey = domainsKey.OpenSubKey("Domains", true);
                        if (escDomainsKey != null) escDomainsKey.DeleteSubKeyTree(domain);

                        escDomainsKey = domainsKey.OpenSubKey("EscDomains", true);
                        if (escDomainsKey != null) escDomainsKey.DeleteSubKeyTree(domain);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any registry failure becomes a message for Main to print; nothing is thrown to
                // the caller.
                strErr = ex.Message;
            }

            return strErr;
        }

        static string SetZoneMapping(string protocol, string domain, string subdomain, int zone, bool machine)
        {
            string strErr = string.Empty;
            RegistryKey rootKey = null;
            RegistryKey domainsKey = null;
            RegistryKey domainKey = null;
            RegistryKey protocolKey = null;

            try
            {
                if (machine == true)
                {
                    rootKey = RegistryWOW64._openSubKey(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap",
                        true, RegistryWOW64.RegWow64Options.KEY_WOW64_64KEY);

                    if (rootKey != null)
                    {
                        // CreateSubKey opens an existing key or creates a missing one, so a
                        // repeated run overwrites the value instead of failing.
                        domainsKey = rootKey.CreateSubKey("Domains");
                        domainKey = domainsKey.CreateSubKey(domain);
                        // An empty subdomain is ParseURL's signal for a bare domain, and the value
                        // then goes on the domain key itself.
                        if (subdomain == "")
                            domainKey.SetValue(protocol, zone);
                        else
                        {
                            protocolKey = domainKey.CreateSubKey(subdomain);
                            using (protocolKey)
                            {
                                protocolKey.SetValue(protocol, zone);
                            }
                        }

                        // EscDomains gets the same layout. If the Domains write throws, this part
                        // is not reached and only Domains has changed.
                        domainsKey = rootKey.CreateSubKey("EscDomains");
                        domainKey = domainsKey.CreateSubKey(domain);
                        if (subdomain == "")
                            domainKey.SetValue(protocol, zone);
                        else
                        {
                            protocolKey = domainKey.CreateSubKey(subdomain);
                            using (protocolKey)
                            {
                                protocolKey.SetValue(protocol, zone);
                            }
                        }
                    }
                }
                else
                {
                    // Same writes as the machine branch, rooted at HKEY_CURRENT_USER.
                    rootKey = RegistryWOW64._openSubKey(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap",
                        true, RegistryWOW64.RegWow64Options.KEY_WOW64_64KEY);

                    if (rootKey != null)
                    {
                        domainsKey = rootKey.CreateSubKey("Domains");
                        domainKey = domainsKey.CreateSubKey(domain);
                        if (subdomain == "")
                            domainKey.SetValue(protocol, zone);
                        else
                        {
                            protocolKey = domainKey.CreateSubKey(subdomain);
                            using (protocolKey)
                            {
                                protocolKey.SetValue(protocol, zone);
                            }
                        }

                        domainsKey = rootKey.CreateSubKey("EscDomains");
                        domainKey = domainsKey.CreateSubKey(domain);
                        if (subdomain == "")
                            domainKey.SetValue(protocol, zone);
                        else
                        {
                            protocolKey = domainKey.CreateSubKey(subdomain);
                            using (protocolKey)
                            {
                                protocolKey.SetValue(protocol, zone);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception message becomes the error result; an empty string means both
                // writes finished.
                strErr = ex.Message;
            }

            return strErr;
        }

        /// <summary>
        /// Checks whether the current Windows identity is in the built-in Administrators role. Any
        /// exception while checking counts as not administrator.
        /// </summary>
        private static bool RunningAsAdministrator()
        {
            bool IsAdmin = false;
            try
            {
                WindowsIdentity wi = WindowsIdentity.GetCurrent();
                WindowsPrincipal wp = new WindowsPrincipal(wi);
                IsAdmin = wp.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch { }
            return IsAdmin;
        }

        /// <summary>
        /// Processes every configured entry in order and reports problems on the console. A missing
        /// section means nothing happens and nothing is printed.
        /// </summary>
        static void Main(string[] args)
        {
            ConfigHelper conf = (ConfigHelper)ConfigurationManager.GetSection("ZoneMapSection");

            if (conf != null)
            {
                foreach (ZoneMapElement zoneMap in conf.HashKeys)
                {
                    int zone = 0;
                    int action = 0;
                    bool local = false;
                    // Collects each rejected value followed by ", ". An empty builder after the
                    // three switches is the only sign the entry is valid.
                    StringBuilder sb = new StringBuilder();

                    switch (zoneMap.Zone)
                    {
                        case "URLZONE_LOCAL_MACHINE":
                            zone = URLZONE_LOCAL_MACHINE;
                            break;
                        case "URLZONE_INTRANET":
                            zone = URLZONE_INTRANET;
                            break;
                        case "URLZONE_TRUSTED":
                            zone = URLZONE_TRUSTED;
                            break;
                        case "URLZONE_INTERNET":
                            zone = URLZONE_INTERNET;
                            break;
                        case "URLZONE_UNTRUSTED":
                            zone = URLZONE_UNTRUSTED;
                            break;
                        // An unknown zone name is recorded, and zone stays 0, which is never used
                        // because the entry is skipped.
                        default:
                            sb.Append(zoneMap.Zone);
                            sb.Append(", ");
                            break;
                    }

                    switch (zoneMap.Action)
                    {
                        case "CREATE":
                            action = 0;
                            break;
                        case "DELETE":
                            action = 1;
                            break;
                        // 0 means create and 1 means delete; only "CREATE" and "DELETE" are
                        // accepted.
                        default:
                            sb.Append(zoneMap.Action);
                            sb.Append(", ");
                            break;
                    }

                    switch (zoneMap.Hive)
                    {
                        case "HKEY_CURRENT_USER":
                            local = false;
                            break;
                        case "HKEY_LOCAL_MACHINE":
                            // Machine-wide entries are only attempted from an administrator
                            // process; otherwise the entry is rejected instead of failing later in
                            // the registry.
                            if (RunningAsAdministrator())
                                local = true;
                            else
                            {
                                sb.Append("Requires Administrator");
                                sb.Append(", ");
                                local = false;
                            }
                            break;
                        default:
                            sb.Append(zoneMap.Hive);
                            sb.Append(", ");
                            break;
                    }

                    // Only an entry with nothing rejected reaches the registry.
                    if (sb.Length == 0)
                    {
                        string s1 = string.Empty;
                        string s2 = string.Empty;
                        string s3 = string.Empty;

                        // ParseURL returns protocol, subdomain and domain in s1, s2 and s3. An
                        // invalid website throws here, and nothing in this loop catches it.
                        ParseURL(zoneMap.Website, out s1, out s2, out s3);

                        string s0 = string.Empty;
                        if (action == 0)
                        {
                            // The registry methods take domain before subdomain, hence the s1, s3,
                            // s2 order.
                            s0 = SetZoneMapping(s1, s3, s2, zone, local);
                        }
                        else
                        {
                            s0 = ClearZoneMapping(s1, s3, s2, zone, local);
                        }

                        // A non-empty result is an exception message from the registry method.
                        if (s0 != string.Empty)
                        {
                            Console.WriteLine("Error processing website=\"{0}\" zone=\"{1}\" action=\"{2}\" hive=\"{3}\"",
                                zoneMap.Website,
                                zoneMap.Zone,
                                zoneMap.Action,
                                zoneMap.Hive);

                            Console.WriteLine(s0);
                        }
                    }
                    else
                    {
                        string s5 = sb.ToString();
                        // Drops the trailing ", ". For example, zone "X" and action "Y" give "X,
                        // Y, ", which is printed as "X, Y".
                        Console.WriteLine("Invalid configuration info: {0}", s5.Substring(0, s5.Length - 2));
                    }
                }
            }
        }
    }
}
