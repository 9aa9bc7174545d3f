/*
 * Holds one counter reading for a licensed product, together with the domain, group, customer,
 * license GUID, package, product and license type it belongs to. Deriving from MarshalByRefObject
 * makes .NET remoting hand out a proxy across application domains, while [Serializable] lets a
 * formatter copy the fields by value. Main keeps a list of these objects as Counters.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;

    [Serializable]
    public class CountersInfo : MarshalByRefObject
    {
        #region Members
        /// <summary>
        /// The fields from here down to license form the same ownership key that ModulesInfo and
        /// ServicesInfo carry, so rows of all three can be matched on them.
        /// </summary>
        int domainCode;
        int groupCode;
        int customerCode;
        Guid customerProductLicenseGUID;
        string packageCode;
        string productCode;
        LicenseType license;
        string counterCode;
        string counterDescription;
        int value;
        string valueUM;
        int progressivo;
        #endregion Members

        #region Properties

        public int DomainCode { get { return domainCode; } set { domainCode = value; } }
        public int GroupCode { get { return groupCode; } set { groupCode = value; } }
        public int CustomerCode { get { return customerCode; } set { customerCode = value; } }
        public Guid CustomerProductLicenseGUID { get { return customerProductLicenseGUID; } set { customerProductLicenseGUID = value; } }
        public string PackageCode { get { return packageCode; } set { packageCode = value; } }
        public string ProductCode { get { return productCode; } set { productCode = value; } }
        public LicenseType License { get { return license; } set { license = value; } }

        public string CounterCode { get { return counterCode; } set { counterCode = value; } }
        public string CounterDescription { get { return counterDescription; } set { counterDescription = value; } }
        /// <summary>
        /// The backing field is named value, which clashes with the setter's implicit parameter.
        /// The this. qualifier is required: without it the setter would assign the parameter to
        /// itself and the field would stay 0.
        /// </summary>
        public int Value { get { return value; } set { this.value = value; } }
        public string ValueUM { get { return valueUM; } set { valueUM = value; } }

        public int Progressivo { get { return progressivo; } set { progressivo = value; } }
        #endregion Properties
    }
}
