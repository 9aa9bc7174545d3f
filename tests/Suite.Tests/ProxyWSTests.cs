using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// Starts stubs/ActivationService (the always-refusing stand-in of the activation web service)
    /// on a free loopback port, as its README command does, and stops it again.
    /// </summary>
    public sealed class ActivationStandIn : IDisposable
    {
        private readonly Process process;
        public readonly string Url;

        public ActivationStandIn()
        {
            // Port 0 lets the system pick a free port. The probe is stopped so that the child
            // process can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActivationService.exe");
            // The service runs under mono and is given the port as its only argument.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the first line, so Url is used only once the service listens.
            Assert.StartsWith("Listening", process.StandardOutput.ReadLine());
            Url = "http://127.0.0.1:" + port + "/RequestCode.asmx";
        }

        public void Dispose()
        {
            // The wait is bounded, so a process that ignores Kill delays Dispose by 5 s at most.
            process.Kill();
            process.WaitForExit(5000);
        }
    }

    public class ProxyWSTests
    {
        [Fact]
        public void Get2_AtTheStandIn_RaisesTheRefusalWithCodeAndMessage()
        {
            using (ActivationStandIn standIn = new ActivationStandIn())
            using (SOLROTIA.Core.ProxyWS.SolrotiaService ws = new SOLROTIA.Core.ProxyWS.SolrotiaService())
            {
                ws.Url = standIn.Url;
                ws.SetProxy(null);
                SoapException ex = Assert.Throws<SoapException>(() => ws.Get2(new byte[] { 1, 2, 3 }, "MELRENO"));
                // The refusal code and message arrive as the px:code and px:message attributes of
                // the first detail element.
                Assert.Equal("2", ex.Detail.FirstChild.Attributes["px:code"].Value);
                Assert.StartsWith("Get2 - Attivazione rifiutata", ex.Detail.FirstChild.Attributes["px:message"].Value);
            }
        }
    }
}
