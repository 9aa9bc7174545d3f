/*
 * Carries one customer's master record: company name, postal and contact details, tax identifiers,
 * fingerprint, request type and secret code. It is only [Serializable], not MarshalByRefObject, so
 * a formatter or remoting call gives the receiver its own copy. Main exposes one instance as
 * CustomerPrimaryCurrent. Several members mirror CustomerRequest: CustomerCode, ProductNumber,
 * FingerPrint, CustomerType, SecretCode and HeadQuarter.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;
    [Serializable]
    public class CustomerPrimary
    {
        #region Members
        int customerCode;
        int productNumber;
        string companyName;
        string address;
        string numAddress;
        string city;
        string cap;
        string province;
        string country;
        string telephon;
        string fax;
        string eMail;
        string partitaIVA;
        string fingerPrint;
        /// <summary>
        /// The property over this field is called CustomerType. Serializers that work on fields,
        /// such as the binary formatter, record the field name, so renaming the field changes the
        /// stored form.
        /// </summary>
        CustomerRequestType customerRequestType;
        string secretCode;
        string headQuarter;
        string fiscalCode;

        #endregion Members
        #region Properties
        /// <summary>
        /// Properties are declared in a different order from the fields, for example NumAddress
        /// before Address. Field-based serialization follows the fields, so this order has no
        /// effect on it.
        /// </summary>
        public int CustomerCode { get { return customerCode; } set { customerCode = value; } }

        public int ProductNumber { get { return productNumber; } set { productNumber = value; } }

        public string CompanyName { get { return companyName; } set { companyName = value; } }

        public string NumAddress { get { return numAddress; } set { numAddress = value; } }

        public string Address { get { return address; } set { address = value; } }

        public string City { get { return city; } set { city = value; } }

        /// <summary>
        /// The upper-case CAP property reads and writes the lower-case cap field.
        /// </summary>
        public string CAP { get { return cap; } set { cap = value; } }

        public string Province { get { return province; } set { province = value; } }

        public string Country { get { return country; } set { country = value; } }

        public string Telephon { get { return telephon; } set { telephon = value; } }

        public string Fax { get { return fax; } set { fax = value; } }

        public string EMail{ get { return eMail; }  set { eMail = value; }}

        public string PartitaIVA { get { return partitaIVA; } set { partitaIVA = value; } }

        public string FingerPrint { get { return fingerPrint; } set { fingerPrint = value; } }

        public CustomerRequestType CustomerType { get { return customerRequestType; } set { customerRequestType = value; } }

        public string SecretCode { get { return secretCode; } set { secretCode = value; } }

        public string HeadQuarter { get { return headQuarter; } set { headQuarter = value; } }

        public string FiscalCode { get { return fiscalCode; } set { fiscalCode = value; } }
        #endregion Properties
    }
}
