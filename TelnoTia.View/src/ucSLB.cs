using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using SOLROTIA.Common;
using TelnoTia.Model;

namespace TelnoTia.View
{
    /// <summary>
    /// User Control delle sub-licenze: per la licenza base (SLB) selezionata nel dominio mostra i
    /// moduli, i servizi e i contatori assegnabili e l'anagrafica del cliente della sub-licenza, e
    /// ne invia la richiesta. Il presenter riempie le griglie con il comando GetAllModulesSLB.
    /// </summary>
    public class ucSLB : UserControl
    {
        private KeySearch keySearch;
        private KeySendSL keyAnaSL = new KeySendSL();
        private List<ModulesInfoGrid> modulesSLB = new List<ModulesInfoGrid>();
        private List<ServicesInfoGrid> servicesSLB = new List<ServicesInfoGrid>();
        private List<CountersInfoGrid> countersSLB = new List<CountersInfoGrid>();
        private bool changed;

        private ToolStrip toolStripMain;
        private ToolStripButton cmdSynch;
        private ToolStripButton cmdSendRequest;
        private ToolStripButton cmdDeleteRequest;
        private GroupBox groupBoxSL;
        private TextBox textBoxCompanyName;
        private TextBox textBoxVAT;
        private TextBox textBoxFiscalCode;
        private TextBox textBoxEmail;
        private TabControl tabControlSL;
        private DataGridView dgModules;
        private DataGridView dgServices;
        private DataGridView dgCounters;

        public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIA_ToolStripItemClicked;
        protected virtual void OnSOLROTIA_ToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            // Raised without a null check. With no subscriber the call throws
            // NullReferenceException, so a handler must be attached before any click.
            SOLROTIA_ToolStripItemClicked(this, e);
        }
        public event SOLROTIA_MethodExecute_Handler SOLROTIA_MethodExecute;
        protected virtual void OnSOLROTIA_MethodExecute(SOLROTIA_MethodExecute_EventArgs e)
        {
            // Same rule: UpdateSLB and the request buttons need a subscriber here.
            SOLROTIA_MethodExecute(this, e);
        }

        public ucSLB()
        {
            InitializeComponent();
            // The module list starts empty, so this disables the customer boxes, the grids and the
            // request buttons until a load brings modules.
            SetEnableGroupBox();
        }

        /// <summary>
        /// True once the user edits a grid or the customer data after the last load or request.
        /// </summary>
        [Browsable(false)]
        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        [Browsable(false)]
        public List<ModulesInfoGrid> ModulesSLB
        {
            get { return modulesSLB; }
            set
            {
                // Null becomes an empty list, so SetEnableGroupBox and the getter never see null.
                // The BindingList wraps this same list, so cell edits land in the objects the
                // getter returns.
                modulesSLB = value ?? new List<ModulesInfoGrid>();
                dgModules.DataSource = new BindingList<ModulesInfoGrid>(modulesSLB);
            }
        }

        [Browsable(false)]
        public List<ServicesInfoGrid> ServicesSLB
        {
            get { return servicesSLB; }
            set
            {
                servicesSLB = value ?? new List<ServicesInfoGrid>();
                dgServices.DataSource = new BindingList<ServicesInfoGrid>(servicesSLB);
            }
        }

        [Browsable(false)]
        public List<CountersInfoGrid> CountersSLB
        {
            get { return countersSLB; }
            set
            {
                countersSLB = value ?? new List<CountersInfoGrid>();
                dgCounters.DataSource = new BindingList<CountersInfoGrid>(countersSLB);
            }
        }

        /// <summary>
        /// The sub-licence customer of the selection: its data fill the customer boxes.
        /// </summary>
        [Browsable(false)]
        public KeySendSL KeyAnaSL
        {
            get { return keyAnaSL; }
            set
            {
                // Setting the boxes' Text raises TextChanged. Loading a customer whose data differ
                // from what the boxes show therefore also sets Changed to true.
                keyAnaSL = value ?? new KeySendSL();
                textBoxCompanyName.Text = keyAnaSL.CompanyNameSL;
                textBoxVAT.Text = keyAnaSL.VATSL;
                textBoxFiscalCode.Text = keyAnaSL.FiscalCodeSL;
                textBoxEmail.Text = keyAnaSL.EmailSL;
            }
        }

