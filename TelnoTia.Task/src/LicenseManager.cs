/*
 * Turns a customer's purchased modules and services into license data and license key strings. The
 * caller injects the selection, the catalogue dataset and the logger through write-only properties
 * first, because most methods use them without null checks. GetLicense picks which catalogue
 * products the customer gets and fills each one with detail values from GetFunctions and output
 * file names from GetFileName. GetProductLicense then feeds one such product to the key generator.
 * Each value comes from the product's details, otherwise from an existing key file through Decode,
 * otherwise from the default table. IsValidLicense checks an existing key file against a volume
 * serial.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

using SOLROTIA.Common;

using BelnoTra;

using TelnoTia.Model;


namespace TelnoTia.Task
{
    /// <summary>
    /// All lookups share the injected selection and dataset, so calling a setter between calls
    /// changes what later calls return.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// Supplies CodCli and RagSoc to GetLicense.
        /// </summary>
        private DomainInfo domainInfoSele;
        /// <summary>
        /// Only its EndDate is read, as the license end date in GetLicense.
        /// </summary>
        private ProductsInfo productInfoSele;
        /// <summary>
        /// Purchased modules. Their Progressivo codes decide which products GetLicense adds, and
        /// their WSNumber values feed the workstation-based details in GetFunctions.
        /// </summary>
        private List<ModulesInfo> modulesInfoSele;
        /// <summary>
        /// Purchased services. GetFunctions maps a fixed set of Progressivo codes between 115 and
        /// 137 onto detail keys and uses IsEnabled as the value.
        /// </summary>
        private List<ServicesInfo> servicesInfoSele;
        private List<CountersInfo> countersInfoSele;

        /// <summary>
        /// Catalogue data, read from three tables. "Product" has one row per product, with id,
        /// family and desc columns. "default" holds per-product defaults: one column per detail
        /// key, plus fileoutput and fileoutputLegacy. "propertyGrid" has one row per detail, with
        /// id, key, display and type columns.
        /// </summary>
        private DataSet dsDatabaseModules;

        /// <summary>
        /// Debug logger, injected through the Utils setter. Every method except Decode and the
        /// setters writes through it, so it must be set before they are called.
        /// </summary>
        private Utils Log;

        /// <summary>
        /// Each setter only stores the reference it is given; nothing can be read back from outside
        /// the class.
        /// </summary>
        public DomainInfo DomainInfoSele { set => domainInfoSele = value; }
        public ProductsInfo ProductInfoSele { set => productInfoSele = value; }
        public List<ModulesInfo> ModulesInfoSele { set => modulesInfoSele = value; }
        public List<ServicesInfo> ServicesInfoSele { set => servicesInfoSele = value; }
        public List<CountersInfo> CountersInfoSele { set => countersInfoSele = value; }
        public DataSet DsDatabaseModules { set => dsDatabaseModules = value; }
        public Utils Utils { set => Log = value; }

        /// <summary>
        /// Builds the license overview for the current selection. Customer code, RagSoc and end
        /// date come from the injected domain and product info, and each "Product" row becomes a
        /// product entry if a purchased module enables it. The cc, iddps, pin, fingerPrint and
        /// listIP arguments are used here only for the debug log. listIP must not be null, because
        /// its Count is logged.
        /// </summary>
        public LicenseXML GetLicense(int cc, int iddps, string pin, string fingerPrint, List<string> listIP)
        {
            Log.DebugWrite(string.Format("GetLicense"));
            Log.DebugWrite(string.Format("cc: {0}", cc));
            Log.DebugWrite(string.Format("iddps: {0}", iddps));
            // The PIN itself is never written: null or empty logs as an empty string, anything
            // else as four asterisks.
            Log.DebugWrite(string.Format("pin: {0}", string.IsNullOrEmpty(pin) ? string.Empty : "****"));
            Log.DebugWrite(string.Format("listIP Count: {0}", listIP.Count));

            LicenseXML licenseXML = new LicenseXML();

            licenseXML.EndDate = productInfoSele.EndDate;
            licenseXML.CodCli = domainInfoSele.CustomerCode;
            licenseXML.RagSoc = domainInfoSele.CustomerDescription;

            licenseXML.Products = new List<LicenseProductXML>();

            // Select with no filter returns every row in table order, so products appear in the
            // result in catalogue order.
            DataRow[] defaultPros = dsDatabaseModules.Tables["Product"].Select();

            for (int i = 0; i < defaultPros.Length; i++)
            {
                // Reset for each catalogue row. It becomes true only through one of the two module
                // checks below.
                bool add = false;

                // Only the first module whose Progressivo matches this product decides the
                // outcome. After it, the loop breaks even when its Level is 0. For example, with
                // modules 623 at Level 0 and 624 at Level 2, in that list order, "elvatro-money" is
                // not added, because 624 is never reached.
                foreach (ModulesInfo modulesInfo in modulesInfoSele)
                {
                    // Some products have two codes that can enable them: 623/624, 625/626 and
                    // 637/638. Module 630 enables "elvatro-orderman" here and also counts towards
                    // "elvatro-mobile" below.
                    if ((defaultPros[i]["id"].ToString() == "elvatro-cs" && modulesInfo.Progressivo == 616) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-magazzino" && modulesInfo.Progressivo == 618) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-fidelity" && modulesInfo.Progressivo == 619) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-booking" && modulesInfo.Progressivo == 620) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-giacenze" && modulesInfo.Progressivo == 621) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-attendance-register" && modulesInfo.Progressivo == 622) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-money" && modulesInfo.Progressivo == 623) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-money" && modulesInfo.Progressivo == 624) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-video-printer" && modulesInfo.Progressivo == 625) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-video-printer" && modulesInfo.Progressivo == 626) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-display" && modulesInfo.Progressivo == 637) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-display" && modulesInfo.Progressivo == 638) ||
                        (defaultPros[i]["id"].ToString() == "elvatro-orderman" && modulesInfo.Progressivo == 630)
                      )
                    {
                        // A matching module with Level 0 or below is present but does not enable
                        // the product.
                        if (modulesInfo.Level > 0)
                        {
                            add = true;
                        }

                        break;
                    }

                }

                // "elvatro-mobile" depends on the workstation count rather than the Level. Any of
                // modules 628, 629 or 630 with WSNumber above 0 enables it. This check runs after
                // the loop above, so it can only set add to true and never clears it.
                if (defaultPros[i]["id"].ToString() == "elvatro-mobile")
                {
                    foreach (ModulesInfo modulesInfo in modulesInfoSele)
                    {
                        if ((modulesInfo.Progressivo == 628) ||
                             (modulesInfo.Progressivo == 629) ||
                             (modulesInfo.Progressivo == 630))
                        {
                            // A module with WSNumber 0 does not end the search. For example, 628
                            // with 0 workstations followed by 630 with 2 still enables
                            // "elvatro-mobile".
                            if (modulesInfo.WSNumber > 0)
                            {
                                add = true;
                                break;
                            }
                        }
                    }
                }

                if (add)
                {

                    // The entry copies id, family and desc from the catalogue row.
                    LicenseProductXML licenseProductsXML = new LicenseProductXML();

                    licenseProductsXML.Family = defaultPros[i]["family"].ToString(); ;
                    licenseProductsXML.Name = defaultPros[i]["id"].ToString();
                    licenseProductsXML.Description = defaultPros[i]["desc"].ToString();
                    // Source "all" takes every propertyGrid type, so every detail of the product
                    // is included. GetProductLicense later reads values from this list before any
                    // other source.
                    licenseProductsXML.Details = GetFunctions(licenseProductsXML.Name, "all");
                    // Both file names come from the first "default" row of the product; with no
                    // such row they are empty strings.
                    licenseProductsXML.FileName = GetFileName(licenseProductsXML.Name, "fileoutput");
                    licenseProductsXML.FileNameLegacy = GetFileName(licenseProductsXML.Name, "fileoutputLegacy");

                    licenseXML.Products.Add(licenseProductsXML);
                }
            }

            // When no product qualifies, Products is an empty list rather than null.
            return licenseXML;
        }

        /// <summary>
        /// Builds the ElvatroCS key. Each feature value goes through GetFunctionValue and is then
        /// converted to the type the generator expects.
        /// </summary>
        private string GeneraElvatroCS(string volume, bool isTrial, bool IsLegacy, DateTime dtEndFinal, LicenseProductXML licenseProductXML, DataRow[] defaultByProductIDs, string Head, string HeadShort, string localFileFullname, string root)
        {
            Log.DebugWrite(string.Format("GeneraElvatroCS"));
            Log.DebugWrite(string.Format("volume: {0}", volume));
            Log.DebugWrite(string.Format("isTrial: {0}", isTrial));
            Log.DebugWrite(string.Format("IsLegacy: {0}", IsLegacy));
            Log.DebugWrite(string.Format("dtEndFinal: {0}", dtEndFinal));
            Log.DebugWrite(string.Format("Head: {0}", Head));
            Log.DebugWrite(string.Format("localFileFullname: {0}", localFileFullname));
            Log.DebugWrite(string.Format("root: {0}", root));

            // Every lookup passes the decoder product name "ElvatroCS" and the caller's root for
            // the XPath. Convert.ToString turns null into an empty string, and Convert.ToBoolean
            // and Convert.ToInt32 turn it into false and 0. A text value that does not parse, such
            // as "yes" for a boolean, throws. So does a DBNull from an empty default cell, for the
            // boolean and integer keys.
            return LicenseGenerator.ElvatroCS(volume, string.Empty, string.Empty,
                                                            isTrial,
                                                            Convert.ToString(GetFunctionValue(licenseProductXML, defaultByProductIDs, "PowerUser", localFileFullname, root, "ElvatroCS")),
                                                            Head, HeadShort, Convert.ToString(GetFunctionValue(licenseProductXML, defaultByProductIDs, "PasswordDoc", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToString(GetFunctionValue(licenseProductXML, defaultByProductIDs, "PasswordWhite", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToString(GetFunctionValue(licenseProductXML, defaultByProductIDs, "PasswordBlack", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "IntestazioneEC", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitazioneQuadro", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitazioneTerminalini", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToInt32(GetFunctionValue(licenseProductXML, defaultByProductIDs, "NumeroMassimoTerminaliniAbilitati", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitazioneScontrini", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "DivietoStampaComande", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "PasswordUtente", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "UsaElvatroHotelServer", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "UsaElvatroHotelServerConAnteprima", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "UsaElvatroHotelCustomerPlugin", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitazioneElvatroBilancia", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitazioneBarCode", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitazioneTessereConto", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "CommentiASeguireEstesi", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "FattureConElvatroECR", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "TipologiaSalaGrafica", localFileFullname, root, "ElvatroCS")),
                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitaXMLFatturaPA", localFileFullname, root, "ElvatroCS")),
                                                            IsLegacy, dtEndFinal);

        }

        /// <summary>
        /// Generates the key string for the one product named by licenseProductXML.Name, using the
        /// details that GetLicense attached to it. Volume, IsTrial, IsLegacy, Head, HeadShort,
        /// EndDate and OrdermanSerial reach the generator depending on the product. cc, ccDealer,
        /// iddps, pin, OrdermanModel, IsNew and isEmployee are only logged. listIP must not be
        /// null, because its Count is logged.
        /// </summary>
        public string GetProductLicense(int cc, int iddps, string pin, string fingerPrint, List<string> listIP,
                                        string Head, string HeadShort, bool IsLegacy,
                                        string OrdermanModel, string OrdermanSerial,
                                        string Volume, bool IsTrial, bool IsNew, int ccDealer,
                                        bool isEmployee,
                                        LicenseProductXML licenseProductXML,
                                        DateTime EndDate,
                                        string localFileFullname)
        {
            Log.DebugWrite(string.Format("GetProductLicense"));
            Log.DebugWrite(string.Format("cc: {0}", cc));
            Log.DebugWrite(string.Format("ccDealer: {0}", ccDealer));
            Log.DebugWrite(string.Format("iddps: {0}", iddps));
            Log.DebugWrite(string.Format("pin: {0}", string.IsNullOrEmpty(pin) ? string.Empty : "****"));
            Log.DebugWrite(string.Format("listIP Count: {0}", listIP.Count));

            Log.DebugWrite(string.Format("Head: {0}", Head));
            Log.DebugWrite(string.Format("HeadShort: {0}", HeadShort));
            Log.DebugWrite(string.Format("OrdermanModel: {0}", OrdermanModel));
            Log.DebugWrite(string.Format("OrdermanSerial: {0}", OrdermanSerial));
            Log.DebugWrite(string.Format("Volume: {0}", Volume));
            Log.DebugWrite(string.Format("IsLegacy: {0}", IsLegacy));
            Log.DebugWrite(string.Format("IsTrial: {0}", IsTrial));
            Log.DebugWrite(string.Format("IsNew: {0}", IsNew));
            Log.DebugWrite(string.Format("isEmployee: {0}", isEmployee));

            Log.DebugWrite(string.Format("productID: {0}", licenseProductXML.Name));
            Log.DebugWrite(string.Format("localFileFullname: {0}", localFileFullname));

            string productID = licenseProductXML.Name;

            string result = null;
            // Single quotes are doubled because the filter is a DataTable expression in which a
            // quote ends the literal. For example, a'b becomes id='a''b'. A null name becomes
            // id=''.
            string chiaveWhere = string.Format("id='{0}'", (productID ?? string.Empty).Replace("'", "''"));

            // These rows are passed down to GetDefaultValue, which reads only the first of them.
            DataRow[] defaultByProductIDs = dsDatabaseModules.Tables["default"].Select(chiaveWhere);

            // Each case passes its own decoder product name and XML root, so the Decode fallback
            // reads the key file as that product's type.
            switch (productID)
            {
                case "elvatro-cs":

                    #region ElvatroCS

                    // "ElvatroInfo" is the XML root name that the Decode fallback uses to read
                    // values from an existing ElvatroCS key file.
                    result = GeneraElvatroCS(Volume, IsTrial, IsLegacy, EndDate, licenseProductXML, defaultByProductIDs, Head, HeadShort, localFileFullname, "ElvatroInfo");

                    break;
                #endregion

                case "elvatro-mobile":

                    #region ElvatroMobile

                    // Only the Android flag is resolved for this product. GetFunctions derives it
                    // from module 629 when the details were built by GetLicense.
                    result = LicenseGenerator.ElvatroMobileServer(Volume, string.Empty, string.Empty,
                                                                Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "EnableDeviceAndroid", localFileFullname, "ElvatroMobileServerInfo", "ElvatroMobileServer")));

                    #endregion

                    break;

                case "elvatro-magazzino":

                    #region ElvatroMagaCS

                    result = LicenseGenerator.ElvatroMagaCS(Volume, string.Empty, string.Empty,
                                                                                IsTrial,
                                                                                Convert.ToString(GetFunctionValue(licenseProductXML, defaultByProductIDs, "PowerUser", localFileFullname, "ElvatroMagaInfo", "ElvatroMagaCS")),
                                                                                Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "Importazione", localFileFullname, "ElvatroMagaInfo", "ElvatroMagaCS")),
                                                                                Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "BarCodeAbilitato", localFileFullname, "ElvatroMagaInfo", "ElvatroMagaCS")),
                                                                                Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "OrdiniFornitori", localFileFullname, "ElvatroMagaInfo", "ElvatroMagaCS")),
                                                                                Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "EsportazionePDF", localFileFullname, "ElvatroMagaInfo", "ElvatroMagaCS")),
                                                                                Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "Semilavorati", localFileFullname, "ElvatroMagaInfo", "ElvatroMagaCS")),
                                                                                EndDate);

                    break;

                #endregion

                case "elvatro-fidelity":

                    #region ElvatroFidelity

                    result = LicenseGenerator.ElvatroFidelity(Volume, string.Empty, string.Empty,
                                                                        IsTrial,
                                                                        Convert.ToString(GetFunctionValue(licenseProductXML, defaultByProductIDs, "PowerUser", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "InterfacciamentoElvatro", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "LettoreSeriale", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "GestioneCodiciSerialiPerAssociazione", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "GestioneCISACard", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "RicicloCard", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "EmailManager", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "StampeConElvatroECR", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "AbilitaHotel", localFileFullname, "ElvatroFidelityInfo", "ElvatroFidelity")),
                                                                        EndDate);

                    break;

                #endregion

                case "elvatro-booking":

                    #region ElvatroBookings

                    // Remaining time in fractional days, so an EndDate exactly now or earlier
                    // counts as expired.
                    double temp = (EndDate - DateTime.Now).TotalDays;
                    // evito la richiesta di chiave scaduta
                    if (temp <= 0)
                    {
                        Log.DebugWrite(string.Format("EndDate forzata da: {0}", EndDate));

                        // For example, an EndDate of yesterday becomes this moment plus one day.
                        // The change is local to this case; the other products receive EndDate
                        // unchanged.
                        EndDate = DateTime.Now.AddDays(1);

                        Log.DebugWrite(string.Format("a oggi + 1: {0}", EndDate));
                    }

                    result = LicenseGenerator.ElvatroBookings(Volume, string.Empty, string.Empty,
                                                                            IsTrial,
                                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "bContratti", localFileFullname, "ElvatroBookingsInfo", "ElvatroBookings")),
                                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "bStampeA4", localFileFullname, "ElvatroBookingsInfo", "ElvatroBookings")),
                                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "bStampeCompatte", localFileFullname, "ElvatroBookingsInfo", "ElvatroBookings")),
                                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "bElvatro", localFileFullname, "ElvatroBookingsInfo", "ElvatroBookings")),
                                                                            Convert.ToBoolean(GetFunctionValue(licenseProductXML, defaultByProductIDs, "bContrattiAccordi", localFileFullname, "ElvatroBookingsInfo", "ElvatroBookings")),
                                                                            EndDate);

                    break;

                #endregion

                case "elvatro-giacenze":

                    #region ElvatroGiacenze

                    result = LicenseGenerator.ElvatroGiacenze(Volume, string.Empty, string.Empty, IsLegacy);

                    break;

                #endregion

                case "elvatro-money":

                    #region ElvatroMoney

                    result = LicenseGenerator.ElvatroMoney(Volume, string.Empty, string.Empty);

                    // The fresh key is decoded as "ElvatroMoney" straight after it is generated. The
                    // return value is discarded, so this call affects the result only if it
                    // throws.
                    LicenseDecoder.DecodeKnown("ElvatroMoney", result);

                    break;

                #endregion

                case "elvatro-video-printer":

                    #region ElvatroVideoPrinter

                    result = LicenseGenerator.ElvatroVideoPrinter(Volume, string.Empty, string.Empty);

                    // Same post-generation decode as for ElvatroMoney, under the
                    // ElvatroVideoPrinter name.
                    LicenseDecoder.DecodeKnown("ElvatroVideoPrinter", result);

                    break;

                #endregion

                case "elvatro-attendance-register":

                    #region ElvatroAttendanceRegister

                    result = LicenseGenerator.ElvatroAttendanceRegister(Volume, string.Empty, string.Empty, IsLegacy);

                    break;

                #endregion

                case "elvatro-display":

                    #region ElvatroDisplay

                    result = LicenseGenerator.ElvatroDisplay(Volume, string.Empty, string.Empty);

                    break;
                #endregion

                case "elvatro-orderman":

                    #region ElvatroOrderman

                    // Only the serial goes into this key; volume, trial flag and end date are not
                    // passed.
                    result = LicenseGenerator.ElvatroOrderman(OrdermanSerial);

                    break;
                    #endregion
            }

            // Null when the product name matches none of the cases, including a null name.
            return result;

        }

        /// <summary>
        /// Reads the key file as text, lets the decoder detect its type and compares the decoded
        /// object's AuthVolumeSerial field with volume, ignoring case. productID is only logged.
        /// The result is false when the type has no such field or the values differ. A missing file
        /// throws from File.ReadAllText, and a null decoded object throws at GetType, since nothing
        /// here catches.
        /// </summary>
        public bool IsValidLicense(string productID, string volume, string localFileFullname)
        {
            bool isValid = false;

            Log.DebugWrite(string.Format("IsValidLicense"));
            Log.DebugWrite(string.Format("productID: {0}", productID));
            Log.DebugWrite(string.Format("volume: {0}", volume));
            Log.DebugWrite(string.Format("localFileFullname: {0}", localFileFullname));

            var allText = File.ReadAllText(localFileFullname);

            object obj = LicenseDecoder.DecodeUnknown(allText);

            // GetFields returns public fields only, so a property named AuthVolumeSerial would not
            // be found and the result stays false.
            FieldInfo[] fieldInfo = obj.GetType().GetFields();

            foreach (FieldInfo fI in fieldInfo)
            {
                if (fI.Name == "AuthVolumeSerial")
                {
                    // The cast requires the field to be a string. For example, "ABC123" matches a
                    // volume of "abc123", while a null field matches only a null volume.
                    if (string.Compare((string)fI.GetValue(obj), volume, true) == 0)
                    {
                        isValid = true;
                    }

                    // Stops at the first field with that name, whether or not it matched.
                    break;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Reads one value from an existing key file. It decodes the file as productName,
        /// serializes the decoded object to XML and returns the inner text of the node root/key.
        /// Any exception (missing file, decode or serialization failure, or missing node) gives
        /// null. GetFunctionValue treats that null as the signal to fall back to the default table.
        /// </summary>
        public string Decode(string localFileFullname, string productID, string key, string root, string productName)
        {
            string result = null;
            try
            {

                byte[] bytes = File.ReadAllBytes(localFileFullname);

                string text = null;

                string contents = string.Empty;

                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes the char with the same code, 0 to 255, with no UTF-8
                    // decoding. For example, byte 0xE9 becomes 'é', and a two-byte UTF-8 sequence
                    // stays as two separate chars.
                    char asciiChar = (char)bytes[i];

                    contents += asciiChar.ToString();
                }


                object obj = LicenseDecoder.DecodeKnown(productName, contents);

                using (StringWriter textWriter = new StringWriter())
                {
                    // XmlSerializer names the document element after the object's type unless the
                    // type overrides it, so root must match that element name for the XPath to
                    // find anything.
                    XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                    xmlSerializer.Serialize(textWriter, obj);
                    text = textWriter.ToString();

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(text);

                    // root and key are joined into an XPath. For example, "ElvatroInfo" and
                    // "PowerUser" give "ElvatroInfo/PowerUser". When that node is absent,
                    // SelectSingleNode returns null and the exception is caught below.
                    result = xmlDocument.SelectSingleNode(root + "/" + key).InnerText;
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Returns the named column of the first "default" row for the product. Only "fileoutput"
        /// and "fileoutputLegacy" are accepted, compared ignoring case. Any other source, or no
        /// matching row, gives an empty string, and so does a DBNull cell, because DBNull.ToString
        /// returns one.
        /// </summary>
        public string GetFileName(string productID, string source)
        {
            Log.DebugWrite(string.Format("GetFileName"));
            Log.DebugWrite(string.Format("productID: {0}", productID));
            Log.DebugWrite(string.Format("source: {0}", source));

            string chiaveWhere = string.Format("id='{0}'", (productID ?? string.Empty).Replace("'", "''"));

            DataRow[] propertyGridRows = dsDatabaseModules.Tables["propertyGrid"].Select(chiaveWhere);
            DataRow[] defaultRows = dsDatabaseModules.Tables["default"].Select(chiaveWhere);

            if (string.Compare(source, "fileoutput", true) == 0 || string.Compare(source, "fileoutputLegacy", true) == 0)
            {
                foreach (DataRow dr in defaultRows)
                {
                    // Returning inside the loop means only the first matching row is ever read.
                    return dr[source].ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the detail list for one product. There is one entry per "propertyGrid" row whose
        /// type matches source, or per row of any type when source is "all". The value comes from
        /// the customer's modules or services when a rule below applies, otherwise from the
        /// product's "default" row, converted according to the row's type. Any exception ends the
        /// build, and the entries collected so far are returned. For example, a key with no column
        /// in "default" cuts the list at that detail.
        /// </summary>
        public List<LicenseProductsDetailXML> GetFunctions(string productID, string source)
        {
            Log.DebugWrite(string.Format("GetFunctions"));
            Log.DebugWrite(string.Format("productID: {0}", productID));
            Log.DebugWrite(string.Format("source: {0}", source));

            List<LicenseProductsDetailXML> result = new List<LicenseProductsDetailXML>();

            string chiaveWhere = string.Empty;

            try
            {

                chiaveWhere = string.Format("id='{0}'", (productID ?? string.Empty).Replace("'", "''"));

                DataRow[] propertyGridRows = dsDatabaseModules.Tables["propertyGrid"].Select(chiaveWhere);

                DataRow[] defaultRows = dsDatabaseModules.Tables["default"].Select(chiaveWhere);

                foreach (DataRow propertyGridDataRow in propertyGridRows)
                {
                    LicenseProductsDetailXML licenseProductsDetailXML = new LicenseProductsDetailXML();

                    licenseProductsDetailXML.Key = propertyGridDataRow["key"].ToString();
                    licenseProductsDetailXML.Description = propertyGridDataRow["display"].ToString();
                    licenseProductsDetailXML.DescriptionSOLROTIA = "";

                    // Stays null unless one of the rules below applies. Null means the default row
                    // supplies the value.
                    object valueFromSystemDatabase = null;

                    #region //Numero di WS a sistema
                    if (licenseProductsDetailXML.Key == "NumeroMassimoTerminaliniAbilitati" || licenseProductsDetailXML.Key == "AbilitazioneTerminalini")
                    {
                        // Sums workstations over modules 628, 629 and 630. For example, 2 + 0 + 3
                        // gives 5 terminals and AbilitazioneTerminalini true. With none of those
                        // modules the total is 0, which still counts as a system value, so the
                        // default row is never consulted for these two keys.
                        Int32 totale = 0;
                        foreach (ModulesInfo modulesInfo in modulesInfoSele)
                        {
                            if (modulesInfo.Progressivo == 628 ||
                                modulesInfo.Progressivo == 629 ||
                                modulesInfo.Progressivo == 630
                                )
                            {
                                totale = totale + modulesInfo.WSNumber;
                            }

                        }

                        if (licenseProductsDetailXML.Key == "NumeroMassimoTerminaliniAbilitati")
                        {
                            valueFromSystemDatabase = totale;
                        }

                        if (licenseProductsDetailXML.Key == "AbilitazioneTerminalini")
                        {
                            valueFromSystemDatabase = (totale > 0 ? true : false);
                        }
                    }
                    #endregion

                    #region ABILITAZIONE MOBILE ANDROID

                    // Only the first module 629 decides: WSNumber above 0 gives true, otherwise
                    // false. Without module 629 the value stays null and the default applies.
                    if (licenseProductsDetailXML.Key == "EnableDeviceAndroid")
                    {
                        foreach (ModulesInfo modulesInfo in modulesInfoSele)
                        {
                            if (modulesInfo.Progressivo == 629)
                            {
                                if (modulesInfo.WSNumber > 0)
                                {
                                    valueFromSystemDatabase = true;
                                    break;
                                }
                                else
                                {
                                    valueFromSystemDatabase = false;
                                    break;
                                }
                            }
                        }
                    }
                    #endregion

                    #region ABILITAZIONE FATTURAZIONE ELETTRONICA

                    // Module 639 decides this flag by its WSNumber, not its Level. Without module
                    // 639 the default applies.
                    if (licenseProductsDetailXML.Key == "AbilitaXMLFatturaPA")
                    {
                        foreach (ModulesInfo modulesInfo in modulesInfoSele)
                        {
                            if (modulesInfo.Progressivo == 639)
                            {
                                valueFromSystemDatabase = (modulesInfo.WSNumber > 0 ? true : false);
                                break;
                            }
                        }
                    }
                    #endregion

                    #region elvatro-cs

                    // Only the first purchased service with the code mapped to this key supplies
                    // its IsEnabled. A key with no mapping, or whose service was not purchased,
                    // keeps the default.
                    foreach (ServicesInfo servicesInfo in servicesInfoSele)
                    {
                        if ((licenseProductsDetailXML.Key == "AbilitazioneScontrini" && servicesInfo.Progressivo == 115) ||
                            (licenseProductsDetailXML.Key == "UsaElvatroHotelServer" && servicesInfo.Progressivo == 116) ||
                            (licenseProductsDetailXML.Key == "AbilitazioneElvatroBilancia" && servicesInfo.Progressivo == 117) ||
                            (licenseProductsDetailXML.Key == "AbilitazioneBarCode" && servicesInfo.Progressivo == 118) ||
                            (licenseProductsDetailXML.Key == "AbilitazioneTessereConto" && servicesInfo.Progressivo == 119) ||
                            (licenseProductsDetailXML.Key == "FattureConElvatroECR" && servicesInfo.Progressivo == 120) ||
                            (licenseProductsDetailXML.Key == "Importazione" && servicesInfo.Progressivo == 122) ||
                            (licenseProductsDetailXML.Key == "OrdiniFornitori" && servicesInfo.Progressivo == 123) ||
                            (licenseProductsDetailXML.Key == "EsportazionePDF" && servicesInfo.Progressivo == 124) ||
                            (licenseProductsDetailXML.Key == "Semilavorati" && servicesInfo.Progressivo == 125) ||
                            (licenseProductsDetailXML.Key == "LettoreSeriale" && servicesInfo.Progressivo == 126) ||
                            (licenseProductsDetailXML.Key == "GestioneCodiciSerialiPerAssociazione" && servicesInfo.Progressivo == 127) ||
                            (licenseProductsDetailXML.Key == "GestioneCISACard" && servicesInfo.Progressivo == 128) ||
                            (licenseProductsDetailXML.Key == "RicicloCard" && servicesInfo.Progressivo == 129) ||
                            (licenseProductsDetailXML.Key == "EmailManager" && servicesInfo.Progressivo == 130) ||
                            (licenseProductsDetailXML.Key == "StampeConElvatroECR" && servicesInfo.Progressivo == 131) ||
                            (licenseProductsDetailXML.Key == "AbilitaHotel" && servicesInfo.Progressivo == 132) ||
                            (licenseProductsDetailXML.Key == "bContratti" && servicesInfo.Progressivo == 133) ||
                            (licenseProductsDetailXML.Key == "bStampeA4" && servicesInfo.Progressivo == 134) ||
                            (licenseProductsDetailXML.Key == "bStampeCompatte" && servicesInfo.Progressivo == 135) ||
                            (licenseProductsDetailXML.Key == "bElvatro" && servicesInfo.Progressivo == 136) ||
                           (licenseProductsDetailXML.Key == "bContrattiAccordi" && servicesInfo.Progressivo == 137))
                        {
                            valueFromSystemDatabase = servicesInfo.IsEnabled;
                            break;
                        }
                    }

                    #endregion

                    // The entry is added once for each matching default row, so a product with no
                    // "default" row yields no details at all.
                    foreach (DataRow defaultRow in defaultRows)
                    {
                        // A system value always wins over the default cell. For example, a default
                        // of 1 terminal with modules totalling 5 stores 5.
                        if (string.Compare(source, propertyGridDataRow["type"].ToString(), true) == 0 || string.Compare(source, "all", true) == 0)
                        {

                            // The row's type fixes the stored type: "boolean" stores a bool,
                            // "number" an int, "datetime" a DateTime, and "all", "textarea" and
                            // "string" a string. A type not listed here leaves Value null, but the
                            // entry is still added.
                            switch (propertyGridDataRow["type"].ToString())
                            {
                                case "all":
                                    licenseProductsDetailXML.Value = valueFromSystemDatabase == null ? Convert.ToString(defaultRow[licenseProductsDetailXML.Key]) : Convert.ToString(valueFromSystemDatabase);
                                    break;
                                case "textarea":
                                    licenseProductsDetailXML.Value = valueFromSystemDatabase == null ? Convert.ToString(defaultRow[licenseProductsDetailXML.Key]) : Convert.ToString(valueFromSystemDatabase);
                                    break;
                                case "string":
                                    licenseProductsDetailXML.Value = valueFromSystemDatabase == null ? Convert.ToString(defaultRow[licenseProductsDetailXML.Key]) : Convert.ToString(valueFromSystemDatabase);
                                    break;
                                case "boolean":
                                    licenseProductsDetailXML.Value = valueFromSystemDatabase == null ? Convert.ToBoolean(defaultRow[licenseProductsDetailXML.Key]) : Convert.ToBoolean(valueFromSystemDatabase);
                                    break;
                                case "datetime":
                                    licenseProductsDetailXML.Value = valueFromSystemDatabase == null ? Convert.ToDateTime(defaultRow[licenseProductsDetailXML.Key]) : Convert.ToDateTime(valueFromSystemDatabase);
                                    break;
                                case "number":
                                    // Convert.ToInt32 of a bool system value gives 1 or 0, and a
                                    // default cell holding text that is not a number throws, which
                                    // ends the whole list build.
                                    licenseProductsDetailXML.Value = valueFromSystemDatabase == null ? Convert.ToInt32(defaultRow[licenseProductsDetailXML.Key]) : Convert.ToInt32(valueFromSystemDatabase);
                                    break;
                            }

                            result.Add(licenseProductsDetailXML);

                        }
                    }

                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Resolves one detail value in three steps: the product's Details list, then the existing
        /// key file through Decode, then the first default row. Each later source is tried only
        /// while the result is still null. So a detail present in Details but with a null Value,
        /// for example one whose type is not converted, still falls through to the key file.
        /// Details must not be null, because it is enumerated directly.
        /// </summary>
        private object GetFunctionValue(LicenseProductXML licenseProductXML, DataRow[] defaultByProductIDs, string key, string localFileFullname, string root, string productName)
        {
            object result = null;

            Log.DebugWrite(string.Format("GetFunctionValue"));
            Log.DebugWrite(string.Format("key: {0}", key));

            foreach (LicenseProductsDetailXML licenseProductsDetailXML in licenseProductXML.Details)
            {
                if (licenseProductsDetailXML.Key == key)
                {
                    result = licenseProductsDetailXML.Value;
                    break;
                }
            }

            if (result == null)
            {
                // For example, when Details has no "PowerUser" entry, the value is read from node
                // root/PowerUser of the file at localFileFullname.
                result = Decode(localFileFullname, licenseProductXML.Name, key, root, productName);
            }

            if (result == null)
            {
                // Decode returns null on any failure, so a missing or unreadable key file leads
                // here.
                result = GetDefaultValue(defaultByProductIDs, key);
            }

            Log.DebugWrite(string.Format("result: {0}", result));

            return result;

        }

        /// <summary>
        /// Returns the key column of the first row, or null when there are no rows. A key with no
        /// matching column throws, as DataRow indexing by an unknown name does.
        /// </summary>
        private object GetDefaultValue(DataRow[] defaultByProductIDs, string key)
        {
            Log.DebugWrite(string.Format("GetDefaultValue"));
            Log.DebugWrite(string.Format("key: {0}", key));


            foreach (DataRow defaultRow in defaultByProductIDs)
            {
                Log.DebugWrite(string.Format("return : {0}", defaultRow[key]));

                // An empty cell returns DBNull.Value rather than null, and callers receive it as a
                // value.
                return defaultRow[key];
            }

            Log.DebugWrite(string.Format("return : {0}", "null"));

            return null;
        }

    }
}
