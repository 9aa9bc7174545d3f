using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DPService.Presenter;
using SOLROTIA.Common;
using SOLROTIA.Model;
using SOLROTIA.Plugin;
using Xunit;

namespace Suite.Tests
{
    /// <summary>One service engine for the jobs that leave its state as they found it.</summary>
    public sealed class DPServiceFixture : IDisposable
    {
        public readonly DPServiceHost Host;

        public DPServiceFixture()
        {
            CommonTestSettings.Apply();
            // Keeps the UDP proxy-client registration open (it closes when the background worker starts).
            Constants.Settings["TsBackgroundWorkerStart"] = "01:00:00";
            Host = new DPServiceHost();
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }

    // Runs apart from the other tests that set Constants.Settings["UrlWS"].
    [Collection("UrlWS")]
    public class DPServiceTests : IClassFixture<DPServiceFixture>
    {
        private const string ClientFields = ";1;2;3;{0};5;100;1;BAV;;20261213;user";
        private readonly DPServiceHost host;

        public DPServiceTests(DPServiceFixture fixture)
        {
            host = fixture.Host;
        }

        private static string Client(string command, int serverID = 0)
        {
            return command + string.Format(ClientFields, serverID);
        }

        private static int ServerID(string answer)
        {
            return Convert.ToInt32(answer.Split(';')[4]);
        }

        private static byte[] Bytes(string latin1)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(latin1);
        }

        [Fact]
        public void EncryptedFrame_IsDecryptedWithTheBrandName_AndDispatched()
        {
            Assert.Equal(new List<string> { "PASS;1;2;3;0" }, host.Send(Client("ISNEW")));
        }

        [Fact]
        public void DiscoveryProbe_GetsTheServiceAddress()
        {
            string reply = host.Probe("SOLROTIA|CLIENT|EXTFIND");
            Assert.StartsWith("SOLROTIA|EXTSERVER|", reply);
            Assert.Contains("127.0.0.1:" + host.TcpPort + "|MELRENO|", reply);
        }

        [Fact]
        public void ProxyClientRegistration_IsCountedOnce()
        {
            host.Probe("PROXYSOLROTIA|CLIENT|CONN|127.0.0.1|3128");
            Assert.EndsWith("|1", host.Probe("PROXYSOLROTIA|CLIENT|CONN|127.0.0.1|3128"));
        }

        [Fact]
        public void ClientConnection_IsOpenedRefusedAsDuplicateKeptAliveAndClosed()
        {
            string goon = host.Send(Client("CONN")).Single();
            Assert.StartsWith("GOON;1;2;3;", goon);
            Assert.StartsWith("DUPL;", host.Send(Client("CONN")).Single());
            Assert.Equal("PASS;1;2;3;" + ServerID(goon), host.Send(Client("LIVE", ServerID(goon))).Single());
            Assert.Equal("CLRS;1;2;3;" + ServerID(goon), host.Send(Client("EXIT", ServerID(goon))).Single());
            Assert.StartsWith("STOP;", host.Send(Client("LIVE", ServerID(goon))).Single());
        }

        [Fact]
        public void ModuleOpen_WithNoLicence_IsRefused_AndCloseOfAModuleNeverOpened_AnswersStop()
        {
            using (TcpClient client = host.Connect())
            {
                int serverID = ServerID(DPServiceHost.Send(client, Client("CONN")).Single());
                Assert.StartsWith("STOP;", DPServiceHost.Send(client, Client("E011", serverID)).Single());
                Assert.StartsWith("STOP;", DPServiceHost.Send(client, Client("U011", serverID)).Single());
                Assert.StartsWith("CLRS;", DPServiceHost.Send(client, Client("EXIT", serverID)).Single());
            }
        }

        [Fact]
        public void LicenceQueries_WithNoLicence_AnswerStop()
        {
            foreach (string command in new[] { "CHECK1234", "GR05", "GD01", "GT01", "C301005", "C4010000005" })
            {
                Assert.Equal(command + ": STOP;1;2;3;0", command + ": " + host.Send(Client(command)).Single());
            }
        }

