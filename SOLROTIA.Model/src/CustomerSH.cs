/*
 * Carries the same license GUID, module and error code as CustomerS, plus a fingerprint string.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;
    [Serializable]
    public class CustomerSH
    {
        #region Members
        Guid customerProductLicenseGUID;
        int module;
        int error;
        /// <summary>
        /// This is the only field that CustomerS lacks. The two classes share no base type, so any
        /// change to the three common fields must be made in both.
        /// </summary>
        string fingerPrint;
        #endregion Members

        #region Properties

        public Guid CustomerProductLicenseGUID { get { return customerProductLicenseGUID; } set { customerProductLicenseGUID = value; } }

        public int Module { get { return module; } set { module = value; } }

        public int Error { get { return error; } set { error = value; } }

        public string FingerPrint { get { return fingerPrint; } set { fingerPrint = value; } }
        #endregion Properties
    }
}
