using SOLROTIA.Common;

namespace DPService.Model
{
    /// <summary>
    /// Plain data holder with no validation. Every property stores and returns exactly what it is
    /// given, so strings stay null and codes stay 0 until a caller sets them.
    /// </summary>
    public class CustomerPrimary 
    {
        /// <summary>
        /// CustomerCode is an int here but a string on Main, so values moving between the two need
        /// an explicit conversion.
        /// </summary>
        int customerCode; //int
        int productNumber; //int
        string companyName;//string
        string address;//string
        /// <summary>
        /// NumAddress is kept apart from Address, so anything that builds a full address must join
        /// the two itself.
        /// </summary>
        string numAddress;//string
        string city;//string
        string cap;//string
        string province;//string
        string country;//string
        string telephon;//string
        string fax;//string
        string eMail;//string
        string partitaIVA;//string
        string fingerPrint;//string
        /// <summary>
        /// This field is exposed through the CustomerType property, not through a property named
        /// after it. Search for CustomerType when tracing its use.
        /// </summary>
        CustomerRequestType customerRequestType;//CustomerRequestType
        /// <summary>
        /// Held exactly as given; this class applies no encoding or encryption to it.
        /// </summary>
        string secretCode;
        string headQuarter;
        string fiscalCode;
                
        #region Properties
        //---------------------------------------------------------------------
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }
        //---------------------------------------------------------------------
        public int ProductNumber
        {
            get { return productNumber; }
            set { productNumber = value; }
        }

        //---------------------------------------------------------------------
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }
        //---------------------------------------------------------------------
        public string NumAddress
        {
            get { return numAddress; }
            set { numAddress = value; }
        }
        //---------------------------------------------------------------------
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        //---------------------------------------------------------------------
        public string City
        {
            get { return city; }
            set { city = value; }
        }
        //---------------------------------------------------------------------
        public string CAP
        {
            get { return cap; }
            set { cap = value; }
        }
        //---------------------------------------------------------------------
        public string Province
        {
            get { return province; }
            set { province = value; }
        }

        //---------------------------------------------------------------------
        public string Country
        {
            get { return country; }
            set { country = value; }
        }
        //---------------------------------------------------------------------
        public string Telephon
        {
            get { return telephon; }
            set { telephon = value; }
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
        public string PartitaIVA
        {
            get { return partitaIVA; }
            set { partitaIVA = value; }
        }

        //---------------------------------------------------------------------
        public string FingerPrint
        {
            get { return fingerPrint; }
            set { fingerPrint = value; }
        }

        //---------------------------------------------------------------------
        public CustomerRequestType CustomerType
        {
            get { return customerRequestType; }
            set { customerRequestType = value; }
        }

        //---------------------------------------------------------------------
        public string SecretCode
        {
            get { return secretCode; }
            set { secretCode = value; }
        }
        //---------------------------------------------------------------------
        public string HeadQuarter
        {
            get { return headQuarter; }
            set { headQuarter = value; }
        }
        //---------------------------------------------------------------------
        public string FiscalCode
        {
            get { return fiscalCode; }
            set { fiscalCode = value; }
        }
        #endregion
    }
}
