/*
 * Customer master data sent inside a Response as plain public fields; CustomerCode defaults to 0
 * and every string to null, so each string needs a null check before use.
 */
using System;

namespace SOLROTIA.Model
{
    [Serializable]
    public class Response_Customer
    {
        public int CustomerCode;
        public string CompanyName;
        public string Address;
        public string NumAddress;
        public string ZIPCode;
        public string City;
        public string Province;
        public string Vat;
        public string FiscalCode;
        public string PrefixTelephone;
        public string Telephone;
        public string PrefixFax;
        public string Fax;
        public string EMail;
        public string SecretCode;
    }
}