        [Fact]
        public void OpenConnQueries_AnswerCountVersionAndInfo()
        {
            Assert.Equal("INFO;1;2;3;0;2.7.0.0", host.Send(Client("OPENCONN_VERSION")).Single());
            Assert.Matches(@"^INFO;1;2;3;0;\d+$", host.Send(Client("OPENCONN")).Single());
            foreach (string command in new[] { "GETINFO" + Guid.Empty, "GETSL" + Guid.Empty, "GETP", "GETHBAV" })
            {
                Assert.Equal(command + ": INFO;1;2;3;0;", command + ": " + host.Send(Client(command)).Single());
            }
        }

        [Fact]
        public void ConsoleLock_SecondConsoleIsLocked()
        {
            using (TcpClient first = host.Connect())
            using (TcpClient second = host.Connect())
            {
                Assert.Equal("PASS|", DPServiceHost.Send(first, "SOLROTIA_UPDCONSOLE", 2)[1]);
                Assert.EndsWith("|LOCK|", DPServiceHost.Send(second, "SOLROTIA_UPDCONSOLE", 2)[1]);
            }
        }

        [Fact]
        public void GetData_SendsTheModelToTheConsole()
        {
            List<string> answer = host.Send("DPSC_GETDATA", 2);
            SOLROTIA.Model.Main model = new SOLROTIA.Model.Methods().DeserializeModelShared(Bytes(answer[0]));
            Assert.Equal(host.TcpPort, model.DPServiceIP.HostPort);
            Assert.Equal("PASS|", answer[1]);
        }

        [Fact]
        public void Proxy_IsSavedAndSentBackToTheConsole()
        {
            try
            {
                Assert.Equal("Impostazioni proxy salvate.|PASS|", host.Send("SOLROTIA_SETPROXY;Manual;127.0.0.1;3128;dominio;utente;segreto", 2)[1]);
                List<string> answer = host.Send("DPSC_GETMODELPROXY", 2);
                SOLROTIA.Model.Proxy proxy = (SOLROTIA.Model.Proxy)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(Bytes(answer[0])));
                Assert.Equal(new object[] { ProxySetType.Manual, "127.0.0.1", 3128, "utente", "segreto" }, new object[] { proxy.ProxySet, proxy.ProxyAddress, proxy.ProxyPort, proxy.ProxyUser, proxy.ProxyPassword });
            }
            finally
            {
                host.Send("SOLROTIA_SETPROXY;None;;0;;;", 2);
            }
        }

        [Fact]
        public void KeepAlive_IsSavedAndExpiredConnectionsAreClosed()
        {
            Assert.Equal("PASS|", host.Send("SOLROTIA_KA;0;7;0;", 2)[1]);
            Assert.Equal("0;7;0", File.ReadAllText(new Utils("Service").KeepAliveFullName.ToString()));
            Assert.Equal("Connessioni scadute chiuse.|PASS|", host.Send("SOLROTIA_FAC;", 2)[1]);
        }

