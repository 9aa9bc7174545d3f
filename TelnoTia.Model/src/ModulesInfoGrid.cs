/*
 * Carries one row about a module under a customer's product license: its level, workstation
 * counts, document count and validity window, each with extra slots for an edited and an original
 * copy. The class is a plain mutable container, and every property reads or writes its own field
 * directly. No member enforces ranges or relations between fields. Without a constructor, ints
 * start at 0, strings at null, bools at false and each DateTime at DateTime.MinValue. So an
 * unfilled date cannot be told apart from a real minimum date by this class alone.
 */
using System;
using SOLROTIA.Common;

namespace TelnoTia.Model
{
    public class ModulesInfoGrid
    {
        private int domainCode;
        private int groupCode;
        private int customerCode;
        private Guid customerProductLicenseGUID;
        private string packageCode;
        private string productCode;
        private LicenseType license;
        private string moduleCode;
        private string moduleDescription;

        /// <summary>
        /// Level, LevelOriginal and LevelToEdit are independent, and nothing here keeps them equal
        /// or copies one from another. Callers that detect edits must set the original and the edit
        /// copy themselves.
        /// </summary>
        private int level;
        private int levelOriginal;
        private int levelToEdit;
        /// <summary>
        /// WSNumber and its edit and original copies sit beside WSNumberMax and WSNumberBusy, but
        /// no code here relates them. A row with WSNumber 3 and WSNumberBusy 5, or WSNumber above
        /// WSNumberMax, is stored exactly as given.
        /// </summary>
        private int wsNumber;
        private int wsNumberToEdit;
        private int wsNumberOriginal;
        private int wsNumberMax;
        private int wsNumberBusy;
        private int docNumber;
        private int docNumberToEdit;
        private int docNumberOriginal;
        private string docNumberUM;
        /// <summary>
        /// The valid-from and valid-to triples are not ordered against each other, so ValidTo may
        /// be set earlier than ValidFrom without any error.
        /// </summary>
        private DateTime validFrom;
        private DateTime validFromToEdit;
        private DateTime validFromOriginal;
        private DateTime validTo;
        private DateTime validToToEdit;
        private DateTime validToOriginal;
        /// <summary>
        /// IsGroup is a plain flag with no tie to GroupCode; setting one leaves the other
        /// unchanged.
        /// </summary>
        private bool isGroup;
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
        public string ModuleCode
        {
            set { moduleCode = value; }
            get { return moduleCode; }
        }
        public string ModuleDescription
        {
            set { moduleDescription = value; }
            get { return moduleDescription; }
        }
        public int Level
        {
            set { level = value; }
            get { return level; }
        }

        public int LevelToEdit
        {
            set { levelToEdit = value; }
            get { return levelToEdit; }
        }

        public int LevelOriginal
        {
            set { levelOriginal = value; }
            get { return levelOriginal; }
        }
        public int WSNumber
        {
            set { wsNumber = value; }
            get { return wsNumber; }
        }

        public int WSNumberToEdit
        {
            set { wsNumberToEdit = value; }
            get { return wsNumberToEdit; }
        }
        public int WSNumberOriginal
        {
            set { wsNumberOriginal = value; }
            get { return wsNumberOriginal; }
        }

        public int WSNumberMax
        {
            set { wsNumberMax = value; }
            get { return wsNumberMax; }
        }

        public int WSNumberBusy
        {
            set { wsNumberBusy = value; }
            get { return wsNumberBusy; }
        }

        public int DocNumber
        {
            set { docNumber = value; }
            get { return docNumber; }
        }

        public int DocNumberToEdit
        {
            set { docNumberToEdit = value; }
            get { return docNumberToEdit; }
        }
        public int DocNumberOriginal
        {
            set { docNumberOriginal = value; }
            get { return docNumberOriginal; }
        }
        public string DocNumberUM
        {
            set { docNumberUM = value; }
            get { return docNumberUM; }
        }

        /// <summary>
        /// DateTime is a value type, so assigning it stores a copy, and later changes to a caller's
        /// variable do not alter the stored date.
        /// </summary>
        public DateTime ValidFrom
        {
            set { validFrom = value; }
            get { return validFrom; }
        }
        public DateTime ValidFromToEdit
        {
            set { validFromToEdit = value; }
            get { return validFromToEdit; }
        }
        public DateTime ValidFromOriginal
        {
            set { validFromOriginal = value; }
            get { return validFromOriginal; }
        }

        public DateTime ValidTo
        {
            set { validTo = value; }
            get { return validTo; }
        }

        public DateTime ValidToToEdit
        {
            set { validToToEdit = value; }
            get { return validToToEdit; }
        }
        public DateTime ValidToOriginal
        {
            set { validToOriginal = value; }
            get { return validToOriginal; }
        }
        public bool IsGroup
        {
            set { isGroup = value; }
            get { return isGroup; }
        }

        public int Progressivo
        {
            set { progressivo = value; }
            get { return progressivo; }
        }
        #endregion
    }
}
