using System;
using SOLROTIA.Common;

namespace DPService.Model
{
    /// <summary>
    /// Counter row. Like the other *Info classes in this file, it is keyed by DomainCode,
    /// GroupCode, CustomerCode, CustomerProductLicenseGUID, PackageCode and ProductCode. Keep those
    /// member types aligned across the classes when changing one.
    /// </summary>
    public class CountersInfo
    {
        int domainCode; //int
        int groupCode; //int
        int customerCode; //int
        Guid customerProductLicenseGUID; //Guid
        string packageCode; //string
        string productCode; //string
        LicenseType license; //LicenseType
        string counterCode; //string
        string counterDescription; // string
        /// <summary>
        /// This field is named value, which the setter's implicit parameter hides. The setter must
        /// write this.value; otherwise it assigns the parameter to itself and never stores
        /// anything.
        /// </summary>
        int value; //int
        /// <summary>
        /// Free text paired with Value; nothing converts between units.
        /// </summary>
        string valueUM; //string
        /// <summary>
        /// Stored as given, with no uniqueness or sequence enforced here.
        /// </summary>
        int progressivo; //int

        #region Properties
        //---------------------------------------------------------------------
        public int DomainCode
        {
            get { return domainCode; }
            set { domainCode = value; }
        }
        //---------------------------------------------------------------------
        public int GroupCode
        {
            get { return groupCode; }
            set { groupCode = value; }
        }

        //---------------------------------------------------------------------
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }

        //---------------------------------------------------------------------
        public Guid CustomerProductLicenseGUID
        {
            get { return customerProductLicenseGUID; }
            set { customerProductLicenseGUID = value; }
        }

