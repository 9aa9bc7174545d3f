/*
 * Records whether one service is enabled for a licensed product. It uses the same ownership key as
 * CountersInfo and ModulesInfo, plus a service code, a description and a progressive number. Main
 * lists these objects under Services. Values are only stored, never checked.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;

    [Serializable]
    public class ServicesInfo : MarshalByRefObject
    {
        #region Members
        int domainCode;
        int groupCode;
        int customerCode;
        Guid customerProductLicenseGUID;
        string packageCode;
        string productCode;
        LicenseType license;
        string serviceCode;
        string serviceDescription;
        /// <summary>
        /// A plain bool that defaults to false, so a new instance reads as disabled until it is
        /// set.
        /// </summary>
        bool isEnabled;
        /// <summary>
        /// Carries the same name and type as the Progressivo members in CountersInfo and
        /// ModulesInfo.
        /// </summary>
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
        public string ServiceCode { get { return serviceCode; } set { serviceCode = value; } }
        public string ServiceDescription { get { return serviceDescription; } set { serviceDescription = value; } }
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
        public int Progressivo { get { return progressivo; } set { progressivo = value; } }
        #endregion Properties
    }
}
