using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using SOLROTIA.Common;
using SOLROTIA.Plugin;

using TelnoTia.Model;
using TelnoTia.View;

namespace TelnoTia
{
    /// <summary>
    /// Main window of the console: it owns the presenter, hosts and registers the views, offers in
    /// its menus the presenter's actions that no view starts, and shows the presenter's messages in
    /// the status line.
    /// </summary>
    public partial class FormConsole : Form
    {
        private TelnoTia.Presenter.Console console;
        private Constants constants = new Constants();
        private KeySearchModule moduleSelected;

        public FormConsole()
        {
            // The views must exist before the presenter registers them below.
            InitializeComponent();

            this.console = new TelnoTia.Presenter.Console();
            // The presenter raises these without a null check, so they are subscribed before any call.
            this.console.SOLROTIAMessageChanged += new SOLROTIAMessageChangedHandler(console_SOLROTIAMessageChanged);
            this.console.SOLROTIAMessageChangedFP += new SOLROTIAMessageChangedHandler(console_SOLROTIAMessageChangedFP);
            this.console.SOLROTIAToolStripItemClicked += new SOLROTIA_ToolStripItemClicked_Handler(console_SOLROTIAToolStripItemClicked);

            // OnlySLB is read when Domain is assigned, so it is set before any registration.
            this.ucDomainSLB.SOLROTIA_OnlySLB = true;
            // ucCustomerPrimary must be registered before ucSLB.
            foreach (UserControl view in new UserControl[] { this.ucInfo, this.ucSettings, this.ucCustomerPrimary, this.ucSLB, this.ucConnOpen, this.ucConnRequests,
                this.ucSockets, this.ucDomain, this.ucAnagrafica, this.ucModules, this.ucCounters, this.ucDomainSLB })
                this.console.RegisterView(view);
            // Selecting a node in ucDomain updates the three licence views, while ucDomainSLB
            // feeds ucSLB.
            this.console.LinkViewToDomain(this.ucDomain, this.ucAnagrafica);
            this.console.LinkViewToDomain(this.ucDomain, this.ucModules);
            this.console.LinkViewToDomain(this.ucDomain, this.ucCounters);
            this.console.LinkViewToDomain(this.ucDomainSLB, this.ucSLB);
            // Keeps the last selected module. It stays null until a selection is made, which
            // menuRegistration reports.
            this.ucModules.SOLROTIA_SelectionChanged += delegate(object sender, SOLROTIA_DataGridViewModules_SelectionChangedArgs e) { this.moduleSelected = e.SOLROTIAKeySearchModule; };

            // Connects after the window first appears, so the wait cursor and the status line show
            // on a visible form.
            this.Shown += delegate { this.Connect(); };
            this.FormClosing += new FormClosingEventHandler(FormConsole_FormClosing);
        }

        private void console_SOLROTIAMessageChanged(object sender, SOLROTIAMessageChangedEventArgs e)
        {
            this.statusMessage.Text = e.Message;
        }

        private void console_SOLROTIAMessageChangedFP(object sender, SOLROTIAMessageChangedEventArgs e)
        {
            this.statusFP.Text = e.Message;
        }

        private void ShowState()
        {
            // The lock is checked only once the service is connected.
            if (!this.console.IsServiceConnected)
                this.statusConnection.Text = "Non connesso";
            else if (this.console.IsServiceLocked)
                this.statusConnection.Text = "Connesso, bloccato da un'altra console";
            else
                this.statusConnection.Text = "Connesso a " + this.console.LoadPropertyServiceIP();
        }

