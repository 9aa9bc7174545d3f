using System;
using System.Collections.Specialized;
using System.Configuration;

namespace SOLROTIA.Plugin
{
    /// <summary>
    /// Names, ports, intervals and switches shared by the service and the console. Each value can be
    /// set in the appSettings of the running program's config (key = member name; lists are
    /// separated by ';', TimeSpans as "d.hh:mm:ss"); the values written here are the defaults.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Values set here win over the program's config; tests use it to choose ports and URLs.
        /// </summary>
        public static readonly NameValueCollection Settings = new NameValueCollection();

        private int servicePortTCPDefault = GetInt("ServicePortTCPDefault", 21100);
        private int servicePortUDPDefault = GetInt("ServicePortUDPDefault", 21101);

        public string BrandName { get { return Get("BrandName", "MELRENO"); } }
        public string ServiceNameShort { get { return Get("ServiceNameShort", "SOLROTIA"); } }
        public string SuiteName { get { return Get("SuiteName", "CommunicationServices"); } }
        public string ServiceName { get { return Get("ServiceName", "DPService"); } }
        public string MutexName { get { return Get("MutexName", ServiceNameShort + "Console"); } }
        public string RegistryWy { get { return Get("RegistryWy", BrandName + @"\" + ServiceNameShort); } }
        public string NameDB { get { return Get("NameDB", "DB.cache"); } }
        public string NameDBCustomer { get { return Get("NameDBCustomer", "Customer.cache"); } }
        public string EMailAddressCustomerClient { get { return Get("EMailAddressCustomerClient", "activation@activation.example"); } }
        public string[] DPSnames { get { return GetList("DPSnames", ServiceNameShort + "Console;Attiva"); } }
        /// <summary>Codes that log the console in to a remote service with no customer record (ucLogin).</summary>
        public string LoginCustomerCode { get { return Get("LoginCustomerCode", "admin"); } }
        public string LoginSecretCode { get { return Get("LoginSecretCode", "admin"); } }

        /// <summary>Activation web service addresses, tried in this order.</summary>
        public string[] UrlWS { get { return GetList("UrlWS", "https://ws1.activation.example/2.3/RequestCode.asmx;https://ws2.activation.example/2.3/RequestCode.asmx;https://ws3.activation.example/2.3/RequestCode.asmx;https://ws4.activation.example/2.3/RequestCode.asmx;https://ws5.activation.example/2.3/RequestCode.asmx;https://ws6.activation.example/2.3/RequestCode.asmx"); } }
        /// <summary>HTTP servers whose Date header gives the network time.</summary>
        public string[] TimeServers { get { return GetList("TimeServers", "https://ws1.activation.example/;https://ws2.activation.example/"); } }
        /// <summary>Group the service joins and the console asks, to find the services.</summary>
        public string MulticastGroup { get { return Get("MulticastGroup", "224.168.100.2"); } }
        /// <summary>When given, the addresses CheckIP.GetIP reports instead of the interfaces' ones.</summary>
        public string[] LocalIP { get { return GetList("LocalIP", string.Empty); } }
        /// <summary>When given, the folder Utils lays its folders under instead of the special folder.</summary>
        public string DataRoot { get { return Get("DataRoot", null); } }

        public int ServicePortTCPDefault { get { return servicePortTCPDefault; } set { servicePortTCPDefault = value; } }
        public int ServicePortUDPDefault { get { return servicePortUDPDefault; } set { servicePortUDPDefault = value; } }

        public bool IsAutoUpdateEnabled { get { return GetBool("IsAutoUpdateEnabled", true); } }
        public bool IsPhoneHomeEnabled { get { return GetBool("IsPhoneHomeEnabled", true); } }
        public bool IsPhoneHomeSetCEnabled { get { return GetBool("IsPhoneHomeSetCEnabled", true); } }
        public bool IsPhoneHomeSetSEnabled { get { return GetBool("IsPhoneHomeSetSEnabled", true); } }
        public bool IsStorageEnabled { get { return GetBool("IsStorageEnabled", true); } }
        public bool IsAutoNTP { get { return GetBool("IsAutoNTP", true); } }

        public TimeSpan TsCheckStartedServiceDelay { get { return GetTime("TsCheckStartedServiceDelay", "00:00:05"); } }
        public TimeSpan TsBackgroundWorkerStart { get { return GetTime("TsBackgroundWorkerStart", "00:02:00"); } }
        public TimeSpan TsBackgroundWorkerEvery { get { return GetTime("TsBackgroundWorkerEvery", "00:10:00"); } }
        public TimeSpan TsPhoneHomeMax { get { return GetTime("TsPhoneHomeMax", "1.00:00:00"); } }
        public TimeSpan TsAutoNTPEvery { get { return GetTime("TsAutoNTPEvery", "01:00:00"); } }
        public TimeSpan TsEndDateWarning { get { return GetTime("TsEndDateWarning", "-30.00:00:00"); } }

        private static string Get(string key, string value)
        {
            return Settings[key] ?? ConfigurationManager.AppSettings[key] ?? value;
        }

        private static string[] GetList(string key, string value)
        {
            return Get(key, value).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static int GetInt(string key, int value)
        {
            return Convert.ToInt32(Get(key, value.ToString()));
        }

        private static bool GetBool(string key, bool value)
        {
            return Convert.ToBoolean(Get(key, value.ToString()));
        }

        private static TimeSpan GetTime(string key, string value)
        {
            return TimeSpan.Parse(Get(key, value));
        }
    }
}
