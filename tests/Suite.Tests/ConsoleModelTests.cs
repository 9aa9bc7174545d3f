using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SOLROTIA.Common;
using SOLROTIA.Plugin;
using TelnoTia.Model;
using Xunit;

namespace Suite.Tests
{
    /// <summary>The console's ini (Config.config) is one file for the run; its users take turns.</summary>
    [CollectionDefinition("Console config")]
    public class ConsoleConfigCollection { }

    /// <summary>
    /// One service for all tests of the class, stopped after the last one.
    /// </summary>
    public sealed class ConsoleModelFixture : IDisposable
    {
        public readonly DPServiceHost Host = new DPServiceHost();

        public void Dispose()
        {
            Host.Dispose();
        }
    }

    /// <summary>TelnoTia.Model.Methods driving a DPService started on this machine, through ModelTCP.</summary>
    [Collection("Console config")]
    public class ConsoleModelTests : IClassFixture<ConsoleModelFixture>, IDisposable
    {
        private readonly DPServiceHost host;
        private readonly string consoleIni;
        private readonly List<Methods> consoles = new List<Methods>();

        public ConsoleModelTests(ConsoleModelFixture fixture)
        {
            CommonTestSettings.Apply();
            host = fixture.Host;
            // Deleting the console ini makes every test start with no saved service address.
            consoleIni = new Utils("Console").ConfigFullName.ToString();
            File.Delete(consoleIni);
        }

        public void Dispose()
        {
            // Closing every console made here frees the service's console slot, so the next test's
            // console is not locked out.
            consoles.ForEach(console => console.Dispose());
            File.Delete(consoleIni);
        }

        /// <summary>
        /// All consoles go through here so that Dispose closes them.
        /// </summary>
        private Methods Console(Main main, Proxy proxy)
        {
            Methods console = new Methods(main, proxy);
            consoles.Add(console);
            return console;
        }

        private Methods Connected(Main main)
        {
            Methods console = Console(main, new Proxy());
            console.SaveServiceIP("127.0.0.1:" + host.TcpPort);
            string msgErr = null;
            Assert.True(console.TCPStart(ref msgErr), msgErr);
            return console;
        }

        [Fact]
        public void TCPStart_UsesTheSavedAddress_AndTheModelLearnsItIsLocal()
        {
            Main main = new Main();
            List<string> changed = new List<string>();
            main.SOLROTIAModelRaisePropertyChangedEvent += (s, e) => changed.Add(e.PropertyName);

            Connected(main);

            Assert.Equal(host.TcpPort, main.DPServiceIP.HostPort);
            Assert.True(main.IsServiceLocal);
            Assert.Contains("IPDPService", changed);
            // The ini is compared in upper case, so the key's spelling in the file does not
            // matter.
            Assert.Contains("SERVICEIPAUTHENTICATED=127.0.0.1:" + host.TcpPort, File.ReadAllText(consoleIni).ToUpper());

            changed.Clear();
            // A name under .invalid never resolves, so the service can no longer count as local.
            main.DPServiceIP = new IPDPS { HostNameOrAddress = "no-such-host.invalid", HostPort = host.TcpPort };
            Assert.False(main.IsServiceLocal);
            Assert.Contains("IPDPService", changed);
        }

        [Fact]
        public void TCPStart_WithASavedAddressThatFails_DoesNotLookForAnother()
        {
            Methods console = Console(new Main(), new Proxy());
            // A port just found free, so the connection is refused.
            string closed = "127.0.0.1:" + new CheckIP().FindFreeEphemeralPort();
            console.SaveServiceIP(closed);
            string msgErr = null;

            Assert.False(console.TCPStart(ref msgErr));
            Assert.Contains(closed, msgErr);
            // A failed address stays saved; TCPStart does not overwrite it.
            Assert.Equal(closed, console.LoadServiceIP());
        }

        [Fact]
        public void UpdateSocketConsole_LocksOutASecondConsole_UntilTheFirstCloses()
        {
            Methods first = Connected(new Main());
            // Status 1 means the console lock was granted, 2 that another console holds it.
            Assert.Equal(1, first.UpdateSocketConsole().Status);

            Methods second = Connected(new Main());
            ResponseMessage locked = second.UpdateSocketConsole();
            Assert.Equal(2, locked.Status);
            Assert.Equal(new List<string> { "Una SOLROTIA Console risulta essere gia' collegata." }, locked.message);

            // Closing the first console is what frees the lock for the second.
            first.TCPStop();
            string msgErr = null;
            Assert.True(second.TCPStart(ref msgErr), msgErr);
            // As the presenter's ConnectToService, wait before the lock: the service frees closed slots as it sees them.
            Thread.Sleep(500);
            Assert.Equal(1, second.UpdateSocketConsole().Status);
        }