        private void ShowResponse(string caption, ResponseMessage response)
        {
            // A null response shows nothing.
            if (response == null)
                return;
            // Messages are joined one per line. When they are empty or blank, the box shows
            // "Esito: " followed by the status, and a negative status gets the error icon.
            string text = String.Join(Environment.NewLine, response.message.ToArray()).Trim();
            MessageBox.Show(this, text.Length > 0 ? text : "Esito: " + response.Status, caption, MessageBoxButtons.OK,
                response.Status < 0 ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }

        private void Connect()
        {
            string msgErr = String.Empty;
            Cursor.Current = Cursors.WaitCursor;
            this.console.ConnectToService(ref msgErr);
            // The version check runs only after a successful connection, and msgErr is shown only
            // when the connection failed.
            if (this.console.IsServiceConnected)
                this.CheckVersion();
            else if (!String.IsNullOrEmpty(msgErr))
                this.statusMessage.Text = msgErr;
            this.ShowState();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Services older than 2.7.0 have no auto-update flag and no start timeout: ucSettings
        /// disables them.
        /// </summary>
        private string[] CheckVersion()
        {
            string[] version = this.console.CheckProtectionServiceVersion();
            Version serviceVersion;
            // A version that cannot be parsed counts as older. "2.6.9" gives true and "2.7.0"
            // false. "2" also gives true, since Version.TryParse needs at least major and minor.
            this.ucSettings.IsMinor270 = !Version.TryParse(version[0], out serviceVersion) || serviceVersion < new Version(2, 7, 0);
            // The answer is version;ShareName;SharePath;SharePathFull: the console update starts from the service's share.
            if (version.Length > 3 && !String.IsNullOrEmpty(version[3]))
                this.console.SaveDAShare(version[1], version[2], version[3]);
            return version;
        }

        /// <summary>
        /// Commands that the presenter hands on to the main window.
        /// </summary>
        private void console_SOLROTIAToolStripItemClicked(object sender, SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            switch (e.SOLROTIAToolStripItem.ClickedItem.Name)
            {
                case "cmdSaveSettings":
                    // e.Value carries a Settings here and a TimeSpan for cmdSetKeepAlive. Any
                    // other type throws InvalidCastException.
                    this.SaveSettings((Settings)e.Value);
                    break;
                case "cmdSetKeepAlive":
                    // The current TotalSeconds is the default text. Cancel returns null and a
                    // non-integer text fails TryParse, and in both cases nothing is sent.
                    string seconds = Prompt("Tempo massimo di inattivita' delle connessioni (secondi)", ((TimeSpan)e.Value).TotalSeconds.ToString());
                    int keepAlive;
                    if (Int32.TryParse(seconds, out keepAlive))
                        this.ShowResponse("Keep alive", this.console.SetKeepAlive(TimeSpan.FromSeconds(keepAlive)));
                    break;
                case "cmdViewLogConsole":
                    this.console.LoadFormLogs(true);
                    break;
                case "cmdViewLogService":
                    this.console.LoadFormLogs(false);
                    break;
                case "cmdDeleteCache":
                    this.console.LoadFormCache();
                    break;
                case "cmdExportCache":
                    // A null Value means no cache file was exported.
                    MessageBox.Show(this, e.Value == null ? "Nessun file della cache da esportare." : "Cache esportata in " + e.Value, "Esportazione della cache");
                    break;
                case "cmdRunSetup":
                    this.UpdateService();
                    break;
                case "cmdAutoSetupProxy":
                case "cmdAutoRequest":
                case "cmdAutoRequestConAss":
                case "cmdProtectionServerRequest":
                    this.ProxyDialog(e);
                    break;
            }
        }

        private void SaveSettings(Settings settings)
        {
            Cursor.Current = Cursors.WaitCursor;
            List<string> errors = new List<string>();
            List<ResponseMessage> responses = new List<ResponseMessage>();
            responses.Add(this.console.SetKeepAlive(TimeSpan.FromSeconds(settings.TimeoutConnSeconds)));
            // Services older than 2.7.0 skip the start timeout and the auto-update flag. An
            // auto-update failure is reported by ucSettings and is not listed with the other
            // errors.
            if (!this.ucSettings.IsMinor270)
            {
                responses.Add(this.console.SetTimeoutStartService(TimeSpan.FromSeconds(settings.TimeoutStartServiceSeconds)));
                if (this.console.SetAutoUpdate(settings.AutoUpdate).Status < 0)
                    this.ucSettings.MessageSetAutoUpdateError();
            }
            responses.Add(this.console.SetModelServiceLocal(settings.ProxySetupLocal));
            responses.Add(this.console.SetProxy(settings.ProxySetupService));
            // Null responses are skipped, and the messages of every failed call are gathered into
            // one box.
            foreach (ResponseMessage response in responses)
                if (response != null && response.Status < 0)
                    errors.AddRange(response.message);
            Cursor.Current = Cursors.Default;
            MessageBox.Show(this, errors.Count == 0 ? "Impostazioni salvate." : String.Join(Environment.NewLine, errors.ToArray()), "Impostazioni",
                MessageBoxButtons.OK, errors.Count == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows the console's and the service's proxy, saves them when confirmed and, for a failed
        /// activation (e.Value holds its answer), repeats the request through the proxy just set.
        /// </summary>
        private void ProxyDialog(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            ProxySetup[] proxies = this.console.getProxies();
            proxies[0] = proxies[0] ?? new ProxySetup() { ProxyPassword = String.Empty };   // no local proxy file yet: no proxy (the password is encrypted when saved)
            ResponseMessage failed = e.Value as ResponseMessage;
            using (Form form = new Form())
            {
                form.Text = "Impostazioni proxy";
                form.StartPosition = FormStartPosition.CenterParent;
                form.Size = new System.Drawing.Size(640, 360);
                TableLayoutPanel table = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3 };
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                Label label = new Label() { AutoSize = true, Text = failed == null ? "Proxy della console e del servizio" : String.Join(Environment.NewLine, failed.message.ToArray()) };
                table.Controls.Add(label, 0, 0);
                table.SetColumnSpan(label, 2);
                // The PropertyGrids edit the proxy objects in place, so on OK those same objects
                // are saved. Cancel returns before any save.
                table.Controls.Add(new PropertyGrid() { Dock = DockStyle.Fill, SelectedObject = proxies[0], HelpVisible = false, ToolbarVisible = false }, 0, 1);
                table.Controls.Add(new PropertyGrid() { Dock = DockStyle.Fill, SelectedObject = proxies[1], HelpVisible = false, ToolbarVisible = false }, 1, 1);
                Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK };
                Button cancel = new Button() { Text = "Annulla", DialogResult = DialogResult.Cancel };
                table.Controls.Add(ok, 0, 2);
                table.Controls.Add(cancel, 1, 2);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.Add(table);
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            Cursor.Current = Cursors.WaitCursor;
            this.console.SetModelServiceLocal(proxies[0]);
            this.console.SetProxy(proxies[1]);
            // cmdAutoSetupProxy only saves the proxies, while the other three commands repeat
            // their request through them.
            switch (e.SOLROTIAToolStripItem.ClickedItem.Name)
            {
                case "cmdAutoRequest":
                    this.console.richiestaWithProxyManual(this.ucCustomerPrimary, false, true);
                    break;
                case "cmdAutoRequestConAss":
                    this.console.richiestaWithProxyManual(this.ucCustomerPrimary, true, true);
                    break;
                case "cmdProtectionServerRequest":
                    this.console.richiestaOldWithProxyManual(this.ucCustomerPrimary);
                    break;
            }
            Cursor.Current = Cursors.Default;
        }

        private static string Prompt(string text, string value)
        {
            using (Form form = new Form())
            {
                form.Text = text;
                form.StartPosition = FormStartPosition.CenterParent;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.Size = new System.Drawing.Size(520, 110);
                TextBox textBox = new TextBox() { Text = value, Dock = DockStyle.Top };
                Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(textBox);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Enter accepts through AcceptButton. Closing the window any other way returns
                // null.
                return form.ShowDialog() == DialogResult.OK ? textBox.Text : null;
            }
        }

        /// <summary>
        /// Server search: the EXTFIND probe goes to each subnet broadcast and to the multicast
        /// group; the chosen server is saved as SERVICEIP and connected.
        /// </summary>
        private void SearchServers()
        {
            using (Form form = new Form())
            {
                form.Text = "Ricerca dei servizi";
                form.StartPosition = FormStartPosition.CenterParent;
                form.Size = new System.Drawing.Size(700, 420);
                ucBroadcast broadcast = new ucBroadcast() { Dock = DockStyle.Fill };
                form.Controls.Add(broadcast);
                broadcast.ServiceNameShort = this.constants.ServiceNameShort;
                broadcast.SOLROTIADefaultBroadcastPort = this.constants.ServicePortUDPDefault;
                string serviceIP = this.console.LoadPropertyServiceIP();
                if (!String.IsNullOrEmpty(serviceIP))
                    broadcast.CurrentServer = serviceIP.Split(':')[0];
                broadcast.SOLROTIAToolStripItemClicked += delegate
                {
                    // Saves the clicked server and closes the dialog with OK, which leads to
                    // Connect below.
                    this.console.ConnectToServiceSave(broadcast.Address, broadcast.Port);
                    form.DialogResult = DialogResult.OK;
                };

                Cursor.Current = Cursors.WaitCursor;
                // Each subnet is probed for one second, then the multicast group for one more, all
                // on the UI thread before the dialog appears. Two subnets keep the window busy for
                // about three seconds.
                foreach (IPAddress address in broadcast.GetSubnetMasks())
                {
                    broadcast.StartUnicast(address);
                    Thread.Sleep(1000);
                    broadcast.Stop();
                }
                broadcast.StartMulticast();
                Thread.Sleep(1000);
                broadcast.Stop();
                Cursor.Current = Cursors.Default;

                // The fallbacks run only when no server is current after the probes: first the DUS
                // address, then the local machine, then a single machine.
                if (broadcast.CurrentServer == null)
                {
                    string dus = this.console.LoadPropertyServiceIPDUS();
                    SOLROTIAServer found = String.IsNullOrEmpty(dus) ? null : broadcast.SearchByDUSAddress(dus.Split(':')[0]);
                    if (found == null)
                        found = broadcast.SearchLocalMachine() ?? broadcast.SearchOneMachine();
                    if (found != null)
                        broadcast.CurrentServer = found.Address;
                }
                // The list is drawn once the dialog is visible, because the probes ran before it
                // opened.
                form.Shown += delegate { broadcast.Display(); };
                if (form.ShowDialog(this) == DialogResult.OK)
                    this.Connect();
            }
        }

        /// <summary>
        /// Hands the service a folder holding the setup (SOLROTIA.EXE / iSOLROTIA.EXE) to run.
        /// </summary>
        private void UpdateService()
        {
            using (FolderBrowserDialog folder = new FolderBrowserDialog() { Description = "Cartella del setup del servizio" })
            {
                if (folder.ShowDialog(this) != DialogResult.OK)
                    return;
                Cursor.Current = Cursors.WaitCursor;
                ResponseMessage response = this.UpdateService(folder.SelectedPath);
                Cursor.Current = Cursors.Default;
                this.ShowResponse("Aggiornamento del servizio", response);
                this.ShowState();
            }
        }

        /// <summary>
        /// The service answers a bare PASS/STOP and writes the outcome into the folder
        /// (SOLROTIA.EXE.response: ResultCode=, ErrorMessage=), shown here with the answer.
        /// </summary>
        public ResponseMessage UpdateService(string folder)
        {
            string msgErr = String.Empty;
            ResponseMessage response = this.console.ConnectToServiceForSoftwareUpdate(folder, ref msgErr);
            if (!String.IsNullOrEmpty(msgErr))
                response.message.Add(msgErr);
            string responseFile = Path.Combine(folder, "SOLROTIA.EXE.response");
            // The response file is read only when neither the service nor msgErr has produced a
            // message.
            if (response.message.Count == 0 && File.Exists(responseFile))
            {
                // This first line reflects Status before the file is read. Any line starting
                // "ResultCode=" other than exactly "ResultCode=0", or any non-empty ErrorMessage,
                // then forces Status to -1. For example, "ResultCode=0" with "ErrorMessage="
                // leaves just "PASS" and Status unchanged.
                response.message.Add(response.Status < 0 ? "STOP" : "PASS");
                foreach (string line in File.ReadAllLines(responseFile))
                    if (line.StartsWith("ErrorMessage=") && line.Length > "ErrorMessage=".Length)
                        response.message.Add(line.Substring("ErrorMessage=".Length));
                    else if (line.StartsWith("ResultCode=") && line != "ResultCode=0")
                        response.Status = -1;
                if (response.message.Count > 1)
                    response.Status = -1;
            }
            return response;
        }

        /// <summary>
        /// The console's own update from the share saved in DAShare.config.
        /// </summary>
        private void UpdateConsole()
        {
            string[] share = this.console.LoadDAShare();
            string sharePathFull = Prompt("Cartella condivisa degli aggiornamenti", share.Length > 2 ? share[2] : null);
            if (String.IsNullOrEmpty(sharePathFull))
                return;
            this.console.SaveDAShare(Path.GetFileName(sharePathFull.TrimEnd('\\', '/')), sharePathFull, sharePathFull);

            ProxySetup proxySetup = new ProxySetup();
            this.console.GetModelServiceLocal(ref proxySetup);
            proxySetup = proxySetup ?? new ProxySetup();   // no local proxy file: no proxy
            Proxy proxy = new Proxy();
            proxy.ProxySet = proxySetup.ProxySet;
            proxy.ProxyAddress = proxySetup.ProxyAddress;
            proxy.ProxyPort = proxySetup.ProxyPort;
            proxy.ProxyDomain = proxySetup.ProxyDomain;
            proxy.ProxyUser = proxySetup.ProxyUser;
            proxy.ProxyPassword = proxySetup.ProxyPassword;

            Cursor.Current = Cursors.WaitCursor;
            // The Updater gets the share as just saved, read back through LoadDAShare.
            using (Updater updater = new Updater(new Utils("Console"), proxy, null, sharePathFull, this.console.LoadDAShare()))
                this.ShowResponse("Aggiornamento della console", updater.Start("clientOffline.wyc"));
            Cursor.Current = Cursors.Default;
        }

        private void menu_Click(object sender, EventArgs e)
        {
            string msg = null;
            ResponseMessage response;
            if (sender == this.menuConnect)
                this.Connect();
            else if (sender == this.menuDisconnect)
            {
                this.console.DisconnectFromService();
                this.ShowState();
            }
            else if (sender == this.menuSearch)
                this.SearchServers();
            else if (sender == this.menuRefresh)
            {
                if (this.menuRefresh.Checked)
                    this.console.StartSetAllDataService(5000);
                else
                    this.console.StopSetAllDataService();
            }
            else if (sender == this.menuDeleteCache)
            {
                this.console.LoadFormCacheFromMain();
                this.ShowState();
            }
            else if (sender == this.menuFirewall)
                MessageBox.Show(this, this.console.OpenFirewall(ref msg) ? "Regola del firewall aggiunta." : msg, "Firewall");
            else if (sender == this.menuUpdateService)
                this.UpdateService();
            else if (sender == this.menuUpdateConsole)
                this.UpdateConsole();
            else if (sender == this.menuExit)
                this.Close();
            else if (sender == this.menuProtectionServer)
            {
                response = this.console.CheckProtectionServer();
                // The customer code and HWid are added only for a non-negative status.
                if (response.Status >= 0)
                    response.message.Add(String.Format("Cliente: {0}  HWid: {1}", this.console.ProtectionServerCustomerCode, this.console.ProtectionServerHWid));
                this.ShowResponse("Server della protezione", response);
            }
            else if (sender == this.menuVersion)
                MessageBox.Show(this, String.Join(Environment.NewLine, this.CheckVersion()), "Versione del servizio");
            else if (sender == this.menuRegistration)
            {
                if (this.moduleSelected == null)
                    MessageBox.Show(this, "Selezionare prima un modulo della licenza.", "Dati di registrazione");
                else
                    MessageBox.Show(this, this.console.GetRegistrationData(this.moduleSelected.progModule, this.moduleSelected.customerProductLicenseGUID) ?? "Nessun dato di registrazione.", "Dati di registrazione");
            }
            else if (sender == this.menuSynch)
            {
                Cursor.Current = Cursors.WaitCursor;
                response = this.console.RequestActivationSynch();
                // Reloads the console model after the synch, before the answer is shown.
                this.console.GetModelConsole();
                Cursor.Current = Cursors.Default;
                this.ShowResponse("Sincronizzazione", response);
            }
            else if (sender == this.menuEndDate)
            {
                this.console.ViewEndDate();
                this.console.CheckEndDate(null);
            }
        }

        private void FormConsole_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the periodic refresh first, while the presenter is not yet closed or disposed.
            this.console.StopSetAllDataService();
            this.console.Closing();
            this.console.Dispose();
        }
    }
}