        //---------------------------------------------------------------------
        public string PackageCode
        {
            get { return packageCode; }
            set { packageCode = value; }
        }
        //---------------------------------------------------------------------
        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }
        //---------------------------------------------------------------------
        public LicenseType License
        {
            get { return license; }
            set { license = value; }
        }
        //---------------------------------------------------------------------
        public string CounterCode
        {
            get { return counterCode; }
            set { counterCode = value; }
        }
        //---------------------------------------------------------------------
        public string CounterDescription
        {
            get { return counterDescription; }
            set { counterDescription = value; }
        }
        //---------------------------------------------------------------------
        public int Value
        {
            // The getter has no parameter, so value here is the field.
            get { return value; }
            set { this.value = value; }
        }
        //---------------------------------------------------------------------
        public string ValueUM
        {
            get { return valueUM; }
            set { valueUM = value; }
        }
        //---------------------------------------------------------------------
        public int Progressivo
        {
            get { return progressivo; }
            set { progressivo = value; }
        }
        #endregion
    }

    /// <summary>
    /// Customer contact row. Its names differ from CustomerPrimary (ZIPCode against CAP, VAT
    /// against PartitaIVA), and telephone and fax are split into prefix and number. Copying between
    /// the two classes needs explicit mapping.
    /// </summary>
    public class CustomersInfo
    {
        int customerCode; //int
        string companyName; //string
        string address; //string
        string numAddress; //string
        string zipCode; //string
        string city; //string
        string province; //string
        string vat; //string
        string prefixTelephone; //string
        string telephone; //string
        string prefixFax; //string
        string fax; //string
        string eMail; //string
        string fiscalCode;
        string secretCode;

        #region Properties
        //---------------------------------------------------------------------
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }
        //---------------------------------------------------------------------
        public string CompanyName {
            get { return companyName; }
            set { companyName = value; }
        }
        //---------------------------------------------------------------------
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        //---------------------------------------------------------------------
        public string NumAddress
        {
            get { return numAddress; }
            set { numAddress = value; }
        }
        //---------------------------------------------------------------------
        public string ZIPCode
        {
            get { return zipCode; }
            set { zipCode = value; }
        }
        //---------------------------------------------------------------------
        public string City
        {
            get { return city; }
            set { city = value; }
        }
        //---------------------------------------------------------------------
        public string Province
        {
            get { return province; }
            set { province = value; }
        }
        //---------------------------------------------------------------------
        public string VAT
        {
            get { return vat; }
            set { vat = value; }
        }
        //---------------------------------------------------------------------
        public string PrefixTelephone
        {
            get { return prefixTelephone; }
            set { prefixTelephone = value; }
        }
        //---------------------------------------------------------------------
        public string Telephone 
        { 
            get { return telephone; }
            set { telephone = value; }
        }
        //---------------------------------------------------------------------
        public string PrefixFax
        {
            get { return prefixFax; }
            set { prefixFax = value; }
        }
        //---------------------------------------------------------------------
        public string Fax
        {
            get { return fax; }
            set { fax = value; }
        }
        //---------------------------------------------------------------------
        public string EMail
        {
            get { return eMail; }
            set { eMail = value; }
        }
        //---------------------------------------------------------------------
        public string Version
        {
            // Read-only constant with no backing field and no setter. Every instance reports the
            // same string, and changing it here changes it for all.
            get { return "03.00.00"; }
        }
        //---------------------------------------------------------------------
        public string FiscalCode
        {
            get {return fiscalCode;}
            set {fiscalCode = value;}
        }
        //---------------------------------------------------------------------
        public string SecretCode
        {
            get { return secretCode; }
            set { secretCode = value; }
        }
        #endregion
    }

    /// <summary>
    /// Domain row. EndDate defaults to DateTime.MinValue, so an unset row compares as earlier than
    /// any real date.
    /// </summary>
    public class DomainInfo
    {
        int domainCode; //int
        int groupCode; // int
        int customerCode; //int
        Guid customerProductLicenseGUID; //Guid
        string productCode; // string
        string packageCode; //string
        int productNumber; //int
        string domainDescription; //string
        string customerDescription; //string
        string packageDescription; //string
        string productDescription; //string
        string groupDescription; //string
        bool isGroup; //bool
        DateTime endDate; //DateTime
        /// <summary>
        /// License holds the zero value of LicenseType until set, and RequestSLType likewise holds
        /// the zero value of RequestTypeSL.
        /// </summary>
        LicenseType license; //LicenseType
        int requestSLNumber; // int
        RequestTypeSL requestSLType; // RequestTypeSL
        string secretCode;

        #region Properties
        //-----------------------------------------------------------------------
        public int DomainCode
        {
            get { return domainCode; }
            set { domainCode = value; }
        }
        //-----------------------------------------------------------------------
        public int GroupCode
        {
            get { return groupCode; }
            set { groupCode = value; }
        }
        //-----------------------------------------------------------------------
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }
        //-----------------------------------------------------------------------
        public Guid CustomerProductLicenseGUID
        {
            get { return customerProductLicenseGUID; }
            set { customerProductLicenseGUID = value; }
        }
        //-----------------------------------------------------------------------
        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }
        //-----------------------------------------------------------------------
        public string PackageCode
        {
            get { return packageCode; }
            set { packageCode = value; }
        }
        //-----------------------------------------------------------------------
        public int ProductNumber
        {
            get { return productNumber; }
            set { productNumber = value; }
        }
        //-----------------------------------------------------------------------
        public string DomainDescription
        {
            get { return domainDescription; }
            set { domainDescription = value; }
        }
        //-----------------------------------------------------------------------
        public string CustomerDescription
        {
            get { return customerDescription; }
            set { customerDescription = value; }
        }
        //-----------------------------------------------------------------------
        public string PackageDescription
        {
            get { return packageDescription; }
            set { packageDescription = value; }
        }
        //-----------------------------------------------------------------------
        public string ProductDescription
        {
            get { return productDescription; }
            set { productDescription = value; }
        }
        //-----------------------------------------------------------------------
        public string GroupDescription
        {
            get { return groupDescription; }
            set { groupDescription = value; }
        }
        //-----------------------------------------------------------------------
        public bool IsGroupBoss
        {
            // The public name is IsGroupBoss, backed by isGroup. ModulesInfo exposes its isGroup
            // field as IsGroup, so the two classes use different property names for it.
            get { return isGroup; }
            set { isGroup = value; }
        }
        //-----------------------------------------------------------------------
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }
        //-----------------------------------------------------------------------
        public LicenseType License
        {
            get { return license; }
            set { license = value; }
        }
        //-----------------------------------------------------------------------
        public int RequestSLNumber
        {
            get { return requestSLNumber; }
            set { requestSLNumber = value; }
        }
        //-----------------------------------------------------------------------
        public RequestTypeSL RequestSLType
        {
            get { return requestSLType; }
            set { requestSLType = value; }
        }
        //-----------------------------------------------------------------------
        public string SecretCode 
        {
            get { return secretCode; }
            set { secretCode = value; }
        }
        #endregion
    }

    /// <summary>
    /// Module row. The following pairs are not checked against each other here: WSNumberBusy and
    /// WSNumber, DocNumberUsed and DocNumber, ValidTo and ValidFrom. A busy count above the total,
    /// or an end before the start, is stored as given.
    /// </summary>
    public class ModulesInfo
    {
        int domainCode; // int
        int groupCode; //int
        int customerCode; //int
        Guid customerProductLicenseGUID; //Guid
        string packageCode; //string
        string productCode; //string
        LicenseType license; //LicenseType
        string moduleCode; //string
        string moduleDescription; //string
        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        int level; // int 
        int wsNumber; //int
        int wsNumberBusy; //int
        /// <summary>
        /// Paired with the DocNumberUM text; no unit conversion happens here.
        /// </summary>
        int docNumber; // int
        string docNumberUM; // string
        DateTime validFrom; //DateTime
        DateTime validTo; //datetime
        bool isGroup; //bool
        int progressivo; // int 
        int docNumberUsed; //int
        #region Properties
        //--------------------------------------------------------------------------
        public int DomainCode
        {
            get { return domainCode; }
            set { domainCode = value; }
        }
        //--------------------------------------------------------------------------
        public int GroupCode
        {
            get { return groupCode; }
            set { groupCode = value; }
        }
        //--------------------------------------------------------------------------
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }
        //--------------------------------------------------------------------------
        public Guid CustomerProductLicenseGUID
        {
            get { return customerProductLicenseGUID; }
            set { customerProductLicenseGUID = value; }
        }
        //--------------------------------------------------------------------------
        public string PackageCode 
        {
            get { return packageCode; }
            set { packageCode = value; }
        }
        //--------------------------------------------------------------------------
        public string ProductCode 
        {
            get { return productCode; }
            set { productCode = value; }
        }
        //--------------------------------------------------------------------------
        public LicenseType License 
        {
            get { return license; }
            set { license = value; }
        }
        //--------------------------------------------------------------------------
        public string ModuleCode 
        {
            get { return moduleCode; }
            set { moduleCode = value; }
        }
        //--------------------------------------------------------------------------
        public string ModuleDescription 
        {
            get { return moduleDescription; }
            set { moduleDescription = value; }
        }
        //--------------------------------------------------------------------------
        public int Level 
        {
            get { return level; }
            set { level = value; }
        }
        //--------------------------------------------------------------------------
        public int WSNumber 
        {
            get { return wsNumber; }
            set { wsNumber = value; }
        }
        //--------------------------------------------------------------------------
        public int WSNumberBusy 
        {
            get { return wsNumberBusy; }
            set { wsNumberBusy = value; }
        }
        //--------------------------------------------------------------------------
        public int DocNumber 
        {
            get { return docNumber; }
            set { docNumber = value; }
        }
        //--------------------------------------------------------------------------
        public string DocNumberUM 
        {
            get { return docNumberUM; }
            set { docNumberUM = value; }
        }
        //--------------------------------------------------------------------------
        public DateTime ValidFrom
        {
            get { return validFrom; }
            set { validFrom = value; }
        }
        //--------------------------------------------------------------------------
        public DateTime ValidTo 
        {
            get { return validTo; }
            set { validTo = value; }
        }
        //--------------------------------------------------------------------------
        public bool IsGroup 
        {
            get { return isGroup; }
            set { isGroup = value; }
        }
        //--------------------------------------------------------------------------
        public int Progressivo 
        {
            get { return progressivo; }
            set { progressivo = value; }
        }
        //--------------------------------------------------------------------------
        public int DocNumberUsed
        {
            get { return docNumberUsed; }
            set { docNumberUsed = value; }
        }
        #endregion
    }

    /// <summary>
    /// Product row. Unlike the other *Info classes it carries no License, and EndDate defaults to
    /// DateTime.MinValue.
    /// </summary>
    public class ProductsInfo
    {
        int domainCode; //int
        int groupCode; //int
        int customerCode; //int
        Guid customerProductLicenseGUID; //Guid
        string packageCode; //string
        string productCode; //string
        int productNumber; //int
        DateTime endDate; //datetime
        #region Properties
        //------------------------------------------------------------
        public int DomainCode
        {
            get { return domainCode; }
            set { domainCode = value; }
        }
        //------------------------------------------------------------
        public int GroupCode
        {
            get { return groupCode; }
            set { groupCode = value; }
        }
        //------------------------------------------------------------
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }
        //------------------------------------------------------------
        public Guid CustomerProductLicenseGUID
        {
            get { return customerProductLicenseGUID; }
            set { customerProductLicenseGUID = value; }
        }
        //------------------------------------------------------------
        public string PackageCode
        {
            get { return packageCode; }
            set { packageCode = value; }
        }
        //------------------------------------------------------------
        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }
        //------------------------------------------------------------
        public int ProductNumber
        {
            get { return productNumber; }
            set { productNumber = value; }
        }
        //------------------------------------------------------------
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }
        #endregion
    }

    /// <summary>
    /// Service row. IsEnabled defaults to false, so a row whose flag was never set reads as
    /// disabled.
    /// </summary>
    public class ServicesInfo
    {
        int domainCode; //int
        int groupCode; // int 
        int customerCode; //int
        Guid customerProductLicenseGUID; //Guid
        string packageCode; //string
        string productCode; //string
        LicenseType license; //LicenseType
        string serviceCode; //string
        string serviceDescription; //string
        bool isEnabled; //bool
        int progressivo; //int 
        #region Properties
        //-------------------------------------------------------------------
        public int DomainCode
        {
            get { return domainCode; }
            set { domainCode = value; }
        }
        //-------------------------------------------------------------------
        public int GroupCode
        {
            get { return groupCode; }
            set { groupCode = value; }
        }
        //-------------------------------------------------------------------
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }
        //-------------------------------------------------------------------
        public Guid CustomerProductLicenseGUID
        {
            get { return customerProductLicenseGUID; }
            set { customerProductLicenseGUID = value; }
        }
        //-------------------------------------------------------------------
        public string PackageCode
        {
            get { return packageCode; }
            set { packageCode = value; }
        }
        //-------------------------------------------------------------------
        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }
        //-------------------------------------------------------------------
        public LicenseType License
        {
            get { return license; }
            set { license = value; }
        }
        //-------------------------------------------------------------------
        public string ServiceCode
        {
            get { return serviceCode; }
            set { serviceCode = value; }
        }
        //-------------------------------------------------------------------
        public string ServiceDescription
        {
            get { return serviceDescription; }
            set { serviceDescription = value; }
        }
        //-------------------------------------------------------------------
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
        //-------------------------------------------------------------------
        public int Progressivo
        {
            get { return progressivo; }
            set { progressivo = value; }
        }
        #endregion
    }
}
