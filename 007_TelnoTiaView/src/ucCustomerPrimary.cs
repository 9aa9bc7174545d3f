using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

using SOLROTIA.Common;
using TelnoTia.Model;
using Melreno.Mail;
using Melreno.PL.Mail;

namespace TelnoTia.View
{
    /// <summary>
    /// User Control del cliente principale: mostra il cliente corrente e lancia le richieste di
    /// attivazione, sincronizzazione, importazione ed esportazione dei certificati.
    /// </summary>
    public class ucCustomerPrimary : UserControl
    {
        private const string CertExt = ".PSCert";
        private CustomerPrimary customerPrimaryCurrent;
        private bool isProtectionServerEnabled;

        private ToolStrip toolStripMain;
        private ToolStripButton cmdAutoRequest;
        private ToolStripButton cmdAutoRequestConAss;
        private ToolStripButton cmdAutoSynch;
        private ToolStripButton cmdCertOnlineRequest;
        private ToolStripButton cmdProtectionServerRequest;
        private ToolStripButton cmdCertManualExport;
        private ToolStripButton cmdCertManualImport;
        private ToolStripButton cmdCerteMailSend;
        private ToolStripButton cmdCerteMailImport;
        private ToolStripButton cmdAutoSetupProxy;
        private GroupBox groupBoxCustomer;
        private TextBox textBoxCustomer;
        private GroupBox groupBoxRequest;
        private Label labelMessage;
        private TextBox textBoxMessage;
        private Label labelConAss;
        private TextBox textBoxConAss1;
        private TextBox textBoxConAss2;

        public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIA_ToolStripItemClicked;
        protected virtual void OnSOLROTIA_ToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            SOLROTIA_ToolStripItemClicked(this, e);
        }

        public ucCustomerPrimary()
        {
            InitializeComponent();
            RefreshDisplay();
        }

        [Browsable(false)]
        public CustomerPrimary CustomerPrimaryCurrent
        {
            get { return customerPrimaryCurrent; }
            set
            {
                customerPrimaryCurrent = value;
                RefreshDisplay();
            }
        }

        /// <summary>
        /// The protection-server request is offered only when a protection server answered.
        /// </summary>
        [Browsable(false)]
        public bool IsProtectionServerEnabled
        {
            get { return isProtectionServerEnabled; }
            set
            {
                isProtectionServerEnabled = value;
                cmdProtectionServerRequest.Enabled = isProtectionServerEnabled;
            }
        }

        /// <summary>
        /// Shows the current customer, or "Non attivato" while the service holds no customer.
        /// </summary>
        public void RefreshDisplay()
        {
            StringBuilder sb = new StringBuilder();
            CustomerPrimary c = customerPrimaryCurrent;
            if (c == null || c.CustomerCode == 0)
                sb.AppendLine("Non attivato");
            else
            {
                sb.AppendFormat("{0} ({1}){2}", c.CompanyName, c.CustomerCode, Environment.NewLine);
                sb.AppendFormat("{0}, {1}{2}", c.Address, c.NumAddress, Environment.NewLine);
                sb.AppendFormat("{0} {1} ({2}) {3}{4}", c.CAP, c.City, c.Province, c.Country, Environment.NewLine);
                sb.AppendFormat("P.IVA: {0}  Codice Fiscale: {1}{2}", c.PartitaIVA, c.FiscalCode, Environment.NewLine);
                sb.AppendFormat("Tel.: {0}  Fax: {1}  eMail: {2}{3}", c.Telephon, c.Fax, c.EMail, Environment.NewLine);
                sb.AppendFormat("Numero prodotto: {0}  Ultima sincronizzazione: {1}{2}", c.ProductNumber, c.LastSyncDate, Environment.NewLine);
            }
            textBoxCustomer.Text = sb.ToString();
        }

        /// <summary>
        /// The text sent with a request. With isConAss the two parts of the contrassegno follow,
        /// trimmed and joined, after a ';'.
        /// </summary>
        public string GetMessageRequest(bool isConAss)
        {
            if (isConAss)
                return textBoxMessage.Text + ";" + GetMessageRequestConAss1().Trim() + GetMessageRequestConAss2().Trim();
            return textBoxMessage.Text;
        }
        public string GetMessageRequestConAss1()
        {
            return textBoxConAss1.Text;
        }
        public string GetMessageRequestConAss2()
        {
            return textBoxConAss2.Text;
        }

