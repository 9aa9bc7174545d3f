/*
 * Windows Forms console that sends an activation request file to a list of web service endpoints
 * and saves the certificate that comes back. The constructor reads command-line switches into
 * fields. Load then fills the text boxes, first from the executable's folder and then from those
 * switches. A request starts from the dropdown menu or, in silent mode, from a one-shot timer.
 * WriteCerticate validates the inputs, reads the request bytes and tries each server through
 * CallWS or CallWSOld, then writes either the response file or an error file. Proxy settings are
 * kept as XML through a serialize/deserialize pair and reach every service call through the shared
 * modelServiceProxy field.
 */
using System;
using System.Windows.Forms;
using DPService.Model;

namespace TalveNix
{
    public class FrmMain : Form
    {
        /// <summary>
        /// Shared proxy configuration: WriteCerticate replaces it before each round of server
        /// calls, and CallWS/CallWSOld pass it to every service instance. On the first attempt it
        /// is null when no saved settings file can be read.
        /// </summary>
        private SOLROTIA.Core.ProxyWS.ProxySetup modelServiceProxy;

        private string BrandName = "MELRENO";
        private string ShortBrandName = "SOLROTIA";
        private string FormText1 = "Protection Service Console";
        /// <summary>
        /// Endpoints are tried in array order, and the loop in WriteCerticate stops at the first
        /// one whose call returns, so earlier entries take precedence.
        /// </summary>
        private string[] urlWS = new string[]{"https://ws1.activation.example/2.3/RequestCode.asmx","https://ws2.activation.example/2.3/RequestCode.asmx","https://ws3.activation.example/2.3/RequestCode.asmx","https://ws4.activation.example/2.3/RequestCode.asmx","https://ws5.activation.example/2.3/RequestCode.asmx","https://ws6.activation.example/2.3/RequestCode.asmx"};
        /// <summary>
        /// Filters the open-file dialog, is compared case-insensitively with the input file's
        /// extension, and names the saved response file.
        /// </summary>
        private string CertExt = ".PSCert";            // l'estensione dei certificati
        /// <summary>
        /// Joined with CertExt, gives the exact file name that InitializationInformation looks for
        /// beside the executable.
        /// </summary>
        private string CertRequestName = "Richiesta";  // il nome dei certificati di richiesta
        /// <summary>
        /// Joined with CertExt, names the file written into the output folder; an existing file of
        /// that name is overwritten.
        /// </summary>
        private string CertResponseName = "Certificato";  // il nome dei certificati di risposta
        private string SuiteName = "CommunicationServices";
        private string ServiceNameShort = "SOLROTIA";

        /// <summary>
        /// Set only by a command-line switch; null means the switch was absent, and
        /// InitializationInformation then leaves the matching text box as it was.
        /// </summary>
        private string certInputFullName;
        private string certOutputDirFullName;
        /// <summary>
        /// When non-empty, every server is called through CallWSOld instead of CallWS, whatever the
        /// silent and contrassegno settings.
        /// </summary>
        private string customerCode;
        private string HWid;
        /// <summary>
        /// Suppresses message boxes throughout, and makes InitializationInformation start timer1
        /// for a single unattended run.
        /// </summary>
        private bool silent;
        private string contrassegno1;
        private string contrassegno2;

        private Utils utils;

        public FrmMain(string[] args)
        {
            try
            {
                // Aligns the UI culture with the formatting culture, so localized resources such
                // as the Properties.Resources messages follow the regional settings; a failure is
                // ignored and the default UI culture stays.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture != System.Globalization.CultureInfo.CurrentCulture)
                    System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
            }
            catch { }

            InitializeComponent();
            // The UrlWS setting of Attiva.exe.config (URLs joined by ';') replaces the list above.
            if (System.Configuration.ConfigurationManager.AppSettings["UrlWS"] != null)
                urlWS = System.Configuration.ConfigurationManager.AppSettings["UrlWS"].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // gestione della localizazione del servizio        
            try
            {
                // faccio così per evitare problemi di encoding sul path
                System.Uri uri = new System.Uri(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase));
                string defaultPath = uri.LocalPath;
            }
            catch { }

            utils = new Utils(BrandName, ServiceNameShort, SuiteName);
            string executableName = "Attiva.exe";
            // Affects only the startup log line: a running file name containing 45, such as
            // Attiva45.exe, is logged as Attiva45.exe, and any other name as Attiva.exe.
            string currentExeName = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Name;
            if (currentExeName.Contains("45"))
                executableName = "Attiva45.exe";
            //messaggio iniziale
            utils.DebugWrite(String.Format("Richiamo di " + executableName), true, true);
            // titolo
            this.Text = FormText1 + " - Richiesta di attivazione";

            // The contract-code section and its menu entry are offered only when ShortBrandName is
            // "SOLROTIA".
            if (ShortBrandName != "SOLROTIA")
            {
                groupBoxConAss.Visible = false;
                toolStripSeparator1.Visible = false;
                cmdRequestCodeConAss.Visible = false;
            }


