using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SOLROTIA.Common;
using SOLROTIA.Plugin;
using Xunit;

namespace Suite.Tests
{
    public class CommonTests
    {
        public CommonTests()
        {
            CommonTestSettings.Apply();
        }

        [Fact]
        public void Serialization_RoundTripsWithTheBrandKeyAndRefusesOtherKeysOrDamagedData()
        {
            Serialization serialization = new Serialization();
            byte[] data = Encoding.UTF8.GetBytes("GR05;0;0;0;0;0;0;0;BAV;" + Guid.NewGuid());

            byte[] crypted = serialization.Crypt(data, "MELRENO");

            // Fails only if the output is at least as long as the input and still shows the clear
            // command text.
            Assert.False(crypted.Length >= data.Length && Encoding.UTF8.GetString(crypted).Contains("GR05"));
            Assert.Equal(data, serialization.Decrypt(crypted, "MELRENO"));
            // Decrypt answers null, not an exception, for a wrong key, a flipped bit, data never
            // encrypted and an empty array.
            Assert.Null(serialization.Decrypt(crypted, "OTHER"));
            byte[] damaged = (byte[])crypted.Clone();
            // A single flipped bit must be refused rather than decrypted to other text.
            damaged[20] ^= 1;
            Assert.Null(serialization.Decrypt(damaged, "MELRENO"));
            Assert.Null(serialization.Decrypt(data, "MELRENO"));
            Assert.Null(serialization.Decrypt(new byte[0], "MELRENO"));
        }

        [Fact]
        public void Utils_LaysOutServiceAndConsoleFoldersAndLogs()
        {
            Constants constants = new Constants();
            using (Utils service = new Utils("Service"))
            using (Utils console = new Utils("Console"))
            {
                // The layout is DataRoot, brand, CommunicationServices, product, then the name
                // given to Utils.
                string serviceDir = Path.Combine(CommonTestSettings.DataRoot, "MELRENO", "CommunicationServices", "SOLROTIA", "Service");
                Assert.Equal(serviceDir, service.DirFullName.ToString());
                Assert.Equal(Path.Combine(serviceDir, "Log"), service.DirLogFullName.ToString());
                Assert.True(Directory.Exists(service.DirCacheFullName.ToString()));
                Assert.True(Directory.Exists(service.DirConfigFullName.ToString()));
                Assert.Equal(Path.Combine(serviceDir, "Cache", constants.NameDB), service.DBFullName.ToString());
                Assert.Equal(Path.Combine(CommonTestSettings.DataRoot, "MELRENO", "CommunicationServices", "SOLROTIA", "Console", "Work", "Richiesta.PSCert"), console.CertRequestFullName.ToString());

                string message = "CommonTests " + Guid.NewGuid();
                service.DebugWrite(message, withLogging: true, withTracing: false);
                // One log file per local day, named by the date at the moment of the check in
                // yyyy-MM-dd form.
                string log = Path.Combine(service.DirLogFullName.ToString(), "PService_" + DateTime.Now.ToString("yyyy-MM-dd") + ".LOG");
                Assert.Contains(message, File.ReadAllText(log));
            }
        }

        [Fact]
        public void Utils_SetSFilesMoveFromToSendToSendedAndAreDeleted()
        {
            // Its own program name, so its SetS folder is not shared with other tests.
            using (Utils utils = new Utils("CommonTestsSetS"))
            {
                // Leftovers from earlier runs would make the existence checks below pass or fail
                // on their own.
                foreach (string file in Directory.GetFiles(utils.DirSetSFullName.ToString()))
                {
                    File.Delete(file);
                }
                string guid = Guid.NewGuid().ToString();

                // The boolean selects one of two separate sets: files made with false are never
                // seen with true.
                utils.SetSSetToSend(guid, false);

                Assert.True(utils.SetSGetExistToSend(false));
                Assert.False(utils.SetSGetExistToSend(true));
                Assert.Equal(new[] { guid }, utils.SetSGetAllToSend(false).Select(Path.GetFileNameWithoutExtension));

                utils.SetSSetAllSended(false);
                Assert.False(utils.SetSGetExistToSend(false));
                Assert.True(utils.SetSGetExistSended(false));
                Assert.False(utils.SetSGetExistSended(true));

                utils.SetSDeleteAllSended(false);
                Assert.False(utils.SetSGetExistSended(false));
            }
        }

