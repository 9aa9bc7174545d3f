/*
 * Connects the registered Windows Forms user controls to the console model (Main), the proxy model
 * (Proxy) and the Methods object built over both, which does the socket and file work. View events
 * are routed into handlers that pick an action by command-name string, call Methods, then reread
 * the console model and refresh the customer view. Each Main property change is copied by
 * reflection into every view property of the same name. Licence activation tries an indirect
 * request first, then a certificate exchange through the external Attiva program, and finally
 * hands the failure upward as a proxy event.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;

using SOLROTIA.Common;
using SOLROTIA.Plugin;

using TelnoTia.Model;
using TelnoTia.View;

namespace TelnoTia.Presenter
{
    /// <summary>
    /// Owns the three model objects created in its constructor, the registered views and the domain
    /// links. Dispose undoes the constructor's subscriptions and calls TCPStop, so the instance
    /// cannot be used after it.
    /// </summary>
    public class Console : IDisposable
    {
        /// <summary>
        /// modelConsole holds the state that views mirror, and modelProxy holds the proxy settings.
        /// modelConsoleMethods runs every service operation over both, so both must exist before it
        /// does.
        /// </summary>
        private Main modelConsole;
        private Proxy modelProxy;
        private Constants constants;
        private Methods modelConsoleMethods;

        /// <summary>
        /// Comunicazione collaterale su eventi non previsti dalla View.
        /// </summary>
        public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIAToolStripItemClicked;
        /// <summary>
        /// The delegate is invoked without a null check, so a subscriber must be attached before
        /// any command that forwards upward, such as cmdRunSetup, cmdExportCache or a proxy
        /// fallback.
        /// </summary>
        protected virtual void OnSOLROTIAToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            SOLROTIAToolStripItemClicked(this, e);
        }

        /// <summary>
        /// Comunicazione collaterale su eventi non previsti dalla View.
        /// </summary>
        public event SOLROTIAMessageChangedHandler SOLROTIAMessageChanged;
        protected virtual void OnSOLROTIAMessageChanged(SOLROTIAMessageChangedEventArgs e)
        {
            SOLROTIAMessageChanged(this, e);
        }
        /// <summary>
        /// The FP event carries the first message of a failed model call and every ServiceStatusFP
        /// value the model raises. SOLROTIAMessageChanged carries the connection-level messages.
        /// </summary>
        public event SOLROTIAMessageChangedHandler SOLROTIAMessageChangedFP;
        protected virtual void OnSOLROTIAMessageChangedFP(SOLROTIAMessageChangedEventArgs e)
        {
            SOLROTIAMessageChangedFP(this, e);
        }

        //lettura indirizzo service
        public string LoadPropertyServiceIP()
        {
            return modelConsoleMethods.LoadServiceIP();
        }
        public string LoadPropertyServiceIPDUS()
        {
            return modelConsoleMethods.LoadServiceIPDUS();
        }

        private Utils utils;
        /// <summary>
        /// Copied once from Utils in the constructor. The request full name is where
        /// DownloadCertificate writes and Attiva reads. The response full name is where the
        /// uploaded answer is looked for. certRequestName alone is used when exporting to a folder
        /// the user chooses.
        /// </summary>
        private string certRequestName;
        private string certResponseName;
        private string certRequestFullName;
        private string certResponseFullName;

        /// <summary>
        /// Registered controls are held as object and matched elsewhere by exact GetType equality,
        /// so a subclass of a known view type gets none of that type's handling.
        /// </summary>
        private List<Object> views = new List<Object>();
        /// <summary>
        /// Each entry pairs a source ucDomain with a target view. The domain event handlers scan
        /// the whole list, so a pair added twice fires twice.
        /// </summary>
        private List<LinkView> linkedView = new List<LinkView>();
        public bool IsServiceConnected
        {
            get
            {
                return this.modelConsoleMethods.IsTCPConnected;
            }
        }
        public bool IsServiceLocal
        {
            get
            {
                return this.modelConsole.IsServiceLocal;
            }
        }
        public bool IsConnectionTrusted
        {
            get
            {
                return this.modelConsole.IsConnectionTrusted;
            }
        }

        /// <summary>
        /// Set only in GetDataFromService. It is cleared at the start of each call and set when
        /// UpdateSocketConsole returns a Status above 1.
        /// </summary>
        private bool isServiceLocked;
        public bool IsServiceLocked
        {
            get
            {
                return this.isServiceLocked;
            }
        }

        /// <summary>
        /// These three pass-through values are cleared and then refilled by CheckProtectionServer.
        /// The old-style certificate request reads them as its customer code and HWID arguments.
        /// </summary>
        public bool IsProtectionServerEnabled
        {
            get
            {
                return this.modelConsole.IsProtectionServerEnabled;
            }
            set
            {
                this.modelConsole.IsProtectionServerEnabled = value;
            }
        }
        public string ProtectionServerCustomerCode
        {
            get
            {
                return this.modelConsole.ProtectionServerCustomerCode;
            }
            set
            {
                this.modelConsole.ProtectionServerCustomerCode = value;
            }
        }
        public string ProtectionServerHWid
        {
            get
            {
                return this.modelConsole.ProtectionServerHWid;
            }
            set
            {
                this.modelConsole.ProtectionServerHWid = value;
            }
        }
        /// <summary>
        /// Set to true by the manual request fallbacks and by a failed synch. Nothing in this class
        /// resets it.
        /// </summary>
        public bool IsConnectToServiceBroken
        {
            get
            {
                return this.modelConsole.IsConnectToServiceBroken;
            }
            set
            {
                this.modelConsole.IsConnectToServiceBroken = value;
            }
        }

        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread. It is replaced in the constructor
        /// and started only by StartSetAllDataService.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Order matters here: Utils must exist before the certificate names are read from it, and
        /// both models must exist before Methods, which receives them.
        /// </summary>
        public Console()
        {
            this.constants = new Constants();
            this.utils = new Utils("Console");

            this.certRequestName = this.utils.CertRequestName.ToString();
            this.certResponseName = this.utils.CertResponseName.ToString();

            this.certRequestFullName = this.utils.CertRequestFullName.ToString();
            this.certResponseFullName = this.utils.CertResponseFullName.ToString();

            this.modelConsole = new TelnoTia.Model.Main();
            this.modelProxy = new Proxy();

            this.modelConsoleMethods = new TelnoTia.Model.Methods(this.modelConsole, this.modelProxy);

            // These subscriptions are removed again in Dispose with equal delegates.
            this.modelConsole.SOLROTIAModelRaisePropertyChangedEvent += new EventHandler<SOLROTIAModelPropertyChangedEventArgs>(this.modelConsole_SOLROTIAModelRaisePropertyChangedEvent);
            this.modelProxy.SOLROTIAModelRaisePropertyChangedEvent += new EventHandler<SOLROTIAModelPropertyChangedEventArgs>(this.modelService_SOLROTIAModelRaisePropertyChangedEvent);

            this.linkedView = new List<LinkView>();

            // The instance made by the field initializer is replaced by a stopped, disabled one,
            // so polling starts only when StartSetAllDataService is called.
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Tick += new EventHandler(timer_Tick);
            this.timer.Enabled = false;
            this.timer.Stop();

            // This is the reverse of the SynchProperty call made when LoginForm is cancelled,
            // which copies ServiceIPAuthenticated from ServiceIPOld.
            this.modelConsoleMethods.SynchProperty("ServiceIPAuthenticated", "ServiceIP");
        }

        /// <summary>
        /// Stopping before the read and starting after it resets the interval, so the next poll
        /// comes one full interval after GetModelConsole returns.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            this.GetModelConsole();
            timer.Start();
        }
        public void SaveDAShare(string versionPSConsoleShareName, string versionPSConsoleSharePath, string versionPSConsoleSharePathFull)
        {
            this.modelConsoleMethods.SaveDAShare(versionPSConsoleShareName, versionPSConsoleSharePath, versionPSConsoleSharePathFull);
        }
        public string[] LoadDAShare()
        {
            return this.modelConsoleMethods.LoadDAShare();
        }
        /// <summary>
        /// Requires the control's direct base type to be named UserControl, so a control built on a
        /// custom base class is refused with an exception. An object already in the list is
        /// skipped, which keeps its handlers from being attached twice. Types not named here are
        /// still added; they only receive property pushes and the reflective calls.
        /// </summary>
        public void RegisterView(Object viewParam)
        {
            if (viewParam.GetType().BaseType.Name == "UserControl")
            {
                if (this.views.Contains(viewParam) == false)
                {
                    if (typeof(ucModules) == viewParam.GetType())
                        ((ucModules)viewParam).SOLROTIA_SelectionChanged += new SOLROTIA_DataGridViewModules_SelectionChangedHandler(userControlModules_SOLROTIA_SelectionChanged);
                    if (typeof(ucInfo) == viewParam.GetType())
                        ((ucInfo)viewParam).SOLROTIA_ToolStripItemClicked += new SOLROTIA_ToolStripItemClicked_Handler(Console_SOLROTIA_ToolStripItemClicked);
                    if (typeof(ucSettings) == viewParam.GetType())
                        ((ucSettings)viewParam).SOLROTIA_ToolStripItemClicked += new SOLROTIA_ToolStripItemClicked_Handler(Console_SOLROTIA_ToolStripItemClicked);
                    if (typeof(ucCustomerPrimary) == viewParam.GetType())
                        ((ucCustomerPrimary)viewParam).SOLROTIA_ToolStripItemClicked += new SOLROTIA_ToolStripItemClicked_Handler(Console_SOLROTIA_ToolStripItemClicked);
                    if (typeof(ucConnOpen) == viewParam.GetType())
                        ((ucConnOpen)viewParam).SOLROTIA_ToolStripItemClicked += new SOLROTIA_ToolStripItemClicked_Handler(Console_SOLROTIA_ToolStripItemClicked);
                    // A ucSLB's requests are carried out against the customer view, so a
                    // ucCustomerPrimary must already be registered. Otherwise this throws and the
                    // ucSLB is not added.
                    if (typeof(ucSLB) == viewParam.GetType())
                        if (GetViewCustomerPrimary() != null)
                        {
                            ((ucSLB)viewParam).SOLROTIA_ToolStripItemClicked += new SOLROTIA_ToolStripItemClicked_Handler(Console_SOLROTIA_ToolStripItemClicked);
                            ((ucSLB)viewParam).SOLROTIA_MethodExecute += new SOLROTIA_MethodExecute_Handler(Console_SOLROTIA_MethodExecute);
                        }
                        else
                            throw new Exception("per registrare lo UserControl di tipo ucSLB, occorre prima registrare uno UserControl di tipo ucCustomerPrimary.");
                    views.Add(viewParam);
                }
            }
            else
                throw new Exception("L'oggetto non e' uno UserControl");
        }
        /// <summary>
        /// Clears trust and the message line, then starts TCP with errors written into msgErr. The
        /// 500 ms sleeps block the calling thread. When TCPStart fails, GetDataFromService is
        /// skipped and isServiceLocked keeps its value from the previous call.
        /// </summary>
        public void ConnectToService(ref string msgErr)
        {
            this.modelConsole.IsConnectionTrusted = false;
            this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs(String.Empty));
            System.Threading.Thread.Sleep(500);

            this.modelConsoleMethods.TCPStart(ref msgErr);
            if (this.IsServiceConnected)
            {
                System.Threading.Thread.Sleep(500);
                this.GetDataFromService();
            }
            else
                this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs("Server della protezione non trovato o non raggiungibile."));

            if (this.isServiceLocked)
            {
                // GetMethods returns public methods, inherited ones included. Every overload named
                // SetEnable that takes exactly one bool is called with false, which disables each
                // view that offers it.
                foreach (object view in this.views)
                    foreach (MethodInfo method in view.GetType().GetMethods())
                        if (method.Name == "SetEnable")
                        {
                            ParameterInfo[] parameterInfos = method.GetParameters();
                            if (parameterInfos.Length == 1 && parameterInfos[0].ParameterType == typeof(bool))
                                method.Invoke(view, new object[] { false });
                        }
            }
        }

        /// <summary>
        /// The default result (Status -1 with a message) is what comes back when no connection can
        /// be made. Unlike ConnectToService, this opens TCP only when it is not already open and
        /// does not read the model.
        /// </summary>
        public ResponseMessage ConnectToServiceForSoftwareUpdate(string UpdateSoftwareDirFullName, ref string msgErr)
        {
            ResponseMessage result = new ResponseMessage();
            result.Status = -1;
            result.message = new List<string>();
            result.message.Add("Invio del comando non riuscito.");

            if (!this.IsServiceConnected)
            {
                this.modelConsole.IsConnectionTrusted = false;
                this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs(String.Empty));

                this.modelConsoleMethods.TCPStart(ref msgErr);
                if (this.IsServiceConnected)
                {
                    System.Threading.Thread.Sleep(500);
                }
                else
                    this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs("Server della protezione non trovato o non raggiungibile."));
            }

            if (this.IsServiceConnected)
            {
                result = this.modelConsoleMethods.SendUpdateSoftware(UpdateSoftwareDirFullName);
            }

            return result;
        }

        /// <summary>
        /// Effettua la chiamata a pulizia e rilettura del modello Console dopo la pulizia del modello Service
        /// </summary>
        public ResponseMessage ConnectToServiceForClean(bool total, ref string msgErr)
        {
            // d records that this call opened the connection itself. Only then are the login
            // prompt and the full GetDataFromService reread done. An already-open connection goes
            // straight to the delete.
            bool d = false;
            ResponseMessage result = new ResponseMessage();
            result.Status = -1;
            result.message = new List<string>();
            result.message.Add("Cancellazione del dettaglio della cache non eseguibile.");
            if (!this.IsServiceConnected)
            {
                this.modelConsole.IsConnectionTrusted = false;
                this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs(String.Empty));
                this.modelConsoleMethods.TCPStart(ref msgErr);
                if (this.IsServiceConnected)
                {
                    System.Threading.Thread.Sleep(500);
                    // The model is read with the clean flag before the trust check below, and for
                    // a remote service LoadLogin can grant trust in time for the delete.
                    this.GetModelConsoleClean();
                    if (!this.IsServiceLocal)
                    {
                        this.LoadLogin();
                    }
                }
                else
                    this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs("Server della protezione non trovato o non raggiungibile."));
                d = true;
            }
            if (this.IsServiceConnected)
            {
                // Without local service or trust, DeleteCache is not called and the default Status
                // -1 result is returned.
                if (this.IsServiceLocal || this.IsConnectionTrusted)
                {
                    result = this.modelConsoleMethods.DeleteCache(total);
                }
            }
            if (d)
                this.GetDataFromService();

            if (this.isServiceLocked)
            {
                foreach (object view in this.views)
                    foreach (MethodInfo method in view.GetType().GetMethods())
                        if (method.Name == "SetEnable")
                        {
                            ParameterInfo[] parameterInfos = method.GetParameters();
                            if (parameterInfos.Length == 1 && parameterInfos[0].ParameterType == typeof(bool))
                                method.Invoke(view, new object[] { false });
                        }
            }
            return result;
        }

        /// <summary>
        /// Effettua la chiamata a GetDataFromService per la lettura del modello Console
        /// </summary>
        private void GetDataFromService()
        {
            // Gets its result in two reads: UpdateSocketConsole, then GetModelConsole. A negative
            // socket status stops after raising its joined messages. Otherwise the model is read
            // and, if that succeeds, the customer view is refreshed. A socket Status above 1 then
            // locks the service whatever the model read returned; for example, Status 2 with
            // messages "a" and "b" sets the lock and raises "ab". Status 0 or 1 leaves the service
            // unlocked.
            this.isServiceLocked = false;
            if (this.IsServiceConnected)
            {
                ResponseMessage message = this.UpdateSocketConsole();
                if (message.Status < 0)
                {
                    string strMessage = "UpdateSocketConsole : ";
                    foreach (string s in message.message)
                        strMessage += s;
                    this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs(strMessage));
                }
                else
                {
                    ResponseMessage messageModel = this.GetModelConsole();
                    if (messageModel.Status < 0)
                    {
                        string strMessage = "ConnectToService : ";
                        foreach (string s in messageModel.message)
                            strMessage += s;
                        this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs(strMessage));
                    }
                    else
                        RefreshCustomerPrimary();

                    if (message.Status > 1)
                    {
                        this.isServiceLocked = true;
                        string strMessage = "";
                        foreach (string s in message.message)
                            strMessage += s;
                        this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs(strMessage));
                    }
                }
            }
            else
                this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs("Occorre prima effettuare il collegamento al servizio"));
        }
        public void ConnectToServiceSave(string address, int port)
        {
            // Stored as "address:port", for example "host" and 9000 give "host:9000".
            this.modelConsoleMethods.SaveServiceIP(String.Format("{0}:{1}", address, port));
        }
        /// <summary>
        /// Chiude la connessione Socket
        /// </summary>
        public void DisconnectFromService()
        {
            // TCPStop is expected to drop the link, so still being connected afterwards is
            // reported as a communication error.
            this.modelConsoleMethods.TCPStop();
            if (this.IsServiceConnected)
                this.OnSOLROTIAMessageChanged(new SOLROTIAMessageChangedEventArgs("Errore nella comunicazione."));
        }

        /// <summary>
        /// Effettua la lettura del modello Main
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public ResponseMessage GetModelConsole()
        {
            // The false flag gives the normal read; GetModelConsoleClean passes true. Only the
            // first message of a negative result goes to the FP event, and a null result is
            // returned unchanged without raising anything.
            ResponseMessage result = this.modelConsoleMethods.GetModelConsole(false);
            if (result != null && result.Status < 0 && result.message != null && result.message.Count > 0)
                this.OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs(result.message[0]));
            return result;
        }
        /// <summary>
        /// Effettua la richiesta di sincronizzazione di moduli e servizzi e la estrae tramite la lettura del modello Main
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public ResponseMessage RequestActivationSynch()
        {
            return this.modelConsoleMethods.RequestActivationSynch(null);
        }
        /// <summary>
        /// Follows the same pattern as GetModelConsole: the first message of a failure is raised on
        /// the FP event and the result is returned as is.
        /// </summary>
        public ResponseMessage GetAutoUpdate()
        {
            ResponseMessage result = this.modelConsoleMethods.GetAutoUpdate(false);
            if (result != null && result.Status < 0 && result.message != null && result.message.Count > 0)
                this.OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs(result.message[0]));
            return result;
        }

        /// <summary>
        /// Effettua una richiesta di verifica del server della protezione
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public ResponseMessage CheckProtectionServer()
        {
            // The three protection fields are cleared first, so any failure leaves protection
            // disabled with empty values.
            this.IsProtectionServerEnabled = false;
            this.ProtectionServerCustomerCode = String.Empty;
            this.ProtectionServerHWid = String.Empty;
            
            ResponseMessage resultMessage = this.modelConsoleMethods.CheckProtectionServer();
            // Protection is enabled as soon as Status is non-negative, even if the text below
            // cannot be parsed.
            if (resultMessage != null && resultMessage.Status >= 0)
            {
                this.IsProtectionServerEnabled = true;
                try
                {
                    // message[0] is read as "code;hwid". For example, "C1;H1;x" gives code C1 and
                    // hwid H1, with the extra part ignored. A single part leaves both empty, and
                    // an empty or null message list lands in the catch with the same result.
                    string[] parts = resultMessage.message[0].Split(';');
                    if (parts != null && parts.Length >= 2)
                    {
                        this.ProtectionServerCustomerCode = parts[0];
                        this.ProtectionServerHWid = parts[1];
                    }
                }
                catch
                {
                    this.ProtectionServerCustomerCode = String.Empty;
                    this.ProtectionServerHWid = String.Empty;
                }
            }
            return resultMessage;
        }
        /// <summary>
        /// Effettua una richiesta di verifica del server della protezione per versione
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public string[] CheckProtectionServiceVersion()
        {
            string[] parts = { "0.0.0.0", "", "", "" };
            ResponseMessage resultMessage = this.modelConsoleMethods.CheckProtectionServiceVersion();
            if (resultMessage != null && resultMessage.Status >= 0)
            {
                try
                {
                    parts = resultMessage.message[0].Split(';');
                }
                catch
                {
                    parts = new string[4];
                    parts[0] = "0.0.0.0";
                    parts[1] = "";
                    parts[2] = "";
                    parts[3] = "";
                }
            }
            return parts;
        }

        /// <summary>
        /// Effettua una richiesta per il reperimento dei dati di licenza senza generazione del certificato di richiesta.
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public string GetRegistrationData(int prog, Guid customerProductLicenseGUID)
        {
            // Returns null unless the first message splits into at least six ';' parts that start
            // with INFO. For example, "INFO;a;b;c;d;X" gives "X".
            string registrationData = null;
            ResponseMessage resultMessage = this.modelConsoleMethods.GetRegistrationData(prog, customerProductLicenseGUID);
            if (resultMessage != null && resultMessage.Status >= 0)
            {
                try
                {
                    string[] strDate = resultMessage.message[0].Split(';');
                    if (strDate[0] == "INFO" && strDate.Length >= 6)
                        registrationData = strDate[5];
                }
                catch
                {
                    registrationData = null;
                }
            }
            return registrationData;
        }

        /// <summary>
        /// Effettua la lettura del modello Main ma separando i dettagli della cache da quelli del resto della licenza
        /// </summary>
        public void GetModelConsoleClean()
        {
            // The clean read's result is discarded and nothing is raised on failure.
            this.modelConsoleMethods.GetModelConsole(true);
        }
        /// <summary>
        /// Effettua la lettura del modello Proxy verso il server della protezione
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public ResponseMessage GetModelService()
        {
            // Refreshes modelProxy, whose fields getProxies then copies.
            ResponseMessage result = this.modelConsoleMethods.GetModelProxy();
            if (result != null && result.Status < 0 && result.message != null && result.message.Count > 0)
                this.OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs(result.message[0]));
            return result;
        }
        /// <summary>
        /// Effettua la lettura del modello Proxy locale
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public ResponseMessage GetModelServiceLocal(ref ProxySetup proxySetup)
        {
            // proxySetup is filled in place through the ref parameter. The result only reports
            // success, and its first failure message is raised on the FP event.
            ResponseMessage result = this.modelConsoleMethods.GetModelProxyLocal(ref proxySetup);
            if (result != null && result.Status < 0 && result.message != null && result.message.Count > 0)
                this.OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs(result.message[0]));
            return result;
        }
        /// <summary>
        /// Effettua la scrittura sulla macchina locale del modello Proxy
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public ResponseMessage SetModelServiceLocal(ProxySetup proxySetup)
        {
            // Writes the proxy setup on the local machine, with the same failure reporting as the
            // read.
            ResponseMessage result = this.modelConsoleMethods.SetModelProxyLocal(proxySetup);
            if (result != null && result.Status < 0 && result.message != null && result.message.Count > 0)
                this.OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs(result.message[0]));
            return result;
        }
        /// <summary>
        /// Effettua la lettura del modello RichiesteModuli
        /// </summary>
        /// <returns>Risultato delle operazione</returns>
        public ResponseMessage UpdateSocketConsole()
        {
            // Besides reporting on the FP event, the Status returned here decides in
            // GetDataFromService whether the service counts as locked.
            ResponseMessage result = this.modelConsoleMethods.UpdateSocketConsole();
            if (result != null && result.Status < 0 && result.message != null && result.message.Count > 0)
                this.OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs(result.message[0]));
            return result;
        }

        /// <summary>
        /// interval is in milliseconds. The Forms timer refuses values below 1 with an
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void StartSetAllDataService(int interval)
        {
            this.timer.Interval = interval;
            this.timer.Enabled = true;
            this.timer.Start();
        }
        public void StopSetAllDataService()
        {
            this.timer.Stop();
            this.timer.Enabled = false;
        }


        /// <summary>
        /// Propaga la richiesta di operazione della view SLB alla view CustomerPrimary
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Evento</param>
        void Console_SOLROTIA_MethodExecute(object sender, SOLROTIA_MethodExecute_EventArgs e)
        {
            // Handles only events whose SenderClass is exactly a ucSLB and picks the work by
            // e.Command. Unknown commands do nothing.
            if (typeof(ucSLB) == e.SenderClass.GetType())
            {
                ucSLB viewSLB = (ucSLB)(e.SenderClass);

                // e.Value must be a DomainInfo. It is pushed to every registered ucDomain, not
                // only to one linked to this view.
                if (e.Command == "UpdateDomain")
                {
                    if (e.Value != null)
                    {
                        DomainInfo domainInfo = (DomainInfo)e.Value;

                        foreach (object view in this.views)
                            if (typeof(ucDomain) == view.GetType())
                                ((ucDomain)view).UpdateSelectedNodeDomain(domainInfo);
                    }
                }
                else if (e.Command == "GetAllModulesSLB")
                {
                    // With a KeySearch the four SLB grids are loaded from the model; with a null
                    // value they are replaced with empty lists. Changed is cleared before and
                    // after the assignments, so it ends false even if the setters raise it.
                    viewSLB.Changed = false;

                    if (e.Value != null)
                    {
                        KeySearch keySearch = (KeySearch)e.Value;

                        List<ModulesInfoGrid> listModulesInfo = this.modelConsoleMethods.GetModulesSLB(keySearch);
                        viewSLB.ModulesSLB = listModulesInfo;

                        List<ServicesInfoGrid> listServicesInfo = this.modelConsoleMethods.GetServicesSLB(keySearch);
                        viewSLB.ServicesSLB = listServicesInfo;

                        List<CountersInfoGrid> listCountersInfo = this.modelConsoleMethods.GetCountersSLB(keySearch);
                        viewSLB.CountersSLB = listCountersInfo;

                        KeySendSL keyAnaSL = this.modelConsoleMethods.GetAnaSL(keySearch);
                        viewSLB.KeyAnaSL = keyAnaSL;

                        viewSLB.Changed = false;
                    }
                    else
                    {
                        List<ModulesInfoGrid> listModulesInfo = new List<ModulesInfoGrid>();
                        viewSLB.ModulesSLB = listModulesInfo;

                        List<ServicesInfoGrid> listServicesInfo = new List<ServicesInfoGrid>();
                        viewSLB.ServicesSLB = listServicesInfo;

                        List<CountersInfoGrid> listCountersInfo = new List<CountersInfoGrid>();
                        viewSLB.CountersSLB = listCountersInfo;

                        viewSLB.KeyAnaSL = new KeySendSL();

                        viewSLB.Changed = false;
                    }
                }
                else if (e.Command == "SendRequestSubLicense")
                {
                    // The request is built from the grids currently in the view, not reread from
                    // the model. The model is reread after sending whatever the result, then the
                    // result is shown.
                    viewSLB.Changed = false;
                    KeySendSL keySendSL = (KeySendSL)e.Value;
                    SOLROTIA.Model.Response response = this.modelConsoleMethods.PrepareRequestSubLicense(keySendSL, viewSLB.ModulesSLB, viewSLB.ServicesSLB, viewSLB.CountersSLB);
                    ResponseMessage resultMessage = this.modelConsoleMethods.RequestSL(response);

                    this.modelConsoleMethods.GetModelConsole(false);
                    viewSLB.MessageResponseMessage(resultMessage);

                    resultMessage = null;
                    response = null;
                }
            }
        }

        /// <summary>
        /// Calcola il comando richiesto tra quelli ricevuti
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Evento</param>
        void Console_SOLROTIA_ToolStripItemClicked(object sender, SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            // Gets the command from the clicked item's Name. If no toolstrip item is given, it is
            // taken from e.Value read as "name|value"; for example, "checkBoxAutoUpdate|True"
            // gives name checkBoxAutoUpdate and value "True", and any further '|' parts are
            // ignored. With neither source, both stay empty and no case below matches.
            bool isConAss = false;
            ResponseMessage resultMessage = new ResponseMessage();

            string commandNameEvent = String.Empty;
            string commandValueEvent = String.Empty;
            if (e.SOLROTIAToolStripItem != null)
                commandNameEvent = e.SOLROTIAToolStripItem.ClickedItem.Name;
            else
                if (e.EArgs != null && e.Value != null)
                {
                    string[] nameValue = e.Value.ToString().Split('|');
                    if (nameValue.Length > 0)
                        commandNameEvent = nameValue[0];

                    if (nameValue.Length > 1)
                        commandValueEvent = nameValue[1];
                }

            this.utils.DebugWrite(String.Format("commandNameEvent: {0}", commandNameEvent));
            this.utils.DebugWrite(String.Format("commandValueEvent: {0}", commandValueEvent));

            // For a remote, untrusted service these five commands prompt for login first. The
            // checks below read IsConnectionTrusted again, so a successful login lets the command
            // run in the same click, while a cancelled one falls through to each view's
            // MessageAdv.
            if (commandNameEvent == "cmdAutoSetupProxy" ||
                commandNameEvent == "cmdAutoRequestConAss" ||
                commandNameEvent == "cmdDeleteCache" ||
                commandNameEvent == "cmdConnLost" ||
                commandNameEvent == "cmdConnCloseForce")
            {
                if (!this.IsServiceLocal && !this.IsConnectionTrusted)
                {
                    this.LoadLogin();
                }
            }

            // Each block checks an exact sender type, so at most one of them runs even though they
            // are not chained with else.
            if (typeof(ucConnOpen) == e.SenderClass.GetType())
            {
                ucConnOpen viewConnOpen = (ucConnOpen)(e.SenderClass);

                // cmdConnLost closes every connection found timed out. cmdConnCloseForce closes
                // only the one identified by e.Value.
                if (commandNameEvent == "cmdConnLost" || commandNameEvent == "cmdConnCloseForce")
                    if (this.IsServiceLocal || this.IsConnectionTrusted)
                        switch (commandNameEvent)
                        {
                            case "cmdConnLost":
                                this.SetConnClose(viewConnOpen);
                                break;
                            case "cmdConnCloseForce":
                                this.SetConnClose(viewConnOpen, e.Value);
                                break;
                        }
                    else
                        viewConnOpen.MessageAdv();
            }
            if (typeof(ucCustomerPrimary) == e.SenderClass.GetType())
            {
                ucCustomerPrimary viewCustomerPrimary = (ucCustomerPrimary)(e.SenderClass);

                // This only warns. For an untrusted remote service both commands still reach their
                // own trust checks below, which then skip the work.
                if (commandNameEvent == "cmdAutoSetupProxy" ||
                    commandNameEvent == "cmdAutoRequestConAss")
                {
                    if (!this.IsServiceLocal && !this.IsConnectionTrusted)
                        viewCustomerPrimary.MessageAdv();
                }

                // These commands are refused with a message while any request connection is open.
                // IsRequestConnOpen rereads the model each time. They read
                // ClickedItem.ToolTipText, so they expect a real toolstrip click, not a
                // value-encoded event.
                if (commandNameEvent == "cmdAutoRequest" ||
                    commandNameEvent == "cmdAutoRequestConAss" ||
                    commandNameEvent == "cmdAutoSynch" ||
                    commandNameEvent == "cmdCertManualImport" ||
                    commandNameEvent == "cmdCerteMailImport" ||
                    commandNameEvent == "cmdCertOnlineRequest" ||
                    commandNameEvent == "cmdProtectionServerRequest")
                {
                    if (this.IsRequestConnOpen())
                        viewCustomerPrimary.MessageConnOpen(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText);
                    else
                    {
                        switch (commandNameEvent)
                        {
                            case "cmdAutoRequest":
                                isConAss = false;
                                break;
                            case "cmdAutoRequestConAss":
                                isConAss = true;
                                break;
                        }

                        switch (commandNameEvent)
                        {
                            case "cmdAutoRequest":
                            case "cmdAutoRequestConAss":
                                // cmdAutoRequest may run against an untrusted remote service; the
                                // ConAss variant needs local service or trust. Both need the user
                                // to confirm.
                                if ((this.IsServiceLocal || this.IsConnectionTrusted || commandNameEvent == "cmdAutoRequest") && viewCustomerPrimary.MessageConfirm(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText) == DialogResult.Yes)
                                {
                                    // Up to three steps in order. First an indirect request with
                                    // the check enabled. If it fails, a message starting "Errore :
                                    // " is shown and Status set to 0, which ends the chain; any
                                    // other failure moves to the direct certificate exchange.
                                    // Status 99999 from a declined check is not negative, so it
                                    // skips both fallbacks. A negative result must carry at least
                                    // one message, since message[0] is read.
                                    resultMessage = this.richiestaIndiretta(viewCustomerPrimary, isConAss, true);
                                    if (resultMessage.Status < 0)
                                    {
                                        if (resultMessage.message[0].StartsWith("Errore : ", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            this.DisplayMessage(viewCustomerPrimary, resultMessage);
                                            resultMessage.Status = 0;
                                        }
                                        else
                                        {
                                            resultMessage = this.richiestaDirettaAndWithProxyDefault(viewCustomerPrimary, isConAss);
                                        }
                                    }
                                    // The last step sends the failed result upward in e.Value
                                    // through the proxy event, and that call returns null.
                                    // CheckEndDate runs after the chain whatever its outcome.
                                    if (resultMessage.Status < 0)
                                    {
                                        if (resultMessage.message[0].StartsWith("Errore : ", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            this.DisplayMessage(viewCustomerPrimary, resultMessage);
                                            resultMessage.Status = 0;
                                        }
                                        else
                                        {
                                            e.Value = resultMessage;
                                            resultMessage = this.richiestaProxyTwin(e, viewCustomerPrimary);
                                        }
                                    }

                                    this.CheckEndDate(viewCustomerPrimary);
                                }
                                break;
                            case "cmdProtectionServerRequest":
                                if (viewCustomerPrimary.MessageConfirm(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText) == DialogResult.Yes)
                                {
                                    // This path has no indirect step. It uses the
                                    // protection-server customer code and HWID, so
                                    // CheckProtectionServer must have filled them. CheckEndDate
                                    // runs only when the direct exchange succeeds.
                                    resultMessage = this.richiestaDirettaOldAndWithProxyDefault(viewCustomerPrimary);
                                    if (resultMessage.Status < 0)
                                    {
                                        if (resultMessage.message[0].StartsWith("Errore : ", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            this.DisplayMessage(viewCustomerPrimary, resultMessage);
                                            resultMessage.Status = 0;
                                        }
                                        else
                                        {
                                            e.Value = resultMessage;
                                            resultMessage = this.richiestaProxyTwin(e, viewCustomerPrimary);
                                        }
                                    }
                                    else
                                        this.CheckEndDate(viewCustomerPrimary);
                                }
                                break;
                            case "cmdCertManualImport":
                            case "cmdCerteMailImport":
                                // CheckEndDate runs even when the user declines the import.
                                this.importCert(e, viewCustomerPrimary);
                                this.CheckEndDate(viewCustomerPrimary);
                                break;
                            case "cmdAutoSynch":
                                this.richiestaSynch(e, viewCustomerPrimary);
                                break;
                            case "cmdCertOnlineRequest":
                                this.richiestaDaProtectionsServer(viewCustomerPrimary);
                                break;
                        }
                    }
                }
                else
                    switch (commandNameEvent)
                    {
                        case "cmdCertManualExport":
                            if (viewCustomerPrimary.MessageConfirm(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText) == DialogResult.Yes)
                                this.exportCert(e, viewCustomerPrimary, false);
                            break;
                        case "cmdAutoSetupProxy":
                            if (this.IsServiceLocal || this.IsConnectionTrusted)
                                this.richiestaProxy(e);
                            break;
                        case "cmdCerteMailSend":
                            // The ConAss variant of the mail is chosen only when both ConAss texts
                            // are non-empty. mailSend returns null, so resultMessage ends null.
                            bool withConAss = false;
                            if (!String.IsNullOrEmpty(viewCustomerPrimary.GetMessageRequestConAss1()) && !String.IsNullOrEmpty(viewCustomerPrimary.GetMessageRequestConAss2()))
                                withConAss = true;
                            resultMessage = this.mailSend(resultMessage, viewCustomerPrimary, withConAss);
                            break;
                    }
            }
            if (typeof(ucSLB) == e.SenderClass.GetType())
            {
                ucSLB viewSLB = (ucSLB)(e.SenderClass);

                // A confirmed synch that succeeds rereads the model and then passes a null value
                // to GetAllModulesSLB. That takes its empty branch, so the SLB grids are cleared
                // rather than reloaded.
                if (commandNameEvent == "cmdSynch")
                {
                    if (this.IsRequestConnOpen())
                        viewSLB.MessageConnOpen(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText);
                    else
                        if (commandNameEvent == "cmdSynch" && viewSLB.MessageConfirm(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText) == DialogResult.Yes)
                        {
                            ResponseMessage responseMessage = this.modelConsoleMethods.RequestActivationSynch(null);
                            if (responseMessage.Status < 0)
                                viewSLB.MessageResponseMessage(responseMessage);
                            else
                            {
                                this.modelConsoleMethods.GetModelConsole(false);
                                this.Console_SOLROTIA_MethodExecute(sender, new SOLROTIA_MethodExecute_EventArgs(viewSLB, "GetAllModulesSLB", null));
                                viewSLB.SetEnableGroupBox();
                            }
                        }
                }
            }

            // The two database paths are built inside a try. If LocalDB or a name is null, both
            // stay null, and cmdDeleteCache then forwards the bare ";".
            if (typeof(ucSettings) == e.SenderClass.GetType() || typeof(ucInfo) == e.SenderClass.GetType())
            {
                string FullNameDBCustomer = null;
                string FullNameDB = null;

                try
                {
                    FullNameDBCustomer = Path.Combine(this.modelConsole.LocalDB, this.modelConsole.NameDBCustomer);
                    FullNameDB = Path.Combine(this.modelConsole.LocalDB, this.modelConsole.NameDB);
                }
                catch
                {
                }

                ucSettings viewSettings = e.SenderClass as ucSettings;

                switch (commandNameEvent)
                {
                    case "cmdRunSetup":
                        this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, this.modelConsole.MaxTime));
                        break;
                    case "cmdSaveSettings":
                        this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, e.Value));
                        break;
                    case "cmdSetKeepAlive":
                        this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, this.modelConsole.MaxTime));
                        break;
                    case "cmdViewLogConsole":
                    case "cmdViewLogService":
                        this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, this.modelConsole.LogFullName));
                        break;
                    // The event value joins both full database paths with ';', for example
                    // "D:\db\cust.db;D:\db\main.db". An untrusted remote service gets MessageAdv
                    // on whichever view sent the click.
                    case "cmdDeleteCache":
                        if (this.IsServiceLocal || this.IsConnectionTrusted)
                            this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, FullNameDBCustomer + ";" + FullNameDB));
                        else if (viewSettings != null)
                            viewSettings.MessageAdv();
                        else
                            ((ucInfo)e.SenderClass).MessageAdv();
                        break;
                    case "cmdExportCache":
                        // e.Value is the target folder. Each file gets the current customer code
                        // and '_' as a prefix, so code 123 and NameDB "main.db" give
                        // "123_main.db", and an existing file is overwritten.
                        string destinationDBCustomer = Path.Combine(e.Value.ToString(), this.modelConsole.CustomerPrimaryCurrent.CustomerCode.ToString() + "_" + this.modelConsole.NameDBCustomer);
                        string destinationDB = Path.Combine(e.Value.ToString(), this.modelConsole.CustomerPrimaryCurrent.CustomerCode.ToString() + "_" + this.modelConsole.NameDB);

                        if (File.Exists(FullNameDBCustomer))
                            File.Copy(FullNameDBCustomer, destinationDBCustomer, true);
                        if (File.Exists(FullNameDB))
                            File.Copy(FullNameDB, destinationDB, true);

                        // A null value tells the subscriber that neither database file existed, so
                        // nothing was exported.
                        if (!File.Exists(FullNameDBCustomer) && !File.Exists(FullNameDB))
                            this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, null));
                        else
                            this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, e.Value));

                        break;

                    case "checkBoxAutoUpdate":
                        Cursor.Current = Cursors.WaitCursor;
                        // The value after '|' must read as a bool, for example "True" or "false".
                        // An empty value makes Convert.ToBoolean throw a FormatException. Unlike
                        // the public SetAutoUpdate, this path does not store the new value in the
                        // model.
                        ResponseMessage responseMessage = this.modelConsoleMethods.SetAutoUpdate(Convert.ToBoolean(commandValueEvent));
                        Cursor.Current = Cursors.Default;
                        if (responseMessage.Status < 0)
                            viewSettings.MessageSetAutoUpdateError();
                        break;
                }
            }
        }
        /// <summary>
        /// Counts the registered ucDomain views whose IsEndDate is true and shows the modal form
        /// only when the count is above zero. The form gets Domain and Products from the last
        /// registered ucDomain; for example, with three domains of which two are end-dated,
        /// NrEndDate is 2 and the data comes from the third.
        /// </summary>
        public void CheckEndDate(ucCustomerPrimary viewCustomerPrimary)
        {
            if (viewCustomerPrimary == null)
                viewCustomerPrimary = GetViewCustomerPrimary();

            int nrEndDate = 0;
            foreach (object view in this.views)
                if (typeof(ucDomain) == view.GetType() && ((ucDomain)view).IsEndDate)
                    nrEndDate++;
            if (nrEndDate > 0)
            {
                using (View.FormEndDate formEndDate = new View.FormEndDate())
                {
                    foreach (object view in this.views)
                        if (typeof(ucDomain) == view.GetType())
                        {
                            formEndDate.Domain = ((ucDomain)view).Domain;
                            formEndDate.Products = ((ucDomain)view).Products;
                        }
                    formEndDate.NrEndDate = nrEndDate;
                    formEndDate.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Runs the same first two steps as the click-handler chain, with isCheck passed through.
        /// Instead of a proxy event, a final non-"Errore" failure marks the connection broken and
        /// is shown to the user.
        /// </summary>
        public ResponseMessage richiestaWithProxyManual(ucCustomerPrimary viewCustomerPrimary, bool isConAss, bool isCheck)
        {
            ResponseMessage resultMessage = new ResponseMessage();

            resultMessage = this.richiestaIndiretta(viewCustomerPrimary, isConAss, isCheck);
            if (resultMessage.Status < 0)
            {
                if (resultMessage.message[0].StartsWith("Errore : ", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.DisplayMessage(viewCustomerPrimary, resultMessage);
                    resultMessage.Status = 0;
                }
                else
                {
                    resultMessage = this.richiestaDirettaAndWithProxyDefault(viewCustomerPrimary, isConAss);
                }
            }
            if (resultMessage.Status < 0)
            {
                if (resultMessage.message[0].StartsWith("Errore : ", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.DisplayMessage(viewCustomerPrimary, resultMessage);
                    resultMessage.Status = 0;
                }
                else
                {
                    this.modelConsole.IsConnectToServiceBroken = true;
                    this.DisplayMessage(viewCustomerPrimary, resultMessage);
                }
            }
            return resultMessage;
        }
        /// <summary>
        /// The first step goes through the default proxy instead of the check-enabled indirect
        /// request. Both steps run without ConAss.
        /// </summary>
        public ResponseMessage richiestaOldWithProxyManual(ucCustomerPrimary viewCustomerPrimary)
        {
            ResponseMessage resultMessage = new ResponseMessage();

            resultMessage = this.richiestaIndirettaWithProxyDefault(viewCustomerPrimary, false);
            if (resultMessage.Status < 0)
            {
                if (resultMessage.message[0].StartsWith("Errore : ", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.DisplayMessage(viewCustomerPrimary, resultMessage);
                    resultMessage.Status = 0;
                }
                else
                {
                    resultMessage = this.richiestaDirettaAndWithProxyDefault(viewCustomerPrimary, false);
                }
            }
            if (resultMessage.Status < 0)
            {
                if (resultMessage.message[0].StartsWith("Errore : ", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.DisplayMessage(viewCustomerPrimary, resultMessage);
                    resultMessage.Status = 0;
                }
                else
                {
                    this.modelConsole.IsConnectToServiceBroken = true;
                    this.DisplayMessage(viewCustomerPrimary, resultMessage);
                }
            }
            return resultMessage;
        }
        /// <summary>
        /// A Status of 0 from DownloadCertificate means the request file was written, and only then
        /// is it mailed. A missing file becomes Status -3. The result is shown here, and the method
        /// always returns null.
        /// </summary>
        private ResponseMessage mailSend(ResponseMessage resultMessage, ucCustomerPrimary viewCustomerPrimary, bool isConAss)
        {
            Cursor.Current = Cursors.WaitCursor;
            // SetAttributes with only Archive replaces every other attribute, which clears
            // read-only and hidden on the previous request file.
            if (File.Exists(this.certRequestFullName))
                File.SetAttributes(this.certRequestFullName, FileAttributes.Archive);

            resultMessage = this.modelConsoleMethods.DownloadCertificate(this.certRequestFullName, viewCustomerPrimary.GetMessageRequest(isConAss));
            {
                if (resultMessage.Status == 0)
                {
                    if (File.Exists(this.certRequestFullName))
                        resultMessage = viewCustomerPrimary.SendMail(this.constants.EMailAddressCustomerClient, this.certRequestFullName, isConAss, viewCustomerPrimary.GetMessageRequestConAss1(), viewCustomerPrimary.GetMessageRequestConAss2());
                    else
                    {
                        resultMessage = new ResponseMessage();
                        resultMessage.Status = -3;
                        resultMessage.message.Add(String.Format(@"Il Certificato {0} di richiesta NON e' stato generato", this.certRequestFullName));
                    }
                }
                viewCustomerPrimary.MessageResponseMessage(resultMessage);
            }
            resultMessage = null;
            Cursor.Current = Cursors.Default;
            return resultMessage;
        }
        /// <summary>
        /// e.Value is the folder the user chose. The request certificate is written there under
        /// certRequestName, and the model is reread if that succeeded.
        /// </summary>
        private void exportCert(SOLROTIA_ToolStripItemClicked_EventArgs e, ucCustomerPrimary viewCustomerPrimary, bool isConAss)
        {
            string nameAttiva = "Attiva.exe";
            // The tool name follows this assembly's file name: if it contains "45", the 45 build
            // of the tool is used.
            if (new FileInfo(Assembly.GetExecutingAssembly().Location).Name.Contains("45"))
                nameAttiva = "Attiva45.exe";

            Cursor.Current = Cursors.WaitCursor;
            ResponseMessage resultMessage = this.modelConsoleMethods.DownloadCertificate(Path.Combine(e.Value.ToString(), this.certRequestName), viewCustomerPrimary.GetMessageRequest(isConAss));
            if (resultMessage.Status >= 0)
                this.modelConsoleMethods.GetModelConsole(false);

            // The tool's existence decides the whole block. After that, its .config and each
            // listed DLL are copied without checks, so a missing one throws out of the click
            // handler.
            if (File.Exists(Path.Combine(Application.StartupPath, nameAttiva)))
            {
                File.Copy(Path.Combine(Application.StartupPath, nameAttiva), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, nameAttiva), true);
                File.Copy(Path.Combine(Application.StartupPath, nameAttiva + ".config"), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, nameAttiva + ".config"), true);
                File.Copy(Path.Combine(Application.StartupPath, "SOLROTIA.Core.ProxyWS.dll"), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, "SOLROTIA.Core.ProxyWS.dll"), true);
                File.Copy(Path.Combine(Application.StartupPath, "DPService.Model.dll"), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, "DPService.Model.dll"), true);
                File.Copy(Path.Combine(Application.StartupPath, "ChilkatDotNet2.dll"), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, "ChilkatDotNet2.dll"), true);
                File.Copy(Path.Combine(Application.StartupPath, "SOLROTIA.Common.dll"), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, "SOLROTIA.Common.dll"), true);
                // Attiva's form resources are read through System.Resources.Extensions and the DLLs it needs.
                foreach (string dll in new[] { "System.Resources.Extensions.dll", "System.Memory.dll", "System.Buffers.dll", "System.Numerics.Vectors.dll", "System.Runtime.CompilerServices.Unsafe.dll" })
                    File.Copy(Path.Combine(Application.StartupPath, dll), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, dll), true);
            }
            else
                viewCustomerPrimary.MessageInfo(nameAttiva, "Tool non trovato in " + Application.StartupPath);

            if (File.Exists(Path.Combine(Application.StartupPath, "leggimi.htm")))
                File.Copy(Path.Combine(Application.StartupPath, "leggimi.htm"), Path.Combine(new DirectoryInfo(e.Value.ToString()).FullName, "leggimi.htm"), true);
            else
                viewCustomerPrimary.MessageInfo("leggimi.htm", "non trovato in " + Application.StartupPath);

            viewCustomerPrimary.MessageResponseMessage(resultMessage);
            // Opens the target folder for the user. Any failure to start it is ignored.
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = new DirectoryInfo(e.Value.ToString()).FullName;
                process.Start();
            }
            catch
            {
            }
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// e.Value must be the certificate's raw bytes as read from the file. A decrypt failure or
        /// a cast failure is shown as an error rather than thrown, and the view is refreshed in
        /// both cases.
        /// </summary>
        private void importCert(SOLROTIA_ToolStripItemClicked_EventArgs e, ucCustomerPrimary viewCustomerPrimary)
        {
            if (viewCustomerPrimary.MessageConfirm(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText) == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    ResponseMessage resultMessage = this.modelConsoleMethods.UploadCertificate(this.decryptCert((byte[])e.Value));
                    viewCustomerPrimary.MessageResponseMessage(resultMessage);
                    if (resultMessage.Status >= 0)
                    {
                        this.modelConsoleMethods.GetModelConsole(false);
                        viewCustomerPrimary.RefreshDisplay();
                    }
                }
                catch (Exception ex)
                {
                    viewCustomerPrimary.MessageError("Importazione Certificato", ex.Message);
                }
                viewCustomerPrimary.RefreshDisplay();
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Serialization.Decrypt answers null for data it cannot decrypt; for a certificate that is a
        /// decrypt error, thrown like the others, so no null is uploaded as a certificate.
        /// </summary>
        private byte[] decryptCert(byte[] cert)
        {
            byte[] certDecrypted = new Serialization().Decrypt(cert, this.constants.BrandName);
            if (certDecrypted == null)
                throw new Exception("Il file non e' un certificato valido.");
            return certDecrypted;
        }
        /// <summary>
        /// A failed synch marks the connection broken, but the result is still shown and the model
        /// reread either way.
        /// </summary>
        private void richiestaSynch(SOLROTIA_ToolStripItemClicked_EventArgs e, ucCustomerPrimary viewCustomerPrimary)
        {
            if (viewCustomerPrimary.MessageConfirm(e.SOLROTIAToolStripItem.ClickedItem.ToolTipText) == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                ResponseMessage resultMessage = this.modelConsoleMethods.RequestActivationSynch(null);
                if (resultMessage.Status < 0)
                    this.modelConsole.IsConnectToServiceBroken = true;
                viewCustomerPrimary.MessageResponseMessage(resultMessage);
                this.modelConsoleMethods.GetModelConsole(false);
                viewCustomerPrimary.RefreshDisplay();
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Forwards the click upward with no value. It always returns null, and its caller ignores
        /// that.
        /// </summary>
        private ResponseMessage richiestaProxy(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, e.SenderClass, null));
            return null;
        }
        /// <summary>
        /// Forwards the failed result, now held in e.Value, with the customer view as sender so the
        /// subscriber can retry through a proxy. It always returns null.
        /// </summary>
        private ResponseMessage richiestaProxyTwin(SOLROTIA_ToolStripItemClicked_EventArgs e, ucCustomerPrimary viewCustomerPrimary)
        {
            OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e.SOLROTIAToolStripItem, viewCustomerPrimary, e.Value));
            return null;
        }
        /// <summary>
        /// Returns two entries: the local setup at index 0 and the service's at index 1. If
        /// GetModelService fails, the service entry copies whatever modelProxy held before.
        /// </summary>
        public ProxySetup[] getProxies()
        {
            ResponseMessage resultMessage = this.GetModelService();
            ProxySetup proxySetupService = new ProxySetup();
            ProxySetup proxySetupLocal = new ProxySetup();
            proxySetupService.ProxySet = this.modelProxy.ProxySet;
            proxySetupService.ProxyAddress = this.modelProxy.ProxyAddress;
            proxySetupService.ProxyPort = this.modelProxy.ProxyPort;
            proxySetupService.ProxyDomain = this.modelProxy.ProxyDomain;
            proxySetupService.ProxyUser = this.modelProxy.ProxyUser;
            proxySetupService.ProxyPassword = this.modelProxy.ProxyPassword;
            this.GetModelServiceLocal(ref proxySetupLocal);
            ProxySetup[] prSetups = new ProxySetup[2] { proxySetupLocal, proxySetupService };
            proxySetupLocal = null;
            proxySetupService = null;
            return prSetups;
        }
        /// <summary>
        /// Three stages, each running only if the one before returned Status exactly 0, so a
        /// positive code stops the chain and is returned as is. DownloadCertificate writes the
        /// request file, Attiva reads it, and the response file is decrypted and uploaded. A file
        /// missing between stages becomes Status -3. A response that fails to decrypt throws out of
        /// this method.
        /// </summary>
        private ResponseMessage richiestaDirettaAndWithProxyDefault(ucCustomerPrimary viewCustomerPrimary, bool isConAss)
        {
            Cursor.Current = Cursors.WaitCursor;

            ResponseMessage resultMessage = new ResponseMessage();

            if (File.Exists(this.certRequestFullName))
                File.SetAttributes(this.certRequestFullName, FileAttributes.Archive);

            resultMessage = this.modelConsoleMethods.DownloadCertificate(this.certRequestFullName, viewCustomerPrimary.GetMessageRequest(isConAss));
            if (resultMessage.Status == 0)
            {
                if (File.Exists(this.certRequestFullName))
                    resultMessage = this.CallAttivaLicenza(this.certRequestFullName, isConAss, viewCustomerPrimary.GetMessageRequestConAss1(), viewCustomerPrimary.GetMessageRequestConAss2());
                else
                {
                    resultMessage = new ResponseMessage();
                    resultMessage.Status = -3;
                    resultMessage.message.Add(String.Format(@"Il Certificato {0} di richiesta NON e' stato generato", this.certRequestFullName));
                }
            }
            if (resultMessage.Status == 0)
            {
                if (File.Exists(this.certResponseFullName))
                {
                    resultMessage = this.modelConsoleMethods.UploadCertificate(this.decryptCert(File.ReadAllBytes(this.certResponseFullName)));
                    if (resultMessage.Status >= 0)
                    {
                        this.modelConsoleMethods.GetModelConsole(false);
                        viewCustomerPrimary.RefreshDisplay();
                    }
                }
                else
                {
                    resultMessage = new ResponseMessage();
                    resultMessage.Status = -3;
                    resultMessage.message.Add(String.Format(@"Il Certificato d'importazione {0} NON e' stato generato", this.certResponseFullName));
                }
            }
            Cursor.Current = Cursors.Default;

            return resultMessage;
        }
        /// <summary>
        /// Same three stages as the direct exchange, but the request is built from the
        /// protection-server customer code. Attiva is called with CC and HWID, so
        /// CheckProtectionServer must have filled them or empty strings are passed.
        /// </summary>
        private ResponseMessage richiestaDirettaOldAndWithProxyDefault(ucCustomerPrimary viewCustomerPrimary)
        {
            Cursor.Current = Cursors.WaitCursor;

            ResponseMessage resultMessage = new ResponseMessage();

            if (File.Exists(this.certRequestFullName))
                File.SetAttributes(this.certRequestFullName, FileAttributes.Archive);

            resultMessage = this.modelConsoleMethods.DownloadCertificateOld(this.certRequestFullName, this.ProtectionServerCustomerCode);
            if (resultMessage.Status == 0)
            {
                if (File.Exists(this.certRequestFullName))
                    resultMessage = this.CallAttivaLicenzaOld(this.certRequestFullName);
                else
                {
                    resultMessage = new ResponseMessage();
                    resultMessage.Status = -3;
                    resultMessage.message.Add(String.Format(@"Il Certificato {0} di richiesta NON e' stato generato", this.certRequestFullName));
                }
            }
            if (resultMessage.Status == 0)
            {
                if (File.Exists(this.certResponseFullName))
                {
                    resultMessage = this.modelConsoleMethods.UploadCertificate(this.decryptCert(File.ReadAllBytes(this.certResponseFullName)));
                    if (resultMessage.Status >= 0)
                    {
                        this.modelConsoleMethods.GetModelConsole(false);
                        viewCustomerPrimary.RefreshDisplay();
                    }
                }
                else
                {
                    resultMessage = new ResponseMessage();
                    resultMessage.Status = -3;
                    resultMessage.message.Add(String.Format(@"Il Certificato d'importazione {0} NON e' stato generato", this.certResponseFullName));
                }
            }
            Cursor.Current = Cursors.Default;

            return resultMessage;
        }
        public void DisplayMessage(ucCustomerPrimary viewCustomerPrimary, ResponseMessage message)
        {
            viewCustomerPrimary.MessageResponseMessage(message);
        }
        public void DisplayMessage(ucCustomerPrimary viewCustomerPrimary, ResponseMessage message, MessageBoxIcon mbi)
        {
            viewCustomerPrimary.MessageResponseMessage(message, mbi);
        }
        /// <summary>
        /// On failure nothing is shown and the result is returned. Its only caller in the click
        /// handler ignores it.
        /// </summary>
        private ResponseMessage richiestaDaProtectionsServer(ucCustomerPrimary viewCustomerPrimary)
        {
            Cursor.Current = Cursors.WaitCursor;
            ResponseMessage resultMessage = this.modelConsoleMethods.RequestProtectionServerData("SOLROTIA_DATAPS", string.Empty);
            if (resultMessage.Status >= 0)
            {
                viewCustomerPrimary.MessageResponseMessage(resultMessage);
                this.modelConsoleMethods.GetModelConsole(false);
                viewCustomerPrimary.RefreshDisplay();
            }
            Cursor.Current = Cursors.Default;
            return resultMessage;
        }
        /// <summary>
        /// Identical to richiestaDaProtectionsServer except for the request tag it sends.
        /// </summary>
        private ResponseMessage richiestaDaProtectionsServer2(ucCustomerPrimary viewCustomerPrimary)
        {
            Cursor.Current = Cursors.WaitCursor;
            ResponseMessage resultMessage = this.modelConsoleMethods.RequestProtectionServerData("SOLROTIA_DATAPS2", string.Empty);
            if (resultMessage.Status >= 0)
            {
                viewCustomerPrimary.MessageResponseMessage(resultMessage);
                this.modelConsoleMethods.GetModelConsole(false);
                viewCustomerPrimary.RefreshDisplay();
            }
            Cursor.Current = Cursors.Default;
            return resultMessage;
        }
        /// <summary>
        /// With isCheck, a non-negative result whose first message contains "(Codice errore : 9)"
        /// is a question for the user. The message is shown in Check without that marker and
        /// without "Errore : "; for example "Errore : X (Codice errore : 9)" shows "X ". Yes
        /// repeats the request without the check.
        /// </summary>
        private ResponseMessage richiestaIndiretta(ucCustomerPrimary viewCustomerPrimary, bool isConAss, bool isCheck)
        {
            Cursor.Current = Cursors.WaitCursor;
            ResponseMessage resultMessage = this.modelConsoleMethods.RequestActivation(viewCustomerPrimary.GetMessageRequest(isConAss), isConAss, isCheck);
            if (isCheck && resultMessage.Status >= 0 && resultMessage.message.Count > 0 && resultMessage.message[0].Contains("(Codice errore : 9)"))
            {
                if (viewCustomerPrimary.Check(resultMessage.message[0].Replace("(Codice errore : 9)", "").Replace("Errore : ", "")) == DialogResult.Yes)
                    resultMessage = this.modelConsoleMethods.RequestActivation(viewCustomerPrimary.GetMessageRequest(isConAss), isConAss, false); //attivazione senza check
                else
                    resultMessage.Status = 99999; //per skippere in caso di indisponibilità del servizio la possibile riprova con proxy: in questo caso non va effettuata essendo deliberata la scelta di non attivazione
            }
            // Only real successes, 0 to 99998, are shown and followed by a model reread. Failures
            // and the 99999 sentinel go back to the caller unshown.
            if (resultMessage.Status >= 0 && resultMessage.Status < 99999)
            {
                viewCustomerPrimary.MessageResponseMessage(resultMessage);
                this.modelConsoleMethods.GetModelConsole(false);
                viewCustomerPrimary.RefreshDisplay();
            }
            Cursor.Current = Cursors.Default;
            return resultMessage;
        }
        /// <summary>
        /// A bare pass-through with no UI and no model reread.
        /// </summary>
        public ResponseMessage RequestActivation(string message, bool isConAss, bool isCheck)
        {
            return this.modelConsoleMethods.RequestActivation(message, isConAss, isCheck);
        }
        /// <summary>
        /// Same display and reread rule as richiestaIndiretta, but the request goes through the
        /// default proxy and has no check step.
        /// </summary>
        private ResponseMessage richiestaIndirettaWithProxyDefault(ucCustomerPrimary viewCustomerPrimary, bool isConAss)
        {
            Cursor.Current = Cursors.WaitCursor;
            ResponseMessage resultMessage = this.modelConsoleMethods.RequestActivationProxyDefault(viewCustomerPrimary.GetMessageRequest(isConAss), isConAss);
            if (resultMessage.Status >= 0)
            {
                viewCustomerPrimary.MessageResponseMessage(resultMessage);
                this.modelConsoleMethods.GetModelConsole(false);
                viewCustomerPrimary.RefreshDisplay();
            }
            Cursor.Current = Cursors.Default;
            return resultMessage;
        }
        /// <summary>
        /// Both controls must already be registered. Each handler is removed before it is added, so
        /// linking one source to many targets still leaves one subscription per event. The pair
        /// itself is appended without a duplicate check.
        /// </summary>
        public void LinkViewToDomain(ucDomain sourceDomainParam, Object linkViewParam)
        {
            if (this.views.Contains(sourceDomainParam) == false)
                throw new Exception("Lo UserControl sorgente non e' registrato nel Presenter");
            if (this.views.Contains(linkViewParam) == false)
                throw new Exception("Lo UserControl  di destinazione non e' registrato nel Presenter");

            LinkView linkView = new LinkView();
            sourceDomainParam.SOLROTIA_ucDomain_After_Select -= new ucDomain_After_Select_Handler(this.sourceDomain_Param_SOLROTIA_ucDomain_After_Select);
            sourceDomainParam.SOLROTIA_ucDomain_After_Select += new ucDomain_After_Select_Handler(this.sourceDomain_Param_SOLROTIA_ucDomain_After_Select);

            sourceDomainParam.SOLROTIA_ucDomain_After_Select_Node -= new ucDomain_After_Select_Node_Handler(this.sourceDomainParam_SOLROTIA_ucDomain_After_Select_Node);
            sourceDomainParam.SOLROTIA_ucDomain_After_Select_Node += new ucDomain_After_Select_Node_Handler(this.sourceDomainParam_SOLROTIA_ucDomain_After_Select_Node);


            sourceDomainParam.SOLROTIA_ucDomain_After_Export -= new ucDomain_After_Export_Handler(this.sourceDomain_Param_SOLROTIA_ucDomain_After_Export);
            sourceDomainParam.SOLROTIA_ucDomain_After_Export += new ucDomain_After_Export_Handler(this.sourceDomain_Param_SOLROTIA_ucDomain_After_Export);


            linkView.Source = sourceDomainParam;
            linkView.Target = linkViewParam;
            this.linkedView.Add(linkView);
        }

        /// <summary>
        /// For each link whose Source is the sender, every public method of the target that takes
        /// exactly one TreeNode is invoked, not just one method chosen by name.
        /// </summary>
        void sourceDomainParam_SOLROTIA_ucDomain_After_Select_Node(object sender, ucDomain_After_Select_Node_EventArgs e)
        {
            foreach (LinkView lview in this.linkedView)
            {
                if (lview.Source == sender)
                    foreach (MethodInfo methodInfo in lview.Target.GetType().GetMethods())
                    {
                        if (methodInfo.GetParameters().Length == 1 && typeof(TreeNode) == methodInfo.GetParameters()[0].ParameterType)
                            methodInfo.Invoke(lview.Target, new object[] { e.SOLROTIATreeNodeSelect });
                    }
            }
        }

        /// <summary>
        /// Calls each view's public parameterless ViewEndDate if it has one. Views without it are
        /// skipped.
        /// </summary>
        public void ViewEndDate()
        {
            foreach (Object userControlView in views)
                foreach (MethodInfo methodInfo in userControlView.GetType().GetMethods())
                {
                    if (methodInfo.Name == "ViewEndDate" && methodInfo.GetParameters().Length == 0)
                        methodInfo.Invoke(userControlView, new object[] { });
                }
        }

        /// <summary>
        /// Same reflective pattern as ViewEndDate, for a public parameterless Closing.
        /// </summary>
        public void Closing()
        {
            foreach (Object userControlView in views)
                foreach (MethodInfo methodInfo in userControlView.GetType().GetMethods())
                {
                    if (methodInfo.Name == "Closing" && methodInfo.GetParameters().Length == 0)
                        methodInfo.Invoke(userControlView, new object[] { });
                }
        }

        /// <summary>
        /// Selection in a ucModules view reloads the request queues of every registered ucModules.
        /// </summary>
        void userControlModules_SOLROTIA_SelectionChanged(object sender, SOLROTIA_DataGridViewModules_SelectionChangedArgs e)
        {
            this.UpdateModuleRequests(e.SOLROTIAKeySearchModule);
        }
        /// <summary>
        /// Every public method of a linked target that takes exactly one KeySearch receives the
        /// selected key.
        /// </summary>
        void sourceDomain_Param_SOLROTIA_ucDomain_After_Select(object sender, ucDomain_After_Select_EventArgs e)
        {
            foreach (LinkView lview in this.linkedView)
            {
                if (lview.Source == sender)
                    foreach (MethodInfo methodInfo in lview.Target.GetType().GetMethods())
                    {
                        if (methodInfo.GetParameters().Length == 1 && typeof(KeySearch) == methodInfo.GetParameters()[0].ParameterType)
                            methodInfo.Invoke(lview.Target, new object[] { e.SOLROTIAKeySearch });
                    }
            }
        }
        void sourceDomain_Param_SOLROTIA_ucDomain_After_Export(object sender, ucDomain_After_Export_EventArgs e)
        {
            foreach (LinkView lview in this.linkedView)
            {
                if (lview.Source == sender)
                    foreach (MethodInfo methodInfo in lview.Target.GetType().GetMethods())
                    {
                        // Matches target methods taking exactly (KeySearch, string) and passes the
                        // key with the export file's full name.
                        if (methodInfo.GetParameters().Length == 2)
                        {
                            Type type1 = methodInfo.GetParameters()[0].ParameterType;
                            Type type2 = methodInfo.GetParameters()[1].ParameterType;

                            if (typeof(KeySearch) == type1 && typeof(string) == type2)
                                methodInfo.Invoke(lview.Target, new object[] { e.SOLROTIAKeySearch, e.FullNameExport });
                        }
                    }
            }
        }
        /// <summary>
        /// Proxy model changes are received here but not forwarded to any view.
        /// </summary>
        void modelService_SOLROTIAModelRaisePropertyChangedEvent(object sender, SOLROTIAModelPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Every console-model change is offered to all registered views. For ServiceStatusFP the
        /// value must be a string, since it is cast before being raised on the FP event.
        /// </summary>
        void modelConsole_SOLROTIAModelRaisePropertyChangedEvent(object sender, SOLROTIAModelPropertyChangedEventArgs e)
        {
            foreach (Object userControlView in views)
                this.SetPropertyView(userControlView, e);

            if (e.PropertyName == "ServiceStatusFP")
                OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs((string)e.ValueProperty));
        }
        /// <summary>
        /// Returns the first registered ucCustomerPrimary, or null if there is none.
        /// </summary>
        private ucCustomerPrimary GetViewCustomerPrimary()
        {
            foreach (Object obj in this.views)
                if (typeof(ucCustomerPrimary) == obj.GetType())
                    return (ucCustomerPrimary)obj;
            return null;
        }
        private void RefreshCustomerPrimary()
        {
            foreach (Object obj in this.views)
                if (typeof(ucCustomerPrimary) == obj.GetType())
                    ((ucCustomerPrimary)obj).RefreshDisplay();
        }

        /// <summary>
        /// Matches a public property by exact name and checks CanRead before writing. For example,
        /// a change of "ServiceIP" sets a view's public ServiceIP property.
        /// </summary>
        private void SetPropertyView(object view, SOLROTIAModelPropertyChangedEventArgs e)
        {
            if (view != null)
            {
                foreach (PropertyInfo info in view.GetType().GetProperties())
                {
                    if (info.CanRead && info.Name == e.PropertyName)
                    {
                        try
                        {
                            info.SetValue(view, e.ValueProperty, null);
                        }
                        catch (Exception ex)
                        {
                            // A read-only property or a value of the wrong type throws inside
                            // SetValue. It is dropped here so the remaining views and properties
                            // are still updated.
                            ex = null;
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // The timer is stopped first so no Tick reaches GetModelConsole while the models are
            // being released.
            this.timer.Stop();
            this.timer.Tick -= new EventHandler(timer_Tick);
            this.timer.Dispose();

            this.modelConsole.SOLROTIAModelRaisePropertyChangedEvent -= new EventHandler<SOLROTIAModelPropertyChangedEventArgs>(this.modelConsole_SOLROTIAModelRaisePropertyChangedEvent);
            this.modelProxy.SOLROTIAModelRaisePropertyChangedEvent -= new EventHandler<SOLROTIAModelPropertyChangedEventArgs>(this.modelService_SOLROTIAModelRaisePropertyChangedEvent);

            // Slots are set to null but the list keeps its count, so any later iteration over
            // views would meet null entries.
            for (int i = 0; i < views.Count; i++)
                if (views[i] != null)
                    views[i] = null;

            // TCPStop must run before the Methods reference is dropped, because nothing else would
            // close the link.
            modelConsoleMethods.TCPStop();
            modelConsoleMethods = null;
            modelConsoleMethods = null;
            modelConsole = null;

            if (this.utils != null)
            {
                this.utils.Dispose();
                this.utils = null;
            }

            constants = null;
        }

        /// <summary>
        /// Each registered ucModules gets the queue found for the module key, with one
        /// FindQueueForModule call per view.
        /// </summary>
        public void UpdateModuleRequests(KeySearchModule keyNodeModule)
        {
            foreach (Object obj in this.views)
                if (typeof(ucModules) == obj.GetType())
                {
                    List<SocketRequest> modulesRequests = this.modelConsoleMethods.FindQueueForModule(keyNodeModule.domainCode, keyNodeModule.groupCode, keyNodeModule.customerCode, keyNodeModule.customerProductLicenseGUID, keyNodeModule.progModule);
                    ((ucModules)obj).UpdateModuleRequests(modulesRequests);
                }
        }

        /// <summary>
        /// Imposta la durata del timeout in invio comandi
        /// </summary>
        /// <param name="tsKeepAlive">Durata</param>        
        public ResponseMessage SetKeepAlive(TimeSpan tsKeepAlive)
        {
            // The model's MaxTime changes only when the service accepts the value. That MaxTime is
            // what cmdRunSetup and cmdSetKeepAlive forward.
            ResponseMessage result = this.modelConsoleMethods.SendKeepAlive(tsKeepAlive);
            if (result.Status >= 0)
                this.modelConsole.MaxTime = tsKeepAlive;

            return result;
        }
        public ResponseMessage SetTimeoutStartService(TimeSpan tsStartService)
        {
            ResponseMessage result = this.modelConsoleMethods.SetTimeoutStartService(tsStartService);
            // The model stores whole seconds, with the fraction cut off: 90.7 seconds is stored as
            // 90.
            if (result.Status >= 0)
                this.modelConsole.ServicesTimeout = (int)tsStartService.TotalSeconds;

            return result;
        }
        public ResponseMessage SetAutoUpdate(bool value)
        {
            // Unlike the checkbox path in the click handler, this stores the accepted value in the
            // model.
            ResponseMessage result = this.modelConsoleMethods.SetAutoUpdate(value);
            if (result.Status >= 0)
                this.modelConsole.IsAutoUpdate = value;
            return result;
        }

        public ResponseMessage SetProxy(ProxySetup proxySetup)
        {
            // Sends the proxy setup to the service. The first message of a failure is raised on
            // the FP event.
            ResponseMessage result = this.modelConsoleMethods.SendProxy(proxySetup);
            if (result != null && result.Status < 0 && result.message != null && result.message.Count > 0)
                this.OnSOLROTIAMessageChangedFP(new SOLROTIAMessageChangedEventArgs(result.message[0]));
            return result;
        }

        /// <summary>
        /// Chiude tutti le connesioni al servizio che sono andate in timeout superijndo il MaxKeepAlive
        /// </summary>
        public void SetConnClose(ucConnOpen viewConnOpen)
        {
            // The model is reread first so the count of lost connections is current. If none are
            // found, only the no-timeout message is shown. Otherwise the close is sent and the
            // model reread for display.
            this.GetModelConsole();
            if (this.modelConsoleMethods.NumFindAllConnLost() > 0)
            {
                ResponseMessage result = this.modelConsoleMethods.SendConnClose();
                viewConnOpen.MessageResponseMessage(result);
                this.GetModelConsole();
            }
            else
                viewConnOpen.MessageNoConnectionTimedout();
        }
        /// <summary>
        /// Chiude la connessione indicata al servizio 
        /// </summary>
        /// <param name="value">IUdentificativo della Richiesta</param>
        public void SetConnClose(ucConnOpen viewConnOpen, object value)
        {
            // Closes only the connection identified by value. No count check or reread is done
            // before sending.
            ResponseMessage result = this.modelConsoleMethods.SendConnClose(value);
            viewConnOpen.MessageResponseMessage(result);
            this.GetModelConsole();
        }

        /// <summary>
        /// Each call rereads the whole model, which also pushes every changed property to the
        /// views.
        /// </summary>
        public bool IsRequestConnOpen()
        {
            this.GetModelConsole();
            return this.modelConsoleMethods.IsRequestConnOpen();
        }
        /// <summary>
        /// Returns true once netsh has started and exited, whatever its exit code. false with the
        /// exception text comes only when starting it throws.
        /// </summary>
        public bool OpenFirewall(ref string messageFirewall)
        {
            bool result = false;
            StringBuilder sb = null;
            try
            {
                sb = new StringBuilder();
                // The service executable name is ServiceNameShort plus "ervice.exe", so "MyS"
                // gives "MyService.exe" in the startup folder.
                sb.AppendFormat("firewall add allowedprogram \"{0}\\{1}\" {2} ENABLE", Application.StartupPath, this.constants.ServiceNameShort + "ervice.exe", this.constants.ServiceNameShort + "ervice");
                Process p = Process.Start(new ProcessStartInfo() { FileName = "netsh", Arguments = sb.ToString(), WindowStyle = ProcessWindowStyle.Hidden });
                p.WaitForExit();
                messageFirewall = null;
                result = true;
            }
            catch (Exception ex)
            {
                messageFirewall = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// OK sets trust, which stays set until a connect method clears it. Cancel leaves trust as
        /// it was and copies ServiceIPAuthenticated from ServiceIPOld.
        /// </summary>
        private void LoadLogin()
        {
            using (FormLogin frmLogin = new FormLogin(this.modelConsole.CustomerPrimaryCurrent))
            {
                if (frmLogin.ShowDialog() == DialogResult.OK)
                    this.modelConsole.IsConnectionTrusted = true;
                else
                    this.modelConsoleMethods.SynchProperty("ServiceIPOld", "ServiceIPAuthenticated");
            }
        }
        public void LoadFormLogs(bool isConsole)
        {
            using (FormLogs formLogs = new FormLogs(isConsole))
            {
                // The handler is attached only while the modal form is open and removed right
                // after, so each call leaves no subscription behind.
                formLogs.SOLROTIA_MethodExecute += new SOLROTIA_MethodExecute_Handler(formLogs_SOLROTIA_MethodExecute);
                formLogs.ShowDialog();
                formLogs.SOLROTIA_MethodExecute -= new SOLROTIA_MethodExecute_Handler(formLogs_SOLROTIA_MethodExecute);
            }
        }
        void formLogs_SOLROTIA_MethodExecute(object sender, SOLROTIA_MethodExecute_EventArgs e)
        {
            // e.Value must be a DateTime. Only Status exactly 0 counts as success, and message[0]
            // is then the log text to show.
            FormLogs formLogs = (FormLogs)e.SenderClass;
            ResponseMessage resultMessage = new ResponseMessage();
            switch (e.Command)
            {
                case "LoadLog":
                    {
                        formLogs = (FormLogs)e.SenderClass;
                        resultMessage = this.modelConsoleMethods.GetLog((DateTime)e.Value);
                        if (resultMessage.Status == 0)
                            formLogs.DisplayLog(resultMessage.message[0]);
                        else
                            formLogs.MessageResponseMessage(resultMessage, true);
                        break;
                    }
                case "LoadLogConsole":
                    {
                        formLogs = (FormLogs)e.SenderClass;
                        resultMessage = this.modelConsoleMethods.GetLogConsole((DateTime)e.Value);
                        if (resultMessage.Status == 0)
                            formLogs.DisplayLog(resultMessage.message[0]);
                        else
                            formLogs.MessageResponseMessage(resultMessage, true);
                        break;
                    }
            }
            resultMessage = null;
            formLogs = null;
        }

        public void LoadFormCache()
        {
            // The form is told whether a connection is open. After it closes, the model is reread
            // and the customer view refreshed whatever was done in it.
            using (FormCache formCache = new FormCache(ExistOpenConnection()))
            {
                formCache.SOLROTIA_MethodExecute += new SOLROTIA_MethodExecute_Handler(formCache_SOLROTIA_MethodExecute);
                formCache.ShowDialog();
                formCache.SOLROTIA_MethodExecute -= new SOLROTIA_MethodExecute_Handler(formCache_SOLROTIA_MethodExecute);
                GetModelConsole();
                RefreshCustomerPrimary();
            }
        }

        /// <summary>
        /// Richiamata dal SOLROTIAToolStripItemClicked_Handler per la lettura diretta del DB 
        /// </summary>
        public void LoadFormCacheFromMain()
        {
            // Deletes go through ConnectToServiceForClean, which may open the connection itself.
            // The final reread happens only if a connection exists, and any exception is ignored.
            using (FormCache formCache = new FormCache(ExistOpenConnection()))
            {
                formCache.SOLROTIA_MethodExecute += new SOLROTIA_MethodExecute_Handler(formCache_SOLROTIA_MethodExecuteFromMain);
                formCache.ShowDialog();
                formCache.SOLROTIA_MethodExecute -= new SOLROTIA_MethodExecute_Handler(formCache_SOLROTIA_MethodExecuteFromMain);
                try
                {
                    if (this.IsServiceConnected)
                    {
                        GetModelConsole();
                        RefreshCustomerPrimary();
                    }
                }
                catch
                { 
                }
            }
        }

        void formCache_SOLROTIA_MethodExecute(object sender, SOLROTIA_MethodExecute_EventArgs e)
        {
            FormCache formCache = (FormCache)e.SenderClass;
            ResponseMessage resultMessage = null;
            switch (e.Command)
            {
                // When the service accepts the full delete, the local customer database file from
                // Utils is deleted too. Failures to delete it are ignored.
                case "DeleteCacheTotal":
                    resultMessage = this.modelConsoleMethods.DeleteCache(true);
                    if (resultMessage.Status >= 0)
                    {
                        try
                        {
                            string fullNameDb = this.utils.CustomerFullName.ToString();
                            if (File.Exists(fullNameDb))
                                File.Delete(fullNameDb);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    formCache.MessageResponseMessage(resultMessage, true);
                    break;
                case "DeleteCacheDetails":
                    resultMessage = this.modelConsoleMethods.DeleteCache(false);
                    formCache.MessageResponseMessage(resultMessage, false);
                    break;
            }
        }
        void formCache_SOLROTIA_MethodExecuteFromMain(object sender, SOLROTIA_MethodExecute_EventArgs e)
        {
            FormCache formCache = (FormCache)e.SenderClass;
            ResponseMessage resultMessage = null;
            string msgErr = string.Empty;
            switch (e.Command)
            {
                case "DeleteCacheTotal":
                    resultMessage = this.ConnectToServiceForClean(true, ref msgErr);
                    // Here the local file is deleted when the connection attempt reported no
                    // error, not by the delete's own Status, so a refused delete with Status -1
                    // still removes it.
                    if (string.IsNullOrEmpty(msgErr))
                    {
                        try
                        {
                            string fullNameDb = this.utils.CustomerFullName.ToString();
                            if (File.Exists(fullNameDb))
                                File.Delete(fullNameDb);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    formCache.MessageResponseMessage2(msgErr);
                    formCache.MessageResponseMessage(resultMessage, true);
                    break;
                case "DeleteCacheDetails":
                    resultMessage = this.ConnectToServiceForClean(false, ref msgErr);
                    formCache.MessageResponseMessage2(msgErr);
                    formCache.MessageResponseMessage(resultMessage, false);
                    break;
            }
        }

        public bool ExistOpenConnection()
        {
            return this.modelConsoleMethods.ExistOpenConnection();
        }
        /// <summary>
        /// Backslash-escapes double quotes so a value stays inside its quoted argument: a"b becomes
        /// a\"b. Null is passed through, and AppendFormat prints it as empty.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            return value == null ? value : value.Replace("\"", "\\\"");
        }
        /// <summary>
        /// Effettua il richiamo del programma di Richiesta licenze.
        /// </summary>
        public ResponseMessage CallAttivaLicenza(string attachFileFullName, bool isConAss, string ca1, string ca2)
        {
            // Runs the tool hidden and blocks the calling thread until it exits. Starting or
            // waiting errors, such as a missing executable, give Status -99 with the exception
            // text.
            ResponseMessage resultMessage = new ResponseMessage();

            StringBuilder sb = null;
            Process p = null;
            try
            {
                string nameAttiva = "Attiva.exe";
                if (new FileInfo(Assembly.GetExecutingAssembly().Location).Name.Contains("45"))
                    nameAttiva = "Attiva45.exe";
                sb = new StringBuilder();
                // For a request file D:\w\req.cer this gives "/INPUTFILE:D:\w\req.cer"
                // "/OUTPUTDIR:D:\w" /SILENT. The ConAss texts are appended only when isConAss is
                // true.
                sb.AppendFormat(@"""/INPUTFILE:{0}"" ""/OUTPUTDIR:{1}"" /SILENT", attachFileFullName, new FileInfo(attachFileFullName).DirectoryName);
                if (isConAss)
                    sb.AppendFormat(@" ""/CA1:{0}"" ""/CA2:{1}""", EscapeArgument(ca1), EscapeArgument(ca2));
                p = Process.Start(new ProcessStartInfo() { FileName = Path.Combine(Application.StartupPath, nameAttiva), Arguments = sb.ToString(), WindowStyle = ProcessWindowStyle.Hidden });
                p.WaitForExit();
                // Exit code 0 or more counts as success with an empty message. A negative code
                // takes the text of Attiva.response from the work directory when that file exists,
                // otherwise a generic message with the code. On Unix the exit status is the low
                // byte of Attiva's exit code, so -1 arrives as 255 and is read back as a signed byte.
                resultMessage.Status = Environment.OSVersion.Platform == PlatformID.Unix ? (sbyte)p.ExitCode : p.ExitCode;
                if (resultMessage.Status >= 0)
                    resultMessage.message.Add(string.Empty);
                else
                    if (File.Exists(Path.Combine(this.utils.DirWorkFullName.ToString(), "Attiva.response")) == true)
                        resultMessage.message.Add(File.ReadAllText(Path.Combine(this.utils.DirWorkFullName.ToString(), "Attiva.response")));
                    else
                        resultMessage.message.Add("Errore n. : " + resultMessage.Status.ToString() + " nel richiamo di " + nameAttiva + ".");
            }
            catch (Exception ex)
            {
                resultMessage.Status = -99;
                resultMessage.message.Add(ex.Message);
            }

            return resultMessage;
        }
        /// <summary>
        /// Effettua il richiamo del programma di Richiesta licenze per firma solo certificato.
        /// </summary>
        public ResponseMessage CallAttivaLicenzaOld(string attachFileFullName)
        {
            // Same launch, exit-code and error handling as CallAttivaLicenza, but it sends the
            // protection-server customer code and HWID instead of the ConAss texts.
            ResponseMessage resultMessage = new ResponseMessage();

            StringBuilder sb = null;
            Process p = null;
            try
            {
                string nameAttiva = "Attiva.exe";
                if (new FileInfo(Assembly.GetExecutingAssembly().Location).Name.Contains("45"))
                    nameAttiva = "Attiva45.exe";
                sb = new StringBuilder();
                sb.AppendFormat(@"""/INPUTFILE:{0}"" ""/OUTPUTDIR:{1}"" ""/CC:{2}"" ""/HWID:{3}"" /SILENT", attachFileFullName, new FileInfo(attachFileFullName).DirectoryName, EscapeArgument(this.ProtectionServerCustomerCode), EscapeArgument(this.ProtectionServerHWid));
                p = Process.Start(new ProcessStartInfo() { FileName = Path.Combine(Application.StartupPath, nameAttiva), Arguments = sb.ToString(), WindowStyle = ProcessWindowStyle.Hidden });
                p.WaitForExit();
                resultMessage.Status = Environment.OSVersion.Platform == PlatformID.Unix ? (sbyte)p.ExitCode : p.ExitCode;
                if (resultMessage.Status >= 0)
                    resultMessage.message.Add(string.Empty);
                else
                    if (File.Exists(Path.Combine(this.utils.DirWorkFullName.ToString(), "Attiva.response")) == true)
                        resultMessage.message.Add(File.ReadAllText(Path.Combine(this.utils.DirWorkFullName.ToString(), "Attiva.response")));
                    else
                        resultMessage.message.Add("Errore n. : " + resultMessage.Status.ToString() + " nel richiamo di " + nameAttiva + ".");
            }
            catch (Exception ex)
            {
                resultMessage.Status = -99;
                resultMessage.message.Add(ex.Message);
            }

            return resultMessage;
        }
    }
}