            //leggo gli argomenti di avvio per procedura automatica
            foreach (string s in args)
            {
                //acquisisco il nome del file di input
                if (s.StartsWith("/INPUTFILE:", StringComparison.InvariantCultureIgnoreCase)){
                    try{
                        certInputFullName = s.Substring(s.IndexOf(':') + 1);
                    }
                    catch { }
                }
                //acquisisco il nome del repository di output
                if (s.StartsWith("/OUTPUTDIR:", StringComparison.InvariantCultureIgnoreCase))
                {
                    try {
                        certOutputDirFullName = s.Substring(s.IndexOf(':') + 1);
                    }
                    catch { }
                }
                //acquisisco il nome del customer Code
                if (s.StartsWith("/CC:", StringComparison.InvariantCultureIgnoreCase)){
                    try{
                        customerCode = s.Substring(s.IndexOf(':') + 1);
                    }
                    catch { }
                }
                //acquisisco il nome dell'HW
                if (s.StartsWith("/HWID:", StringComparison.InvariantCultureIgnoreCase)){
                    try{
                        HWid = s.Substring(s.IndexOf(':') + 1);
                    }
                    catch { }
                }
                //esecuzione silenziosa
                if (s.StartsWith("/SILENT", StringComparison.InvariantCultureIgnoreCase)){
                    try{
                        silent = true;
                    }
                    catch { }
                }
                //acquisisco il nome del contrassegno 1 
                if (s.StartsWith("/CA1:", StringComparison.InvariantCultureIgnoreCase)){
                    try{
                        contrassegno1 = s.Substring(s.IndexOf(':') + 1);
                    }
                    catch { }
                }
                //acquisisco il nome del contrassegno 2
                if (s.StartsWith("/CA2:", StringComparison.InvariantCultureIgnoreCase)){
                    try{
                        contrassegno2 = s.Substring(s.IndexOf(':') + 1);
                    }
                    catch { }
                }
            }
            // Switches that were absent leave null fields, which String.Format prints as empty
            // text.
            utils.DebugWrite(String.Format("Argomenti di start : "), true, true);
            utils.DebugWrite(String.Format("Input File  : {0}", certInputFullName), true, true);
            utils.DebugWrite(String.Format("Output File : {0}", certOutputDirFullName), true, true);
            utils.DebugWrite(String.Format("Customer Code : {0}", customerCode), true, true);
            utils.DebugWrite(String.Format("HW : {0}", HWid), true, true);
            utils.DebugWrite(String.Format("Silent : {0}", silent), true, true);
            utils.DebugWrite(String.Format("Contrassegno1 : {0}", contrassegno1), true, true);
            utils.DebugWrite(String.Format("Contrassegno2 : {0}", contrassegno2), true, true);

        }