        [Fact]
        public void ServicesTimeout_IsAnswered()
        {
            Assert.Equal("PASS|", host.Send("SOLROTIA_TA;45;", 2)[1]);
            Assert.Equal("45", File.ReadAllText(Path.Combine(new Utils("Service").DirConfigFullName.ToString(), "ServicesTimeout.config")));
            Assert.Equal(45000, Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control").GetValue("ServicesPipeTimeout"));
        }

        [Fact]
        public void ForceClose_ClosesTheConnectionTheConsoleSendsBack()
        {
            int serverID = ServerID(host.Send(Client("CONN").Replace(";1;2;", ";7;2;")).Single());
            SOLROTIA.Model.Main model = new SOLROTIA.Model.Methods().DeserializeModelShared(Bytes(host.Send("DPSC_GETDATA", 2)[0]));
            byte[] connection = new SOLROTIA.Model.Methods().SerializeSocketRequest(model.RequestsQueueConn.Single(request => request.ServerID == serverID));
            Assert.Equal("Connessione chiusa.|PASS|", host.Send("SOLROTIA_CC;", 2, binary: connection)[1]);
            Assert.StartsWith("STOP;", host.Send(Client("LIVE", serverID).Replace(";1;2;", ";7;2;")).Single());
        }

        [Fact]
        public void DeleteCache_IsAnswered()
        {
            Assert.Equal("Cache cancellata.|PASS|", host.Send("SOLROTIA_DELETECACHEDETAILS", 2)[1]);
            Assert.Equal("Cache cancellata.|PASS|", host.Send("SOLROTIA_DELETECACHETOTAL", 2)[1]);
        }

        [Fact]
        public void GetLog_SendsTheDaysLog()
        {
            List<string> answer = host.Send("SOLROTIA_GETLOG;" + DateTime.Now.ToString("yyyy;MM;dd"), 2);
            Assert.Contains("Servizio operativo", answer[0]);
            Assert.EndsWith("|PASS|", answer[1]);
        }

        [Fact]
        public void SetAutoUpdate_WritesAndRemovesTheMarker()
        {
            string marker = new Utils("Service").NoAutoUpdateFullName.ToString();
            Assert.Equal("PASS|", host.Send("SetAutoUpdate;False", 2)[1]);
            Assert.True(File.Exists(marker));
            Assert.Equal("PASS|", host.Send("SetAutoUpdate;True", 2)[1]);
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void Version_IsTheServiceVersion()
        {
            Assert.StartsWith("2.7.0.0;", host.Send("SOLROTIA_VERSION", 2)[1]);
        }

        [Fact]
        public void ProtectionServerData_WithNoFile_AnswersStop()
        {
            File.Delete(new Utils("Service").ProtectionServerFullName.ToString());
            Assert.Equal("STOP|", host.Send("SOLROTIA_DATAPS", 2)[1]);
        }

        [Fact]
        public void GetAllCustomers_IsAnsweredInPlainText()
        {
            Assert.Equal(new List<string> { "" }, host.Send("GETALLCUSTOMERS", 1, plain: true));
        }

        [Fact]
        public void Statistics_WithNoLicence_AnswersStop()
        {
            Assert.Equal("STOP", host.Send("SOLROTIA_STATISTICS").Single());
        }

        [Fact]
        public void CertificateRequest_CarriesThisMachinesFingerprint()
        {
            List<string> answer = host.Send("SOLROTIA_CERT_O;" + string.Join(";", Enumerable.Range(1, 19)), 2);
            CustomerRequest request = (CustomerRequest)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(Bytes(answer[0])));
            Assert.StartsWith(new Melreno.PS.FingerprintManager().GetFingerprint("1") + "|", request.FingerPrint);
            Assert.EndsWith("|PASS|", answer[1]);
            List<string> legacy = host.Send("SOLROTIA_CERT_PS;1234;5678", 2);
            Assert.Equal(1234, ((CustomerRequest)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new MemoryStream(Bytes(legacy[0])))).CustomerCode);
            Assert.Equal("Certificato Esportato|PASS|", legacy[1]);
        }

        [Fact]
        public void ActivationAndSynch_ReachTheWebService_AndCarryItsRefusalBack()
        {
            using (ActivationStandIn standIn = new ActivationStandIn())
            {
                string urlWS = Constants.Settings["UrlWS"];
                Constants.Settings["UrlWS"] = standIn.Url;
                Assert.Equal("Errore : Get2 - " + ActivationService.Program.Refusal + " (Codice errore : 2)|STOP|",
                    host.Send("SOLROTIA_RCA;" + string.Join(";", Enumerable.Range(1, 19)), 2)[1]);
                Constants.Settings["UrlWS"] = urlWS;
                // The licence re-sync runs only with no client connection open (the expired ones are closed first)
                // and a licensee to re-sync: with none it stops before the web service.
                host.Send("SOLROTIA_KA;0;0;0;", 2);
                host.Send("SOLROTIA_FAC;", 2);
                host.Send("SOLROTIA_KA;0;5;0;", 2);
                Assert.Equal("Data Anagrafici non presenti.|STOP|", host.Send("SYNCH;", 2)[1]);
            }
        }
    
        [Fact]
        public void Parser_TellsTheNodVariantsApart_AndTakesTheirArgument()
        {
            DPService.Model.SocketRequest info = new DPService.Model.SocketRequest();
            StringBuilder extraData = new StringBuilder(), pinCode = new StringBuilder();
            using (RequestType parser = new RequestType())
            {
                Assert.Equal(RequestTypePlus.GetAutoUpdate_NOD, parser.How(Encoding.UTF8.GetBytes("AUTOUPDATE_NOD;1"), info, ref extraData, ref pinCode));
                Assert.Equal(RequestTypePlus.GetAutoUpdate, parser.How(Encoding.UTF8.GetBytes("AUTOUPDATE;1"), info, ref extraData, ref pinCode));
                Assert.Equal(RequestTypePlus.GetIdsModelSyncData_NOD, parser.How(Encoding.UTF8.GetBytes("GETIDS_NOD616"), info, ref extraData, ref pinCode));
                Assert.Equal("616", extraData.ToString());
            }
        }

