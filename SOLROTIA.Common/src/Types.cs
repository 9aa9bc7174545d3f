using System;
using System.Collections.Generic;

namespace SOLROTIA.Common
{
    /// <summary>Address and TCP port of a protection service.</summary>
    [Serializable]
    public class IPDPS
    {
        public string HostNameOrAddress { get; set; }
        public int HostPort { get; set; }
    }

    [Serializable]
    public class ProxySetup
    {
        public ProxySetType ProxySet { get; set; }
        public string ProxyAddress { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyDomain { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
    }

    /// <summary>Outcome of a console operation: Status (negative = failed) and the messages.</summary>
    public class ResponseMessage
    {
        public int Status;
        public List<string> message = new List<string>();
    }

    public class SOLROTIAModelPropertyChangedEventArgs : EventArgs
    {
        public SOLROTIAModelPropertyChangedEventArgs(string propertyName, object value)
        {
            PropertyName = propertyName;
            ValueProperty = value;
        }

        public string PropertyName { get; private set; }
        public object ValueProperty { get; private set; }
    }

    /// <summary>The node selected in the console's domain tree.</summary>
    public class KeySearch
    {
        public LevelType levelType;
        public LicenseType license;
        public int domainCode;
        public int groupCode;
        public int customerCode;
        public string packageCode;
        public Guid customerProductLicenseGUID;
        public bool isPresentSLB;
    }

    public class KeySearchModule
    {
        public int domainCode;
        public int groupCode;
        public int customerCode;
        public Guid customerProductLicenseGUID;
        public int progModule;
    }

    /// <summary>A sub-licence to send: its licence, the base licence (SLB) and its holder.</summary>
    public class KeySendSL
    {
        public Guid CustomerProductLicenseSLB;
        public Guid CustomerProductLicenseSL;
        public int CustomerCodeSL;
        public string CompanyNameSL;
        public string VATSL;
        public string FiscalCodeSL;
        public string EmailSL;
        public bool Delete;
    }

    public class KeyDomain
    {
        public int DomainCode;
        public int GroupCode;
        public int CustomerCode;
        public string PackageCode;
        public Guid CustomerLicenseProductGUID;
    }
}

namespace SOLROTIA.Common.Data
{
    /// <summary>The console model imports this namespace; it holds no types that are used.</summary>
    public static class NamespaceData
    {
    }
}

namespace SOLROTIA.Common.LicenseXMLInfo
{
    /// <summary>ucAnagrafica imports this namespace; it holds no types that are used.</summary>
    public static class NamespaceLicenseXMLInfo
    {
    }
}
