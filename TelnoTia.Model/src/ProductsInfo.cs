/*
 * Holds a customer's product record, keyed by domain, group and customer codes plus a license
 * GUID, with a product count and an end date. Unlike the grid rows in this model, it has no
 * LicenseType field and no edit or original copies. Each property just reads or writes its backing
 * field.
 */
using System;
using SOLROTIA.Common;

namespace TelnoTia.Model
{
    public class ProductsInfo
    {
        private int domainCode;
        private int groupCode;
        private int customerCode;
        private Guid customerProductLicenseGUID;
        private string packageCode;
        private string productCode;
        /// <summary>
        /// ProductNumber has no range check, so zero or negative values are stored as given.
        /// </summary>
        private int productNumber;
        /// <summary>
        /// EndDate stays at DateTime.MinValue until set, since no constructor assigns it.
        /// </summary>
        private DateTime endDate;


        #region Public Property

        public int DomainCode
        {
            set { domainCode = value; }
            get { return domainCode; }
        }
        public int GroupCode
        {
            set { groupCode = value; }
            get { return groupCode; }
        }
        public int CustomerCode
        {
            set { customerCode = value; }
            get { return customerCode; }
        }

        public Guid CustomerProductLicenseGUID
        {
            set { customerProductLicenseGUID = value; }
            get { return customerProductLicenseGUID; }
        }

        public string PackageCode
        {
            set { packageCode = value; }
            get { return packageCode; }
        }
        public string ProductCode
        {
            set { productCode = value; }
            get { return productCode; }
        }
        public int ProductNumber
        {
            set { productNumber = value; }
            get { return productNumber; }
        }
        public DateTime EndDate
        {
            set { endDate = value; }
            get { return endDate; }
        }

        #endregion
    }
}