        [Fact]
        public void Version_SendsTheSharePathsEvenWithoutAShareName()
        {
            string key = "MELRENO\\Test" + Guid.NewGuid().ToString("N");
            Constants.Settings["RegistryWy"] = key;
            try
            {
                using (Microsoft.Win32.RegistryKey share = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\" + key))
                {
                    share.SetValue("SharePath", "/srv/share");
                    share.SetValue("SharePathFull", "/srv/share/SOLROTIA");
                }
                Assert.Equal("2.7.0.0;;/srv/share;/srv/share/SOLROTIA|PASS|", host.Send("SOLROTIA_VERSION", 2)[1]);
            }
            finally
            {
                Constants.Settings.Remove("RegistryWy");
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree("Software\\" + key, false);
            }
        }

        [Fact]
        public void DiscoveryPort_WhenBusy_IsReplacedByAFreeOne()
        {
            using (Socket busy = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = true })
            {
                busy.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0));
                int busyPort = ((System.Net.IPEndPoint)busy.LocalEndPoint).Port;
                using (DPServiceHost second = new DPServiceHost(busyPort))
                {
                    string log = ServiceLog();
                    int port = Convert.ToInt32(System.Text.RegularExpressions.Regex.Matches(log, @"Inizializzazione della porta UDP : (\d+) riuscita").Cast<System.Text.RegularExpressions.Match>().Last().Groups[1].Value);
                    Assert.NotEqual(busyPort, port);
                    Assert.Contains("127.0.0.1:" + second.TcpPort + "|", second.Probe("SOLROTIA|CLIENT|EXTFIND", port));
                }
            }
        }

        [Fact]
        public void CertificateImport_WhoseFingerprintFails_SuspendsTheService()
        {
            Response certificate = new Response
            {
                Configurations = new List<Response_Config> { new Response_Config { ConfigCode = 1, CustomerCode = 1, ProductNumber = 1, License = LicenseType.Standard, PackageCode = "BAV", FingerPrint = "" } },
                Customers = new List<Response_Customer> { new Response_Customer { CustomerCode = 1, CompanyName = "Ditta" } },
                ModulesDetails = new List<Response_ModuleDetail>(), ServicesDetails = new List<Response_ServiceDetail>(),
                CountersDetails = new List<Response_CounterDetail>(), Flags = new List<Response_Flag>(), Packages = new Dictionary<string, string>()
            };
            using (DPServiceHost service = new DPServiceHost())
            {
                try
                {
                    Assert.Equal("PASS;1;2;3;0", service.Send(Client("ISNEW")).Single());
                    Assert.Equal("Certificato importato|PASS|", service.Send("SOLROTIA_CERT_I;", 2, binary: new SOLROTIA.Model.Methods().SerializeResponse(certificate))[1]);
                    Assert.Equal("STOP;1;2;3;0;Servizio sospeso.", service.Send(Client("GR05")).Single());
                    using (ActivationStandIn standIn = new ActivationStandIn())
                    {
                        // The sub-licence request of the licensee now loaded goes to the web service, which refuses it.
                        string urlWS = Constants.Settings["UrlWS"];
                        Constants.Settings["UrlWS"] = standIn.Url;
                        Assert.Equal("Errore : Set2 - " + ActivationService.Program.Refusal + " (Codice errore : 2)|STOP|",
                            service.Send("SOLROTIA_RSL;", 2, binary: new SOLROTIA.Model.Methods().SerializeResponse(certificate))[1]);
                        Constants.Settings["UrlWS"] = urlWS;
                    }
                }
                finally
                {
                    service.Send("SOLROTIA_DELETECACHETOTAL", 2);
                }
            }
        }
    
        private static string ServiceLog()
        {
            string log = Path.Combine(new Utils("Service").DirLogFullName.ToString(), "PService_" + DateTime.Now.ToString("yyyy-MM-dd") + ".LOG");
            // Shared for writing: under Mono a plain read makes the service's append fail, and its line is lost.
            if (!File.Exists(log)) { return string.Empty; }
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) { return reader.ReadToEnd(); }
        }

        [Fact]
        public void ScheduledJobs_PhoneHomeStopsWithNoLicensee_AndTheTimeComesFromTheTimeServer()
        {
            using (ActivationStandIn standIn = new ActivationStandIn())
            {
                Constants.Settings["TimeServers"] = standIn.Url.Replace("RequestCode.asmx", string.Empty);
                Constants.Settings["TsBackgroundWorkerStart"] = "00:00:01";
                File.Delete(new Utils("Service").VersionPHFullName.ToString());
                int logStart = ServiceLog().Length;
                try
                {
                    using (DPServiceHost service = new DPServiceHost())
                    {
                        for (int i = 0; i < 100 && !ServiceLog().Substring(logStart).Contains("id set: "); i++) { Thread.Sleep(100); }
                        string log = ServiceLog().Substring(logStart);
                        Assert.Contains("Nuova versione del servizio - Allineamento dati...", log);
                        Assert.Contains("CustomerCode: 0", log);
                        Assert.Contains("id set: ", log);
                        Assert.DoesNotContain("NTP Timer Exception", log);
                    }
                }
                finally
                {
                    Constants.Settings["TsBackgroundWorkerStart"] = "01:00:00";
                    Constants.Settings["TimeServers"] = "http://127.0.0.1:9/";
                }
            }
        }
    
        [Fact]
        public void ServiceHost_UnderMonoService_StartsTheEngineAfterTheDelay_AndStopsIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "DPService" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => Path.GetFileName(f).StartsWith("DPService") || Path.GetFileName(f).StartsWith("SOLROTIA.") || Path.GetFileName(f).StartsWith("Melreno.") || Path.GetFileName(f) == "Version.txt"))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
            }
            int port = new CheckIP().FindFreeEphemeralPort();
            string settings = string.Join("", new Dictionary<string, string> {
                { "DataRoot", Path.Combine(dir, "data") }, { "ServicePortTCPDefault", port.ToString() }, { "ServicePortUDPDefault", new CheckIP().FindFreeEphemeralPort().ToString() },
                { "UrlWS", "http://127.0.0.1:9/RequestCode.asmx" }, { "TimeServers", "http://127.0.0.1:9/" }, { "MulticastGroup", "127.0.0.1" }, { "LocalIP", "127.0.0.1" }, { "TsCheckStartedServiceDelay", "00:00:01" } }
                .Select(setting => string.Format("<add key=\"{0}\" value=\"{1}\" />", setting.Key, setting.Value)));
            File.WriteAllText(Path.Combine(dir, "DPService.exe.config"), "<?xml version=\"1.0\"?><configuration><appSettings>" + settings + "</appSettings></configuration>");
            string lockFile = Path.Combine(dir, "DPService.lock");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono-service", "-l:" + lockFile + " -d:" + dir + " DPService.exe") { UseShellExecute = false }).WaitForExit(10000);
            Func<string> log = () => string.Join("", Directory.GetFiles(dir, "PService_*.LOG", SearchOption.AllDirectories).Select(File.ReadAllText));
            try
            {
                List<string> answer = new List<string>();
                for (int i = 0; i < 60 && !log().Contains("Start AsyncWorker."); i++) { Thread.Sleep(500); }
                Assert.Equal(new List<string> { "PASS;1;2;3;0" }, DPServiceHost.Send(new TcpClient("127.0.0.1", port), Client("ISNEW")));
            }
            finally
            {
                string pid = File.ReadAllText(lockFile).Trim();
                System.Diagnostics.Process.Start("kill", "-TERM " + pid).WaitForExit();
                for (int i = 0; i < 40 && Directory.Exists("/proc/" + pid); i++) { Thread.Sleep(500); }
                Assert.False(Directory.Exists("/proc/" + pid));
            }
            Assert.Contains("Servizio operativo", log());
            Assert.Contains("Stop del Servizio terminato.", log());
            Directory.Delete(dir, true);
        }
    }
}