        /// <summary>
        /// Called with the node selected in a linked ucDomain: asks the presenter for the grids of
        /// that selection, which then enable the editing boxes.
        /// </summary>
        public void UpdateSLB(KeySearch keySearchParam)
        {
            keySearch = keySearchParam;
            // SetEnableGroupBox runs after the event returns, so it sees whatever ModulesSLB the
            // handler assigned during the call.
            OnSOLROTIA_MethodExecute(new SOLROTIA_MethodExecute_EventArgs(this, "GetAllModulesSLB", keySearch));
            SetEnableGroupBox();
        }

        /// <summary>
        /// The customer data and the grids can be edited only when there are modules to assign.
        /// </summary>
        public void SetEnableGroupBox()
        {
            bool enable = modulesSLB != null && modulesSLB.Count > 0;
            groupBoxSL.Enabled = enable;
            tabControlSL.Enabled = enable;
            cmdSendRequest.Enabled = enable;
            cmdDeleteRequest.Enabled = enable && keyAnaSL.CustomerProductLicenseSL != Guid.Empty;
        }

        public void MessageResponseMessage(ResponseMessage responseMessage)
        {
            ViewTools.ShowResponse(this, responseMessage, "");
        }
        public void MessageConnOpen(string caption)
        {
            MessageBox.Show(this, "Ci sono richieste aperte sul servizio: chiudere prima i programmi collegati.", caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public DialogResult MessageConfirm(string caption)
        {
            return MessageBox.Show(this, "Confermi l'operazione?", caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// cmdSynch goes to the presenter as a command. A request (or its deletion) goes as
        /// SendRequestSubLicense with the customer boxes; the tree is then asked to select the same
        /// licence again with UpdateDomain, and the grids are reloaded.
        /// </summary>
        private void toolStripMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Dispatch goes by item name, so the names given to the buttons in InitializeComponent
            // must stay equal to these strings.
            switch (e.ClickedItem.Name)
            {
                case "cmdSynch":
                    OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, null));
                    break;
                case "cmdSendRequest":
                case "cmdDeleteRequest":
                    // Declining leaves the key and the grids untouched. The item's tool tip serves
                    // as the dialog caption.
                    if (MessageConfirm(e.ClickedItem.ToolTipText) != DialogResult.Yes)
                        return;
                    // The boxes are not bound to keyAnaSL, so their text is copied in before
                    // sending. One key serves both buttons, and Delete tells them apart.
                    keyAnaSL.CompanyNameSL = textBoxCompanyName.Text;
                    keyAnaSL.VATSL = textBoxVAT.Text;
                    keyAnaSL.FiscalCodeSL = textBoxFiscalCode.Text;
                    keyAnaSL.EmailSL = textBoxEmail.Text;
                    keyAnaSL.Delete = e.ClickedItem.Name == "cmdDeleteRequest";
                    OnSOLROTIA_MethodExecute(new SOLROTIA_MethodExecute_EventArgs(this, "SendRequestSubLicense", keyAnaSL));
                    if (keySearch != null)
                    {
                        DomainInfo domainInfo = new DomainInfo();
                        domainInfo.CustomerProductLicenseGUID = keySearch.customerProductLicenseGUID;
                        domainInfo.PackageCode = keySearch.packageCode;
                        // Passing the same licence GUID and package code lets the tree select the
                        // node that was shown before the request.
                        OnSOLROTIA_MethodExecute(new SOLROTIA_MethodExecute_EventArgs(this, "UpdateDomain", domainInfo));
                    }
                    // Reloads the grids and recomputes which buttons are enabled after the
                    // request.
                    UpdateSLB(keySearch);
                    break;
            }
        }

        private void data_Changed(object sender, EventArgs e)
        {
            changed = true;
        }

        private TextBox NewBox(string label, int y)
        {
            Label l = new Label();
            l.Text = label;
            l.AutoSize = true;
            // The label sits 3 px lower than its box so the texts line up. The callers space the
            // boxes 26 px apart, and the last box, at 98, ends at 118 inside the 130 px group box.
            l.Location = new System.Drawing.Point(10, y + 3);
            TextBox t = new TextBox();
            t.Location = new System.Drawing.Point(120, y);
            t.Size = new System.Drawing.Size(300, 20);
            t.TextChanged += new EventHandler(data_Changed);
            groupBoxSL.Controls.Add(l);
            groupBoxSL.Controls.Add(t);
            return t;
        }

        /// <summary>
        /// Only the *ToEdit columns are editable: they are what the request sends.
        /// </summary>
        private DataGridView NewGrid(string title, string[] columns, string[] headers)
        {
            DataGridView grid = new DataGridView();
            // Without this, binding would add a column for every public property of the row type.
            grid.AutoGenerateColumns = false;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.BackgroundColor = System.Drawing.Color.White;
            grid.Dock = DockStyle.Fill;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            // columns and headers are parallel arrays, so headers needs at least as many entries
            // as columns.
            for (int i = 0; i < columns.Length; i++)
            {
                DataGridViewColumn col = columns[i] == "IsEnabledToEdit" ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                col.Name = columns[i];
                col.DataPropertyName = columns[i];
                col.HeaderText = headers[i];
                // Every column whose name does not end in "ToEdit" is read-only, and
                // "IsEnabledToEdit" is editable as a check box.
                col.ReadOnly = !columns[i].EndsWith("ToEdit");
                grid.Columns.Add(col);
            }
            grid.CellValueChanged += new DataGridViewCellEventHandler(data_Changed);
            TabPage page = new TabPage(title);
            page.Controls.Add(grid);
            tabControlSL.TabPages.Add(page);
            return grid;
        }

        /// <summary>
        /// Controls dock in reverse order of addition. The tool strip, added last, takes the top
        /// edge, the group box sits below it, and the tab control, added first, fills what is left.
        /// Adding the Fill control later would let it lie under the others.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdSynch = ViewTools.NewButton("cmdSynch", "Sincronizzazione delle sub-licenze", Properties.Resources.refresh);
            this.cmdSendRequest = ViewTools.NewButton("cmdSendRequest", "Richiesta della sub-licenza", Properties.Resources.server_to_client);
            this.cmdDeleteRequest = ViewTools.NewButton("cmdDeleteRequest", "Eliminazione della sub-licenza", Properties.Resources.delete2);
            this.toolStripMain = new ToolStrip();
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripMain.Items.AddRange(new ToolStripItem[] { this.cmdSynch, new ToolStripSeparator(), this.cmdSendRequest, this.cmdDeleteRequest });
            this.toolStripMain.ItemClicked += new ToolStripItemClickedEventHandler(this.toolStripMain_ItemClicked);

            this.groupBoxSL = new GroupBox();
            this.groupBoxSL.Name = "groupBoxSL";
            this.groupBoxSL.Text = "Cliente della sub-licenza";
            this.groupBoxSL.Dock = DockStyle.Top;
            this.groupBoxSL.Height = 130;
            this.textBoxCompanyName = NewBox("Ragione sociale", 20);
            this.textBoxVAT = NewBox("Partita IVA", 46);
            this.textBoxFiscalCode = NewBox("Codice fiscale", 72);
            this.textBoxEmail = NewBox("eMail", 98);

            this.tabControlSL = new TabControl();
            this.tabControlSL.Name = "tabControlSL";
            this.tabControlSL.Dock = DockStyle.Fill;
            this.dgModules = NewGrid("Moduli", new string[] { "Progressivo", "ModuleDescription", "LevelToEdit", "WSNumberToEdit", "WSNumberMax", "DocNumberToEdit", "ValidFromToEdit", "ValidToToEdit" },
                new string[] { "Prog.", "Modulo", "Livello", "Num. WS", "Num. WS max", "Nr. doc.", "Valido dal", "Valido al" });
            this.dgServices = NewGrid("Servizi", new string[] { "Progressivo", "ServiceDescription", "IsEnabledToEdit" },
                new string[] { "Prog.", "Servizio", "Abilitato" });
            this.dgCounters = NewGrid("Contatori", new string[] { "Progressivo", "CounterDescription", "ValueToEdit", "ValueUM" },
                new string[] { "Prog.", "Contatore", "Valore", "U.M." });

            this.Name = "ucSLB";
            this.Size = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.tabControlSL);
            this.Controls.Add(this.groupBoxSL);
            this.Controls.Add(this.toolStripMain);
        }
    }
}
