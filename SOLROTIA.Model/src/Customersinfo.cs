/*
 * Holds one customer's registry data as Main lists it under Customers: code, company name, group
 * flag, address, ZIP code, city, province, VAT number, phone and fax with separate prefixes, email
 * and fiscal code. Like the other *Info classes, it derives from MarshalByRefObject and is marked
 * [Serializable]. It also reports a fixed Version string.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;

    [Serializable]
    public class CustomersInfo : MarshalByRefObject
    {
        #region Members
        int customerCode;
        string companyName;
        /// <summary>
        /// Exposed as IsGroup. DomainInfo has a field of the same name, but there it is exposed as
        /// IsGroupBoss.
        /// </summary>
        bool isGroup;
        string address;
        string numAddress;
        string zipCode;
        string city;
        string province;
        string vat;
        /// <summary>
        /// Phone and fax prefixes are stored apart from their numbers, so a full number has to be
        /// built by joining the two strings.
        /// </summary>
        string prefixTelephone;
        string telephone;
        string prefixFax;
        string fax;
        string eMail;
        string fiscalCode;
        #endregion Members

        #region Properties
        public int CustomerCode { get { return customerCode; } set { customerCode = value; } }
        public string CompanyName { get { return companyName; } set { companyName = value; } }
        public bool IsGroup { get { return isGroup; } set { isGroup = value; } }
        public string Address { get { return address; } set { address = value; } }
        public string NumAddress { get { return numAddress; } set { numAddress = value; } }
        public string ZIPCode { get { return zipCode; } set { zipCode = value; } }
        public string City { get { return city; } set { city = value; } }
        public string Province { get { return province; } set { province = value; } }
        public string VAT { get { return vat; } set { vat = value; } }
        public string PrefixTelephone { get { return prefixTelephone; } set { prefixTelephone = value; } }
        public string Telephone { get { return telephone; } set { telephone = value; } }
        public string PrefixFax { get { return prefixFax; } set { prefixFax = value; } }
        public string Fax { get { return fax; } set { fax = value; } }
        public string EMail { get { return eMail; } set { eMail = value; } }
        /// <summary>
        /// Read-only and backed by no field, so the string is not stored when the object is
        /// serialized. Every instance returns the same literal.
        /// </summary>
        public string Version { get { return "03.00.00"; } }
        public string FiscalCode { get { return fiscalCode; } set { fiscalCode = value; } }
        #endregion Properties
    }
}