        /// <summary>
        /// Errors from InitializationInformation, such as a path that FileInfo rejects, appear in a
        /// message box titled with the form text and do not stop the form from loading.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            try
            {
                // Inizializzazione delle informazioni
                InitializationInformation();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }
        private void btnFindIN_Click(object sender, EventArgs e)
        {
            try
            {
                // Seleziona i file che contengono i certificati
                ReadInformation();
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }
        private void btnFindOUT_Click(object sender, EventArgs e)
        {
            try
            {
                // Ricerca la directory di output
                FindPathOutput();
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }

        /// <summary>
        /// Runs the request at most twice: first with the proxy settings read from disk and then,
        /// only if that returns false, with the proxy type forced to Default. The form stays
        /// disabled with a wait cursor for the whole exchange, and the finally block restores both
        /// even when an exception escapes.
        /// </summary>
        private void Send(bool isConAss)
        {            
            Cursor lastCursor = Cursor;
            try
            {                
                EnableForm(false);
                Cursor = Cursors.WaitCursor;
              
                // provo ad inviare con le impostazioni proxy del sistema o di default
                // se non va a buon fine imposto il proxy nullo
                if (!WriteCerticate(false, isConAss))
                    WriteCerticate(true, isConAss);

                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
            finally
            {
                Cursor = lastCursor;
                EnableForm(true);
            }
        }
        private void EnableForm(bool bEnabled)
        {
            gbBox1.Enabled = bEnabled;
            gbBox2.Enabled = bEnabled;
            groupBoxConAss.Enabled = bEnabled;
        }

        /// <summary>
        /// Fills the form in two stages: a default found on disk first, then command-line values
        /// that override it.
        /// </summary>
        private void InitializationInformation()
        {
            // The pattern has no wildcard, so GetFiles matches only the exact request file name in
            // the executable's folder and Length is 0 or 1. When the file is found, it becomes the
            // input and its folder becomes the output.
            System.IO.FileInfo fi = new System.IO.FileInfo(Application.ExecutablePath);
            string filter = string.Format("{0}{1}", CertRequestName, CertExt);
            System.IO.FileInfo[] myFiles = fi.Directory.GetFiles(filter);
            if (myFiles.Length == 1)
            {
                txtFullNameIN.Text = myFiles[0].FullName;
                txtPathOut.Text = System.IO.Path.GetDirectoryName(myFiles[0].FullName);
            }

            // valorizzo il file di input passato in argomento
            if (certInputFullName!=null){
                System.IO.FileInfo fiIN = new System.IO.FileInfo(certInputFullName);
                txtFullNameIN.Text = fiIN.FullName;
            }
            // valorizzo il repository di output passato in argomento
            if (certOutputDirFullName != null){
                System.IO.DirectoryInfo diOUT = new System.IO.DirectoryInfo(certOutputDirFullName);
                txtPathOut.Text = diOUT.FullName;
            }


            //contrassegno1
            if (contrassegno1 != null){                
                textBoxConAss1.Text = contrassegno1;
            }
            //contrassegno2
            if (contrassegno2 != null) {                
                textBoxConAss2.Text = contrassegno2;
            }
            //esecuzione automatica, avvio del timer
            if (silent){
                timer1.Start();
            }

        }
        private void ReadInformation()
        {
            // The box is cleared before the dialog opens, so cancelling leaves it empty.
            txtFullNameIN.Text = string.Empty;
            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = Application.ExecutablePath;
            fd.Filter = string.Format("certificati (*{0})|*{0}", CertExt);
            fd.FilterIndex = 2;
            fd.RestoreDirectory = true;
            if (fd.ShowDialog() == DialogResult.OK)
            {
                txtFullNameIN.Text = fd.FileName;
            }
        }

        // Seleziona il nome della directory di output 
        private void FindPathOutput()
        {
            // Cleared first, so cancelling leaves the box empty; the dialog opens at the input
            // file's folder when an input path is set.
            txtPathOut.Text = string.Empty;
            FolderBrowserDialog fb = new FolderBrowserDialog();
            fb.Description = "Selezionare la cartella di output";
            fb.ShowNewFolderButton = true;

            string fileIn = txtFullNameIN.Text.Trim();
            if (fileIn.Length > 0)
                fb.SelectedPath = System.IO.Path.GetDirectoryName(fileIn);

            if (fb.ShowDialog() == DialogResult.OK)
            {
                txtPathOut.Text = fb.SelectedPath;
            }
        }

        // Scrive il certificato di richiesta
        private bool WriteCerticate(bool isProxyDefault, bool isConAss)
        {
            // Returns true only when a response was received and written to disk. The steps run in
            // order: choose the proxy, check the input file and its extension, check the output
            // folder, build the contrassegno, read the request bytes, loop over the servers, then
            // write the response or the error text.
            bool retValue = false;
            StsLabel.Text = string.Empty;

            // On the second attempt, the saved settings are used, or a fresh object with an empty
            // password when none can be read, and ProxySet is forced to Default before any call.
            if (isProxyDefault)
            {                
                utils.DebugWrite(String.Format("Impostazioni del proxy con i valori rilevati automaticamente"), true, true);
                modelServiceProxy = DeserializeProxyXML();
                //se nient'altro è impostato inserisco un oggetto nullo
                if (modelServiceProxy == null)
                {
                    modelServiceProxy = new SOLROTIA.Core.ProxyWS.ProxySetup();
                    modelServiceProxy.ProxyPassword = string.Empty;
                }
                modelServiceProxy.ProxySet = SOLROTIA.Core.ProxyWS.ProxySetType.Default;
            }
            // The first attempt reads the saved settings from disk, so a change saved from the
            // proxy dialog applies to the next request.
            else
                modelServiceProxy = DeserializeProxyXML();

            // Each validation failure shows a message unless silent, sets the status label,
            // focuses the offending box and returns false before any server is contacted.
            if (string.IsNullOrEmpty(txtFullNameIN.Text) || !System.IO.File.Exists(txtFullNameIN.Text))
            {
                if (!silent)
                {
                    MessageBox.Show(this, Properties.Resources.FILEIN_NOTFOUND, Text);
                }
                StsLabel.Text = Properties.Resources.FILEIN_NOTFOUND;
                txtFullNameIN.Select();
                return false;
            }
            else
            {
                //estensione campiona
                string certExt = CertExt;
                // GetExtension returns only the last extension with its dot, so "Richiesta.pscert"
                // passes while "Richiesta.PSCert.bak" gives ".bak" and fails; both sides are
                // upper-cased before comparing.
                if (!System.IO.Path.GetExtension(txtFullNameIN.Text).ToLower().ToUpper().Equals(certExt.ToUpper()))
                {
                    if (!silent)
                    {
                        MessageBox.Show(this, Properties.Resources.FILEIN_NOTFOUND, Text);
                    }
                    StsLabel.Text = Properties.Resources.FILEIN_NOTFOUND;
                    txtFullNameIN.Select();
                    return false;
                }
            }

            if (string.IsNullOrEmpty(txtPathOut.Text) || !System.IO.Directory.Exists(txtPathOut.Text))
            {
                if (!silent)
                {
                    MessageBox.Show(this, Properties.Resources.PATHOUT_NOTFOUND, Text);
                }
                StsLabel.Text = Properties.Resources.PATHOUT_NOTFOUND;
                txtPathOut.Select();
                return false;
            }


            // Both boxes must be non-empty, and the code is their trimmed texts joined with no
            // separator: "AB12 " and " CD34" give "AB12CD34". A missing field returns false
            // without changing the status label.
            string contrassegno = null;
            if (isConAss){
                if (!string.IsNullOrEmpty(textBoxConAss1.Text) && !string.IsNullOrEmpty(textBoxConAss2.Text)){
                    contrassegno = textBoxConAss1.Text.Trim() + textBoxConAss2.Text.Trim();
                }
                else{
                    if (!silent){
                        MessageBox.Show(this, "Compilare tutti i campi della sezione Contrassegno.", "Richiesta di Attivazione", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    return false;
                }
            }

            //la richiesta è riportata a fini di log
            utils.DebugWrite(String.Format("File di input  : {0}", txtFullNameIN.Text), true, true);
            utils.DebugWrite(String.Format("Percorso di output : {0}", txtPathOut.Text), true, true);

            //codice di output
            byte[] request = System.IO.File.ReadAllBytes(txtFullNameIN.Text);
            byte[] response = null;

            //messaggio di risposta
            string msgErr = string.Empty;

            //ciclo sugli indirizzi dei web-service
            foreach (string myws in urlWS){
                //inizializzo la risposta
                response = null;
                //l'attivazione normale prevede il customerCode nullo
                if (string.IsNullOrEmpty(customerCode)){
                    // Silent mode makes one direct Get call per server with no preliminary check.
                    // msgErr keeps growing across servers here, so the error text covers every
                    // server tried.
                    if (silent){
                        if (isConAss){
                            utils.DebugWrite(String.Format("contrassegno: {0}", contrassegno), true, true);
                            utils.DebugWrite(String.Format("Richiamo del webservice per contrassegno"), true, true);
                            // chiamata del Web Service con contrassegno
                            CallWS(request, ref response, ref retValue, ref msgErr, myws, contrassegno, false);
                        }
                        else{
                            utils.DebugWrite(String.Format("Richiamo del webservice"), true, true);
                            // chiamata del Web Service senza contrassegno
                            CallWS(request, ref response, ref retValue, ref msgErr, myws, null, false);
                        }
                    }
                    else{
                        // Interactive mode clears msgErr for each server, so the final error box
                        // shows only the last server's failure; a Check call comes first.
                        msgErr = "";
                        if (isConAss){
                            utils.DebugWrite(String.Format("contrassegno: {0}", contrassegno), true, true);
                            utils.DebugWrite(String.Format("Richiamo del webservice per contrassegno"), true, true);
                            // chiamata del Web Service con contrassegno
                            CallWS(request, ref response, ref retValue, ref msgErr, myws, contrassegno, true);
                            // A contrassegno check that fails with a message is followed at once
                            // by a Get call on the same server; a check that succeeds keeps its
                            // response and ends the loop.
                            if (!retValue && !string.IsNullOrEmpty(msgErr)){
                                msgErr = "";
                                CallWS(request, ref response, ref retValue, ref msgErr, myws, contrassegno, false);
                            }
                        }
                        else{
                            utils.DebugWrite(String.Format("Richiamo del webservice"), true, true);
                            // chiamata del Web Service senza contrassegno
                            CallWS(request, ref response, ref retValue, ref msgErr, myws, null, true);
                            //eventuale riemissione della chiamata
                            if (!retValue && !string.IsNullOrEmpty(msgErr) && msgErr.Contains("(Codice errore : 9)")){
                                //mostro anche il messaggio di avviso
                                DialogResult dr = MessageBox.Show(this, msgErr.Replace("(Codice errore : 9)","").Replace("Errore : ",""), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                msgErr = "";
                                if (dr == DialogResult.Yes){
                                    //sovrascrittura del file
                                    CallWS(request, ref response, ref retValue, ref msgErr, myws, null, false);
                                }
                                else{
                                    // the user declined: no other server is asked
                                    return false;
                                }
                            }
                        }
                    }
                }
                else{
                    // A customer code from the /CC switch routes every server through the older
                    // call, whatever the silent and contrassegno settings.
                    utils.DebugWrite(String.Format("Richiamo del webservice per Attivazione da Protectione Server"), true, true);
                    // chiamata del Web Service con Customer Code
                    CallWSOld(request, ref response, ref retValue, ref msgErr, myws);
                }

                // Logged after every pass, whether or not the call succeeded.
                utils.DebugWrite(String.Format("Richiamo del webservice eseguito correttamente"), true, true);
                //ho ottenuto la risposta esco dal ciclo
                if (retValue)
                    break;

            }

            // rimetto a false il ritorno
            retValue = false;

            // scritura del file di risposta
            if (response != null){
                // FileMode.Create replaces an earlier response file of the same name, and the
                // using block disposes the writer and its stream even if Write throws.
                using (System.IO.BinaryWriter fp = new System.IO.BinaryWriter(System.IO.File.Open(System.IO.Path.Combine(txtPathOut.Text, string.Format("{0}{1}", CertResponseName, CertExt)), System.IO.FileMode.Create)))
                {
                    fp.Write(response);
                    fp.Flush();
                    fp.Close();
                }
                retValue = true;
                StsLabel.Text = "Cerificato scaricato correttamente. Importarlo dalla funzione della Console.";
                utils.DebugWrite(String.Format("{0}", StsLabel.Text), true, true);
                utils.DebugWrite(String.Format("File di output  : {0}", System.IO.Path.Combine(txtPathOut.Text, string.Format("{0}{1}", CertResponseName, CertExt))), true, true);
            }
            else{
                //errore
                System.IO.File.WriteAllText(System.IO.Path.Combine(utils.GetDirWorkFullName().ToString(), "Attiva.response"), msgErr);
                StsLabel.Text = "Cerificato non scaricato a causa di errori.";
                utils.DebugWrite(String.Format("{0}", StsLabel.Text), true, true);
                if (!silent){
                    MessageBox.Show(this, msgErr, "Download certificato", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return retValue;
        }

        // nuova chiamata da Protection Console
        private void CallWS(byte[] request, ref byte[] response, ref bool isCorrect, ref string msgErr, string url, string contrassegno, bool isCheck)
        {
            SOLROTIA.Core.ProxyWS.SolrotiaService ws = new SOLROTIA.Core.ProxyWS.SolrotiaService();
            ws.Url = url;
            try
            {
                //set proxy
                ws.SetProxy(modelServiceProxy);

                if(isCheck){
                    if (!string.IsNullOrEmpty(contrassegno)){
                        utils.DebugWrite("CHECK4", true, true);
                        //versione chiamata con contrassegno
                        response = ws.Check4(request, contrassegno, BrandName);
                    }
                    else{
                        utils.DebugWrite("CHECK2", true, true);
                        // versione check
                        response = ws.Check2(request, BrandName);
                    }
                }
                else{
                    if (!string.IsNullOrEmpty(contrassegno)){
                        utils.DebugWrite("GET4", true, true);
                        //versione chiamata con contrassegno
                        response = ws.Get4(request, contrassegno, BrandName);
                    }
                    else{
                        utils.DebugWrite("GET2", true, true);
                        //no contrassegno
                        response = ws.Get2(request, BrandName);
                    }
                }

                isCorrect = true;
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                try
                {
                    // A SOAP fault is turned into "Errore : message (Codice errore : code)", using
                    // the px:message and px:code attributes of the first detail node;
                    // WriteCerticate looks for this exact format. If the detail or either
                    // attribute is missing, the resulting exception drops into the inner catch.
                    if (ex != null && ex.Detail != null && ex.Detail.FirstChild.Attributes["px:code"] != null)
                    {
                        bool isErrWarn = (ex.Detail.FirstChild.Attributes["px:code"].Value == "5");
                    }
                    msgErr += string.Format("Errore : {0} (Codice errore : {1})", ex.Detail.FirstChild.Attributes["px:message"].Value, ex.Detail.FirstChild.Attributes["px:code"].Value);
                }
                catch
                {
                    // Falls back to the fault's own message, cut to 512 characters, so a
                    // 600-character message contributes only its first 512.
                    if (ex.Message.ToString().Length > 512)
                        msgErr += ex.Message.ToString().Substring(0,512);
                    else
                        msgErr += ex.Message.ToString();
                }
            }
            catch (Exception ex){
                //errore restituito dal server
                msgErr += ex.Message + Environment.NewLine;
            }
            finally{
                // A new service instance is created for each call and disposed here whatever the
                // outcome.
                ws.Dispose();
                ws = null;
            }
        }
        // chiamata alla funzione get2Old
        private void CallWSOld(byte[] request, ref byte[] response, ref bool isCorrect, ref string msgErr, string url)
        {
            // Same pattern as CallWS, but it always calls GetOld2 with the hardware id from /HWID;
            // the customer code is only logged. SOAP faults are formatted as in CallWS, while any
            // other exception leaves msgErr and response unchanged and the loop moves to the next
            // server.
            SOLROTIA.Core.ProxyWS.SolrotiaService ws = new SOLROTIA.Core.ProxyWS.SolrotiaService();
            ws.Url = url;
            try
            {
                //set proxy
                ws.SetProxy(modelServiceProxy);

                utils.DebugWrite(String.Format("Customer Code : {0}", customerCode), true, true);
                utils.DebugWrite(String.Format("HW id : {0}", HWid), true, true);
                
                response = ws.GetOld2(request, HWid, BrandName);
                isCorrect = true;
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                try
                {
                    if (ex != null && ex.Detail != null && ex.Detail.FirstChild.Attributes["px:code"] != null)
                    {
                        bool isErrWarn = (ex.Detail.FirstChild.Attributes["px:code"].Value == "5");
                    }
                    msgErr += string.Format("Errore : {0} (Codice errore : {1})", ex.Detail.FirstChild.Attributes["px:message"].Value, ex.Detail.FirstChild.Attributes["px:code"].Value);
                }
                catch
                {
                    if (ex.Message.ToString().Length > 512)
                        msgErr += ex.Message.ToString().Substring(0,512);
                    else
                        msgErr += ex.Message.ToString();
                }
            }
            catch {                
            }
            finally{
                ws.Dispose();
                ws = null;
            }
        }

        /// <summary>
        /// Clicking the main part of the split button only opens its dropdown, so every action goes
        /// through cmdRequestCode1_DropDownItemClicked.
        /// </summary>
        private void toolStripRequestCode_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "cmdRequestCode1")
            {
                cmdRequestCode1.ShowDropDown();
            }
        }
        /// <summary>
        /// CheckMandatory runs before Send, so missing inputs are reported before the form is
        /// disabled, and the dropdown is hidden before any modal box appears.
        /// </summary>
        private void cmdRequestCode1_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {           
            switch (e.ClickedItem.Name)
            {
                case "cmdRequestCode":
                case "cmdRequestSynch":
                    cmdRequestCode1.HideDropDown();
                    if (CheckMandatory(false))
                        Send(false);
                    break;
                
                case "cmdRequestCodeConAss":
                    cmdRequestCode1.HideDropDown();
                    if (CheckMandatory(true))
                        Send(true);
                    break;
            }
            
            // Handled after the switch because this name matches none of its cases.
            if (e.ClickedItem.Name == "cmdProxyWS")
            {
                cmdRequestCode1.HideDropDown();
                LoadFormProxy(new object());
            }
        }
        /// <summary>
        /// The dialog starts from the saved settings with the password decrypted, or null when no
        /// file can be read; settings are saved only on OK.
        /// </summary>
        private void LoadFormProxy(object objModelService)
        {
           
            using (FormProxy fp = new FormProxy())
            {                
                fp.ProxySetupInfo = DeserializeProxyXML();
                if (fp.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        // SerializeObject swallows its own write errors, so this catch sees only
                        // exceptions from the encryption step.
                        SerializeProxyXML(fp.ProxySetupInfo);
                        MessageBox.Show(this, "Impostazioni proxy salvate", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show(this, "Errore nel salvataggio delle impostazioni proxy" + ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Reports a missing input file and a missing output folder separately, and for
        /// contrassegno requests also the two fields. It returns false if any check fails. Unlike
        /// WriteCerticate, it does not check the file extension.
        /// </summary>
        private bool CheckMandatory(bool isConAss)
        {
            bool retVal = true;
            if (txtFullNameIN.Text.Length > 0 && System.IO.File.Exists(txtFullNameIN.Text))
            {
            }
            else
            {
                retVal = false;
                if (!silent)
                {
                    MessageBox.Show(this, Properties.Resources.FILEIN_NOTFOUND, Text);
                }
            }
            if (txtPathOut.Text.Length > 0 && System.IO.Directory.Exists(txtPathOut.Text))
            {
            }
            else
            {
                retVal = false;
                if (!silent)
                {
                    MessageBox.Show(this, Properties.Resources.PATHOUT_NOTFOUND, Text);
                }
            }
            if (isConAss)
            {
                bool conAssOk = CheckMandatoryConAss();
                if (!conAssOk && !silent)
                {
                    MessageBox.Show(this, "Compilare tutti i campi della sezione Contrassegno.", "Richiesta di Attivazione", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                retVal = retVal && conAssOk;
            }
            return retVal;
        }
        public bool CheckMandatoryConAss()
        {            
            // Tests Length only, so a box holding just spaces counts as filled.
            if (textBoxConAss1.Text.Length > 0 && textBoxConAss2.Text.Length > 0)
            {
                return true;
            }
            else
                return false;
        }

        private void SerializeProxyXML(SOLROTIA.Core.ProxyWS.ProxySetup modelProxyParam)
        {
            // The password is encrypted in place on the object passed in, so the caller's instance
            // holds the encrypted form afterwards. DeserializeProxyXML uses the same key string,
            // so a saved password comes back as entered.
            EncDec enc = new EncDec();
            modelProxyParam.ProxyPassword = enc.Encrypt(modelProxyParam.ProxyPassword, "XXXXXXXXXXXXXXXX");
            SerializeObject(modelProxyParam);
        }
        private SOLROTIA.Core.ProxyWS.ProxySetup DeserializeProxyXML()
        {
            // Null when the settings file is missing or unreadable, since DeserializeObject
            // swallows exceptions; only a non-null result is decrypted.
            SOLROTIA.Core.ProxyWS.ProxySetup modelProxyParam =(SOLROTIA.Core.ProxyWS.ProxySetup)DeserializeObject(typeof(SOLROTIA.Core.ProxyWS.ProxySetup));
            if (modelProxyParam != null)
            {
                EncDec enc = new EncDec();
                modelProxyParam.ProxyPassword = enc.Decrypt(modelProxyParam.ProxyPassword, "XXXXXXXXXXXXXXXX");
            }
            return modelProxyParam;
        }

        private void SerializeObject(object pObject)
        {
            try
            {
                // Writes indented UTF-8 XML to the path from utils.GetProxyFullName, replacing the
                // existing file; any failure is ignored without a message.
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(pObject.GetType());
                System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(utils.GetProxyFullName().ToString(), System.Text.Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject); xmlTextWriter.Close();
                xmlTextWriter = null;
            }
            catch { }
        }
        private object DeserializeObject(Type typeObject)
        {
            object oRet = null;
            try
            {
                // Reads the same path back; any exception, including a missing file or XML that
                // does not fit the type, yields null.
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeObject);
                System.IO.StreamReader xmlStreamReader = new System.IO.StreamReader(utils.GetProxyFullName().ToString(), System.Text.Encoding.UTF8);
                oRet = xs.Deserialize(xmlStreamReader);
                xmlStreamReader.Close();
            }
            catch { }
            return oRet;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopped first so the unattended run happens once. Contrassegno mode is inferred from
            // both boxes being filled, which /CA1 and /CA2 provide. The exit code stays -1 unless
            // one of the two WriteCerticate attempts returns true, and the form closes either way.
            timer1.Stop();
            bool isConAss = false;
            if (!string.IsNullOrEmpty(textBoxConAss1.Text) && !string.IsNullOrEmpty(textBoxConAss2.Text))
            {
                isConAss = true;
            }

            // Removes an error file left by an earlier run; File.Delete does not throw when the
            // file is absent.
            System.IO.File.Delete(System.IO.Path.Combine(utils.GetDirWorkFullName().ToString(), "Attiva.response"));
            Environment.ExitCode = -1;
            if (CheckMandatory(isConAss))
            {
                // provo ad inviare con le impostazioni proxy del sistema o di default
                // se non va a buon fine imposto il proxy nullo                
                if (WriteCerticate(false, isConAss))
                    Environment.ExitCode = 0;
                else if (WriteCerticate(true, isConAss))
                    Environment.ExitCode = 0;
            }
            this.Close();
        }
        /// <summary>
        /// Left empty: this item's send happens in cmdRequestCode1_DropDownItemClicked.
        /// </summary>
        private void cmdRequestCode_Click(object sender, EventArgs e)
        {
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns timer1.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, applies localized text and layout from the form's resources, and
        /// wires the events while layout is suspended. cmdRequestCodeConAss and cmdProxyWS get no
        /// Click handler here; the dropdown's DropDownItemClicked event handles them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.gbBox1 = new System.Windows.Forms.GroupBox();
            this.btnFindIN = new System.Windows.Forms.Button();
            this.txtFullNameIN = new System.Windows.Forms.TextBox();
            this.stsStrip = new System.Windows.Forms.StatusStrip();
            this.StsLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.gbBox2 = new System.Windows.Forms.GroupBox();
            this.btnFindOUT = new System.Windows.Forms.Button();
            this.txtPathOut = new System.Windows.Forms.TextBox();
            this.toolStripRequestCode = new System.Windows.Forms.ToolStrip();
            this.labelRequestState = new System.Windows.Forms.ToolStripLabel();
            this.cmdRequestCode1 = new System.Windows.Forms.ToolStripSplitButton();
            this.cmdRequestCode = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdRequestCodeConAss = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdProxyWS = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBoxConAss = new System.Windows.Forms.GroupBox();
            this.textBoxConAss1 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxConAss2 = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.gbBox1.SuspendLayout();
            this.stsStrip.SuspendLayout();
            this.gbBox2.SuspendLayout();
            this.toolStripRequestCode.SuspendLayout();
            this.groupBoxConAss.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbBox1
            // 
            resources.ApplyResources(this.gbBox1, "gbBox1");
            this.gbBox1.Controls.Add(this.btnFindIN);
            this.gbBox1.Controls.Add(this.txtFullNameIN);
            this.gbBox1.Name = "gbBox1";
            this.gbBox1.TabStop = false;
            // 
            // btnFindIN
            // 
            resources.ApplyResources(this.btnFindIN, "btnFindIN");
            this.btnFindIN.Name = "btnFindIN";
            this.btnFindIN.UseVisualStyleBackColor = true;
            this.btnFindIN.Click += new System.EventHandler(this.btnFindIN_Click);
            // 
            // txtFullNameIN
            // 
            resources.ApplyResources(this.txtFullNameIN, "txtFullNameIN");
            this.txtFullNameIN.Name = "txtFullNameIN";
            // 
            // stsStrip
            // 
            this.stsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StsLabel});
            resources.ApplyResources(this.stsStrip, "stsStrip");
            this.stsStrip.Name = "stsStrip";
            // 
            // StsLabel
            // 
            this.StsLabel.Name = "StsLabel";
            resources.ApplyResources(this.StsLabel, "StsLabel");
            // 
            // gbBox2
            // 
            resources.ApplyResources(this.gbBox2, "gbBox2");
            this.gbBox2.Controls.Add(this.btnFindOUT);
            this.gbBox2.Controls.Add(this.txtPathOut);
            this.gbBox2.Name = "gbBox2";
            this.gbBox2.TabStop = false;
            // 
            // btnFindOUT
            // 
            resources.ApplyResources(this.btnFindOUT, "btnFindOUT");
            this.btnFindOUT.Name = "btnFindOUT";
            this.btnFindOUT.UseVisualStyleBackColor = true;
            this.btnFindOUT.Click += new System.EventHandler(this.btnFindOUT_Click);
            // 
            // txtPathOut
            // 
            resources.ApplyResources(this.txtPathOut, "txtPathOut");
            this.txtPathOut.Name = "txtPathOut";
            // 
            // toolStripRequestCode
            // 
            this.toolStripRequestCode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelRequestState,
            this.cmdRequestCode1,
            this.toolStripSeparator2});
            resources.ApplyResources(this.toolStripRequestCode, "toolStripRequestCode");
            this.toolStripRequestCode.Name = "toolStripRequestCode";
            this.toolStripRequestCode.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripRequestCode_ItemClicked);
            // 
            // labelRequestState
            // 
            this.labelRequestState.Name = "labelRequestState";
            resources.ApplyResources(this.labelRequestState, "labelRequestState");
            // 
            // cmdRequestCode1
            // 
            this.cmdRequestCode1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdRequestCode,
            this.toolStripSeparator5,
            this.cmdRequestCodeConAss,
            this.toolStripSeparator1,
            this.cmdProxyWS});
            this.cmdRequestCode1.Image = Properties.Resources.earth2;
            resources.ApplyResources(this.cmdRequestCode1, "cmdRequestCode1");
            this.cmdRequestCode1.Name = "cmdRequestCode1";
            this.cmdRequestCode1.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmdRequestCode1_DropDownItemClicked);
            // 
            // cmdRequestCode
            // 
            this.cmdRequestCode.Image = Properties.Resources.document_new;
            resources.ApplyResources(this.cmdRequestCode, "cmdRequestCode");
            this.cmdRequestCode.Name = "cmdRequestCode";
            this.cmdRequestCode.Click += new System.EventHandler(this.cmdRequestCode_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // cmdRequestCodeConAss
            // 
            this.cmdRequestCodeConAss.Image = Properties.Resources.mail_server;
            resources.ApplyResources(this.cmdRequestCodeConAss, "cmdRequestCodeConAss");
            this.cmdRequestCodeConAss.Name = "cmdRequestCodeConAss";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // cmdProxyWS
            // 
            this.cmdProxyWS.Image = Properties.Resources.shield1;
            resources.ApplyResources(this.cmdProxyWS, "cmdProxyWS");
            this.cmdProxyWS.Name = "cmdProxyWS";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // groupBoxConAss
            // 
            resources.ApplyResources(this.groupBoxConAss, "groupBoxConAss");
            this.groupBoxConAss.Controls.Add(this.textBoxConAss1);
            this.groupBoxConAss.Controls.Add(this.label10);
            this.groupBoxConAss.Controls.Add(this.textBoxConAss2);
            this.groupBoxConAss.Controls.Add(this.label11);
            this.groupBoxConAss.Name = "groupBoxConAss";
            this.groupBoxConAss.TabStop = false;
            // 
            // textBoxConAss1
            // 
            this.textBoxConAss1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxConAss1, "textBoxConAss1");
            this.textBoxConAss1.Name = "textBoxConAss1";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // textBoxConAss2
            // 
            this.textBoxConAss2.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxConAss2, "textBoxConAss2");
            this.textBoxConAss2.Name = "textBoxConAss2";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxConAss);
            this.Controls.Add(this.gbBox1);
            this.Controls.Add(this.gbBox2);
            this.Controls.Add(this.toolStripRequestCode);
            this.Controls.Add(this.stsStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FrmMain";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.gbBox1.ResumeLayout(false);
            this.gbBox1.PerformLayout();
            this.stsStrip.ResumeLayout(false);
            this.stsStrip.PerformLayout();
            this.gbBox2.ResumeLayout(false);
            this.gbBox2.PerformLayout();
            this.toolStripRequestCode.ResumeLayout(false);
            this.toolStripRequestCode.PerformLayout();
            this.groupBoxConAss.ResumeLayout(false);
            this.groupBoxConAss.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox gbBox1;
        private System.Windows.Forms.TextBox txtFullNameIN;
        private System.Windows.Forms.Button btnFindIN;
        private System.Windows.Forms.StatusStrip stsStrip;
        private System.Windows.Forms.ToolStripStatusLabel StsLabel;
        private System.Windows.Forms.GroupBox gbBox2;
        private System.Windows.Forms.Button btnFindOUT;
        private System.Windows.Forms.TextBox txtPathOut;
        private System.Windows.Forms.ToolStrip toolStripRequestCode;
        private System.Windows.Forms.ToolStripLabel labelRequestState;
        private System.Windows.Forms.ToolStripSplitButton cmdRequestCode1;
        private System.Windows.Forms.ToolStripMenuItem cmdRequestCode;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem cmdProxyWS;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// Started only in silent mode by InitializationInformation; its first Tick performs the
        /// whole run.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem cmdRequestCodeConAss;
        private System.Windows.Forms.GroupBox groupBoxConAss;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBoxConAss2;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBoxConAss1;
    }
}
