namespace TelnoTia
{
    partial class FormConsole
    {
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuService, menuSearch, menuConnect, menuDisconnect, menuRefresh, menuDeleteCache,
            menuFirewall, menuUpdateService, menuUpdateConsole, menuExit;
        private System.Windows.Forms.ToolStripMenuItem menuLicense, menuProtectionServer, menuVersion, menuRegistration, menuSynch, menuEndDate;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusConnection, statusMessage, statusFP;

        private TelnoTia.View.ucInfo ucInfo;
        private TelnoTia.View.ucSettings ucSettings;
        private TelnoTia.View.ucCustomerPrimary ucCustomerPrimary;
        private TelnoTia.View.ucSLB ucSLB;
        private TelnoTia.View.ucConnOpen ucConnOpen;
        private TelnoTia.View.ucConnRequests ucConnRequests;
        private TelnoTia.View.ucSockets ucSockets;
        private TelnoTia.View.ucDomain ucDomain, ucDomainSLB;
        private TelnoTia.View.ucAnagrafica ucAnagrafica;
        private TelnoTia.View.ucModules ucModules;
        private TelnoTia.View.ucCounters ucCounters;

        private System.Windows.Forms.ToolStripMenuItem Item(string text)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem(text);
            item.Click += new System.EventHandler(this.menu_Click);
            return item;
        }

        /// <summary>
        /// A tab holding its views side by side, the first one 320 px wide, the second taking the rest.
        /// </summary>
        private void AddTab(string text, System.Windows.Forms.Control first, System.Windows.Forms.Control second)
        {
            System.Windows.Forms.TabPage page = new System.Windows.Forms.TabPage(text);
            first.Dock = System.Windows.Forms.DockStyle.Fill;
            if (second == null)
                page.Controls.Add(first);
            else
            {
                System.Windows.Forms.SplitContainer split = new System.Windows.Forms.SplitContainer();
                split.Dock = System.Windows.Forms.DockStyle.Fill;
                // The distance is bounded by the size, so the container starts as large as the form.
                split.Size = this.ClientSize;
                split.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
                split.SplitterDistance = 320;
                second.Dock = System.Windows.Forms.DockStyle.Fill;
                split.Panel1.Controls.Add(first);
                split.Panel2.Controls.Add(second);
                page.Controls.Add(split);
            }
            this.tabControl.TabPages.Add(page);
        }

        private void InitializeComponent()
        {
            this.ClientSize = new System.Drawing.Size(1024, 700);
            this.ucInfo = new TelnoTia.View.ucInfo();
            this.ucSettings = new TelnoTia.View.ucSettings();
            this.ucCustomerPrimary = new TelnoTia.View.ucCustomerPrimary();
            this.ucSLB = new TelnoTia.View.ucSLB();
            this.ucConnOpen = new TelnoTia.View.ucConnOpen();
            this.ucConnRequests = new TelnoTia.View.ucConnRequests();
            this.ucSockets = new TelnoTia.View.ucSockets();
            this.ucDomain = new TelnoTia.View.ucDomain();
            this.ucDomainSLB = new TelnoTia.View.ucDomain();
            this.ucAnagrafica = new TelnoTia.View.ucAnagrafica();
            this.ucModules = new TelnoTia.View.ucModules();
            this.ucCounters = new TelnoTia.View.ucCounters();

            this.menuService = new System.Windows.Forms.ToolStripMenuItem("&Servizio");
            this.menuService.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuSearch = Item("&Cerca i servizi..."),
                this.menuConnect = Item("C&onnetti"),
                this.menuDisconnect = Item("&Disconnetti"),
                this.menuRefresh = Item("Aggiornamento automatico dei &dati"),
                new System.Windows.Forms.ToolStripSeparator(),
                this.menuDeleteCache = Item("&Elimina la cache..."),
                this.menuFirewall = Item("Apri il &firewall"),
                this.menuUpdateService = Item("&Aggiorna il servizio..."),
                this.menuUpdateConsole = Item("Aggiorna la co&nsole..."),
                new System.Windows.Forms.ToolStripSeparator(),
                this.menuExit = Item("&Esci") });
            this.menuRefresh.CheckOnClick = true;
            this.menuLicense = new System.Windows.Forms.ToolStripMenuItem("&Licenza");
            this.menuLicense.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuProtectionServer = Item("Verifica il &server della protezione"),
                this.menuVersion = Item("&Versione del servizio"),
                this.menuRegistration = Item("&Dati di registrazione del modulo"),
                this.menuSynch = Item("S&incronizza la licenza"),
                this.menuEndDate = Item("&Scadenze") });
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuService, this.menuLicense });

            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            AddTab("Servizio", this.ucInfo, null);
            AddTab("Cliente", this.ucCustomerPrimary, null);
            System.Windows.Forms.TabControl tabLicense = new System.Windows.Forms.TabControl();
            foreach (System.Windows.Forms.Control view in new System.Windows.Forms.Control[] { this.ucAnagrafica, this.ucModules, this.ucCounters })
            {
                System.Windows.Forms.TabPage page = new System.Windows.Forms.TabPage(view.GetType().Name.Substring(2));
                view.Dock = System.Windows.Forms.DockStyle.Fill;
                page.Controls.Add(view);
                tabLicense.TabPages.Add(page);
            }
            AddTab("Licenze", this.ucDomain, tabLicense);
            AddTab("Sub-licenze", this.ucDomainSLB, this.ucSLB);
            AddTab("Socket", this.ucSockets, null);
            AddTab("Connessioni", this.ucConnOpen, this.ucConnRequests);
            AddTab("Impostazioni", this.ucSettings, null);

            this.statusConnection = new System.Windows.Forms.ToolStripStatusLabel("Non connesso");
            this.statusConnection.Name = "statusConnection";
            this.statusMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusMessage.Spring = true;
            this.statusMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusFP = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.statusConnection, this.statusMessage, this.statusFP });

            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = new SOLROTIA.Plugin.Constants().ServiceNameShort + " Console";
        }
    }
}
