/*
 * Describes one incoming customer request: the customer code, machine fingerprint, product number,
 * a CRC string, brand, caller IP, request type, secret code, headquarters and email. It is a plain
 * [Serializable] container with no logic and no validation, so every field holds whatever the
 * caller assigned. Unset strings stay null and unset numbers stay 0.
 */
namespace SOLROTIA.Model
{
    using System;
    using SOLROTIA.Common;
    [Serializable]
    public class CustomerRequest
    {
        #region Members
        int customerCode;
        string fingerPrint;
        int productNumber;
        string crc;
        string brand;
        string ip;
        /// <summary>
        /// A plain bool, so it reads false until a caller sets it.
        /// </summary>
        bool physicalFingerPrintChange;
        CustomerRequestType customerRequestType;
        string secretCode;
        string headQuarter;
        string email;

        #endregion Members

        #region Properties
        public int CustomerCode { get { return customerCode; } set { customerCode = value; } }
        public string FingerPrint { get { return fingerPrint; } set { fingerPrint = value; } }
        public int ProductNumber { get { return productNumber; } set { productNumber = value; } }
        public string Crc { get { return crc; } set { crc = value; } }
        public string Brand { get { return brand; } set { brand = value; } }
        public string IP { get { return ip; } set { ip = value; } }
        public bool PhysicalFingerPrintChange { get { return physicalFingerPrintChange; } set { physicalFingerPrintChange = value; } }
        /// <summary>
        /// Backed by the customerRequestType field. CustomerPrimary exposes the same CustomerType
        /// property with the same enum type.
        /// </summary>
        public CustomerRequestType CustomerType { get { return customerRequestType; } set { customerRequestType = value; } }
        public string SecretCode { get { return secretCode; } set { secretCode = value; } }
        public string HeadQuarter { get { return headQuarter; } set { headQuarter = value; } }
        public string Email { get { return email; } set { email = value; } }
        #endregion Properties
    }
}
