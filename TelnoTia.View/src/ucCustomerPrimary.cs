using System;
using System.Collections.Generic;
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
        private List<CustomersInfo> customers;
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
        private Label labelState;
        private NumericUpDown textBoxCustomerCode;
        private NumericUpDown textBoxProductNumber;
        private TextBox textBoxSecretCode;
        private ComboBox comboBoxCustomerType;
        private TextBox textBoxCompanyName, textBoxAddress, textBoxNumAddress, textBoxCity, textBoxCAP, textBoxProvince, textBoxCountry;
        private TextBox textBoxTelephon, textBoxEMail, textBoxFax, textBoxHeadQuarter, textBoxPartitaIVA, textBoxFiscalCode;
        private TextBox textBoxConAss1;
        private TextBox textBoxConAss2;

        public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIA_ToolStripItemClicked;
        protected virtual void OnSOLROTIA_ToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            // A presenter must subscribe before the first toolbar click, because the event is
            // raised without a null check.
            SOLROTIA_ToolStripItemClicked(this, e);
        }

        public ucCustomerPrimary()
        {
            InitializeComponent();
            // The controls exist by now. With no current customer this only sets the state label.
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
        /// The licensed customers of the model: the current customer is activated only when one of them.
        /// </summary>
        [Browsable(false)]
        public List<CustomersInfo> Customers
        {
            get { return customers; }
            set
            {
                customers = value;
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
        /// Shows the current customer in the request fields; while the model holds no licence of that
        /// customer the fields stay as typed, for the activation request.
        /// </summary>
        public void RefreshDisplay()
        {
            CustomerPrimary c = customerPrimaryCurrent;
            // A null customer, a null list or a customer code missing from the list all count as
            // not activated. The fields then keep whatever the user typed.
            if (c == null || customers == null || !customers.Exists(sk => sk.CustomerCode == c.CustomerCode))
            {
                labelState.Text = "Non attivato: inserire i dati del cliente e richiedere l'attivazione.";
                return;
            }
            labelState.Text = string.Format("Attivato. Ultima sincronizzazione: {0}", c.LastSyncDate);
            // NumericUpDown rejects values below its Minimum (default 0), so a negative code shows
            // as 0. For example, -5 shows as 0.
            textBoxCustomerCode.Value = Math.Max(0, c.CustomerCode);
            textBoxProductNumber.Value = Math.Max(0, c.ProductNumber);
            textBoxSecretCode.Text = c.SecretCode;
            comboBoxCustomerType.SelectedItem = c.CustomerType;
            textBoxCompanyName.Text = c.CompanyName;
            textBoxAddress.Text = c.Address;
            textBoxNumAddress.Text = c.NumAddress;
            textBoxCity.Text = c.City;
            textBoxCAP.Text = c.CAP;
            textBoxProvince.Text = c.Province;
            textBoxCountry.Text = c.Country;
            textBoxTelephon.Text = c.Telephon;
            textBoxEMail.Text = c.EMail;
            textBoxFax.Text = c.Fax;
            textBoxHeadQuarter.Text = c.HeadQuarter;
            textBoxPartitaIVA.Text = c.PartitaIVA;
            textBoxFiscalCode.Text = c.FiscalCode;
        }

        /// <summary>
        /// The request data as the service reads them after the command (010 RequestFromConsole
        /// getRequestCode / getRequestCodeConAss): field 1 customer code, 2 product number, 11 eMail,
        /// 13 head quarter, 14 secret code, 15 customer type, 18 and 19 the contrassegno (only with
        /// isConAss); the other fields carry the rest of the customer data.
        /// </summary>
        public string GetMessageRequest(bool isConAss)
        {
            // ToString("0") writes the decimal without fraction digits. SelectedItem needs a
            // selection, and the combo box starts at index 0 with no free text allowed.
            string[] fields = {
                textBoxCustomerCode.Value.ToString("0"), textBoxProductNumber.Value.ToString("0"), textBoxCompanyName.Text,
                textBoxAddress.Text, textBoxNumAddress.Text, textBoxCity.Text, textBoxCAP.Text, textBoxProvince.Text, textBoxCountry.Text,
                textBoxTelephon.Text, textBoxEMail.Text, textBoxFax.Text, textBoxHeadQuarter.Text, textBoxSecretCode.Text,
                comboBoxCustomerType.SelectedItem.ToString(), textBoxPartitaIVA.Text, textBoxFiscalCode.Text,
                isConAss ? GetMessageRequestConAss1() : string.Empty, isConAss ? GetMessageRequestConAss2() : string.Empty };
            // ';' separates the fields, so any ';' inside a field becomes ','. For example, "Via
            // Roma; 3" becomes "Via Roma, 3". A null field becomes empty.
            for (int i = 0; i < fields.Length; i++)
                fields[i] = (fields[i] ?? string.Empty).Replace(';', ',');
            // There are always 19 fields and 18 separators. Without isConAss the last two fields
            // are empty, so the text ends in ";;".
            return string.Join(";", fields);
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
            // The body is built from the form fields, not from CustomerPrimaryCurrent, so it
            // carries unsaved edits.
            body.AppendFormat("Cliente: {0} ({1}){2}", textBoxCompanyName.Text, textBoxCustomerCode.Value, Environment.NewLine);
            body.AppendFormat("Numero prodotto: {0}{1}", textBoxProductNumber.Value, Environment.NewLine);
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
            // No is the default button, so pressing Enter does not confirm.
            return MessageBox.Show(this, "Confermi l'operazione?", caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }
        public DialogResult Check(string message)
        {
            // No is the default button, so activation goes ahead only on an explicit Yes.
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
            // A status of 0 or above counts as success. A negative status gets the error icon.
            MessageResponseMessage(responseMessage, responseMessage.Status >= 0 ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }
        public void MessageResponseMessage(ResponseMessage responseMessage, MessageBoxIcon icon)
        {
            ViewTools.ShowResponse(this, responseMessage, "", icon);
        }

        /// <summary>
        /// Every command is raised to the presenter; import and export first ask for the file or
        /// folder, and nothing is raised when the user cancels.
        /// </summary>
        private void toolStripMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Commands without a dialog raise the event with a null value.
            object value = null;
            switch (e.ClickedItem.Name)
            {
                case "cmdCertManualImport":
                    using (OpenFileDialog ofd = new OpenFileDialog())
                    {
                        // With CertExt this gives "certificati (*.PSCert)|*.PSCert".
                        ofd.Filter = string.Format("certificati (*{0})|*{0}", CertExt);
                        if (ofd.ShowDialog() != DialogResult.OK)
                            return;
                        // The whole file is read into memory, so the presenter receives a byte[].
                        value = File.ReadAllBytes(ofd.FileName);
                    }
                    break;
                case "cmdCerteMailImport":
                    using (OpenFileDialog ofd = new OpenFileDialog())
                    {
                        ofd.Filter = "messaggi di posta (*.eml)|*.eml";
                        if (ofd.ShowDialog() != DialogResult.OK)
                            return;
                        // The attachment is chosen by the CertExt extension. A null result means
                        // the message has none, and the user is told instead of the event being
                        // raised.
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
                        // The chosen folder must still exist when the dialog closes, or nothing is
                        // raised.
                        if (fbd.ShowDialog() != DialogResult.OK || !Directory.Exists(fbd.SelectedPath))
                            return;
                        value = fbd.SelectedPath;
                    }
                    break;
            }
            OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, value));
        }

        private Label NewLabel(string text, int x, int y)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(x, y);
            return label;
        }

        /// <summary>
        /// labelWidth is the gap between the label and its box, and the default 110 matches
        /// NewNumber's fixed offset. The label sits 3 pixels lower to line up with the box text.
        /// </summary>
        private TextBox NewBox(string label, int x, int y, int width, int labelWidth = 110)
        {
            TextBox box = new TextBox();
            box.Location = new System.Drawing.Point(x + labelWidth, y);
            box.Size = new System.Drawing.Size(width, 20);
            this.groupBoxCustomer.Controls.Add(NewLabel(label, x, y + 3));
            this.groupBoxCustomer.Controls.Add(box);
            return box;
        }

        private NumericUpDown NewNumber(string label, int x, int y)
        {
            NumericUpDown number = new NumericUpDown();
            // Minimum stays at the default 0, so codes from 0 to int.MaxValue fit.
            number.Maximum = int.MaxValue;
            number.Location = new System.Drawing.Point(x + 110, y);
            number.Size = new System.Drawing.Size(150, 20);
            this.groupBoxCustomer.Controls.Add(NewLabel(label, x, y + 3));
            this.groupBoxCustomer.Controls.Add(number);
            return number;
        }

        /// <summary>
        /// The Fill group box is added before the tool strip, which docks Top by default. Docking
        /// handles the later control first, so the strip keeps its place at the top and the group
        /// box fills the rest. The protection-server button stays disabled until
        /// IsProtectionServerEnabled is set to true.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdAutoRequest = ViewTools.NewButton("cmdAutoRequest", "Richiesta di attivazione automatica", Properties.Resources.server_earth);
            this.cmdAutoRequestConAss = ViewTools.NewButton("cmdAutoRequestConAss", "Richiesta di attivazione con contrassegno", Properties.Resources.certificate);
            this.cmdAutoSynch = ViewTools.NewButton("cmdAutoSynch", "Sincronizzazione della licenza", Properties.Resources.refresh);
            this.cmdCertOnlineRequest = ViewTools.NewButton("cmdCertOnlineRequest", "Richiesta dei dati al server della protezione", Properties.Resources.satellite_dish);
            this.cmdProtectionServerRequest = ViewTools.NewButton("cmdProtectionServerRequest", "Attivazione dal server della protezione", Properties.Resources.shield1);
            this.cmdCertManualExport = ViewTools.NewButton("cmdCertManualExport", "Esportazione del certificato di richiesta", Properties.Resources.export1);
            this.cmdCertManualImport = ViewTools.NewButton("cmdCertManualImport", "Importazione del certificato", Properties.Resources.import1);
            this.cmdCerteMailSend = ViewTools.NewButton("cmdCerteMailSend", "Invio della richiesta per eMail", Properties.Resources.mail);
            this.cmdCerteMailImport = ViewTools.NewButton("cmdCerteMailImport", "Importazione del certificato da eMail", Properties.Resources.mail_server);
            this.cmdAutoSetupProxy = ViewTools.NewButton("cmdAutoSetupProxy", "Impostazione del proxy", Properties.Resources.server_client);
            this.cmdProtectionServerRequest.Enabled = false;

            this.toolStripMain = new ToolStrip();
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripMain.Items.AddRange(new ToolStripItem[] {
                this.cmdAutoRequest, this.cmdAutoRequestConAss, this.cmdAutoSynch, this.cmdCertOnlineRequest,
                this.cmdProtectionServerRequest, new ToolStripSeparator(), this.cmdCertManualExport, this.cmdCertManualImport,
                new ToolStripSeparator(), this.cmdCerteMailSend, this.cmdCerteMailImport, new ToolStripSeparator(), this.cmdAutoSetupProxy});
            this.toolStripMain.ItemClicked += new ToolStripItemClickedEventHandler(this.toolStripMain_ItemClicked);

            this.groupBoxCustomer = new GroupBox();
            this.groupBoxCustomer.Name = "groupBoxCustomer";
            this.groupBoxCustomer.Text = "Cliente";
            this.groupBoxCustomer.Dock = DockStyle.Fill;
            this.labelState = NewLabel(string.Empty, 10, 20);
            this.groupBoxCustomer.Controls.Add(this.labelState);
            this.textBoxCustomerCode = NewNumber("Codice cliente", 10, 46);
            this.textBoxProductNumber = NewNumber("Numero prodotto", 300, 46);
            this.textBoxSecretCode = NewBox("Codice segreto", 10, 72, 150);
            this.textBoxSecretCode.UseSystemPasswordChar = true;
            this.comboBoxCustomerType = new ComboBox();
            this.comboBoxCustomerType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxCustomerType.Items.AddRange(new object[] { CustomerRequestType.Domain, CustomerRequestType.Group });
            this.comboBoxCustomerType.SelectedIndex = 0;
            this.comboBoxCustomerType.Location = new System.Drawing.Point(410, 72);
            this.comboBoxCustomerType.Size = new System.Drawing.Size(150, 21);
            this.groupBoxCustomer.Controls.Add(NewLabel("Tipo", 300, 75));
            this.groupBoxCustomer.Controls.Add(this.comboBoxCustomerType);
            this.textBoxCompanyName = NewBox("Ragione sociale", 10, 98, 440);
            this.textBoxAddress = NewBox("Indirizzo", 10, 124, 300);
            this.textBoxNumAddress = NewBox("N.", 430, 124, 60, 30);
            this.textBoxCity = NewBox("Citta'", 10, 150, 200);
            this.textBoxCAP = NewBox("CAP", 330, 150, 60, 40);
            this.textBoxProvince = NewBox("Prov.", 440, 150, 40, 40);
            this.textBoxCountry = NewBox("Nazione", 530, 150, 80, 60);
            this.textBoxTelephon = NewBox("Telefono", 10, 176, 150);
            this.textBoxFax = NewBox("Fax", 300, 176, 150);
            this.textBoxEMail = NewBox("eMail", 10, 202, 300);
            this.textBoxHeadQuarter = NewBox("Sede", 10, 228, 300);
            this.textBoxPartitaIVA = NewBox("Partita IVA", 10, 254, 150);
            this.textBoxFiscalCode = NewBox("Codice fiscale", 300, 254, 150);
            this.textBoxConAss1 = NewBox("Contrassegno", 10, 280, 150);
            this.textBoxConAss2 = NewBox(string.Empty, 300, 280, 150);

            this.Name = "ucCustomerPrimary";
            this.Size = new System.Drawing.Size(700, 350);
            this.Controls.Add(this.groupBoxCustomer);
            this.Controls.Add(this.toolStripMain);
        }
    }
}