        [Fact]
        public void GetModelConsole_ReadsTheServiceModelAndItsProxy()
        {
            Main main = new Main();
            Proxy proxy = new Proxy();
            List<string> proxyChanged = new List<string>();
            proxy.SOLROTIAModelRaisePropertyChangedEvent += (s, e) => proxyChanged.Add(e.PropertyName);
            Methods console = Console(main, proxy);
            console.SaveServiceIP("127.0.0.1:" + host.TcpPort);
            string msgErr = null;
            Assert.True(console.TCPStart(ref msgErr), msgErr);

            ResponseMessage response = console.GetModelConsole(false);

            Assert.Equal(0, response.Status);
            Assert.Equal(new Constants().NameDB, main.NameDB);
            Assert.NotEqual(default(DateTime), main.ServiceStartTime);
            Assert.NotNull(main.Domain);
            Assert.NotNull(main.Infos);
            // Copying the service's proxy into the console proxy raises its change events.
            Assert.Contains("ProxyPassword", proxyChanged);
            Assert.Equal(proxy.ProxySet, main.ProxySetupService.ProxySet);
        }

        [Fact]
        public void KeepAliveAndStartTimeout_ReachTheServiceModel()
        {
            Main main = new Main();
            Methods console = Connected(main);
            Assert.Equal(0, console.GetModelConsole(false).Status);
            // Read before the change and restored in finally, because the service is shared and
            // these values persist on disk and in the registry.
            TimeSpan maxTime = main.MaxTime;
            int servicesTimeout = main.ServicesTimeout;
            try
            {
                Assert.Equal(1, console.SendKeepAlive(new TimeSpan(1, 30, 5)).Status);
                Assert.Equal(1, console.SetTimeoutStartService(TimeSpan.FromSeconds(95)).Status);
                // The registry holds milliseconds: 95 s gives 95000. Writing it needs rights on
                // HKLM.
                Assert.Equal(95000, Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control").GetValue("ServicesPipeTimeout"));
                Assert.Equal(0, console.GetModelConsole(false).Status);
                Assert.Equal(new TimeSpan(1, 30, 5), main.MaxTime);
                Assert.Equal(95, main.ServicesTimeout);
            }
            finally
            {
                console.SendKeepAlive(maxTime);
                console.SetTimeoutStartService(TimeSpan.FromSeconds(servicesTimeout));
            }
        }

        [Fact]
        public void GetLog_ReturnsTheServiceLogOfTheDay()
        {
            Methods console = Connected(new Main());
            Assert.Equal(1, console.UpdateSocketConsole().Status);

            ResponseMessage log = console.GetLog(DateTime.Today);

            Assert.Equal(0, log.Status);
            // The service logs each answer it sends, here the PASS of the console lock.
            Assert.Contains("ToSend:PASS|", log.message[0]);
        }

        [Fact]
        public void ACommandTheServiceRefuses_IsStatusMinusOne_WithItsMessage()
        {
            Methods console = Connected(new Main());

            // A day with no log file.
            ResponseMessage log = console.GetLog(new DateTime(2001, 2, 3));

            Assert.Equal(-1, log.Status);
            Assert.Equal(new List<string> { "File di log non esistente." }, log.message);
        }

        [Fact]
        public void GetRegistrationData_ReadsTheSingleFrameAnswerOfTheClientCommands()
        {
            ResponseMessage response = Connected(new Main()).GetRegistrationData(5, Guid.NewGuid());

            // Without a licence the service answers STOP;<ids>, one frame, with no text for the console.
            Assert.Equal(-1, response.Status);
            Assert.Empty(response.message);
        }

        [Fact]
        public void ACommandWithoutConnection_IsStatusMinusOne()
        {
            ResponseMessage response = Console(new Main(), new Proxy()).GetModelConsole(false);

            Assert.Equal(-1, response.Status);
            Assert.Equal(new List<string> { "Servizio non collegato." }, response.message);
        }

        [Fact]
        public void ReceivePlus_FindsTheMessageFrame_WhenTheClassPartHoldsFrameMarks_AndComesInPieces()
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                ModelTCP modelTCP = new ModelTCP(new Main());
                IPDPS address = new IPDPS();
                address.HostNameOrAddress = "127.0.0.1";
                address.HostPort = ((IPEndPoint)peer.LocalEndpoint).Port;
                string msgErr = null;
                Assert.True(modelTCP.Open(address, false, ref msgErr), msgErr);
                // The class part holds FF FE pairs, so the receiver must not end the frame there.
                byte[] classPart = { 1, 0xFF, 0xFE, 0xFF, 0xFE, 2 };
                List<byte> reply = new List<byte>(DPServiceHost.Frame(classPart));
                reply.AddRange(DPServiceHost.Frame(new Serialization().Crypt(Encoding.ASCII.GetBytes("Fatto.|PASS|"), new Constants().BrandName)));
                using (Socket service = peer.AcceptSocket())
                {
                    // Five bytes, then the rest after a pause: the frame arrives split inside its
                    // class part.
                    service.Send(reply.GetRange(0, 5).ToArray());
                    Thread.Sleep(300);
                    service.Send(reply.GetRange(5, reply.Count - 5).ToArray());

                    byte[] buffer = null;
                    ResponseMessage response = modelTCP.ReceivePlus(ref buffer, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));

                    Assert.Equal(0, response.Status);
                    Assert.Equal("Fatto.|PASS|", response.message[0]);
                    // The first frame's content comes back in buffer unchanged.
                    Assert.Equal(classPart, buffer);
                }
                modelTCP.Dispose();
            }
            finally
            {
                peer.Stop();
            }
        }
    }
}
