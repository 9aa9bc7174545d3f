/*
 * Links one customer product license to its domain, group, customer, package and product codes,
 * with a product number and an end date. It derives from MarshalByRefObject and is [Serializable],
 * like the other *Info classes. Main lists these objects under Products.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;

    [Serializable]
    public class ProductsInfo : MarshalByRefObject
    {
        #region Members
        int domainCode;
        int groupCode;
        int customerCode;
        Guid customerProductLicenseGUID;
        string packageCode;
        string productCode;
        int productNumber;
        /// <summary>
        /// An unset end date reads as DateTime.MinValue. DomainInfo carries an EndDate of the same
        /// type for the same license key.
        /// </summary>
        DateTime endDate;
        #endregion Members

        #region Properties
        public int DomainCode { get { return domainCode; } set { domainCode = value; } }
        public int GroupCode { get { return groupCode; } set { groupCode = value; } }
        public int CustomerCode { get { return customerCode; } set { customerCode = value; } }
        public Guid CustomerProductLicenseGUID { get { return customerProductLicenseGUID; } set { customerProductLicenseGUID = value; } }
        public string PackageCode { get { return packageCode; } set { packageCode = value; } }
        public string ProductCode { get { return productCode; } set { productCode = value; } }
        public int ProductNumber { get { return productNumber; } set { productNumber = value; } }
        public DateTime EndDate { get { return endDate; } set { endDate = value; } }
        #endregion Properties
    }
}
