/*
 * Acts as the console's client for a remote licence service and as a query layer over the licence
 * model that service returns. TCPStart opens the single ModelTCP connection, trying a saved
 * host:port first and, only when none is saved, the local host name and then each local address.
 * Every command method then sends one text header with an optional binary payload, waits for one
 * reply, and turns the '|'-separated reply text into a ResponseMessage whose Status comes from
 * STOP, PASS or LOCK tokens. GetModelConsole decrypts the service's snapshot and copies it into
 * the shared Main instance. The domain, customer, module, service and counter lookups, the
 * DataTables and the sub-licence request builder all read those lists, so they depend on an
 * earlier successful refresh. Settings are kept in an ini-style NAME=value file, and local proxy
 * settings in an XML file with an encrypted password.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using SOLROTIA.Common;
using SOLROTIA.Model;
using SOLROTIA.Plugin;

namespace TelnoTia.Model
{
    /// <summary>
    /// Owns one ModelTCP connection and one Utils instance and releases both in Dispose. The Main
    /// and Proxy objects it works on belong to the caller and are changed in place. Commands run
    /// strictly as one send followed by one receive on the shared connection, so two commands must
    /// not run at the same time on one instance or on copies made by GetCopy.
    /// </summary>
    public class Methods : IDisposable
    {
        #region region fields
        /// <summary>
        /// Set by TCPStart and cleared by TCPStop or through the public setter. No command method
        /// reads it, so a command sent while it is false still goes to ModelTCP.
        /// </summary>
        bool           isTCPConnected;
        /// <summary>
        /// Endpoint that TCPStart last opened, taken either from the saved ServiceIP line or from
        /// the discovery loop.
        /// </summary>
        IPDPS          serviceIP;
        /// <summary>
        /// The one connection every command travels on. It is created in the constructor but stays
        /// closed until TCPStart calls Open. Dispose sets it to null, and no command method may run
        /// after that.
        /// </summary>
        ModelTCP       modelTCP;
        Constants      constants;
        /// <summary>
        /// The Main supplied by the caller. GetModelConsole overwrites its lists and counters, and
        /// the lookup, grid and request-building methods read those lists. All of these methods
        /// share this one object.
        /// </summary>
        Main           modelConsole;
        /// <summary>
        /// Filled field by field by GetModelProxy. GetModelConsole then copies these values into a
        /// ProxySetup.
        /// </summary>
        Proxy          modelConsoleProxy;
        /// <summary>
        /// Full path of the settings file that LoadProperty and SaveProperty read and rewrite,
        /// taken from Utils when the object is built.
        /// </summary>
        string         TelnoTiaIni;
        /// <summary>
        /// Second settings file, read only through LoadPropertyDUS. Nothing in this class writes to
        /// it.
        /// </summary>
        string         TelnoTiaIniDUS;
        Utils          utils;
        #endregion

        #region constructors
        /// <summary>
        /// Builds Utils with the "Console" argument, reads both settings paths from it, stores the
        /// caller's Main and Proxy, and creates the TCP wrapper. It does not connect; TCPStart must
        /// run before any command is sent.
        /// </summary>
        public Methods(Main modelConsoleParam, Proxy modelConsoleProxyParam)
        {
            constants = new Constants();
            utils = new Utils("Console");

            TelnoTiaIni    = utils.ConfigFullName.ToString();
            TelnoTiaIniDUS = utils.ConfigFullNameDUS.ToString();

            modelConsole  = modelConsoleParam;
            modelConsoleProxy = modelConsoleProxyParam;

            // ModelTCP receives the Main given here. AddModelConsole later changes only this
            // class's field and passes nothing on to ModelTCP.
            modelTCP = new ModelTCP(modelConsole);
        }
        #endregion

        #region properties
        /// <summary>
        /// Reports the flag kept by TCPStart and TCPStop. Because outside code can also set it, it
        /// does not necessarily reflect the socket's real state.
        /// </summary>
        public bool IsTCPConnected
        {
            get { return this.isTCPConnected; }
            set { this.isTCPConnected = value; }
        }
        public IPDPS ServiceIP
        {
            get { return this.serviceIP; }
            set { this.serviceIP = value; }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Swaps the Main that the lookups and GetModelConsole use from now on. The TCP wrapper
        /// keeps the one passed to the constructor.
        /// </summary>
        public void AddModelConsole(Main modelConsoleParam)
        {
            modelConsole = modelConsoleParam;
        }
        /// <summary>
        /// Builds a table for a customer picker: CustomerCode (Int32, primary key),
        /// CustomerDescription and a display column. Entries come in list order, and a repeated
        /// customer code keeps only its first entry. An empty list gives a table with columns and
        /// no rows.
        /// </summary>
        public DataTable GetAllCustomerPrimary(List<DomainInfo> CustomersPrimary)
        {
            DataTable dtCustomersPrimary = new DataTable();

            DataColumn column  = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = "CustomerCode";
            dtCustomersPrimary.Columns.Add(column);

            // Making CustomerCode the primary key is what allows the Rows.Contains check below.
            // Without a key, Contains throws MissingPrimaryKeyException.
            DataColumn[] primaryKeyColumns = new DataColumn[1];
            primaryKeyColumns[0] = column;
            dtCustomersPrimary.PrimaryKey = primaryKeyColumns;


            DataColumn column1 = new DataColumn();
            column1.DataType = System.Type.GetType("System.String");
            column1.ColumnName = "CustomerDescription";
            dtCustomersPrimary.Columns.Add(column1);

            DataColumn column2 = new DataColumn();
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "CustomerCodeDisplay";
            dtCustomersPrimary.Columns.Add(column2);

            // The list usually holds one entry per B licence, so one customer with several
            // packages shows up several times here. The key check reduces these to one row.
            foreach (DomainInfo domainInfo in CustomersPrimary)
            {
                object[] values = new object[3];
                values[0] = domainInfo.CustomerCode;
                values[1] = domainInfo.CustomerDescription;
                // The display text joins code and description with " - ". For example, code 12
                // with description "Alpha" gives "12 - Alpha".
                values[2] = string.Format("{0} - {1}", domainInfo.CustomerCode, domainInfo.CustomerDescription);
                // Skipping a duplicate here avoids the ConstraintException that Rows.Add would
                // throw for a repeated key. When descriptions differ, the description from the
                // earlier entry is kept.
                if (!dtCustomersPrimary.Rows.Contains(values[0]))
                {
                    dtCustomersPrimary.Rows.Add(values);
                }
            }

            return dtCustomersPrimary;
        }
        /// <summary>
        /// Returns every domain entry with a B licence from the current model, as a new list that
        /// may be empty. Its entries feed GetAllCustomerPrimary.
        /// </summary>
        public List<DomainInfo> GetAllCustomerPrimarySLB()
        {
            List<DomainInfo> CustomersPrimarySLB = new List<DomainInfo>();

            CustomersPrimarySLB = modelConsole.Domain.FindAll(sk => sk.License == LicenseType.B);

            return CustomersPrimarySLB;
        }
        /// <summary>
        /// Turns the edited grids into one sub-licence Response: one customer record and one
        /// configuration record, built from the first module row, plus detail rows for modules,
        /// services and counters. All detail rows point to configuration code 1. Rows with level 0,
        /// disabled services and counters not above 0 are left out, so only granted items are sent.
        /// RequestSL sends the result.
        /// </summary>
        public Response PrepareRequestSubLicense(KeySendSL keySendSL, List<ModulesInfoGrid> modulesInfoGrid, List<ServicesInfoGrid> servicesInfoGrid, List<CountersInfoGrid> countersInfoGrid)
        {
            Response requestSL = new Response();

            requestSL.Customers = new List<Response_Customer>();
            requestSL.Configurations = new List<Response_Config>();
            requestSL.ModulesDetails = new List<Response_ModuleDetail>();
            requestSL.ServicesDetails = new List<Response_ServiceDetail>();
            requestSL.CountersDetails = new List<Response_CounterDetail>();


            Response_Config respConfiguration = new Response_Config();
            Response_Customer respCustomer = new Response_Customer();
            Response_ModuleDetail respModuleDetail = new Response_ModuleDetail();
            Response_ServiceDetail respServiceDetail = new Response_ServiceDetail();
            Response_CounterDetail respCounterDetail = new Response_CounterDetail();

            // Only the first module row decides the customer and the configuration, including the
            // PackageCode used in the domain lookups. The remaining rows add module details only.
            // An empty module list therefore gives a request with no customer and no
            // configuration, only service and counter details.
            bool first = true;
            // Never incremented, so the single configuration and every detail row share code 1 and
            // are linked by it.
            int progConfig = 1;
            // Customer code sent for a brand-new request, where neither a licence GUID nor a
            // customer code was chosen.
            int clienteCodeNew = 0;
            foreach (ModulesInfoGrid moduleInfoGrid in modulesInfoGrid)
            { 
                //per ogni tipo di richie viene generato un record su 
                //customer, configurations, modulesdetails, servicesdetails, countersdetails
                //** customer 
                if (first)
                {
                    // Customer data is looked up by the chosen SL customer code. When nothing
                    // matches, the customer code is left as a new Response_Customer holds it,
                    // unless the new-request branch below sets it.
                    CustomersInfo customersInfo = modelConsole.Customers.Find(sk => sk.CustomerCode == keySendSL.CustomerCodeSL);
                    // The S domain entry for the chosen S licence and this package. It is null for
                    // a new request, because the GUID is empty.
                    DomainInfo domainInfo = modelConsole.Domain.Find(sk => sk.License == LicenseType.S && sk.CustomerProductLicenseGUID == keySendSL.CustomerProductLicenseSL && sk.PackageCode == moduleInfoGrid.PackageCode);
                    // The B entry for the parent licence and this package. It supplies domain and
                    // group when no S entry exists yet.
                    DomainInfo domainInfoXMod = modelConsole.Domain.Find(sk => sk.License == LicenseType.B && sk.CustomerProductLicenseGUID == keySendSL.CustomerProductLicenseSLB && sk.PackageCode == moduleInfoGrid.PackageCode);

                    // Only when both the S licence GUID and the SL customer code are empty or zero
                    // is the request marked with customer code 0.
                    if (keySendSL.CustomerProductLicenseSL == System.Guid.Empty && keySendSL.CustomerCodeSL == 0)
                    {
                        respCustomer.CustomerCode = clienteCodeNew;
                    }
                    else if (customersInfo != null)
                    {
                        respCustomer.CustomerCode = customersInfo.CustomerCode;
                    }
                    // Company data always comes from keySendSL, whether or not the customer was
                    // found in the model.
                    respCustomer.CompanyName = keySendSL.CompanyNameSL;
                    respCustomer.Vat = keySendSL.VATSL;
                    respCustomer.FiscalCode = keySendSL.FiscalCodeSL;
                    respCustomer.EMail = keySendSL.EmailSL;

                    requestSL.Customers.Add(respCustomer);

                    //** configuration 
                    respConfiguration = new Response_Config();
                    // The configuration is tied to the customer through the code chosen above, so
                    // both records carry the same customer code.
                    respConfiguration.CustomerCode = respCustomer.CustomerCode;
                    // Domain and group come from the existing S entry when there is one, and
                    // otherwise from the parent B entry for the same package.
                    if (domainInfo != null)
                    {
                        respConfiguration.DomainCode = domainInfo.DomainCode;
                        respConfiguration.GroupCode = domainInfo.GroupCode;
                    }
                    else
                    {
                        respConfiguration.DomainCode = domainInfoXMod.DomainCode;
                        respConfiguration.GroupCode = domainInfoXMod.GroupCode;
                    }

                    // ConfigCode 1 is the key that every detail row below repeats.
                    respConfiguration.ConfigCode = progConfig;
                    respConfiguration.License = LicenseType.S;
                    respConfiguration.PackageCode = moduleInfoGrid.PackageCode;
                    // An empty S licence GUID means a new sub-licence. It gets a fresh GUID
                    // generated here, request number 0, and type New, whatever the Delete flag
                    // says.
                    if (keySendSL.CustomerProductLicenseSL == System.Guid.Empty)
                    {
                        respConfiguration.RequestSLNumber = 0;
                        respConfiguration.RequestSLType = RequestTypeSL.New;
                        respConfiguration.CustomerProductLicenseGUID = System.Guid.NewGuid();
                    }
                    else
                    {
                        // For an existing S licence, a request number above 0 selects the Original
                        // variants and 0 selects the New variants. For example, number 3 with
                        // Delete gives OriginalDelete, and number 0 without Delete gives
                        // NewUpdate.
                        if (domainInfo != null)
                        {
                            respConfiguration.RequestSLNumber = domainInfo.RequestSLNumber;
                        }
                        respConfiguration.CustomerProductLicenseGUID = domainInfo.CustomerProductLicenseGUID;
                        // Delete only matters for an existing licence. It chooses between the
                        // Delete and Update types, while the request number chooses Original or
                        // New.
                        if (keySendSL.Delete)
                        {
                            if (respConfiguration.RequestSLNumber > 0)
                            {
                                respConfiguration.RequestSLType = RequestTypeSL.OriginalDelete;
                            }
                            else
                            {
                                respConfiguration.RequestSLType = RequestTypeSL.NewDelete;
                            }
                        }
                        else
                        {
                            if (respConfiguration.RequestSLNumber > 0)
                            {
                                respConfiguration.RequestSLType = RequestTypeSL.OriginalUpdate;
                            }
                            else
                            {
                                respConfiguration.RequestSLType = RequestTypeSL.NewUpdate;
                            }
                        }
                    }

                    requestSL.Configurations.Add(respConfiguration);

                    // Cleared after the first row, so later module rows skip customer and
                    // configuration creation.
                    first = false;
                }

                //** moduleDetail per license S 
                respModuleDetail = new Response_ModuleDetail();
                // Every module detail uses configuration code 1 and keeps the grid's progressive
                // number, which links it to the parent B module.
                respModuleDetail.ConfigCode = progConfig;
                respModuleDetail.Progressive = moduleInfoGrid.Progressivo;
                respModuleDetail.ModuleCode = moduleInfoGrid.ModuleCode;
                // The edited level, workstation count and document count are narrowed to byte,
                // short and short before they are sent.
                respModuleDetail.LevelNumber = (byte)moduleInfoGrid.LevelToEdit;
                respModuleDetail.WSNumber = (short)moduleInfoGrid.WSNumberToEdit;
                respModuleDetail.DocNumber = (short)moduleInfoGrid.DocNumberToEdit;
                respModuleDetail.ValidFrom = moduleInfoGrid.ValidFromToEdit;
                respModuleDetail.ValidTo = moduleInfoGrid.ValidToToEdit;
                // Only modules with a level above 0 are sent. Lowering a module to level 0 in the
                // grid removes it from the request instead of sending a zero.
                if (respModuleDetail.LevelNumber > 0)
                {
                    requestSL.ModulesDetails.Add(respModuleDetail);
                }
            }


            //** serviceDetail per license S 
            foreach (ServicesInfoGrid serviceInfoGrid in servicesInfoGrid)
            {
                // One service detail is created per grid row, but only enabled ones are added
                // below. A disabled service is represented by its absence.
                respServiceDetail = new Response_ServiceDetail();
                respServiceDetail.ConfigCode = progConfig;
                respServiceDetail.Progressive = serviceInfoGrid.Progressivo;
                respServiceDetail.IsEnabled = serviceInfoGrid.IsEnabledToEdit;
                respServiceDetail.ServiceCode = serviceInfoGrid.ServiceCode;
                if (respServiceDetail.IsEnabled)
                {
                    requestSL.ServicesDetails.Add(respServiceDetail);
                }
            }

            //** counterDetail per license S 
            foreach (CountersInfoGrid counterInfoGrid in countersInfoGrid)
            {
                respCounterDetail = new Response_CounterDetail();
                respCounterDetail.ConfigCode = progConfig;
                respCounterDetail.Progressive = counterInfoGrid.Progressivo;
                // The edited counter value is narrowed to short. Only values above 0 are added, so
                // a counter set to 0 or below is not sent.
                respCounterDetail.CounterValue = (short)counterInfoGrid.ValueToEdit;
                respCounterDetail.CounterCode = counterInfoGrid.CounterCode;
                if (respCounterDetail.CounterValue > 0)
                { 
                    requestSL.CountersDetails.Add(respCounterDetail); 
                }
            }

            return requestSL;
        }
        /// <summary>
        /// Refreshes the model first so that the connection queue is current, then reports whether
        /// it holds any entry. The refresh result is ignored, so after a failed refresh the answer
        /// comes from the previous snapshot.
        /// </summary>
        public bool ExistOpenConnection()
        {
            GetModelConsole(false);
            return IsRequestConnOpen();
        }
        /// <summary>
        /// Builds the table for choosing an S sub-licence. A placeholder row for a new request
        /// comes first, then one row per domain entry with customer VAT, fiscal code and e-mail
        /// filled in when FindCustomerClass resolves the customer. The table has no primary key, so
        /// duplicates are kept.
        /// </summary>
        public DataTable GetAllCustomerSL(List<DomainInfo> CustomersSL)
        {
            DataTable dtCustomersSL = new DataTable();

            DataColumn column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = "CustomerCode";
            dtCustomersSL.Columns.Add(column);

            DataColumn column2 = new DataColumn();
            column2.DataType = System.Type.GetType("System.Guid");
            column2.ColumnName = "CustomerProductLicenseGUID";
            dtCustomersSL.Columns.Add(column2);

            DataColumn column4 = new DataColumn();
            column4.DataType = System.Type.GetType("System.String");
            column4.ColumnName = "CustomerDescription";
            dtCustomersSL.Columns.Add(column4);

            DataColumn column5 = new DataColumn();
            column5.DataType = System.Type.GetType("System.String");
            column5.ColumnName = "VAT";
            dtCustomersSL.Columns.Add(column5);

            DataColumn column6 = new DataColumn();
            column6.DataType = System.Type.GetType("System.String");
            column6.ColumnName = "CF";
            dtCustomersSL.Columns.Add(column6);

            DataColumn column7 = new DataColumn();
            column7.DataType = System.Type.GetType("System.String");
            column7.ColumnName = "EMail";
            dtCustomersSL.Columns.Add(column7);

            // The display column is added last, so it sits at index 6, the position the value
            // arrays below fill with display text.
            DataColumn column3 = new DataColumn();
            column3.DataType = System.Type.GetType("System.String");
            column3.ColumnName = "CustomerDescriptionDisplay";
            dtCustomersSL.Columns.Add(column3);


            // The placeholder row has nulls in every data column. These are stored as DBNull
            // because no column has a default value, and only the display column carries text.
            object[] valuesNew = new object[7];
            valuesNew[0] = null;
            valuesNew[1] = null;
            valuesNew[2] = null;
            valuesNew[3] = null;
            valuesNew[4] = null;
            valuesNew[5] = null;
            valuesNew[6] = "< Nuova Richiesta >";
            dtCustomersSL.Rows.Add(valuesNew);

            // Each row keeps the domain entry's code, licence GUID and description even when no
            // customer record is found. In that case VAT, fiscal code and e-mail stay DBNull.
            foreach (DomainInfo domainInfo in CustomersSL)
            {
                object[] values = new object[7];
                values[0] = domainInfo.CustomerCode;
                values[1] = domainInfo.CustomerProductLicenseGUID;
                values[2] = domainInfo.CustomerDescription;

                // With customer code 0, FindCustomerClass returns the only customer in the model
                // if exactly one exists, so a zero code can still pick up contact data.
                CustomersInfo customersInfo = FindCustomerClass(domainInfo.CustomerCode);
                if (customersInfo != null)
                {
                    values[3] = customersInfo.VAT;
                    values[4] = customersInfo.FiscalCode;
                    values[5] = customersInfo.EMail;
                }

                // Built by plain concatenation, giving the same "code - description" form as the
                // other display columns, for example "7 - Beta".
                values[6] = domainInfo.CustomerCode.ToString() + " - " + domainInfo.CustomerDescription;
                dtCustomersSL.Rows.Add(values);
            }

            return dtCustomersSL;
        }
        /// <summary>
        /// Lists the S licences that sit under the same domain, group and package as the given B
        /// licence GUID.
        /// </summary>
        public List<DomainInfo> GetAllCustomerSL(Guid customerProductLicenseGUID_SLB)
        {
            List<DomainInfo> CustomersSL = new List<DomainInfo>();

            // When the GUID is unknown, the KeyDomain keeps its default values, and the filter
            // below then matches S entries that happen to carry those defaults.
            KeyDomain keyDomain = GetDomainFromGuid(customerProductLicenseGUID_SLB);

            CustomersSL = modelConsole.Domain.FindAll(sk => sk.DomainCode == keyDomain.DomainCode && sk.GroupCode == keyDomain.GroupCode && sk.PackageCode == keyDomain.PackageCode && sk.License == LicenseType.S);

            return CustomersSL;
        }
        /// <summary>
        /// Returns the key fields of the first domain entry with this licence GUID, of either
        /// licence type. When nothing matches, it returns an unfilled KeyDomain instead of null.
        /// </summary>
        public KeyDomain GetDomainFromGuid(Guid customerProductLicenseGUID)
        {
            KeyDomain keyDomain = new KeyDomain();

            DomainInfo domainInfo = modelConsole.Domain.Find(sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID);
            if (domainInfo != null)
            {
                keyDomain.DomainCode    = domainInfo.DomainCode;
                keyDomain.GroupCode     = domainInfo.GroupCode;
                keyDomain.CustomerCode  = domainInfo.CustomerCode;
                keyDomain.PackageCode   = domainInfo.PackageCode;
                keyDomain.CustomerLicenseProductGUID = domainInfo.CustomerProductLicenseGUID;
            }

            return keyDomain;
        }
        /// <summary>
        /// Builds the package picker for a B customer: code, description, "code - description"
        /// display and the licence GUID. The picker's value leads to GetAllCustomerSL(Guid). No key
        /// is set and duplicates are kept.
        /// </summary>
        public DataTable GetAllPackageCodePrimary(List<DomainInfo> PackagesCodeSLB)
        {
            DataTable dtPackageCodePrimary = new DataTable();

            DataColumn column3 = new DataColumn();
            column3.DataType = System.Type.GetType("System.String");
            column3.ColumnName = "PackageCode";
            dtPackageCodePrimary.Columns.Add(column3);

            DataColumn column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "PackageDescription";
            dtPackageCodePrimary.Columns.Add(column);

            DataColumn column1 = new DataColumn();
            column1.DataType = System.Type.GetType("System.String");
            column1.ColumnName = "PackageCodeDisplay";
            dtPackageCodePrimary.Columns.Add(column1);

            DataColumn column2 = new DataColumn();
            column2.DataType = System.Type.GetType("System.Guid");
            column2.ColumnName = "CustomerProductLicenseGUID";
            dtPackageCodePrimary.Columns.Add(column2);


            foreach (DomainInfo domainInfo in PackagesCodeSLB)
            {
                object[] values = new object[4];
                values[0] = domainInfo.PackageCode;
                values[1] = domainInfo.PackageDescription;
                values[2] = string.Format("{0} - {1}", domainInfo.PackageCode, domainInfo.PackageDescription);
                values[3] = domainInfo.CustomerProductLicenseGUID;
                dtPackageCodePrimary.Rows.Add(values);
            }

            return dtPackageCodePrimary;
        }
        /// <summary>
        /// Returns the B domain entries of one customer, one per licensed package, in model order.
        /// The result is meant for GetAllPackageCodePrimary.
        /// </summary>
        public List<DomainInfo> GetAllPackageSLB(int customerCodePrimarySLB)
        {
            List<DomainInfo> PackagesCodeSLB = new List<DomainInfo>();

            PackagesCodeSLB = modelConsole.Domain.FindAll(sk => sk.License == LicenseType.B && sk.CustomerCode == customerCodePrimarySLB);

            return PackagesCodeSLB;
        }

        /// <summary>
        /// Resolves a customer record. A non-zero code must match exactly one customer. Code 0
        /// returns the customer only when the model holds exactly one. Anything else gives null.
        /// For example, code 5 with two matching records gives null, and code 0 with a single
        /// customer returns that customer.
        /// </summary>
        public CustomersInfo FindCustomerClass(int customer)
        {
            List<CustomersInfo> rcustomersInfo = null;
            CustomersInfo customersInfo = null;

            // Only the zero-code branch checks Customers for null. For a non-zero code the list
            // must exist.
            if (customer != 0)
            {
                rcustomersInfo = modelConsole.Customers.FindAll(sk => sk.CustomerCode == customer);
            }
            else if(modelConsole.Customers != null && modelConsole.Customers.Count == 1)
            {
                rcustomersInfo = modelConsole.Customers;
            }

            if (rcustomersInfo != null && rcustomersInfo.Count == 1)
            {
                customersInfo = rcustomersInfo[0];
            }
            return customersInfo;
        }
        /// <summary>
        /// Connects to the service and stores the result in isTCPConnected. With a saved ServiceIP
        /// line, only that endpoint is tried. Without one, the local host name on the default port
        /// is tried first, then each local address, and the first that opens is saved. Success also
        /// copies ServiceIP to ServiceIPAuthenticated.
        /// </summary>
        public bool TCPStart(ref string msgErr)
        {
            // Cleared first, so a failed start always reports false even if an earlier start had
            // succeeded.
            this.isTCPConnected = false;
            // Before any attempt, the last authenticated endpoint is copied to ServiceIPOld, so
            // the previous good value survives whatever this start writes.
            SynchProperty("ServiceIPAuthenticated", "ServiceIPOld");
            // Null means the settings file or the ServiceIP line is missing. That is the only case
            // in which discovery runs.
            string serviceIPStr = LoadProperty("ServiceIP");
            if (serviceIPStr != null)
            {
                // The saved text is split at its first colon into host and port. A value without a
                // colon gives an empty IPDPS.
                this.serviceIP = ConvertStringToIP(serviceIPStr);
                this.isTCPConnected = modelTCP.Open(this.serviceIP, false, ref msgErr);
            }

            // A saved endpoint that fails to open does not lead to discovery. The method returns
            // false and the saved value stays unchanged.
            if (!this.isTCPConnected && serviceIPStr == null)
            {
                // The local addresses are gathered before any attempt. They are tried only if the
                // host-name attempt fails.
                CheckIP checkIP = new CheckIP();
                List<IPAddress> listIP = checkIP.GetIP();

                IPDPS myServiceIP = new IPDPS();
                myServiceIP.HostNameOrAddress = Dns.GetHostName();
                // Discovery always uses the default service port from Constants. Only the host
                // part changes between attempts.
                myServiceIP.HostPort = constants.ServicePortTCPDefault;

                // The host-name attempt passes false as the second Open argument, while every
                // address attempt in the loop passes true.
                this.isTCPConnected = modelTCP.Open(myServiceIP, false, ref msgErr);
                if (!this.isTCPConnected)
                {
                    // The connection is closed after each failed attempt, so the next Open starts
                    // from a closed state.
                    modelTCP.Close();

                    foreach (IPAddress ip in listIP)
                    {
                        // The same IPDPS object is reused with a new host each time. It is stored
                        // in serviceIP only after it opens.
                        myServiceIP.HostNameOrAddress = ip.ToString();
                        this.isTCPConnected = modelTCP.Open(myServiceIP, true, ref msgErr);
                        if (this.isTCPConnected)
                        {
                            this.serviceIP = myServiceIP;
                            // Saved as host and port joined by ':', the form ConvertStringToIP
                            // splits at the first colon on the next start.
                            SaveProperty("ServiceIP", string.Format("{0}:{1}", serviceIP.HostNameOrAddress, serviceIP.HostPort));
                            break;
                        }
                        modelTCP.Close();
                    }
                }
                else
                {
                    this.serviceIP = myServiceIP;
                    SaveProperty("ServiceIP", string.Format("{0}:{1}", serviceIP.HostNameOrAddress, serviceIP.HostPort));
                }
            }

            // Only a successful connection promotes the current ServiceIP line to
            // ServiceIPAuthenticated. A failure leaves the authenticated value as it was.
            if (this.isTCPConnected)
            {
                SynchProperty("ServiceIP", "ServiceIPAuthenticated");
            }

            return this.isTCPConnected;
        }
        /// <summary>
        /// Closes the shared connection and clears the flag. The object can be reconnected with
        /// TCPStart.
        /// </summary>
        public void TCPStop()
        {
            modelTCP.Close();
            this.isTCPConnected = false;
        }


        /// <summary>
        /// Refreshes the shared Main from the service. It sends DPSC_GETDATA, reads the reply text,
        /// decrypts the binary part with the brand name, and deserializes it. On success it copies
        /// selected fields, adds PC names to the queue entries, and reloads the proxy settings from
        /// the service and from the local file. With isForClean true, ServiceStatusFP keeps its
        /// local value.
        /// </summary>
        public ResponseMessage GetModelConsole(bool isForClean)
        {
            Main modelConsoleRemote = new Main();
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("DPSC_GETDATA");

            byte[] bufferFromRemoteHost = null;

            // The header travels with an empty payload. The snapshot comes back in the reply's
            // binary part.
            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            // A negative status from the send or the receive is returned as is, and the model is
            // left untouched.
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 30), new TimeSpan(0, 0, 15));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            // Reply text is read from the first message only. Each '|' token containing STOP sets
            // Status -1, and each containing PASS sets 1, the later token winning. Other non-blank
            // tokens are kept untrimmed. For example, "PASS|ok|" gives Status 1 and message "ok".
            // The command methods below parse replies the same way.
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
                
            // A successful decrypt and deserialize sets Status to 0 and adds an empty message.
            // This replaces any -1 or 1 taken from the reply tokens.
            try
            {
                modelSharedBuffer = new Serialization().Decrypt(bufferFromRemoteHost, constants.BrandName);
                modelConsoleRemote = DeserializeModelConsole(modelSharedBuffer);
                responseMessage.Status = 0;
                responseMessage.message.Add("");
            }
            catch (Exception ex)
            {
                // When decoding fails, Status -1 keeps the copy step below from running, so the
                // previous model remains.
                responseMessage.Status = -1;
                responseMessage.message.Add("Errore nella ricezione dei dati. " + ex.Message);
                this.utils.DebugWrite("Response Comando message Decrypt Errore: " + ex.Message);
            }

            // Status here is either 0 after a good decode or -1 after a failure, so the copy runs
            // only when the snapshot decoded.
            if (responseMessage.Status >= 0)
            {
                // Only the fields assigned in this block reach the shared Main. Requests,
                // RequestQueued, Host, HostBrowser, CustomerCode, RequestType, DPServiceIP and
                // IsServiceLocal from the snapshot are not copied.
                this.modelConsole.ServiceStartTime = modelConsoleRemote.ServiceStartTime;
                this.modelConsole.MaxConnection    = modelConsoleRemote.MaxConnection;
                this.modelConsole.RequestReceived  = modelConsoleRemote.RequestReceived;
                this.modelConsole.RequestAccepted  = modelConsoleRemote.RequestAccepted;
                this.modelConsole.RequestRefused   = modelConsoleRemote.RequestRefused;

                this.modelConsole.CustomerPrimaryCurrent = modelConsoleRemote.CustomerPrimaryCurrent;

                //impostazione nome pc
                foreach (SocketRequest mySocketRequest in modelConsoleRemote.RequestsQueueConn)
                {
                    mySocketRequest.PCName = string.Format("{0}\\{1}", FromIPToPCName(mySocketRequest.RemoteHost), mySocketRequest.WindowUser);
                }
                foreach (SocketRequest mySocketRequest in modelConsoleRemote.RequestsQueueModule)
                {
                    mySocketRequest.PCName = string.Format("{0}\\{1}", FromIPToPCName(mySocketRequest.RemoteHost), mySocketRequest.WindowUser);
                }

                // The lists are assigned by reference, replacing the Main's previous lists.
                // Anything still holding an old list keeps the stale data.
                this.modelConsole.RequestsQueueConn = modelConsoleRemote.RequestsQueueConn;
                this.modelConsole.RequestsQueueModule = modelConsoleRemote.RequestsQueueModule;
                this.modelConsole.Infos = modelConsoleRemote.Infos;

                this.modelConsole.Domain    = modelConsoleRemote.Domain;
                this.modelConsole.Customers = modelConsoleRemote.Customers;
                this.modelConsole.Modules   = modelConsoleRemote.Modules;
                this.modelConsole.Services  = modelConsoleRemote.Services;
                this.modelConsole.Counters  = modelConsoleRemote.Counters;

                this.modelConsole.MaxTime       = modelConsoleRemote.MaxTime;
                this.modelConsole.LogFullName   = modelConsoleRemote.LogFullName;
                this.modelConsole.LocalDB       = modelConsoleRemote.LocalDB;
                this.modelConsole.NameDB        = modelConsoleRemote.NameDB;
                this.modelConsole.NameDBCustomer = modelConsoleRemote.NameDBCustomer;
                // A refresh for cleaning keeps the local ServiceStatusFP, so only a normal refresh
                // takes the service's status.
                if (!isForClean)
                {
                    this.modelConsole.ServiceStatusFP = modelConsoleRemote.ServiceStatusFP;
                }

                this.modelConsole.Products = modelConsoleRemote.Products;

                this.modelConsole.IsAutoUpdate = modelConsoleRemote.IsAutoUpdate;

                // Proxy settings are fetched in a second exchange after the data exchange has
                // finished. Any exception is logged and replaced by an empty ProxySetup, so a
                // proxy problem never undoes the model refresh.
                ProxySetup proxySetupServiceLocal = new ProxySetup();
                ProxySetup proxySetupServiceRemote = new ProxySetup();
                try
                {
                    // The returned status is ignored. If the send or the receive fails,
                    // modelConsoleProxy keeps its earlier values, and those are copied below.
                    GetModelProxy();

                    proxySetupServiceRemote.ProxySet = this.modelConsoleProxy.ProxySet;
                    proxySetupServiceRemote.ProxyAddress = this.modelConsoleProxy.ProxyAddress;
                    proxySetupServiceRemote.ProxyPort = this.modelConsoleProxy.ProxyPort;
                    proxySetupServiceRemote.ProxyDomain = this.modelConsoleProxy.ProxyDomain;
                    proxySetupServiceRemote.ProxyUser = this.modelConsoleProxy.ProxyUser;
                    proxySetupServiceRemote.ProxyPassword = this.modelConsoleProxy.ProxyPassword;
                }
                catch (Exception ex)
                {
                    this.utils.DebugWrite("GetModelProxy Exception: " + ex.Message);
                    proxySetupServiceRemote = new ProxySetup();
                }
                try
                {
                    // GetModelProxyLocal catches its own errors and yields null when the XML file
                    // is missing or unreadable, so ProxySetupLocal can end up null without
                    // reaching this catch.
                    GetModelProxyLocal(ref proxySetupServiceLocal);
                }
                catch (Exception ex)
                {
                    this.utils.DebugWrite("GetModelProxyLocal Exception: " + ex.Message);
                    proxySetupServiceLocal = new ProxySetup();
                }

                // Both proxy setups are written only after both reads, so each refresh replaces
                // them together.
                this.modelConsole.ProxySetupService = proxySetupServiceRemote;
                this.modelConsole.ProxySetupLocal = proxySetupServiceLocal;

                this.modelConsole.ServicesTimeout = modelConsoleRemote.ServicesTimeout;
            }

            modelConsoleRemote = null;
            bufferFromRemoteHost = null;
            modelSharedBuffer = null;
            return responseMessage;
        }
        /// <summary>
        /// Reverse-resolves an address text to a host name. Anything after the first colon is
        /// dropped as a port, the obsolete GetHostByAddress is tried, and GetHostEntry is the
        /// fallback. It returns an empty string when both fail or the text does not parse.
        /// </summary>
        private string FromIPToPCName(string ipAddressString)
        {
            string hostName = string.Empty;

            try
            {
                // Cutting at the first colon turns a "host:port" form into the bare address that
                // IPAddress.Parse needs.
                if (ipAddressString.Contains(":"))
                {
                    ipAddressString = ipAddressString.Split(':')[0];
                }

                hostName = Dns.GetHostByAddress(IPAddress.Parse(ipAddressString)).HostName;
            }
            catch 
            {
                // The fallback repeats the port strip because the first attempt may have thrown
                // before reaching it. On a second pass the strip does nothing.
                try
                {
                    if (ipAddressString.Contains(":"))
                    {
                        ipAddressString = ipAddressString.Split(':')[0];
                    }

                    hostName = Dns.GetHostEntry(IPAddress.Parse(ipAddressString)).HostName;
                }
                catch { }
            }

            return hostName;
        }

        /// <summary>
        /// Sends AUTOUPDATE and returns only the reply text parsed into Status and messages. No
        /// binary data is read, and the shared model is not changed.
        /// </summary>
        public ResponseMessage GetAutoUpdate(bool isForClean)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("AUTOUPDATE");

            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // Both waits are 10 seconds, shorter than the data refresh because no snapshot is
            // expected back.
            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 10), new TimeSpan(0, 0, 10));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            bufferFromRemoteHost = null;
            return responseMessage;
        }


        /// <summary>
        /// Refuses without contacting the service when the model already holds customers. Only an
        /// empty model is queried with SOLROTIA_DATAPS.
        /// </summary>
        public ResponseMessage CheckProtectionServer()
        {
            ResponseMessage responseMessage = new ResponseMessage();

            // A model that already holds customers stops here with Status -1 and the message
            // "Esistono delle licenze". Nothing is sent, so the service is never asked.
            if (modelConsole != null && modelConsole.Customers != null && modelConsole.Customers.Count > 0)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Esistono delle licenze");
                return responseMessage;
            }

            StringBuilder dataString = new StringBuilder("SOLROTIA_DATAPS");

            byte[] bufferFromRemoteHost = null; // non usato

            // Only an empty model reaches this send. The reply is judged only by its STOP and PASS
            // tokens.
            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 10), new TimeSpan(0, 0, 10));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            bufferFromRemoteHost = null;
            return responseMessage;
        }
        /// <summary>
        /// Asks for the service's version. The 45-second waits allow a slower reply. Any text
        /// returned stays in the messages, and Status is set only when a STOP or PASS token is
        /// present.
        /// </summary>
        public ResponseMessage CheckProtectionServiceVersion()
        {
            ResponseMessage responseMessage = new ResponseMessage();
            StringBuilder dataString = new StringBuilder("SOLROTIA_VERSION");
            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 45), new TimeSpan(0, 0, 45));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            bufferFromRemoteHost = null;
            return responseMessage;
        }
        /// <summary>
        /// Requests the registration data for one licence. The header fixes seven zero fields and a
        /// BAV field around the caller's progressive number and GUID.
        /// </summary>
        public ResponseMessage GetRegistrationData(int prog, Guid customerProductLicenseGUID)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder();
            // The progressive number is padded to at least two digits and the GUID uses its
            // default hyphenated form. For example, prog 7 gives "GR07;0;0;0;0;0;0;0;BAV;"
            // followed by the GUID. A number of 100 or more gives three digits, as in "GR123".
            dataString.AppendFormat("GR{0:00};0;0;0;0;0;0;0;BAV;{1}", prog, customerProductLicenseGUID);

            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // This is the one command here that reads the reply with Receive instead of
            // ReceivePlus.
            ResponseMessage responseMessageReceive = modelTCP.Receive(ref bufferFromRemoteHost, new TimeSpan(0, 0, 45), new TimeSpan(0, 0, 45));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            bufferFromRemoteHost = null;
            return responseMessage;
        }

        /// <summary>
        /// Returns the module queue entries whose licence GUID and module progressive number both
        /// match. Domain, group and customer codes are not part of the filter.
        /// </summary>
        public List<SocketRequest> FindQueueForModule(int domainCode, int groupCode, int customerCode, Guid customerProductLicenseGUID, int progModule)
        {
            List<SocketRequest> requestsQueue = modelConsole.RequestsQueueModule.FindAll(sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.ProgressivoModulo == progModule);
            return requestsQueue;
        }
        public int NumFindAllConnLost()
        {
            // Uses the MaxTime from the last refresh as the age limit. A null list counts as 0.
            List<SocketRequest> requestsQueue = FindAllConnLost(modelConsole.MaxTime);
            if (requestsQueue != null)
            {
                return requestsQueue.Count;
            }
            return 0;
        }
        /// <summary>
        /// True when the model exists and its connection queue from the last refresh holds at least
        /// one entry. A null model or a null queue counts as no open connection.
        /// </summary>
        public bool IsRequestConnOpen()
        {
            if (modelConsole != null && modelConsole.RequestsQueueConn != null &&
                modelConsole.RequestsQueueConn.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the connection entries whose last live time lies further back than maxTime. The
        /// comparison uses local time and is strict: with a limit of 5 minutes, an entry last alive
        /// 7 minutes ago is returned, and one exactly 5 minutes old is not.
        /// </summary>
        public List<SocketRequest> FindAllConnLost(TimeSpan maxTime)
        {
            List<SocketRequest> requestsQueue = modelConsole.RequestsQueueConn.FindAll(sk => DateTime.Now - sk.LiveFromDate > maxTime);
            return requestsQueue;
        }

        /// <summary>
        /// Loads the proxy settings from the local XML file into the caller's variable. A missing
        /// or unreadable file still gives Status 0 and leaves the variable null, because
        /// DeserializeObject hides the error.
        /// </summary>
        public ResponseMessage GetModelProxyLocal(ref ProxySetup proxySetup)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            responseMessage.Status = 0;
            
            try
            {
                proxySetup = DeserializeProxyXML();
            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add(ex.Message);
            }
            
            return responseMessage;
        }
        /// <summary>
        /// Saves the proxy settings to the local XML file. The caller's ProxySetup is changed in
        /// place: its ProxyPassword comes back replaced by the encrypted text, so the same object
        /// should not be saved twice.
        /// </summary>
        public ResponseMessage SetModelProxyLocal(ProxySetup proxySetup)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            responseMessage.Status = 0;

            try
            {
                // Status -1 with the exception text is returned when encryption or writing throws.
                // Success returns the confirmation message.
                SerializeProxyXML(proxySetup);
                responseMessage.Status = 0;
                responseMessage.message.Add("Impostazioni locali del proxy salvate.");
            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add(ex.Message);
            }

            return responseMessage;
        }

        /// <summary>
        /// The password is encrypted into the object before serializing, so the XML never holds the
        /// clear password. DeserializeProxyXML reverses this with the same key.
        /// </summary>
        private void SerializeProxyXML(ProxySetup modelProxyParam)
        {
            DPService.Model.EncDec encrypt = new DPService.Model.EncDec();
            modelProxyParam.ProxyPassword = encrypt.Encrypt(modelProxyParam.ProxyPassword, "XXXXXXXXXXXXXXXX");
            SerializeObject(modelProxyParam);
        }
        private ProxySetup DeserializeProxyXML()
        {
            DPService.Model.EncDec encrypt = new DPService.Model.EncDec();
            // A null result covers both a missing file and malformed XML. Only a non-null object
            // has its password decrypted.
            ProxySetup proxySetupTmp = (ProxySetup)DeserializeObject(typeof(ProxySetup));
            if (proxySetupTmp != null)
            {
                proxySetupTmp.ProxyPassword = encrypt.Decrypt(proxySetupTmp.ProxyPassword, "XXXXXXXXXXXXXXXX");
            }
            return proxySetupTmp;
        }
        /// <summary>
        /// Writes the proxy file as indented UTF-8 XML. Any error is passed on to the caller.
        /// </summary>
        private void SerializeObject(object pObject)
        {
            XmlSerializer xs = new XmlSerializer(pObject.GetType());
            XmlTextWriter xmlTextWriter = new XmlTextWriter(utils.ProxyFullName.ToString(), System.Text.Encoding.UTF8);
            xmlTextWriter.Formatting = Formatting.Indented;
            xs.Serialize(xmlTextWriter, pObject);
            xmlTextWriter.Close();

            xmlTextWriter = null;
        }
        /// <summary>
        /// Reads the proxy XML as UTF-8 into the requested type. It returns null instead of
        /// throwing on any failure, including a missing file.
        /// </summary>
        private object DeserializeObject(Type typeObject)
        {
            object oSetting = null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeObject);
                // The path comes from Utils, the same file SerializeObject writes.
                StreamReader xmlStreamReader = new StreamReader(utils.ProxyFullName.ToString(), System.Text.Encoding.UTF8);
                oSetting = xs.Deserialize(xmlStreamReader);
                xmlStreamReader.Close();
            }
            catch { }
            return oSetting;
        }

        /// <summary>
        /// Fetches the service's proxy settings with DPSC_GETMODELPROXY, decrypts them with the
        /// brand name, and copies them into the shared Proxy. Once a reply arrives, the six fields
        /// are always overwritten, either with the decoded values or, when decoding fails, with
        /// those of a new Proxy.
        /// </summary>
        public ResponseMessage GetModelProxy()
        {
            Proxy modelShared = new Proxy();
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("DPSC_GETMODELPROXY");

            byte[] bufferFromRemoteHost = null;

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // Both waits are 50 seconds.
            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 50), new TimeSpan(0, 0, 50));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            try
            {
                // The decoded bytes are turned back into a console Proxy through the shared
                // library type and a property copy.
                modelSharedBuffer = new Serialization().Decrypt(bufferFromRemoteHost, constants.BrandName);
                modelShared = DeserializeProxy(modelSharedBuffer);
                responseMessage.Status = 0;
                responseMessage.message.Add("");
            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Errore nella ricezione dei dati. " + ex.Message);
            }

            // This runs whether or not decoding succeeded, so a failed decode replaces the earlier
            // proxy values with a new Proxy's defaults.
            this.modelConsoleProxy.ProxySet = modelShared.ProxySet;
            this.modelConsoleProxy.ProxyAddress = modelShared.ProxyAddress;
            this.modelConsoleProxy.ProxyPort = modelShared.ProxyPort;
            this.modelConsoleProxy.ProxyDomain = modelShared.ProxyDomain;
            this.modelConsoleProxy.ProxyUser = modelShared.ProxyUser;
            this.modelConsoleProxy.ProxyPassword = modelShared.ProxyPassword;

            modelShared = null;
            bufferFromRemoteHost = null;
            modelSharedBuffer = null;
            return responseMessage;
        }

        /// <summary>
        /// Fetches the service's log for one day. The decrypted log comes back as the last message
        /// text when the reply carries a binary part.
        /// </summary>
        public ResponseMessage GetLog(DateTime dt)
        {
            byte[] fileBinary = null;

            ResponseMessage responseMessage = new ResponseMessage();
            StringBuilder dataString = new StringBuilder("SOLROTIA_GETLOG;");
            // Year, month and day are written without padding, so month 3 goes out as 3, not 03,
            // after the "SOLROTIA_GETLOG;" prefix.
            dataString.AppendFormat("{0};{1};{2}", dt.Year, dt.Month, dt.Day);

            byte[] bufferFromRemoteHost = null;

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 30), new TimeSpan(0, 0, 15));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            try
            {
                // An empty or missing binary part leaves only the reply tokens. In that case no
                // log text is added and Status keeps the value the tokens gave.
                if (bufferFromRemoteHost != null && bufferFromRemoteHost.Length != 0)
                {
                    fileBinary = new Serialization().Decrypt(bufferFromRemoteHost, constants.BrandName);
                    responseMessage.Status = 0;
                    // The whole decrypted log becomes a single message, converted to text by
                    // Utils.
                    responseMessage.message.Add(utils.GetString(fileBinary));
                }
            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Errore nella ricezione dei dati. " + ex.Message);
            }


            bufferFromRemoteHost = null;
            fileBinary = null;

            return responseMessage;
        }
        /// <summary>
        /// Reads the console's own log for one day from the local log folder. No service call is
        /// made. It returns the whole file as one message with Status 0, or Status -1 with "File di
        /// log non esistente." when the file is absent.
        /// </summary>
        public ResponseMessage GetLogConsole(DateTime dt)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            // The file name uses a year-month-day stamp with hyphens, as in "PSConsole_" followed
            // by the stamp and ".LOG".
            StringBuilder fullNameConsole = new StringBuilder(Path.Combine(utils.DirLogFullName.ToString(), string.Format("PSConsole_{0}.LOG", dt.ToString("yyyy-MM-dd"))));

            if (File.Exists(fullNameConsole.ToString()))
            {
                responseMessage.Status = 0;
                responseMessage.message.Add(File.ReadAllText(fullNameConsole.ToString()));
            }
            else
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("File di log non esistente.");
            }
 
            return responseMessage;
        }

        /// <summary>
        /// Sends a directory path to the service with SOLROTIA_UPDSW. The path is appended as is
        /// after a single ';', and only the reply tokens are returned.
        /// </summary>
        public ResponseMessage SendUpdateSoftware(string updateSoftwareDirFullName)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder();
            dataString.AppendFormat("SOLROTIA_UPDSW;{0}", updateSoftwareDirFullName);

            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 15), new TimeSpan(0, 0, 15));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            bufferFromRemoteHost = null;
            return responseMessage;
        }

        /// <summary>
        /// Asks the service to clear its cache. true sends SOLROTIA_DELETECACHETOTAL and false
        /// sends SOLROTIA_DELETECACHEDETAILS. Only the reply tokens are returned.
        /// </summary>
        public ResponseMessage DeleteCache(bool total)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder();
            if (total)
            {
                dataString.Append("SOLROTIA_DELETECACHETOTAL");
            }
            else
            {
                dataString.Append("SOLROTIA_DELETECACHEDETAILS");
            }

            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 15), new TimeSpan(0, 0, 15));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            bufferFromRemoteHost = null;
            return responseMessage;
        }

        /// <summary>
        /// Sends SOLROTIA_UPDCONSOLE. This is the only reply here that recognises a LOCK token,
        /// which gives Status 2.
        /// </summary>
        public ResponseMessage UpdateSocketConsole()
        {
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("SOLROTIA_UPDCONSOLE");

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref modelSharedBuffer, new TimeSpan(0, 0, 30), new TimeSpan(0, 0, 15));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    // Within one token STOP wins over LOCK and LOCK over PASS. Across tokens the
                    // later one wins. For example, "LOCK|busy" gives Status 2 and message "busy".
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS") || valueMsg.Contains("LOCK"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else if (valueMsg.Contains("LOCK"))
                        {
                            responseMessage.Status = 2;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            modelSharedBuffer = null;
            return responseMessage;
        }

        /// <summary>
        /// Sends one activation command and waits up to two and a half minutes for the reply. When
        /// isCheck is true, SOLROTIA_RCACHECK is sent whatever isConAss says, because it is assigned
        /// last. When only isConAss is true, SOLROTIA_RCACA is sent. Otherwise SOLROTIA_RCA is sent. The
        /// message text always follows a single ';'.
        /// </summary>
        public ResponseMessage RequestActivation(string message, bool isConAss, bool isCheck)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            // The header is rebuilt for each flag in turn. Because the isCheck header is built
            // last, it replaces the one chosen from isConAss.
            StringBuilder dataString = new StringBuilder("SOLROTIA_RCA" + ";" + message);
            if (isConAss)
            {
                dataString = new StringBuilder("SOLROTIA_RCACA" + ";" + message);
            }
            if (isCheck)
            {
                dataString = new StringBuilder("SOLROTIA_RCACHECK" + ";" + message);
            }

            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // Both waits are two and a half minutes.
            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 2, 30), new TimeSpan(0, 2, 30));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            // After the reply, the caller is held for about three seconds by polling the clock in
            // a loop. The thread stays busy for that time instead of sleeping.
            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 3))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }

        /// <summary>
        /// Sends a command named by the caller, joined to the message with one ';'. For example,
        /// command "X" with message "a;b" sends "X;a;b". It waits up to two and a half minutes,
        /// then holds the caller about two seconds.
        /// </summary>
        public ResponseMessage RequestProtectionServerData(string commandToExecute, string message)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder(commandToExecute + ";" + message);

            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 2, 30), new TimeSpan(0, 2, 30));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            // This method holds for two seconds. The activation commands hold for three.
            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 2))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }

        /// <summary>
        /// Variant of RequestActivation with the PD headers: SOLROTIA_RCACAPD when isConAss is
        /// true, and SOLROTIA_RCAPD otherwise. It has no check form.
        /// </summary>
        public ResponseMessage RequestActivationProxyDefault(string message, bool isConAss)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("SOLROTIA_RCAPD" + ";" + message);
            if (isConAss)
            {
                dataString = new StringBuilder("SOLROTIA_RCACAPD" + ";" + message);
            }

            byte[] bufferFromRemoteHost = null; // non usato

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 2, 30), new TimeSpan(0, 2, 30));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            // Like the other activation calls, it holds the caller about three seconds after the
            // reply.
            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 3))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }

        /// <summary>
        /// Sends the sub-licence request built by PrepareRequestSubLicense. The command header is
        /// the bare string "SOLROTIA_RSL;". The whole Response object travels in the binary part,
        /// serialized by SOLROTIA.Model.Methods.
        /// </summary>
        public ResponseMessage RequestSL(Response requestSL)
        {
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("SOLROTIA_RSL" + ";");

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new SOLROTIA.Model.Methods().SerializeResponse(requestSL));
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // The reply is read with 50-second waits. Any binary part is discarded, and only the
            // tokens decide Status.
            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref modelSharedBuffer, new TimeSpan(0, 0, 50), new TimeSpan(0, 0, 50));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            modelSharedBuffer = null;

            // A three-second hold follows the reply, as in the activation commands.
            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 3))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Turns the service's automatic update on or off. The flag is written with bool.ToString,
        /// so the header is "SetAutoUpdate;True" or "SetAutoUpdate;False".
        /// </summary>
        public ResponseMessage SetAutoUpdate(bool value)
        {
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("SetAutoUpdate" + ";" + value.ToString());
            
            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // The service has five seconds to answer, and the caller is then held for one second.
            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref modelSharedBuffer, new TimeSpan(0, 0, 5), new TimeSpan(0, 0, 5));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            modelSharedBuffer = null;

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 1))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }

        /// <summary>
        /// Sends the bare "SYNCH;" header with an empty payload. The message argument is not part
        /// of what is sent. The method waits 50 seconds for the reply and then holds the caller
        /// about three seconds.
        /// </summary>
        public ResponseMessage RequestActivationSynch(string message)
        {
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("SYNCH" + ";");

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref modelSharedBuffer, new TimeSpan(0, 0, 50), new TimeSpan(0, 0, 50));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            modelSharedBuffer = null;

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 3))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Uploads a certificate: the caller's bytes go unchanged as the binary part of
        /// SOLROTIA_CERT_I. Only the reply tokens come back, followed by a three-second hold.
        /// </summary>
        public ResponseMessage UploadCertificate(byte[] fileCert)
        {
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();

            StringBuilder dataString = new StringBuilder("SOLROTIA_CERT_I" + ";");

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), fileCert);
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref modelSharedBuffer, new TimeSpan(0, 0, 50), new TimeSpan(0, 0, 50));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }
            modelSharedBuffer = null;

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 3))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Downloads a certificate with SOLROTIA_CERT_O plus the caller's message. The reply's
        /// binary part is decrypted and deserialized only to check that it is a valid
        /// CustomerRequest. It is then written to fullNameCert in its received, still encrypted
        /// form.
        /// </summary>
        public ResponseMessage DownloadCertificate(string fullNameCert, string message)
        {
            byte[] modelSharedByte = null;
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();
            CustomerRequest customerRequest = new CustomerRequest();
            SOLROTIA.Model.Methods methodsTmp = new SOLROTIA.Model.Methods();

            StringBuilder dataString = new StringBuilder("SOLROTIA_CERT_O" + ";" + message);

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref modelSharedBuffer, new TimeSpan(0, 0, 50), new TimeSpan(0, 0, 50));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            try
            {
                // If decryption or deserialization throws, the file is not written and Status
                // becomes -1.
                modelSharedByte = new Serialization().Decrypt(modelSharedBuffer, constants.BrandName);
                methodsTmp.DeserializeCustomerRequest(modelSharedByte);
                responseMessage.Status = 0;
                // The " in <path>" text is meant to follow the message text that came before it in
                // the reply.
                responseMessage.message.Add(" in " + fullNameCert);

                // File.WriteAllBytes replaces any existing file at this path. The deserialized
                // object is not kept.
                File.WriteAllBytes(fullNameCert, modelSharedBuffer);

            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Errore nella ricezione dei dati. " + ex.Message);
            }
            modelSharedByte = null;
            modelSharedBuffer = null;
            methodsTmp = null;

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 3))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Same as DownloadCertificate but uses the SOLROTIA_CERT_PS header. Validation, the file
        /// write and the three-second hold are the same.
        /// </summary>
        public ResponseMessage DownloadCertificateOld(string fullNameCert, string message)
        {
            byte[] modelSharedByte = null;
            byte[] modelSharedBuffer = null;

            ResponseMessage responseMessage = new ResponseMessage();
            CustomerRequest customerRequest = new CustomerRequest();
            SOLROTIA.Model.Methods methodsTmp = new SOLROTIA.Model.Methods();

            StringBuilder dataString = new StringBuilder("SOLROTIA_CERT_PS" + ";" + message);

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref modelSharedBuffer, new TimeSpan(0, 0, 50), new TimeSpan(0, 0, 50));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            try
            {
                modelSharedByte = new Serialization().Decrypt(modelSharedBuffer, constants.BrandName);
                methodsTmp.DeserializeCustomerRequest(modelSharedByte);
                responseMessage.Status = 0;
                responseMessage.message.Add(" in " + fullNameCert);

                File.WriteAllBytes(fullNameCert, modelSharedBuffer);

            }
            catch (Exception ex)
            {
                responseMessage.Status = -1;
                responseMessage.message.Add("Errore nella ricezione dei dati. " + ex.Message);
            }
            modelSharedByte = null;
            modelSharedBuffer = null;
            methodsTmp = null;

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 3))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Only the Hours, Minutes and Seconds components are sent. For example, 1:30:05 is sent as
        /// "SOLROTIA_KA;1;30;5;", and the Days part is not part of the message.
        /// </summary>
        public ResponseMessage SendKeepAlive(TimeSpan tsKeepAlive)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            byte[] bufferFromRemoteHost = null; // non usato
            
            StringBuilder dataString = new StringBuilder();
            dataString.AppendFormat("SOLROTIA_KA" + ";{0};{1};{2};", tsKeepAlive.Hours, tsKeepAlive.Minutes, tsKeepAlive.Seconds);

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // Keep-alive replies must arrive within 4 seconds, and the caller is then held for one
            // second.
            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 4), new TimeSpan(0, 0, 4));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 1))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Sets the service start timeout with a 4-second reply wait and a one-second hold.
        /// </summary>
        public ResponseMessage SetTimeoutStartService(TimeSpan tsStartService)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            byte[] bufferFromRemoteHost = null; // non usato

            StringBuilder dataString = new StringBuilder();
            // The whole span goes out as TotalSeconds. For example, 90 seconds is sent as
            // "SOLROTIA_TA;90;".
            dataString.AppendFormat("SOLROTIA_TA" + ";{0};", tsStartService.TotalSeconds);


            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 4), new TimeSpan(0, 0, 4));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 1))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Sends the proxy settings to the service as six ';'-separated fields in this order: set
        /// flag, address, port, domain, user, password. The password goes exactly as the object
        /// holds it. A ';' inside any value shifts the fields that follow.
        /// </summary>
        public ResponseMessage SendProxy(ProxySetup proxySetup)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            byte[] bufferFromRemoteHost = null; // non usato

            StringBuilder dataString = new StringBuilder();
            dataString.AppendFormat("SOLROTIA_SETPROXY" + ";{0};{1};{2};{3};{4};{5}", proxySetup.ProxySet, proxySetup.ProxyAddress, proxySetup.ProxyPort, proxySetup.ProxyDomain, proxySetup.ProxyUser, proxySetup.ProxyPassword);

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            // Replies must arrive within 4 seconds, and the caller is then held for one second.
            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 4), new TimeSpan(0, 0, 4));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 1))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }

        /// <summary>
        /// Sends SOLROTIA_FAC with no payload. Unlike the overload, it names no particular
        /// connection. It waits 4 seconds for the reply, then holds the caller one second.
        /// </summary>
        public ResponseMessage SendConnClose()
        {
            ResponseMessage responseMessage = new ResponseMessage();
            byte[] bufferFromRemoteHost = null; // non usato

            StringBuilder dataString = new StringBuilder();
            dataString.AppendFormat("SOLROTIA_FAC" + ";");

            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), new byte[] { });
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 4), new TimeSpan(0, 0, 4));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 1))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }
        /// <summary>
        /// Closes one specific connection. The request is copied into the shared SOLROTIA.Model type and
        /// serialized as the binary part. The argument must be a console SocketRequest, or the cast
        /// throws.
        /// </summary>
        public ResponseMessage SendConnClose(object paramSocketRequest)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            byte[] bufferFromRemoteHost = null; // non usato

            StringBuilder dataString = new StringBuilder();
            dataString.AppendFormat("SOLROTIA_CC" + ";");

            // The console request is copied into the shared library type and serialized. A null or
            // a different type makes the cast inside CopyAndSerializeRequestQueueConn throw before
            // anything is sent.
            ResponseMessage responseMessageSend = modelTCP.SendPlus(dataString.ToString(), CopyAndSerializeRequestQueueConn(paramSocketRequest));
            if (responseMessageSend.Status < 0)
            {
                return responseMessageSend;
            }

            ResponseMessage responseMessageReceive = modelTCP.ReceivePlus(ref bufferFromRemoteHost, new TimeSpan(0, 0, 4), new TimeSpan(0, 0, 4));
            if (responseMessageReceive.Status < 0)
            {
                return responseMessageReceive;
            }
            if (responseMessageReceive.message[0] != null)
            {
                foreach (string valueMsg in responseMessageReceive.message[0].Trim().Split('|'))
                {
                    if (valueMsg.Contains("STOP") || valueMsg.Contains("PASS"))
                    {
                        if (valueMsg.Contains("STOP"))
                        {
                            responseMessage.Status = -1;
                        }
                        else
                        {
                            responseMessage.Status = 1;
                        }
                    }
                    else if (valueMsg.Trim().Length > 0)
                    {
                        responseMessage.message.Add(valueMsg);
                    }
                }
            }

            DateTime startTime = DateTime.Now;
            TimeSpan riassunto = DateTime.Now - startTime;
            while (riassunto < new TimeSpan(0, 0, 1))
            {
                riassunto = DateTime.Now - startTime;
            }

            return responseMessage;
        }

        /// <summary>
        /// Returns the saved "host:port" text from the main settings file, or null when the line or
        /// the file is missing.
        /// </summary>
        public string LoadServiceIP()
        {
            return LoadProperty("ServiceIP");
        }
        /// <summary>
        /// Same lookup as LoadServiceIP, but in the second settings file.
        /// </summary>
        public string LoadServiceIPDUS()
        {
            return LoadPropertyDUS("ServiceIP");
        }
        /// <summary>
        /// Writes or replaces the ServiceIP line in the main settings file. The next TCPStart tries
        /// only this endpoint.
        /// </summary>
        public void SaveServiceIP(string value)
        {
            SaveProperty("ServiceIP", value);
        }

        /// <summary>
        /// Writes exactly three lines, share name, share path and full path, replacing the whole
        /// file each time.
        /// </summary>
        public void SaveDAShare(string versionPSConsoleShareName, string versionPSConsoleSharePath, string versionPSConsoleSharePathFull)
        {
            string[] linesDAShare = new string[3];

            linesDAShare[0] = versionPSConsoleShareName;
            linesDAShare[1] = versionPSConsoleSharePath;
            linesDAShare[2] = versionPSConsoleSharePathFull;

            File.WriteAllLines(utils.DAShareFullName.ToString(), linesDAShare);
            linesDAShare = null;
        }

        /// <summary>
        /// Returns the stored lines. When the file is missing, it returns three nulls.
        /// </summary>
        public string[] LoadDAShare()
        {
            string[] linesDAShare = new string[3];

            if (File.Exists(utils.DAShareFullName.ToString()))
            {
                // An existing file is returned whole, so the caller may get fewer or more than
                // three lines if the file was edited by hand.
                linesDAShare = File.ReadAllLines(utils.DAShareFullName.ToString());
            }

            return linesDAShare;
        }

        //def: <IP Address/Hostname>:<Port>
        private IPDPS ConvertStringToIP(string value)
        {
            IPDPS serviceIP = new IPDPS();

            // Splits at the first colon: "srv:9000" gives host "srv" and port 9000. A port that is
            // not numeric makes Convert.ToInt32 throw, and TCPStart does not catch this.
            int index = value.IndexOf(":");
            if (index >= 0)
            {
                serviceIP.HostNameOrAddress = value.Substring(0, index);
                serviceIP.HostPort = Convert.ToInt32(value.Substring(index + 1));
            }
            return serviceIP;
        }

        /// <summary>
        /// Copies a setting from one name to another in the main settings file. A missing source
        /// leaves the target unchanged.
        /// </summary>
        public void SynchProperty(string propertyNameFrom, string propertyNameTo)
        {
            // The target is read as well, but only the source value decides whether anything is
            // written.
            string propertyValue = LoadProperty(propertyNameFrom);
            string propertyValueTmp = LoadProperty(propertyNameTo);

            if (propertyValue != null)
            {
                SaveProperty(propertyNameTo, propertyValue);
            }
        }

        /// <summary>
        /// Finds a NAME=value line with a case-insensitive name. The '=' in the prefix keeps longer
        /// names apart, so "ServiceIPOld=" does not match ServiceIP. The value is everything after
        /// the first '='. When the name appears more than once, the last line wins.
        /// </summary>
        private string LoadProperty(string propertyName)
        {
            string propertyValue = null;

            // A missing file gives null, the same result as a missing line.
            if (File.Exists(TelnoTiaIni.ToString()))
            {
                string[] lines = File.ReadAllLines(TelnoTiaIni.ToString());
                foreach (string line in lines)
                {
                    if (line.StartsWith(propertyName.ToUpper() + "=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int index = line.IndexOf("=");
                        if (index >= 0)
                        {
                            propertyValue = line.Substring(index + 1);
                        }
                    }
                }
            }
            return propertyValue;
        }
        /// <summary>
        /// Same rules as LoadProperty, applied to the second settings file.
        /// </summary>
        private string LoadPropertyDUS(string propertyName)
        {
            string propertyValue = null;

            if (File.Exists(TelnoTiaIniDUS.ToString()))
            {
                string[] lines = File.ReadAllLines(TelnoTiaIniDUS.ToString());
                foreach (string line in lines)
                {
                    if (line.StartsWith(propertyName.ToUpper() + "=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int index = line.IndexOf("=");
                        if (index >= 0)
                        {
                            propertyValue = line.Substring(index + 1);
                        }
                    }
                }
            }
            return propertyValue;
        }

        /// <summary>
        /// Rewrites the whole main settings file. The first line for the name is replaced with
        /// "name=value" written as given, and later duplicates and blank lines are dropped. The
        /// pair is appended when the name is absent, and the file is created when missing. For
        /// example, "a=1", "", "A=2" with a=3 become "a=3".
        /// </summary>
        private void SaveProperty(string propertyName, string value)
        {
            string[] lines = new string[0];

            if (File.Exists(TelnoTiaIni.ToString()))
            {
                lines = File.ReadAllLines(TelnoTiaIni.ToString());
            }

            bool updated = false;
            List<string> linesNew = new List<string>();
            foreach (string line in lines)
            {
                if (line.StartsWith(propertyName + "=", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Later lines with the same name are left out, so after a save the name
                    // appears exactly once.
                    if (!updated)
                    {
                        linesNew.Add(string.Format("{0}={1}", propertyName, value));
                        updated = true;
                    }

                }
                else if (!string.IsNullOrEmpty(line))
                {
                    // Blank lines are not copied, so each save compacts the file.
                    linesNew.Add(line);
                }
            }
            if (!updated)
            {
                linesNew.Add(string.Format("{0}={1}", propertyName, value));
            }

            string[] linesTmp = new string[linesNew.Count];
            linesNew.CopyTo(linesTmp);
            // The file is overwritten in one call. Comments or other lines not matching the name
            // survive in their order.
            File.WriteAllLines(TelnoTiaIni.ToString(), linesTmp);
        }

        /// <summary>
        /// Returns a shallow copy that shares modelTCP, utils, modelConsole and modelConsoleProxy
        /// with this object. Disposing either one disposes the shared connection for both.
        /// </summary>
        public Methods GetCopy()
        {
            return (Methods)this.MemberwiseClone();
        }
        /// <summary>
        /// Disposes the connection and Utils and sets them to null. The null checks make a second
        /// call harmless. Methods that use modelTCP or utils cannot run afterwards.
        /// </summary>
        public void Dispose()
        {
            if (modelTCP != null)
            {
                modelTCP.Dispose();
                modelTCP = null;
            }
            if (utils != null)
            {
                utils.Dispose();
                utils = null;
            }
            if (constants != null)
            {
                constants = null;
            }
        }
        /// <summary>
        /// Fills the keys for a sub-licence request from a search. The parent B licence GUID is set
        /// only when exactly one B entry matches. For an element-level S search, the first matching
        /// S licence gives the SL GUID and customer. Customer contact details come from the
        /// searched customer code.
        /// </summary>
        public KeySendSL GetAnaSL(KeySearch keySearch)
        {
            KeySendSL keySendSL = new KeySendSL();

            List<DomainInfo> rSLB = new List<DomainInfo>();
            List<DomainInfo> rSL = new List<DomainInfo>();

            rSLB = Get_SLB(keySearch);

            // With zero or several B matches, the B licence GUID stays as a new KeySendSL holds
            // it.
            if (rSLB != null && rSLB.Count == 1)
            {
                keySendSL.CustomerProductLicenseSLB = rSLB[0].CustomerProductLicenseGUID;
            }

            if (keySearch.levelType == LevelType.E && keySearch.license == LicenseType.S)
            {
                 rSL = Get_SL(keySearch);

                if (rSL != null && rSL.Count > 0)
                {
                    // Only the first S match is used, even when the search returns several.
                    keySendSL.CustomerProductLicenseSL = rSL[0].CustomerProductLicenseGUID;
                    keySendSL.CustomerCodeSL = rSL[0].CustomerCode;
                }
                //per le nuove richieste di licenza S
                if (keySearch.customerCode > 0)
                {
                    if (keySearch.customerProductLicenseGUID == Guid.Empty)
                    {
                        // For a new S request, meaning a customer code was given without a licence
                        // GUID, the searched customer code replaces any code taken from an S
                        // match.
                        keySendSL.CustomerCodeSL = keySearch.customerCode;
                    }
                }
            }
            if (keySearch.levelType == LevelType.E && keySearch.license == LicenseType.S && keySearch.levelType == LevelType.E)
            {
                // Contact data is looked up by keySearch.customerCode, which can differ from the
                // CustomerCodeSL set above. When no customer matches, the contact fields stay
                // empty.
                CustomersInfo customersInfo = modelConsole.Customers.Find(sk1 => sk1.CustomerCode == keySearch.customerCode);
                if (customersInfo != null)
                {
                    keySendSL.CompanyNameSL = customersInfo.CompanyName;
                    keySendSL.VATSL = customersInfo.VAT;
                    keySendSL.FiscalCodeSL = customersInfo.FiscalCode;
                    keySendSL.EmailSL = customersInfo.EMail;
                }
            }

            return keySendSL;
        }

        /// <summary>
        /// Builds the module grid: one row per B-licence module of the single matching B domain.
        /// Each row is paired by Progressivo with the module of the selected S licence. A paired
        /// row shows that module's values as both edited and original values. An unpaired row
        /// starts at level = B level, counts 0 and the B dates.
        /// </summary>
        public List<ModulesInfoGrid> GetModulesSLB(KeySearch keySearch)
        {
            List<ModulesInfoGrid> modulesInfoGrid = new List<ModulesInfoGrid>();
            ModulesInfoGrid moduleInfoGrid = new ModulesInfoGrid();


            List<DomainInfo> rSLB = Get_SLB(keySearch);
            List<DomainInfo> rSL = Get_SL(keySearch);

            Guid customerProductLicenseGUID = Guid.Empty;
            // The S licence is fixed only for an element-level S search with exactly one S match.
            // Otherwise the GUID stays empty, and the pairing below looks for S modules with an
            // empty GUID.
            if (rSL != null && rSL.Count == 1 && keySearch.license == LicenseType.S && keySearch.levelType == LevelType.E)
            {
                customerProductLicenseGUID = rSL[0].CustomerProductLicenseGUID;
            }
            

            // With zero or several B matches, the method returns an empty list.
            if (rSLB != null && rSLB.Count == 1)
            {
                foreach (ModulesInfo modulesInfo in modelConsole.Modules)
                {
                    // An exception while building one row drops only that row, and the loop goes
                    // on.
                    try
                    {
                        if (modulesInfo != null && modulesInfo.CustomerProductLicenseGUID == rSLB[0].CustomerProductLicenseGUID && modulesInfo.License == LicenseType.B)
                        {
                            moduleInfoGrid = new ModulesInfoGrid();
                            moduleInfoGrid.DomainCode = modulesInfo.DomainCode;
                            moduleInfoGrid.GroupCode = modulesInfo.GroupCode;
                            moduleInfoGrid.CustomerCode = modulesInfo.CustomerCode;
                            moduleInfoGrid.CustomerProductLicenseGUID = modulesInfo.CustomerProductLicenseGUID;
                            moduleInfoGrid.PackageCode = modulesInfo.PackageCode;
                            moduleInfoGrid.ProductCode = modulesInfo.ProductCode;
                            moduleInfoGrid.License = modulesInfo.License;
                            moduleInfoGrid.ModuleCode = modulesInfo.ModuleCode;
                            moduleInfoGrid.ModuleDescription = modulesInfo.ModuleDescription;
                            moduleInfoGrid.Level = modulesInfo.Level;
                            moduleInfoGrid.WSNumber = modulesInfo.WSNumber;
                            moduleInfoGrid.DocNumber = modulesInfo.DocNumber;
                            moduleInfoGrid.ValidFrom = modulesInfo.ValidFrom;
                            moduleInfoGrid.ValidTo = modulesInfo.ValidTo;

                            ModulesInfo modulesInfoFind = modelConsole.Modules.Find(sk1 => sk1.License == LicenseType.S && sk1.CustomerProductLicenseGUID == customerProductLicenseGUID && sk1.Progressivo == modulesInfo.Progressivo);
                            // These are all S modules of every sub-licence under the same domain,
                            // group, package and progressive number.
                            List<ModulesInfo> modulesInfoFindAllSL = modelConsole.Modules.FindAll(skAllSL => skAllSL.License == LicenseType.S && skAllSL.DomainCode == modulesInfo.DomainCode && skAllSL.GroupCode == modulesInfo.GroupCode && skAllSL.PackageCode == modulesInfo.PackageCode && skAllSL.Progressivo == modulesInfo.Progressivo);
                            int wsNumberBusy = 0;
                            foreach (ModulesInfo modulesInfoFindAllSL1 in modulesInfoFindAllSL)
                            {
                                // Workstations already granted to other sub-licences count as
                                // taken. The selected licence's own count is left out so that it
                                // can be edited up to the true limit.
                                if (modulesInfoFindAllSL1.CustomerProductLicenseGUID != customerProductLicenseGUID)
                                {
                                    wsNumberBusy += modulesInfoFindAllSL1.WSNumber;
                                }
                            }

                            if (modulesInfoFind != null)
                            {
                                moduleInfoGrid.LevelToEdit = modulesInfoFind.Level;
                                moduleInfoGrid.LevelOriginal = modulesInfoFind.Level;

                                moduleInfoGrid.WSNumberOriginal = modulesInfoFind.WSNumber;
                                moduleInfoGrid.WSNumberToEdit = modulesInfoFind.WSNumber;
                                // The editable maximum is the B grant minus what the other
                                // sub-licences hold. For example, a B grant of 10 with other
                                // licences holding 3 and 2 gives a maximum of 5.
                                moduleInfoGrid.WSNumberMax = modulesInfo.WSNumber - wsNumberBusy;
                                moduleInfoGrid.DocNumberToEdit = modulesInfoFind.DocNumber;
                                moduleInfoGrid.DocNumberOriginal = modulesInfoFind.DocNumber;

                                moduleInfoGrid.ValidFromToEdit = modulesInfoFind.ValidFrom;
                                moduleInfoGrid.ValidFromOriginal = modulesInfoFind.ValidFrom;
                                moduleInfoGrid.ValidToToEdit = modulesInfoFind.ValidTo;
                                moduleInfoGrid.ValidToOriginal = modulesInfoFind.ValidTo;
                            }
                            else
                            {
                                // A new pairing starts with the B module's level, so the module
                                // would be sent unless the level is lowered to 0. Originals start
                                // at 0 so that any value counts as a change.
                                moduleInfoGrid.LevelToEdit = modulesInfo.Level;
                                moduleInfoGrid.LevelOriginal = 0;
                                moduleInfoGrid.WSNumberOriginal = 0;
                                moduleInfoGrid.WSNumberToEdit = 0;
                                moduleInfoGrid.WSNumberMax = modulesInfo.WSNumber - wsNumberBusy;
                                moduleInfoGrid.DocNumberToEdit = 0;
                                moduleInfoGrid.DocNumberOriginal = 0;
                                moduleInfoGrid.ValidFromToEdit = modulesInfo.ValidFrom;
                                moduleInfoGrid.ValidFromOriginal = modulesInfo.ValidFrom;
                                moduleInfoGrid.ValidToToEdit = modulesInfo.ValidTo;
                                moduleInfoGrid.ValidToOriginal = modulesInfo.ValidTo;
                            }

                            // Busy workstations, document unit and group flag always come from the
                            // B module, whether or not a pairing exists.
                            moduleInfoGrid.WSNumberBusy = modulesInfo.WSNumberBusy;
                            moduleInfoGrid.DocNumberUM = modulesInfo.DocNumberUM;
                            moduleInfoGrid.IsGroup = modulesInfo.IsGroup;
                            moduleInfoGrid.Progressivo = modulesInfo.Progressivo;

                            modulesInfoGrid.Add(moduleInfoGrid);

                            moduleInfoGrid = null;
                        }
                    }
                    catch { }
                }
            }

            moduleInfoGrid = null;

            return modulesInfoGrid;
        }
        /// <summary>
        /// Finds the B domain entries a search covers. G filters by domain, and C adds the group. P
        /// adds the customer only for a G licence search, and E adds the package on top of P's
        /// filter. Any other level gives an empty list.
        /// </summary>
        private List<DomainInfo> Get_SLB(KeySearch keySearch)
        {
            List<DomainInfo> rSLB = new List<DomainInfo>();

            switch (keySearch.levelType)
            {
                case LevelType.G:
                    rSLB = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.B && sk1.DomainCode == keySearch.domainCode);
                    break;
                case LevelType.C:
                    rSLB = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.B && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode);
                    break;
                case LevelType.P:
                    if (keySearch.license == LicenseType.G)
                    {
                        rSLB = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.B && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode && sk1.CustomerCode == keySearch.customerCode);
                    }
                    else
                    {
                        rSLB = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.B && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode);
                    }
                    break;
                case LevelType.E:
                    if (keySearch.license == LicenseType.G)
                    {
                        rSLB = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.B && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode && sk1.CustomerCode == keySearch.customerCode && sk1.PackageCode == keySearch.packageCode);
                    }
                    else
                    { 
                        rSLB = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.B && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode && sk1.PackageCode == keySearch.packageCode);
                    }
                    break;
            }

            return rSLB;
        }
        /// <summary>
        /// Finds the S domain entries for a search. Compared with Get_SLB, the customer filter is
        /// reversed at P and E: it applies to non-G licence searches, and a G search at P or E does
        /// not filter by customer.
        /// </summary>
        private List<DomainInfo> Get_SL(KeySearch keySearch)
        {
            List<DomainInfo> rSL = new List<DomainInfo>();

            switch (keySearch.levelType)
            {
                case LevelType.G:
                    rSL = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.S && sk1.DomainCode == keySearch.domainCode);
                    break;
                case LevelType.C:
                    rSL = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.S && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode);
                    break;
                case LevelType.P:
                    if (keySearch.license == LicenseType.G)
                    {
                        rSL = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.S && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode);
                    }
                    else
                    {
                        rSL = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.S && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode && sk1.CustomerCode == keySearch.customerCode);
                    }
                    break;
                case LevelType.E:
                    if (keySearch.license == LicenseType.G)
                    {
                        rSL = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.S && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode && sk1.PackageCode == keySearch.packageCode);
                    }
                    else
                    {
                        rSL = modelConsole.Domain.FindAll(sk1 => sk1.License == LicenseType.S && sk1.DomainCode == keySearch.domainCode && sk1.GroupCode == keySearch.groupCode && sk1.CustomerCode == keySearch.customerCode && sk1.PackageCode == keySearch.packageCode);
                    }
                    break;
            }

            return rSL;
        }

        /// <summary>
        /// Builds the service grid: one row per B-licence service of the single matching B domain.
        /// Each row is paired by Progressivo with the selected S licence's service. An unpaired
        /// service starts disabled, and a disabled service is not sent in the request.
        /// </summary>
        public List<ServicesInfoGrid> GetServicesSLB(KeySearch keySearch)
        {
            List<ServicesInfoGrid> servicesInfoGrid = new List<ServicesInfoGrid>();
            ServicesInfoGrid serviceInfoGrid = new ServicesInfoGrid();

            List<DomainInfo> rSLB = Get_SLB(keySearch);
            List<DomainInfo> rSL = Get_SL(keySearch);

            // The S licence GUID is set under the same rule as in GetModulesSLB, so a non-element
            // or ambiguous search shows every service as unpaired.
            Guid customerProductLicenseGUID = Guid.Empty;
            if (rSL != null && rSL.Count == 1 && keySearch.license == LicenseType.S && keySearch.levelType == LevelType.E)
            {
                customerProductLicenseGUID = rSL[0].CustomerProductLicenseGUID;
            }

            if (rSLB != null && rSLB.Count == 1)
            {
                foreach (ServicesInfo servicesInfo in modelConsole.Services)
                {
                    try
                    {
                        // A service that throws while being built is dropped silently, and the
                        // loop goes on.
                        if (servicesInfo != null && servicesInfo.CustomerProductLicenseGUID == rSLB[0].CustomerProductLicenseGUID && servicesInfo.License == LicenseType.B)
                        {
                            serviceInfoGrid = new ServicesInfoGrid();
                            serviceInfoGrid.DomainCode = servicesInfo.DomainCode;
                            serviceInfoGrid.GroupCode = servicesInfo.GroupCode;
                            serviceInfoGrid.CustomerCode = servicesInfo.CustomerCode;
                            serviceInfoGrid.CustomerProductLicenseGUID = servicesInfo.CustomerProductLicenseGUID;
                            serviceInfoGrid.PackageCode = servicesInfo.PackageCode;
                            serviceInfoGrid.ProductCode = servicesInfo.ProductCode;
                            serviceInfoGrid.License = servicesInfo.License;
                            serviceInfoGrid.ServiceCode = servicesInfo.ServiceCode;
                            serviceInfoGrid.IsEnabled = servicesInfo.IsEnabled;
                            serviceInfoGrid.ServiceDescription = servicesInfo.ServiceDescription;

                            ServicesInfo servicesInfoFind = modelConsole.Services.Find(sk1 => sk1.License == LicenseType.S && sk1.CustomerProductLicenseGUID == customerProductLicenseGUID && sk1.Progressivo == servicesInfo.Progressivo);
                            if (servicesInfoFind != null)
                            {
                                serviceInfoGrid.IsEnabledToEdit = servicesInfoFind.IsEnabled;
                                serviceInfoGrid.IsEnabledOriginal = servicesInfoFind.IsEnabled;
                            }
                            else
                            {
                                // Both the edited and the original value are false, so an
                                // untouched new service counts as unchanged and not granted.
                                serviceInfoGrid.IsEnabledToEdit = false;
                                serviceInfoGrid.IsEnabledOriginal = false;
                            }
                            serviceInfoGrid.Progressivo = servicesInfo.Progressivo;

                            servicesInfoGrid.Add(serviceInfoGrid);
                        }
                    }
                    catch { }
                }
            }
            return servicesInfoGrid;
        }
        /// <summary>
        /// Builds the counter grid: one row per B-licence counter of the single matching B domain,
        /// showing the B value. Each row is paired by Progressivo with the selected S licence's
        /// counter, whose value is both edited and original. An unpaired counter starts at 0 and is
        /// left out of the request.
        /// </summary>
        public List<CountersInfoGrid> GetCountersSLB(KeySearch keySearch)
        {
            List<CountersInfoGrid> countersInfoGrid = new List<CountersInfoGrid>();
            CountersInfoGrid counterInfoGrid = new CountersInfoGrid();

            List<DomainInfo> rSLB = Get_SLB(keySearch);
            List<DomainInfo> rSL = Get_SL(keySearch);

            // The S licence is chosen by the same rule as for modules and services.
            Guid customerProductLicenseGUID = Guid.Empty;
            if (rSL != null && rSL.Count == 1 && keySearch.license == LicenseType.S && keySearch.levelType == LevelType.E)
            {
                customerProductLicenseGUID = rSL[0].CustomerProductLicenseGUID;
            }

            if (rSLB != null && rSLB.Count == 1)
            {
                foreach (CountersInfo countersInfo in modelConsole.Counters)
                {
                    try
                    {
                        if (countersInfo != null && countersInfo.CustomerProductLicenseGUID == rSLB[0].CustomerProductLicenseGUID && countersInfo.License == LicenseType.B)
                        {

                            counterInfoGrid = new CountersInfoGrid();
                            counterInfoGrid.DomainCode = countersInfo.DomainCode;
                            counterInfoGrid.GroupCode = countersInfo.GroupCode;
                            counterInfoGrid.CustomerCode = countersInfo.CustomerCode;
                            counterInfoGrid.CustomerProductLicenseGUID = countersInfo.CustomerProductLicenseGUID;
                            counterInfoGrid.PackageCode = countersInfo.PackageCode;
                            counterInfoGrid.ProductCode = countersInfo.ProductCode;
                            counterInfoGrid.License = countersInfo.License;
                            counterInfoGrid.CounterCode = countersInfo.CounterCode;
                            counterInfoGrid.CounterDescription = countersInfo.CounterDescription;
                            counterInfoGrid.Value = countersInfo.Value;

                            // Pairing ignores domain and package and relies on the S licence GUID
                            // together with the progressive number.
                            CountersInfo countersInfoFind = modelConsole.Counters.Find(sk1 => sk1.License == LicenseType.S && sk1.CustomerProductLicenseGUID == customerProductLicenseGUID && sk1.Progressivo == countersInfo.Progressivo);
                            if (countersInfoFind != null)
                            {
                                counterInfoGrid.ValueToEdit = countersInfoFind.Value;
                                counterInfoGrid.ValueOriginal = countersInfoFind.Value;
                            }
                            else
                            {
                                counterInfoGrid.ValueToEdit = 0;
                                counterInfoGrid.ValueOriginal = 0;
                            }
                            // The unit of measure always comes from the B counter.
                            counterInfoGrid.ValueUM = countersInfo.ValueUM;
                            counterInfoGrid.Progressivo = countersInfo.Progressivo;


                            countersInfoGrid.Add(counterInfoGrid);
                        }
                    }
                    catch { }
                }
            }
            return countersInfoGrid;
        }

        /// <summary>
        /// Copies the console Proxy into the shared library type by matching property names, then
        /// serializes it with the shared library.
        /// </summary>
        public byte[] SerializeProxy(Proxy modelProxyParam)
        {
            SOLROTIA.Model.Proxy modelProxy = new SOLROTIA.Model.Proxy();
            ClassCopy(modelProxyParam, modelProxy);
            return new SOLROTIA.Model.Methods().SerializeProxy(modelProxy);
        }

        /// <summary>
        /// Reverses SerializeProxy: the bytes are deserialized as the shared type, then copied by
        /// property name into a new console Proxy.
        /// </summary>
        public Proxy DeserializeProxy(byte[] modelSharedProxyParam)
        {
            SOLROTIA.Model.Proxy modelProxy = new SOLROTIA.Model.Methods().DeserializeProxy(modelSharedProxyParam);

            Proxy modelProxyShared = new Proxy();
            ClassCopy(modelProxy, modelProxyShared);

            modelProxy = null;

            return modelProxyShared;
        }

        /// <summary>
        /// The argument must be a console SocketRequest. Its properties are copied into the shared
        /// type before serialization, so only properties with matching names reach the service.
        /// </summary>
        public byte[] CopyAndSerializeRequestQueueConn(object paramSocketRequest)
        {
            SOLROTIA.Model.SocketRequest socketRequest = new SOLROTIA.Model.SocketRequest();
            this.SocketRequestCopy((SocketRequest)paramSocketRequest, socketRequest);

            return new SOLROTIA.Model.Methods().SerializeSocketRequest(socketRequest);
        }

        /// <summary>
        /// Converts the service's snapshot into a new console Main. Each list is rebuilt item by
        /// item with property copies, so nothing is shared with the shared library objects. This
        /// object carries more fields than GetModelConsole later copies into the shared Main.
        /// </summary>
        public Main DeserializeModelConsole(byte[] modelSharedParam)
        {
            SOLROTIA.Model.Main modelShared = new SOLROTIA.Model.Methods().DeserializeModelShared(modelSharedParam);
            Main modelConsoleRemoteTmp = new Main();

            modelConsoleRemoteTmp.ServiceStatusFP = modelShared.ServiceStatusFP;
            modelConsoleRemoteTmp.ServiceStartTime = modelShared.ServiceStartTime;
            modelConsoleRemoteTmp.RequestReceived = modelShared.RequestReceived;
            modelConsoleRemoteTmp.RequestQueued = modelShared.RequestQueued;
            modelConsoleRemoteTmp.RequestAccepted = modelShared.RequestAccepted;
            modelConsoleRemoteTmp.RequestRefused = modelShared.RequestRefused;
            modelConsoleRemoteTmp.MaxConnection = modelShared.MaxConnection;
            modelConsoleRemoteTmp.Host = modelShared.Host;
            modelConsoleRemoteTmp.HostBrowser = modelShared.HostBrowser;
            modelConsoleRemoteTmp.LogFullName = modelShared.LogFullName;
            modelConsoleRemoteTmp.LocalDB = modelShared.LocalDB;
            modelConsoleRemoteTmp.CustomerCode = modelShared.CustomerCode;
            modelConsoleRemoteTmp.RequestType = modelShared.RequestType;

            // Requests, queues, infos, modules, services, counters and domain are walked without a
            // null check. Customers, Products and CustomerPrimaryCurrent are checked below.
            modelConsoleRemoteTmp.Requests = new List<SocketRequest>();
            foreach (SOLROTIA.Model.SocketRequest socketRequestShared in modelShared.Requests)
            {
                SocketRequest socketRequest = new SocketRequest();
                SocketRequestCopy(socketRequestShared, socketRequest);
                modelConsoleRemoteTmp.Requests.Add(socketRequest);
            }

            modelConsoleRemoteTmp.RequestsQueueConn = new List<SocketRequest>();
            foreach (SOLROTIA.Model.SocketRequest socketRequestShared in modelShared.RequestsQueueConn)
            {
                SocketRequest socketRequest = new SocketRequest();
                SocketRequestCopy(socketRequestShared, socketRequest);
                modelConsoleRemoteTmp.RequestsQueueConn.Add(socketRequest);
            }

            modelConsoleRemoteTmp.RequestsQueueModule = new List<SocketRequest>();
            foreach (SOLROTIA.Model.SocketRequest socketRequestShared in modelShared.RequestsQueueModule)
            {
                SocketRequest socketRequest = new SocketRequest();
                SocketRequestCopy(socketRequestShared, socketRequest);
                modelConsoleRemoteTmp.RequestsQueueModule.Add(socketRequest);
            }

            modelConsoleRemoteTmp.Infos = new List<SocketInfo>();
            foreach (SOLROTIA.Model.SocketInfo socketInfoShared in modelShared.Infos)
            {
                SocketInfo socketInfo = new SocketInfo();
                SocketInfoCopy(socketInfoShared, socketInfo);
                modelConsoleRemoteTmp.Infos.Add(socketInfo);
            }

            modelConsoleRemoteTmp.Modules = new List<ModulesInfo>();
            foreach (SOLROTIA.Model.ModulesInfo modulesInfoShared in modelShared.Modules)
            {
                ModulesInfo modulesInfo = new ModulesInfo();
                ModulesInfoCopy(modulesInfoShared, modulesInfo);
                modelConsoleRemoteTmp.Modules.Add(modulesInfo);
            }

            modelConsoleRemoteTmp.Services = new List<ServicesInfo>();
            foreach (SOLROTIA.Model.ServicesInfo servicesInfoShared in modelShared.Services)
            {
                ServicesInfo servicesInfo = new ServicesInfo();
                ServicesInfoCopy(servicesInfoShared, servicesInfo);
                modelConsoleRemoteTmp.Services.Add(servicesInfo);
            }

            modelConsoleRemoteTmp.Counters = new List<CountersInfo>();
            foreach (SOLROTIA.Model.CountersInfo countersInfoShared in modelShared.Counters)
            {
                CountersInfo countersInfo = new CountersInfo();
                CountersInfoCopy(countersInfoShared, countersInfo);
                modelConsoleRemoteTmp.Counters.Add(countersInfo);
            }

            modelConsoleRemoteTmp.Domain = new List<DomainInfo>();
            foreach (SOLROTIA.Model.DomainInfo domainInfoShared in modelShared.Domain)
            {
                DomainInfo domainInfo = new DomainInfo();
                DomainInfoCopy(domainInfoShared, domainInfo);
                modelConsoleRemoteTmp.Domain.Add(domainInfo);
            }

            // A null customer list in the snapshot becomes an empty list, so the lookups never
            // meet null here.
            modelConsoleRemoteTmp.Customers = new List<CustomersInfo>();
            if (modelShared.Customers != null)
            {
                foreach (SOLROTIA.Model.CustomersInfo customersInfoShared in modelShared.Customers)
                {
                    CustomersInfo customersInfo = new CustomersInfo();
                    CustomersInfoCopy(customersInfoShared, customersInfo);
                    modelConsoleRemoteTmp.Customers.Add(customersInfo);
                }
            }

            // Products follow the same rule as Customers: a null list in the snapshot becomes an
            // empty list.
            modelConsoleRemoteTmp.Products = new List<ProductsInfo>();
            if (modelShared.Products != null)
            {
                foreach (SOLROTIA.Model.ProductsInfo productsInfoShared in modelShared.Products)
                {
                    ProductsInfo productsInfo = new ProductsInfo();
                    ProductsInfoCopy(productsInfoShared, productsInfo);
                    modelConsoleRemoteTmp.Products.Add(productsInfo);
                }
            }

            // A new CustomerPrimary is always created. When the snapshot has none, it stays with
            // its default values.
            modelConsoleRemoteTmp.CustomerPrimaryCurrent = new CustomerPrimary();
            if (modelShared.CustomerPrimaryCurrent != null)
            {
                CustomerPrimaryCopy(modelShared.CustomerPrimaryCurrent, modelConsoleRemoteTmp.CustomerPrimaryCurrent);
            }


            modelConsoleRemoteTmp.MaxTime = modelShared.MaxTime;
            modelConsoleRemoteTmp.NameDB = modelShared.NameDB;
            modelConsoleRemoteTmp.NameDBCustomer = modelShared.NameDBCustomer;

            // The service endpoint is rebuilt as a new console IPDPS, field by field. The snapshot
            // must carry a DPServiceIP.
            IPDPS myServiceIP = new IPDPS();
            myServiceIP.HostNameOrAddress = modelShared.DPServiceIP.HostNameOrAddress;
            myServiceIP.HostPort = modelShared.DPServiceIP.HostPort;
            modelConsoleRemoteTmp.DPServiceIP = myServiceIP;

            modelConsoleRemoteTmp.IsAutoUpdate = modelShared.IsAutoUpdate;
            modelConsoleRemoteTmp.ServicesTimeout = modelShared.ServicesTimeout;
            modelConsoleRemoteTmp.IsServiceLocal = modelShared.IsServiceLocal;

            return modelConsoleRemoteTmp;
        }
        /// <summary>
        /// This is the outbound direction, used only before serialization for SOLROTIA_CC. The
        /// other overload and the copy helpers below serve the inbound snapshot.
        /// </summary>
        private void SocketRequestCopy(SocketRequest skFrom, SOLROTIA.Model.SocketRequest skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void SocketRequestCopy(SOLROTIA.Model.SocketRequest skFrom, SocketRequest skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void SocketInfoCopy(SOLROTIA.Model.SocketInfo skFrom, SocketInfo skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void ModulesInfoCopy(SOLROTIA.Model.ModulesInfo skFrom, ModulesInfo skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void ServicesInfoCopy(SOLROTIA.Model.ServicesInfo skFrom, ServicesInfo skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void CountersInfoCopy(SOLROTIA.Model.CountersInfo skFrom, CountersInfo skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void DomainInfoCopy(SOLROTIA.Model.DomainInfo skFrom, DomainInfo skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void CustomersInfoCopy(SOLROTIA.Model.CustomersInfo skFrom, CustomersInfo skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void ProductsInfoCopy(SOLROTIA.Model.ProductsInfo skFrom, ProductsInfo skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        private void CustomerPrimaryCopy(SOLROTIA.Model.CustomerPrimary skFrom, CustomerPrimary skTo)
        {
            ClassCopy(skFrom, skTo);
        }
        /// <summary>
        /// Copies values between objects of possibly different types by property name. Each
        /// readable public property of the source is written to a writable property with the same
        /// name on the target. Names missing on the target are skipped, and fields are not copied.
        /// Reference values are shared, not cloned.
        /// </summary>
        private void ClassCopy(object skFrom, object skTo)
        {
            foreach (System.Reflection.PropertyInfo p1 in skFrom.GetType().GetProperties())
            {
                if (p1.CanRead)
                {
                    // Matching is by name only. If the two property types cannot be assigned to
                    // each other, SetValue throws, and the whole copy stops partway.
                    System.Reflection.PropertyInfo p2 = skTo.GetType().GetProperty(p1.Name);
                    if (p2 != null && p2.CanWrite)
                    {
                        p2.SetValue(skTo, p1.GetValue(skFrom, null), null);
                    }
                }
            }
        }

        #endregion region public methods
    }
}