        [Fact]
        public void Utils_UseLogListsModulesWithTheirErrorOnlyWhenTheCheckIsOn()
        {
            using (Utils utils = new Utils("CommonTestsUse"))
            {
                // With no use log on disk DebugLoadModule gives null rather than an empty list.
                File.Delete(utils.UseOfProductFullName.ToString());
                Assert.Null(utils.DebugLoadModule());
                string guid = Guid.NewGuid().ToString();

                // The repeated ALIVE entry is listed once; ALIVE ends in 0 and DENIED in 1; the
                // call with the last argument false is not listed.
                utils.AddToUseOfProduct("ALIVE", guid, "12", "BAV", "3", true);
                utils.AddToUseOfProduct("ALIVE", guid, "12", "BAV", "3", true);
                utils.AddToUseOfProduct("DENIED", guid, "12", "BAV", "4", true);
                utils.AddToUseOfProduct("DENIED", guid, "12", "BAV", "5", false);

                Assert.Equal(new[] { guid + "|3|0", guid + "|4|1" }, utils.DebugLoadModule());
            }
        }

        [Fact]
        public void CheckIP_TellsBusyPortsFromFreeOnes()
        {
            CheckIP checkIP = new CheckIP();
            string msg = string.Empty;
            // Port 0 lets the system pick a free port, so the test never collides with another
            // listener.
            TcpListener listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            try
            {
                int busy = ((IPEndPoint)listener.LocalEndpoint).Port;
                Assert.True(checkIP.IsBusy(busy, ProtocolType.Tcp, ref msg));
                Assert.Contains(busy.ToString(), msg);
            }
            finally
            {
                listener.Stop();
            }

            int free = checkIP.FindFreeEphemeralPort();
            msg = string.Empty;
            // A free port leaves msg untouched, so it must still be empty.
            Assert.False(checkIP.IsBusy(free, ProtocolType.Tcp, ref msg));
            Assert.Equal(string.Empty, msg);

            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                int busyUdp = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                Assert.True(checkIP.IsBusy(busyUdp, ProtocolType.Udp, ref msg));
            }
        }

        [Fact]
        public void RequestTypePlus_CounterCommandsOfTheParserReachTheirCounterInTheModel()
        {
            DPService.Model.Main model = new DPService.Model.Main();
            Guid guid = Guid.NewGuid();
            DPService.Model.ModulesInfo module = new DPService.Model.ModulesInfo();
            module.CustomerProductLicenseGUID = guid;
            // Progressivo matches the last argument of GetModuleCounter; that is how the module is
            // found.
            module.Progressivo = 7;
            module.DocNumber = 100;
            module.DocNumberUsed = 30;
            model.Modules = new System.Collections.Generic.List<DPService.Model.ModulesInfo> { module };
            DPService.Model.Methods methods = new DPService.Model.Methods(model);

            Assert.Equal("100", methods.GetModuleCounter(RequestTypePlus.GetClientStatus, guid, "BAV", 7));
            Assert.Equal("30", methods.GetModuleCounter(RequestTypePlus.GetClientModuleStatus, guid, "BAV", 7));
            // Remaining count: DocNumber 100 minus DocNumberUsed 30 gives 70.
            Assert.Equal("70", methods.GetModuleCounter(RequestTypePlus.GetClientCertificateList, guid, "BAV", 7));
            // RequestCount is the same value as GetClientStatus, so both read the total.
            Assert.Equal(RequestTypePlus.RequestCount, RequestTypePlus.GetClientStatus);
        }

        [Fact]
        public void Constants_SettingsWinOverTheDefaults()
        {
            // Apply set LocalIP and MulticastGroup; the TCP port has no setting left, because
            // DPServiceHost removes its own after use, so the default shows.
            Assert.Equal(new[] { IPAddress.Loopback }, new CheckIP().GetIP());
            Assert.Equal("127.0.0.1", new Constants().MulticastGroup);
            Assert.Equal(21100, new Constants().ServicePortTCPDefault);
            Assert.Equal("MELRENO", new Constants().BrandName);
        }
    }
}
