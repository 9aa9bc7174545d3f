/*
 * Holds one row describing a counter under a customer's product license, as a mutable set of
 * public get/set pairs with no logic. Nothing runs on assignment: no setter validates, converts or
 * links one field to another. Since there is no constructor, every field starts at its type
 * default: 0 for ints, null for strings.
 */
using System;
using SOLROTIA.Common;

namespace TelnoTia.Model
{
    public class CountersInfoGrid
    {
        private int domainCode;
        private int groupCode;
        private int customerCode;
        private Guid customerProductLicenseGUID;
        private string packageCode;
        private string productCode;
        private LicenseType license;
        private string counterCode;
        private string counterDescription;

        /// <summary>
        /// Value, ValueToEdit and ValueOriginal are three separate ints, and setting one never
        /// changes the others. A caller that compares an edited value with the original must fill
        /// both itself.
        /// </summary>
        private int value;
        private int valueToEdit;
        private int valueOriginal;
        private string valueUM;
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
        public string CounterCode
        {
            set { counterCode = value; }
            get { return counterCode; }
        }
        public string CounterDescription
        {
            set { counterDescription = value; }
            get { return counterDescription; }
        }

        public int Value
        {
            // The field shares its name with the setter's implicit parameter, so `this.` is
            // required. Without it, the setter would assign the parameter to itself and the field
            // would stay unchanged. The getter has no such parameter, so `value` there already
            // means the field.
            set { this.value = value; }
            get { return value; }
        }

        public int ValueToEdit
        {
            set { valueToEdit = value; }
            get { return valueToEdit; }
        }
        public int ValueOriginal
        {
            set { valueOriginal = value; }
            get { return valueOriginal; }
        }
        public string ValueUM
        {
            set { valueUM = value; }
            get { return valueUM; }
        }
        public int Progressivo
        {
            set { progressivo = value; }
            get { return progressivo; }
        }
        #endregion
    }
}