        /// <summary>
        /// Mails the request certificate, with the request text and the contrassegno in the body.
        /// </summary>
        public ResponseMessage SendMail(string emailAddress, string attachFileFullName, bool isConAss, string conAss1, string conAss2)
        {
            StringBuilder body = new StringBuilder();
            if (customerPrimaryCurrent != null)
                body.AppendFormat("Cliente: {0} ({1}){2}", customerPrimaryCurrent.CompanyName, customerPrimaryCurrent.CustomerCode, Environment.NewLine);
            body.AppendLine(textBoxMessage.Text);
            if (isConAss)
                body.AppendFormat("Contrassegno: {0}{1}{2}", conAss1, conAss2, Environment.NewLine);
            return new MailSender().Send(emailAddress, "Richiesta di attivazione", body.ToString(), attachFileFullName);
        }

        public void MessageAdv()
        {
            MessageBox.Show(this, TelnoTia.View.Properties.Resources.String20, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public void MessageConnOpen(string caption)
        {
            MessageBox.Show(this, "Ci sono richieste aperte sul servizio: chiudere prima i programmi collegati.", caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public DialogResult MessageConfirm(string caption)
        {
            return MessageBox.Show(this, "Confermi l'operazione?", caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }
        public DialogResult Check(string message)
        {
            return MessageBox.Show(this, message + Environment.NewLine + "Procedere comunque con l'attivazione?", "Richiesta di attivazione", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }
        public void MessageInfo(string caption, string text)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public void MessageError(string caption, string text)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public void MessageResponseMessage(ResponseMessage responseMessage)
        {
            MessageResponseMessage(responseMessage, responseMessage.Status >= 0 ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }
        public void MessageResponseMessage(ResponseMessage responseMessage, MessageBoxIcon icon)
        {
            StringBuilder text = new StringBuilder();
            foreach (string message in responseMessage.message)
                text.AppendLine(message);
            MessageBox.Show(this, text.ToString(), "", MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Every command is raised to the presenter; import and export first ask for the file or
        /// folder, and nothing is raised when the user cancels.
        /// </summary>
        private void toolStripMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            object value = null;
            switch (e.ClickedItem.Name)
            {
                case "cmdCertManualImport":
                    using (OpenFileDialog ofd = new OpenFileDialog())
                    {
                        ofd.Filter = string.Format("certificati (*{0})|*{0}", CertExt);
                        if (ofd.ShowDialog() != DialogResult.OK)
                            return;
                        value = File.ReadAllBytes(ofd.FileName);
                    }
                    break;
                case "cmdCerteMailImport":
                    using (OpenFileDialog ofd = new OpenFileDialog())
                    {
                        ofd.Filter = "messaggi di posta (*.eml)|*.eml";
                        if (ofd.ShowDialog() != DialogResult.OK)
                            return;
                        value = new MailReader().GetAttachment(File.ReadAllText(ofd.FileName), CertExt);
                        if (value == null)
                        {
                            MessageError(e.ClickedItem.ToolTipText, "Il messaggio non contiene un certificato " + CertExt + ".");
                            return;
                        }
                    }
                    break;
                case "cmdCertManualExport":
                    using (FolderBrowserDialog fbd = new FolderBrowserDialog())
                    {
                        fbd.Description = e.ClickedItem.ToolTipText;
                        fbd.ShowNewFolderButton = true;
                        if (fbd.ShowDialog() != DialogResult.OK || !Directory.Exists(fbd.SelectedPath))
                            return;
                        value = fbd.SelectedPath;
                    }
                    break;
            }
            OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, value));
        }

        private ToolStripButton NewButton(string name, string text, System.Drawing.Image image)
        {
            ToolStripButton button = new ToolStripButton();
            button.Name = name;
            button.Text = text;
            button.ToolTipText = text;
            button.Image = image;
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            return button;
        }

        private Label NewLabel(string text, int x, int y)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(x, y);
            return label;
        }

        private void InitializeComponent()
        {
            this.cmdAutoRequest = NewButton("cmdAutoRequest", "Richiesta di attivazione automatica", Properties.Resources.server_earth);
            this.cmdAutoRequestConAss = NewButton("cmdAutoRequestConAss", "Richiesta di attivazione con contrassegno", Properties.Resources.certificate);
            this.cmdAutoSynch = NewButton("cmdAutoSynch", "Sincronizzazione della licenza", Properties.Resources.refresh);
            this.cmdCertOnlineRequest = NewButton("cmdCertOnlineRequest", "Richiesta dei dati al server della protezione", Properties.Resources.satellite_dish);
            this.cmdProtectionServerRequest = NewButton("cmdProtectionServerRequest", "Attivazione dal server della protezione", Properties.Resources.shield1);
            this.cmdCertManualExport = NewButton("cmdCertManualExport", "Esportazione del certificato di richiesta", Properties.Resources.export1);
            this.cmdCertManualImport = NewButton("cmdCertManualImport", "Importazione del certificato", Properties.Resources.import1);
            this.cmdCerteMailSend = NewButton("cmdCerteMailSend", "Invio della richiesta per eMail", Properties.Resources.mail);
            this.cmdCerteMailImport = NewButton("cmdCerteMailImport", "Importazione del certificato da eMail", Properties.Resources.mail_server);
            this.cmdAutoSetupProxy = NewButton("cmdAutoSetupProxy", "Impostazione del proxy", Properties.Resources.server_client);
            this.cmdProtectionServerRequest.Enabled = false;

            this.toolStripMain = new ToolStrip();
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripMain.Items.AddRange(new ToolStripItem[] {
                this.cmdAutoRequest, this.cmdAutoRequestConAss, this.cmdAutoSynch, this.cmdCertOnlineRequest,
                this.cmdProtectionServerRequest, new ToolStripSeparator(), this.cmdCertManualExport, this.cmdCertManualImport,
                new ToolStripSeparator(), this.cmdCerteMailSend, this.cmdCerteMailImport, new ToolStripSeparator(), this.cmdAutoSetupProxy});
            this.toolStripMain.ItemClicked += new ToolStripItemClickedEventHandler(this.toolStripMain_ItemClicked);

            this.textBoxCustomer = new TextBox();
            this.textBoxCustomer.Name = "textBoxCustomer";
            this.textBoxCustomer.Multiline = true;
            this.textBoxCustomer.ReadOnly = true;
            this.textBoxCustomer.Dock = DockStyle.Fill;
            this.groupBoxCustomer = new GroupBox();
            this.groupBoxCustomer.Name = "groupBoxCustomer";
            this.groupBoxCustomer.Text = "Cliente";
            this.groupBoxCustomer.Dock = DockStyle.Fill;
            this.groupBoxCustomer.Controls.Add(this.textBoxCustomer);

            this.labelMessage = NewLabel("Note della richiesta", 10, 22);
            this.textBoxMessage = new TextBox();
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.Location = new System.Drawing.Point(150, 19);
            this.textBoxMessage.Size = new System.Drawing.Size(400, 20);
            this.labelConAss = NewLabel("Contrassegno", 10, 50);
            this.textBoxConAss1 = new TextBox();
            this.textBoxConAss1.Name = "textBoxConAss1";
            this.textBoxConAss1.Location = new System.Drawing.Point(150, 47);
            this.textBoxConAss1.Size = new System.Drawing.Size(120, 20);
            this.textBoxConAss2 = new TextBox();
            this.textBoxConAss2.Name = "textBoxConAss2";
            this.textBoxConAss2.Location = new System.Drawing.Point(280, 47);
            this.textBoxConAss2.Size = new System.Drawing.Size(120, 20);
            this.groupBoxRequest = new GroupBox();
            this.groupBoxRequest.Name = "groupBoxRequest";
            this.groupBoxRequest.Text = "Richiesta";
            this.groupBoxRequest.Dock = DockStyle.Bottom;
            this.groupBoxRequest.Height = 80;
            this.groupBoxRequest.Controls.AddRange(new Control[] { this.labelMessage, this.textBoxMessage, this.labelConAss, this.textBoxConAss1, this.textBoxConAss2 });

            this.Name = "ucCustomerPrimary";
            this.Size = new System.Drawing.Size(600, 300);
            this.Controls.Add(this.groupBoxCustomer);
            this.Controls.Add(this.groupBoxRequest);
            this.Controls.Add(this.toolStripMain);
        }
    }
}
