/*
 * Pairs a customer product license GUID with a module number and an error code; it is a plain
 * [Serializable] holder with no logic.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;
    [Serializable]
    public class CustomerS
    {
        #region Members
        Guid customerProductLicenseGUID;
        int module;
        int error;
        #endregion Members

        #region Properties

        public Guid CustomerProductLicenseGUID { get { return customerProductLicenseGUID; } set { customerProductLicenseGUID = value; } }

        public int Module { get { return module; } set { module = value; } }

        public int Error { get { return error; } set { error = value; } }
        #endregion Properties
    }
}
