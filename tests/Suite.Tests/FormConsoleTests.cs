using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SOLROTIA.Common;
using TelnoTia;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The service is started by the fixture, outside the test: xunit waits for the operations a test
    /// starts, and the service's background worker runs for as long as the service.
    /// </summary>
    [Collection("Console config")]
    public class FormConsoleTests : IClassFixture<DPServiceFixture>
    {
        private readonly DPServiceHost host;

        public FormConsoleTests(DPServiceFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void FormConsole_ConnectsToTheConfiguredServiceAndTakesTheConsoleLock()
        {
            string serviceIP = "127.0.0.1:" + host.TcpPort;
            // The console reads SERVICEIP from its ini; the presenter starts from SERVICEIPAUTHENTICATED.
            File.WriteAllLines(new Utils("Console").ConfigFullName.ToString(), new[] { "SERVICEIP=" + serviceIP, "SERVICEIPAUTHENTICATED=" + serviceIP });

            // The window runs its own message loop on its own thread, as Program runs it.
            string state = null;
            Thread window = new Thread(() =>
            {
                using (FormConsole form = new FormConsole())
                {
                    // The form connects when it is first shown.
                    form.Shown += delegate
                    {
                        state = form.Controls.OfType<StatusStrip>().Single().Items["statusConnection"].Text;
                        using (TcpClient other = host.Connect())
                        {
                            // The service now refuses a second console.
                            state += "|" + string.Join("|", DPServiceHost.Send(other, "SOLROTIA_UPDCONSOLE", 2));
                        }
                        form.BeginInvoke(new MethodInvoker(form.Close));
                    };
                    Application.Run(form);
                }
            });
            window.SetApartmentState(ApartmentState.STA);
            window.Start();
            Assert.True(window.Join(TimeSpan.FromSeconds(90)));

            Assert.StartsWith("Connesso a " + serviceIP + "|", state);
            Assert.Contains("LOCK", state);
        }
    }
}
