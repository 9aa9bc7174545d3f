/*
 * Describes one service under a customer's product license: its code, description, an enabled flag
 * and a Progressivo number. These sit alongside the same domain, group, customer, license GUID,
 * package and product keys that the grid rows use. Every property is a direct field pass-through
 * with no checks. With no constructor, IsEnabled starts false and the strings start null.
 */
using System;
using SOLROTIA.Common;

namespace TelnoTia.Model
{
    public class ServicesInfo
    {
        private int domainCode;
        private int groupCode;
        private int customerCode;
        private Guid customerProductLicenseGUID;
        private string packageCode;
        private string productCode;
        /// <summary>
        /// LicenseType comes from SOLROTIA.Common; an unset record holds that enum's zero value.
        /// </summary>
        private LicenseType license;
        private string serviceCode;
        private string serviceDescription;
        /// <summary>
        /// Only a single enabled flag is kept here, not the edit and original copies that
        /// ServicesInfoGrid adds. So this type cannot by itself show whether the flag was changed.
        /// </summary>
        private bool isEnabled;
        /// <summary>
        /// Progressivo is stored as given; nothing here makes it unique.
        /// </summary>
        private int progressivo;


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
        public LicenseType License
        {
            set { license = value; }
            get { return license; }
        }
        public string ServiceCode
        {
            set { serviceCode = value; }
            get { return serviceCode; }
        }
        public string ServiceDescription
        {
            set { serviceDescription = value; }
            get { return serviceDescription; }
        }
        public bool IsEnabled
        {
            set { isEnabled = value; }
            get { return isEnabled; }
        }
        public int Progressivo
        {
            set { progressivo = value; }
            get { return progressivo; }
        }

        #endregion
    }
}
