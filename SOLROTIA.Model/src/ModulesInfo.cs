/*
 * Describes one licensed module under the same ownership key as CountersInfo and ServicesInfo
 * (domain, group, customer, license GUID, package, product, license type). It adds the module's
 * code and description, a level, workstation totals and busy counts, document allowances with unit
 * and usage, a validity window, a group flag and a progressive number. Main keeps a list of these
 * under Modules. The class only stores values.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;

    [Serializable]
    public class ModulesInfo : MarshalByRefObject
    {
        #region Members
        int domainCode;
        int groupCode;
        int customerCode;
        Guid customerProductLicenseGUID;
        string packageCode;
        string productCode;
        LicenseType license;

        string moduleCode;
        string moduleDescription;
        int level;
        /// <summary>
        /// Workstation total and busy count are independent ints. Nothing here keeps the busy count
        /// at or below the total.
        /// </summary>
        int wsNumber;
        int wsNumberBusy;
        /// <summary>
        /// DocNumber, with its unit string DocNumberUM, sits beside DocNumberUsed further down. Any
        /// remaining allowance, such as 100 - 40 = 60, has to be worked out by the caller.
        /// </summary>
        int docNumber;
        string docNumberUM;
        /// <summary>
        /// Both bounds default to DateTime.MinValue. The class does not check that ValidFrom comes
        /// before ValidTo.
        /// </summary>
        DateTime validFrom;
        DateTime validTo;

        bool isGroup;
        /// <summary>
        /// The same Progressivo member appears in CountersInfo and ServicesInfo.
        /// </summary>
        int progressivo;
        int docNumberUsed;
        #endregion Members

        #region Properties

        public int DomainCode { get { return domainCode; } set { domainCode = value; } }
        public int GroupCode { get { return groupCode; } set { groupCode = value; } }
        public int CustomerCode { get { return customerCode; } set { customerCode = value; } }
        public Guid CustomerProductLicenseGUID { get { return customerProductLicenseGUID; } set { customerProductLicenseGUID = value; } }
        public string PackageCode { get { return packageCode; } set { packageCode = value; } }
        public string ProductCode { get { return productCode; } set { productCode = value; } }
        public LicenseType License { get { return license; } set { license = value; } }

        public string ModuleCode { get { return moduleCode; } set { moduleCode = value; } }
        public string ModuleDescription { get { return moduleDescription; } set { moduleDescription = value; } }
        public int Level { get { return level; } set { level = value; } }
        public int WSNumber { get { return wsNumber; } set { wsNumber = value; } }
        public int WSNumberBusy { get { return wsNumberBusy; } set { wsNumberBusy = value; } }
        public int DocNumber { get { return docNumber; } set { docNumber = value; } }
        public string DocNumberUM { get { return docNumberUM; } set { docNumberUM = value; } }
        public DateTime ValidFrom { get { return validFrom; } set { validFrom = value; } }
        public DateTime ValidTo { get { return validTo; } set { validTo = value; } }

        public bool IsGroup { get { return isGroup; } set { isGroup = value; } }
        public int Progressivo { get { return progressivo; } set { progressivo = value; } }
        public int DocNumberUsed { get { return docNumberUsed; } set { docNumberUsed = value; } }
        #endregion Properties
    }
}
