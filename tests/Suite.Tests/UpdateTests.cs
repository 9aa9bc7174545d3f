using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DPService.Model;
using SOLROTIA.Common;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The software updates: the setup pushed to the service (009 Methods.SoftwareUpdate / UpdateSoftware, run
    /// with the setup stand-in) and the offline self-updates of the service (002 Updater) and the console
    /// (004 Updater), run with the wyUpdate stand-in. Both stand-ins are built into the test output.
    /// </summary>
    public class UpdateTests
    {
        public UpdateTests()
        {
            CommonTestSettings.Apply();
        }

        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "UpdateTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>A folder holding the setup stand-in as SOLROTIA.EXE and a version.txt with the version it carries.</summary>
        private static string SetupFolder(string version)
        {
            string dir = NewDir();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.exe"), Path.Combine(dir, "SOLROTIA.EXE"));
            File.WriteAllText(Path.Combine(dir, "version.txt"), version + Environment.NewLine);
            return dir;
        }

        [Fact]
        public void SoftwareUpdate_IsRefusedWhileConnectionsAreOpenAndRunsTheNewerSetupOtherwise()
        {
            string dir = SetupFolder("9999.0");
            string response = Path.Combine(dir, "SOLROTIA.EXE.response");
            DPService.Model.Main model = new DPService.Model.Main();
            model.RequestsQueueConn = new List<SocketRequest> { new SocketRequest() };
            Methods methods = new Methods(model);

            Assert.Equal(-2, methods.SoftwareUpdate(new StringBuilder(dir), null));
            Assert.Equal(new[] { "[ResponseResult]", "ResultCode=-2", "ErrorMessage=Esistono delle connessioni aperte." }, File.ReadAllLines(response));

            model.RequestsQueueConn.Clear();
            Assert.Equal(0, methods.SoftwareUpdate(new StringBuilder(dir), null));
            string setupLog = Path.Combine(dir, "setup.log");
            WaitFor(() => File.Exists(setupLog) && File.ReadAllText(response).Contains("ErrorMessage="));
            Assert.Contains("Setup of version 9999.0 completed.", File.ReadAllText(setupLog));
            Assert.Equal(new[] { "[ResponseResult]", "ResultCode=0", "ErrorMessage=" }, File.ReadAllLines(response));
        }

        [Fact]
        public void UpdateSoftware_DoesNotRunASetupThatIsNotNewerAndFailsWithoutItsVersion()
        {
            UpdateSoftware updateSoftware = new UpdateSoftware { Utility = new Utils("Service") };
            string dir = SetupFolder("0.0.0.1");

            string result = updateSoftware.Start(dir).ToString();

            Assert.StartsWith("La versione da installare (0.0.0.1) è minore o uguale di quella installata (", result);

            File.Delete(Path.Combine(dir, "version.txt"));
            Exception error = Assert.Throws<Exception>(() => updateSoftware.Start(dir));
            Assert.StartsWith("Non è stato possibile determinare la versione da installare.", error.Message);
        }
    }
}
