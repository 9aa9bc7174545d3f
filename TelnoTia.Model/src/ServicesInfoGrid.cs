/*
 * Holds a service row for a customer's product license, with the same keys and fields as
 * ServicesInfo plus two more enabled flags for an edit copy and an original copy. Properties read
 * and write their own fields only. There is no constructor, no validation and no link between the
 * three flags.
 */
using System;
using SOLROTIA.Common;

namespace TelnoTia.Model
{
    /// <summary>
    /// ServicesInfoGrid does not derive from ServicesInfo, so a field added to one is not shared
    /// with the other, and values move between them only by copying property by property.
    /// </summary>
    public class ServicesInfoGrid
    {
        private int domainCode;
        private int groupCode;
        private int customerCode;
        private Guid customerProductLicenseGUID;
        private string packageCode;
        private string productCode;
        private LicenseType license;
        private string serviceCode;
        private string serviceDescription;
        /// <summary>
        /// IsEnabled, IsEnabledToEdit and IsEnabledOriginal are set separately. For example, on a
        /// fresh instance, setting IsEnabledToEdit to true leaves IsEnabled false. A caller must
        /// copy values between them when it loads or saves a row.
        /// </summary>
        private bool isEnabled;
        private bool isEnabledToEdit;
        private bool isEnabledOriginal;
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

        public bool IsEnabledToEdit
        {
            set { isEnabledToEdit = value; }
            get { return isEnabledToEdit; }
        }
        public bool IsEnabledOriginal
        {
            set { isEnabledOriginal = value; }
            get { return isEnabledOriginal; }
        }

        public int Progressivo
        {
            set { progressivo = value; }
            get { return progressivo; }
        }
        #endregion
    }
}
