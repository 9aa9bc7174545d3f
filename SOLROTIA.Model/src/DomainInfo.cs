/*
 * Joins one customer product license to its domain, group, customer, package and product, using
 * both codes and readable descriptions. It also records the product number, the group flag, an end
 * date, the license type, and a request number, request type and secret code. Main lists these
 * objects under Domain. The class carries data only: nothing here computes or checks any value.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;

    [Serializable]
    public class DomainInfo : MarshalByRefObject
    {
        #region Members
        int domainCode;
        int groupCode;
        int customerCode;
        Guid customerProductLicenseGUID;
        string productCode;
        string packageCode;
        int productNumber;

        /// <summary>
        /// These description strings sit beside the matching codes above. Nothing ties a
        /// description to its code, so callers must fill both from the same source.
        /// </summary>
        string domainDescription;
        string customerDescription;
        string packageDescription;
        string productDescription;
        string groupDescription;

        /// <summary>
        /// Exposed through the IsGroupBoss property rather than IsGroup. Field-based serialization
        /// records the name isGroup.
        /// </summary>
        bool isGroup;
        /// <summary>
        /// A DateTime that is never assigned holds DateTime.MinValue, so an unset end date reads as
        /// that minimum rather than null.
        /// </summary>
        DateTime endDate;
        LicenseType license;

        /// <summary>
        /// Request number, request type and secret code travel alongside the license key; the class
        /// leaves their meaning to its callers.
        /// </summary>
        int requestSLNumber;
        RequestTypeSL requestSLType;
        string secretCode;

        #endregion Members

        #region Properties

        public int DomainCode { get { return domainCode; } set { domainCode = value; } }
        public int GroupCode { get { return groupCode; } set { groupCode = value; } }
        public int CustomerCode { get { return customerCode; } set { customerCode = value; } }
        public Guid CustomerProductLicenseGUID { get { return customerProductLicenseGUID; } set { customerProductLicenseGUID = value; } }
        public string ProductCode { get { return productCode; } set { productCode = value; } }
        public string PackageCode { get { return packageCode; } set { packageCode = value; } }
        public int ProductNumber { get { return productNumber; } set { productNumber = value; } }
        public bool IsGroupBoss { get { return isGroup; } set { isGroup = value; } }
        public DateTime EndDate { get { return endDate; } set { endDate = value; } }
        public LicenseType License { get { return license; } set { license = value; } }

        public int RequestSLNumber { get { return requestSLNumber; } set { requestSLNumber = value; } }
        public RequestTypeSL RequestSLType { get { return requestSLType; } set { requestSLType = value; } }
        public string SecretCode { get { return secretCode; } set { secretCode = value; } }
        public string DomainDescription { get { return domainDescription; } set { domainDescription = value; } }
        public string CustomerDescription { get { return customerDescription; } set { customerDescription = value; } }
        public string PackageDescription { get { return packageDescription; } set { packageDescription = value; } }
        public string ProductDescription { get { return productDescription; } set { productDescription = value; } }
        public string GroupDescription { get { return groupDescription; } set { groupDescription = value; } }
        #endregion Properties
    }
}
