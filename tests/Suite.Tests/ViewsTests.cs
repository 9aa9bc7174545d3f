using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SOLROTIA.Common;
using SOLROTIA.Plugin;
using TelnoTia.Model;
using TelnoTia.View;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The console's views (007) and presenter (006), created and shown under Xvfb.
    /// </summary>
    [Collection("Console config")]
    public class ViewsTests
    {
        static readonly Guid G1 = Guid.NewGuid(), G2 = Guid.NewGuid(), G3 = Guid.NewGuid();

        public ViewsTests()
        {
            CommonTestSettings.Apply();
        }

        static T Find<T>(Control c, string name) where T : Control
        {
            return (T)c.Controls.Find(name, true)[0];
        }

        internal static Form Show(Control c)
        {
            Form f = c as Form;
            if (f == null)
            {
                f = new Form();
                f.ClientSize = c.Size;
                f.Controls.Add(c);
            }
            f.Show();
            Application.DoEvents();
            return f;
        }

        internal static ToolStripItem Item(Control c, string name)
        {
            foreach (ToolStrip strip in AllControls(c).OfType<ToolStrip>())
                foreach (ToolStripItem item in strip.Items)
                    if (item.Name == name)
                        return item;
            throw new ArgumentException(name);
        }

        /// <summary>
        /// A click as the tool strip reports it (Mono's PerformClick does not raise ItemClicked).
        /// </summary>
        static void Click(Control c, string name)
        {
            ToolStripItem item = Item(c, name);
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
        }

        /// <summary>
        /// The customer view's command as the view raises it once the user has chosen (its dialogs are not driven here).
        /// </summary>
        internal static void Raise(ucCustomerPrimary customer, string name, object value)
        {
            typeof(ucCustomerPrimary).GetMethod("OnSOLROTIA_ToolStripItemClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(customer,
                new object[] { new SOLROTIA_ToolStripItemClicked_EventArgs(new ToolStripItemClickedEventArgs(Item(customer, name)), customer, value) });
        }

        /// <summary>
        /// Answers Yes to every message box shown while the returned timer runs (and adds its caption to captions).
        /// </summary>
        internal static Timer AnswerYes(List<string> captions = null)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        if (captions != null)
                            captions.Add(f.Text);
                        f.DialogResult = DialogResult.Yes;
                    }
            };
            timer.Start();
            return timer;
        }

        static IEnumerable<Control> AllControls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control sub in AllControls(child))
                    yield return sub;
            }
        }

        static DomainInfo Row(int group, bool boss, int customer, Guid guid, string package)
        {
            return new DomainInfo { DomainCode = 1, DomainDescription = "Dominio", GroupCode = group, GroupDescription = "Gruppo " + group,
                IsGroupBoss = boss, CustomerCode = customer, CustomerDescription = "Cliente " + customer,
                CustomerProductLicenseGUID = guid, PackageCode = package, PackageDescription = "Linea " + package, License = LicenseType.NC };
        }

        static List<DomainInfo> Domain()
        {
            return new List<DomainInfo> { Row(2, true, 2, G1, "PK1"), Row(3, false, 5, G2, "PK2"), Row(4, false, 5, G3, "PK3") };
        }

        static List<ProductsInfo> Products()
        {
            return new List<ProductsInfo> {
                new ProductsInfo { CustomerProductLicenseGUID = G1, ProductNumber = 7001, EndDate = DateTime.Now.AddDays(-1) },
                new ProductsInfo { CustomerProductLicenseGUID = G2, ProductNumber = 7002, EndDate = DateTime.Now.AddDays(10) },
                new ProductsInfo { CustomerProductLicenseGUID = G3, ProductNumber = 7003, EndDate = DateTime.Now.AddDays(100) } };
        }

        static ModulesInfo Module(Guid guid, int prog, string description)
        {
            return new ModulesInfo { CustomerProductLicenseGUID = guid, License = LicenseType.NC, Progressivo = prog, ModuleDescription = description,
                Level = 1, WSNumber = 3, DocNumber = 10, ValidFrom = new DateTime(2026, 1, 1), ValidTo = new DateTime(2027, 1, 1) };
        }

        static KeySearch Key(Guid guid)
        {
            return new KeySearch { levelType = LevelType.License, license = LicenseType.NC, customerProductLicenseGUID = guid, domainCode = 1, groupCode = 2, customerCode = 2 };
        }

        [Fact]
        public void EachControlAndFormIsCreatedAndShownWithItsResources()
        {
            Control[] views = { new ucInfo(), new ucSettings(), new ucDomain(), new ucSockets(), new ucConnOpen(), new ucConnRequests(),
                new ucBroadcast(), new ucLogin(), new ucCustomerPrimary(), new ucSLB(), new ucAnagrafica(), new ucModules(), new ucCounters(),
                new FormLogin(null), new FormLogs(true), new FormCache(false), new FormEndDate() };
            Assert.Equal("Ricevute", Find<Label>(views[0], "labelRequestReceived").Text);
            Assert.Equal("Chiusura forzata della connessione selezionata", Item(views[4], "cmdConnCloseForce").ToolTipText);
            foreach (Control view in views)
                using (Form f = Show(view))
                    Assert.True(view.Visible, view.GetType().Name);
        }

        [Fact]
        public void DomainBuildsItsTreeAndMarksExpiredAndExpiringPackages()
        {
            ucDomain domain = new ucDomain();
            using (Show(domain))
            {
                domain.Domain = Domain();
                domain.Products = Products();
                TreeView tree = Find<TreeView>(domain, "treeViewDomain");
                Assert.Single(tree.Nodes);
                Assert.Equal(3, tree.Nodes[0].Nodes.Count);
                TreeNode pk1 = tree.Nodes[0].Nodes["2"].Nodes[G1 + "|PK1"];
                TreeNode pk2 = tree.Nodes[0].Nodes["3"].Nodes["5"].Nodes[G2 + "|PK2"];
                TreeNode pk3 = tree.Nodes[0].Nodes["4"].Nodes["5"].Nodes[G3 + "|PK3"];
                Assert.Equal(8, pk1.ImageIndex);
                Assert.Equal(7, pk2.ImageIndex);
                Assert.Equal(4, pk3.ImageIndex);
                Assert.True(domain.IsEndDate);

                // Customer 5 stands under groups 3 and 4: the node with the same path is selected.
                TreeNode customerInGroup4 = tree.Nodes[0].Nodes["4"].Nodes["5"];
                domain.UpdateSelectedNodeDomain(customerInGroup4);
                Assert.Same(customerInGroup4, tree.SelectedNode);
            }
        }

        [Fact]
        public void AnagraficaFillsItsPanelAndWritesLicenza()
        {
            ucAnagrafica ana = new ucAnagrafica();
            using (Show(ana))
            {
                ana.Domain = Domain();
                ana.Products = Products();
                ana.Customers = new List<CustomersInfo> { new CustomersInfo { CustomerCode = 2, Address = "Via Roma", NumAddress = "1", ZIPCode = "00100",
                    City = "Roma", Province = "RM", EMail = "a@b.it", PrefixTelephone = "06", Telephone = "1", PrefixFax = "06", Fax = "2",
                    VAT = "IT01234567890", FiscalCode = "RSSMRA80A01H501U" } };
                ana.Modules = new List<ModulesInfo> { Module(G1, 1, "Contabilita"), Module(G2, 2, "Magazzino") };
                ana.Services = new List<ServicesInfo>();
                ana.Counters = new List<CountersInfo>();

                ana.UpdateAna(Key(G1));
                string panel = Find<RichTextBox>(ana, "textBoxAna").Text;
                Assert.Contains("LINEA        : Linea PK1 (PK1) (" + G1 + ")", panel);
                Assert.Contains("NR. PRODOTTO : 7001", panel);
                Assert.Contains("P.IVA/Codice Fiscale: IT01234567890 / RSSMRA80A01H501U", panel);

                string file = Path.Combine(CommonTestSettings.DataRoot, Guid.NewGuid() + "_Licenza.txt");
                Directory.CreateDirectory(CommonTestSettings.DataRoot);
                ana.ExportLicense(Key(G1), file);
                string text = File.ReadAllText(file);
                Assert.Contains("Numero prodotto: 7001", text);
                Assert.Contains("Contabilita", text);
                Assert.DoesNotContain("Magazzino", text);
            }
        }

        [Fact]
        public void ModulesAndCountersShowOnlyTheRowsOfTheSelectedLicence()
        {
            ucModules modules = new ucModules();
            ucCounters counters = new ucCounters();
            using (Show(modules))
            using (Show(counters))
            {
                modules.Modules = new List<ModulesInfo> { Module(G1, 1, "A"), Module(G2, 2, "B"), Module(G1, 3, "C") };
                counters.Counters = new List<CountersInfo> { new CountersInfo { CustomerProductLicenseGUID = G2, License = LicenseType.NC, CounterDescription = "X" },
                    new CountersInfo { CustomerProductLicenseGUID = G1, License = LicenseType.SLB, CounterDescription = "Y" } };
                modules.UpdateTabModulesInfo(Key(G1));
                counters.UpdateTabCountersInfo(Key(G2));
                Assert.Equal(2, Find<DataGridView>(modules, "dataGridViewModules").Rows.Count);
                Assert.Equal(1, Find<DataGridView>(counters, "dataGridViewCounters").Rows.Count);
            }
        }

        [Fact]
        public void ConnRequestsClearsItsGridWhenTheListIsRemoved()
        {
            ucConnRequests requests = new ucConnRequests();
            using (Show(requests))
            {
                requests.RequestsQueueModule = new List<SocketRequest> { new SocketRequest(), new SocketRequest() };
                Assert.Equal(2, Find<DataGridView>(requests, "dgRequestsModule").Rows.Count);
                requests.RequestsQueueModule = null;
                Assert.Equal(0, Find<DataGridView>(requests, "dgRequestsModule").Rows.Count);
            }
        }

        [Fact]
        public void LoginWithNoCustomerRecordTakesTheCodesOfTheConsoleSettings()
        {
            foreach (string secretCode in new[] { null, "Segreto" })
            {
                Constants.Settings["LoginSecretCode"] = secretCode;
                FormLogin login = new FormLogin(new TelnoTia.Model.CustomerPrimary());
                using (Show(login))
                using (AnswerYes())
                {
                    Find<TextBox>(login, "textBoxCustomerCode").Text = "Admin";
                    Find<TextBox>(login, "textSecretCode").Text = "admin";
                    Click(login, "cmdConfirm");
                    Assert.Equal(secretCode == null ? DialogResult.OK : DialogResult.None, login.DialogResult);
                }
            }
            Constants.Settings.Remove("LoginSecretCode");
        }

        [Fact]
        public void BroadcastCollectsTheServerThatAnswersOnLoopback()
        {
            using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                ucBroadcast broadcast = new ucBroadcast();
                broadcast.ServiceNameShort = "SOLROTIA";
                broadcast.SOLROTIADefaultBroadcastPort = ((IPEndPoint)server.Client.LocalEndPoint).Port;
                broadcast.StartUnicast(IPAddress.Loopback);
                server.Client.ReceiveTimeout = 5000;
                IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                Assert.Equal("SOLROTIA|CLIENT|EXTFIND", Encoding.ASCII.GetString(server.Receive(ref client)));
                byte[] answer = Encoding.ASCII.GetBytes("SOLROTIA|EXTSERVER|127.0.0.1:21100|x|Srv");
                server.Send(answer, answer.Length, client);
                for (int i = 0; i < 50 && broadcast.SOLROTIAServers.Count == 0; i++)
                    System.Threading.Thread.Sleep(100);
                broadcast.Stop();
                Assert.Single(broadcast.SOLROTIAServers);
                Assert.Equal(21100, broadcast.SOLROTIAServers[0].Port);

                int saved = 0;
                broadcast.SOLROTIAToolStripItemClicked += (s, e) => saved++;
                using (Show(broadcast))
                {
                    Find<NumericUpDown>(broadcast, "textBoxPort").Text = "";
                    Click(broadcast, "cmdSaveServer");
                }
                Assert.Equal(0, saved);
            }
        }

        [Fact]
        public void ConsoleRegistersTheViewsAndPushesTheModelIntoThem()
        {
            using (TelnoTia.Presenter.Console console = new TelnoTia.Presenter.Console())
            {
                Assert.Throws<Exception>(() => console.RegisterView(new Button()));
                Assert.Throws<Exception>(() => console.RegisterView(new ucSLB()));
                ucInfo info = new ucInfo();
                console.RegisterView(info);
                console.RegisterView(new ucCustomerPrimary());
                console.RegisterView(new ucSLB());
                ((Main)typeof(TelnoTia.Presenter.Console).GetField("modelConsole", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console)).MaxTime = new TimeSpan(1, 2, 3);
                Assert.Equal(new TimeSpan(1, 2, 3), info.MaxTime);
            }
        }

        [Fact]
        public void ConsoleRoutesTheToolStripCommandsOfItsViews()
        {
            using (TelnoTia.Presenter.Console console = new TelnoTia.Presenter.Console())
            {
                List<SOLROTIA_ToolStripItemClicked_EventArgs> raised = new List<SOLROTIA_ToolStripItemClicked_EventArgs>();
                console.SOLROTIAToolStripItemClicked += (s, e) => raised.Add(e);
                console.SOLROTIAMessageChanged += (s, e) => { };
                console.SOLROTIAMessageChangedFP += (s, e) => { };
                ((Main)typeof(TelnoTia.Presenter.Console).GetField("modelConsole", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console)).IsServiceLocal = true;
                ucSettings settings = new ucSettings();
                ucInfo info = new ucInfo();
                ucCustomerPrimary customer = new ucCustomerPrimary();
                console.RegisterView(settings);
                console.RegisterView(info);
                console.RegisterView(customer);
                using (Show(settings))
                using (Show(info))
                using (Show(customer))
                {
                    Click(settings, "cmdRunSetup");
                    Click(customer, "cmdAutoSetupProxy");
                    Click(info, "cmdSetKeepAlive");
                }
                Assert.Equal(new[] { "cmdRunSetup", "cmdAutoSetupProxy", "cmdSetKeepAlive" }, raised.Select(e => e.SOLROTIAToolStripItem.ClickedItem.Name));
                Assert.Equal(new object[] { settings, customer, info }, raised.Select(e => e.SenderClass));
                Assert.IsType<TimeSpan>(raised[0].Value);
            }
        }

        [Fact]
        public void ConsoleDispatchesTheSynchRequestOfTheCustomerView()
        {
            using (TelnoTia.Presenter.Console console = new TelnoTia.Presenter.Console())
            {
                console.SOLROTIAToolStripItemClicked += (s, e) => { };
                console.SOLROTIAMessageChanged += (s, e) => { };
                console.SOLROTIAMessageChangedFP += (s, e) => { };
                ucCustomerPrimary customer = new ucCustomerPrimary();
                console.RegisterView(customer);
                using (Show(customer))
                using (AnswerYes())
                    Click(customer, "cmdAutoSynch");
                // Without a service the synch fails, and a failed synch marks the connection broken.
                Assert.True(console.IsConnectToServiceBroken);
            }
        }
    
        [Fact]
        public void ImportOfAFileThatIsNoCertificate_ShowsTheImportError_AndTheConnectionStillAnswers()
        {
            using (DPServiceHost host = new DPServiceHost())
            using (TelnoTia.Presenter.Console console = new TelnoTia.Presenter.Console())
            {
                console.SOLROTIAToolStripItemClicked += (s, e) => { };
                console.SOLROTIAMessageChanged += (s, e) => { };
                console.SOLROTIAMessageChangedFP += (s, e) => { };
                console.ConnectToServiceSave("127.0.0.1", host.TcpPort);
                string msgErr = null;
                console.ConnectToService(ref msgErr);
                ucCustomerPrimary customer = new ucCustomerPrimary();
                console.RegisterView(customer);
                List<string> captions = new List<string>();
                // As the view raises the import once the file is chosen (its dialog is not driven here).
                using (Show(customer))
                using (AnswerYes(captions))
                    Raise(customer, "cmdCertManualImport", Encoding.ASCII.GetBytes("no certificate"));
                Assert.Contains("Importazione Certificato", captions);
                Assert.Equal(0, console.GetModelConsole().Status);
            }
            File.Delete(new Utils("Console").ConfigFullName.ToString());
        }

        [Fact]
        public void ConsoleAsksTheProtectionServerDataForTheOnlineRequest()
        {
            List<string> commands = new List<string>();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A service stand-in on loopback: it records each command and answers STOP.
            System.Threading.Thread service = new System.Threading.Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 10000;
                    byte[] piece = new byte[8192];
                    try
                    {
                        for (int count; (count = stream.Read(piece, 0, piece.Length)) > 0; )
                        {
                            byte[] body = new byte[count - 4];
                            Array.Copy(piece, 2, body, 0, body.Length);
                            lock (commands)
                                commands.Add(Encoding.UTF8.GetString(new Serialization().Decrypt(body, new Constants().BrandName)));
                            byte[] answer = new byte[] { 0xFF, 0xFE }.Concat(Encoding.ASCII.GetBytes("STOP|")).Concat(new byte[] { 0xFF, 0xFE }).ToArray();
                            stream.Write(answer, 0, answer.Length);
                        }
                    }
                    catch (IOException) { }
                }
            });
            service.Start();
            using (TelnoTia.Presenter.Console console = new TelnoTia.Presenter.Console())
            {
                console.SOLROTIAToolStripItemClicked += (s, e) => { };
                console.SOLROTIAMessageChanged += (s, e) => { };
                console.SOLROTIAMessageChangedFP += (s, e) => { };
                object methods = typeof(TelnoTia.Presenter.Console).GetField("modelConsoleMethods", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console);
                ModelTCP tcp = (ModelTCP)methods.GetType().GetField("modelTCP", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(methods);
                string msgErr = null;
                Assert.True(tcp.Open(new IPDPS { HostNameOrAddress = "127.0.0.1", HostPort = ((IPEndPoint)listener.LocalEndpoint).Port }, false, ref msgErr), msgErr);
                ucCustomerPrimary customer = new ucCustomerPrimary();
                console.RegisterView(customer);
                using (Show(customer))
                    Click(customer, "cmdCertOnlineRequest");
                tcp.Close();
            }
            service.Join(10000);
            listener.Stop();
            Assert.Contains(commands, c => c.StartsWith("SOLROTIA_DATAPS;"));
        }
    
        static T Field<T>(ucCustomerPrimary customer, string name)
        {
            return (T)typeof(ucCustomerPrimary).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(customer);
        }

        /// <summary>
        /// The Cliente tab with "Ditta Srl" typed, then the presenter's model push of the service's customer 1234
        /// and of the model's licensed customers, in the order of Methods.GetModelConsole.
        /// </summary>
        static ucCustomerPrimary PushCustomer1234(int licensedCustomer)
        {
            using (TelnoTia.Presenter.Console console = new TelnoTia.Presenter.Console())
            {
                ucCustomerPrimary customer = new ucCustomerPrimary();
                console.RegisterView(customer);
                Field<TextBox>(customer, "textBoxCompanyName").Text = "Ditta Srl";
                Main model = (Main)typeof(TelnoTia.Presenter.Console).GetField("modelConsole", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console);
                model.CustomerPrimaryCurrent = new CustomerPrimary { CustomerCode = 1234, CompanyName = "Servizio Srl" };
                model.Customers = new List<CustomersInfo> { new CustomersInfo { CustomerCode = licensedCustomer } };
                return customer;
            }
        }

        [Fact]
        public void CustomerTabKeepsWhatWasTypedWhileTheModelHoldsNoLicenceOfTheCustomer()
        {
            ucCustomerPrimary customer = PushCustomer1234(5);
            Assert.StartsWith("Non attivato", Field<Label>(customer, "labelState").Text);
            Assert.Equal("Ditta Srl", customer.GetMessageRequest(false).Split(';')[2]);
        }

        [Fact]
        public void CustomerTabShowsTheServiceCustomerWhenTheModelHoldsItsLicence()
        {
            ucCustomerPrimary customer = PushCustomer1234(1234);
            Assert.StartsWith("Attivato", Field<Label>(customer, "labelState").Text);
            Assert.Equal("Servizio Srl", customer.GetMessageRequest(false).Split(';')[2]);
        }

        [Fact]
        public void CustomerRequestCarriesTheFieldsWhereTheServiceReadsThem()
        {
            ucCustomerPrimary customer = new ucCustomerPrimary();
            customer.Customers = new List<CustomersInfo> { new CustomersInfo { CustomerCode = 1234 } };
            customer.CustomerPrimaryCurrent = new CustomerPrimary { CustomerCode = 1234, ProductNumber = 2, EMail = "a@b.it", HeadQuarter = "Roma",
                SecretCode = "s3", CustomerType = CustomerRequestType.Group, CompanyName = "Ditta; Srl" };
            // The service splits "SOLROTIA_RCA;" + message on ';' (010 RequestFromConsole.getRequestCode).
            string[] fields = ("SOLROTIA_RCA;" + customer.GetMessageRequest(false)).Split(';');
            Assert.Equal(new[] { "1234", "2", "a@b.it", "Roma", "s3", "Group" }, new[] { fields[1], fields[2], fields[11], fields[13], fields[14], fields[15] });
            Assert.Equal(20, fields.Length);
        }
    }
}
