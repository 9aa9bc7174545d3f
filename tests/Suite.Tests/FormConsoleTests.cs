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

        /// <summary>Runs Program's FormConsole connected to the service, on its own thread with its own message
        /// loop as Program runs it; <paramref name="shown"/> runs once the form is shown (it connects then).</summary>
        private string ShowForm(Action<FormConsole> shown)
        {
            string serviceIP = "127.0.0.1:" + host.TcpPort;
            // The console reads SERVICEIP from its ini; the presenter starts from SERVICEIPAUTHENTICATED.
            File.WriteAllLines(new Utils("Console").ConfigFullName.ToString(), new[] { "SERVICEIP=" + serviceIP, "SERVICEIPAUTHENTICATED=" + serviceIP });
            Thread window = new Thread(() =>
            {
                using (FormConsole form = new FormConsole())
                {
                    form.Shown += delegate
                    {
                        shown(form);
                        form.BeginInvoke(new MethodInvoker(form.Close));
                    };
                    Application.Run(form);
                }
            });
            window.SetApartmentState(ApartmentState.STA);
            window.Start();
            Assert.True(window.Join(TimeSpan.FromSeconds(90)));
            return serviceIP;
        }

        [Fact]
        public void FormConsole_ConnectsToTheConfiguredServiceAndTakesTheConsoleLock()
        {
            string state = null;
            string serviceIP = ShowForm(form =>
            {
                state = form.Controls.OfType<StatusStrip>().Single().Items["statusConnection"].Text;
                using (TcpClient other = host.Connect())
                {
                    // The service now refuses a second console.
                    state += "|" + string.Join("|", DPServiceHost.Send(other, "SOLROTIA_UPDCONSOLE", 2));
                }
            });

            Assert.StartsWith("Connesso a " + serviceIP + "|", state);
            Assert.Contains("LOCK", state);
        }

        [Fact]
        public void FormConsole_UpdateServiceShowsTheServiceRefusalOfAnOlderSetupAsAnError()
        {
            string dir = Path.Combine(Path.GetTempPath(), "FormConsoleTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.exe"), Path.Combine(dir, "SOLROTIA.EXE"));
            File.WriteAllText(Path.Combine(dir, "version.txt"), "0.0.0.1");
            ResponseMessage response = null;

            ShowForm(form => response = form.UpdateService(dir));
            Directory.Delete(dir, true);

            // The service answers PASS and leaves its refusal in SOLROTIA.EXE.response.
            Assert.Equal(-1, response.Status);
            Assert.Equal("PASS", response.message[0]);
            Assert.StartsWith("La versione da installare (0.0.0.1) è minore o uguale di quella installata (", response.message[1]);
        }
    }
}
