using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using DPService.Model;
using Microsoft.Win32;
using SOLROTIA.Common;
using SOLROTIA.Plugin;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The software updates: the setup pushed to the service (009 Methods.SoftwareUpdate / UpdateSoftware, run
    /// with the setup stand-in) and the offline self-updates of the service (002 Updater) and the console
    /// (004 Updater), run with the wyUpdate stand-in. Both stand-ins are built into the test output.
    /// </summary>
    [Collection("Attiva process")]
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// xunit disposes each instance after its test, so every folder made by NewDir is removed
        /// then.
        /// </summary>
        private readonly List<string> dirs = new List<string>();

        public UpdateTests()
        {
            CommonTestSettings.Apply();
        }

        public void Dispose()
        {
            foreach (string dir in dirs)
            {
                Directory.Delete(dir, true);
            }
        }

        private string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "UpdateTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            dirs.Add(dir);
            return dir;
        }

        private static void WaitFor(Func<bool> done)
        {
            // The wait lasts at most 300 × 100 ms = 30 s. On timeout it returns silently, and the
            // assertion that follows fails.
            for (int i = 0; i < 300 && !done(); i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>A folder holding the setup stand-in as SOLROTIA.EXE and a version.txt with the version it carries.</summary>
        private string SetupFolder(string version)
        {
            string dir = NewDir();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.exe"), Path.Combine(dir, "SOLROTIA.EXE"));
            // The version is written as a line with a trailing newline.
            File.WriteAllText(Path.Combine(dir, "version.txt"), version + Environment.NewLine);
            return dir;
        }

        [Fact]
        public void SoftwareUpdate_IsRefusedWhileConnectionsAreOpenAndRunsTheNewerSetupOtherwise()
        {
            string dir = SetupFolder("9999.0");
            File.Copy(Path.Combine(dir, "SOLROTIA.EXE"), Path.Combine(dir, "iSOLROTIA.EXE"));   // both setups: SOLROTIA.EXE runs, with its own switches
            string response = Path.Combine(dir, "SOLROTIA.EXE.response");
            DPService.Model.Main model = new DPService.Model.Main();
            // One queued connection is enough for the refusal with -2.
            model.RequestsQueueConn = new List<SocketRequest> { new SocketRequest() };
            Methods methods = new Methods(model);

            Assert.Equal(-2, methods.SoftwareUpdate(new StringBuilder(dir), null));
            // The refusal is also written to SOLROTIA.EXE.response, next to the setup.
            Assert.Equal(new[] { "[ResponseResult]", "ResultCode=-2", "ErrorMessage=Esistono delle connessioni aperte." }, File.ReadAllLines(response));

            model.RequestsQueueConn.Clear();
            // 0 means that the setup was started. It runs on its own, so the test waits for its
            // log and response.
            Assert.Equal(0, methods.SoftwareUpdate(new StringBuilder(dir), null));
            string setupLog = Path.Combine(dir, "setup.log");
            WaitFor(() => File.Exists(setupLog) && File.ReadAllText(response).Contains("ErrorMessage="));
            Assert.Contains("Setup of version 9999.0 completed.", File.ReadAllText(setupLog));
            Assert.Equal(new[] { "[ResponseResult]", "ResultCode=0", "ErrorMessage=" }, File.ReadAllLines(response));
        }

        [Fact]
        public void SoftwareUpdate_IsRefusedWhileAttivaRuns()
        {
            string dir = SetupFolder("9999.0");
            // Attiva.exe is found four folders above the test output.
            string attiva = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../TalveNix/bin/Debug/Attiva.exe"));
            // HOME points at the test folder, so the files Attiva writes stay inside it. The input
            // file does not exist.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + attiva + "\" \"/INPUTFILE:" + Path.Combine(dir, "missing.PSCert") + "\"") { UseShellExecute = false };
            info.EnvironmentVariables["HOME"] = dir;
            using (Process process = Process.Start(info))
            {
                try
                {
                    // HasExited is checked afterwards, so -3 is known to have come while Attiva
                    // was still running.
                    Assert.Equal(-3, new Methods(new DPService.Model.Main()).SoftwareUpdate(new StringBuilder(dir), null));
                    Assert.False(process.HasExited);
                }
                finally
                {
                    // Attiva is killed in finally so that it never outlives the test. The
                    // collection keeps other Attiva tests apart.
                    process.Kill();
                }
            }
        }

        [Fact]
        public void UpdateSoftware_DoesNotRunASetupThatIsNotNewerAndFailsWithoutItsVersion()
        {
            UpdateSoftware updateSoftware = new UpdateSoftware { Utility = new Utils("Service") };
            string dir = SetupFolder("0.0.0.1");

            string result = updateSoftware.Start(dir).ToString();

            // A setup that is not newer gives a message instead of an exception.
            Assert.StartsWith("La versione da installare (0.0.0.1) è minore o uguale di quella installata (", result);

            File.Delete(Path.Combine(dir, "version.txt"));
            // Without version.txt a plain Exception is thrown, not a message.
            Exception error = Assert.Throws<Exception>(() => updateSoftware.Start(dir));
            Assert.StartsWith("Non è stato possibile determinare la versione da installare.", error.Message);
        }

        private static void Package(string zip, string entry, string version)
        {
            // The zip holds one entry whose text is "Version=<version>", the same form as the
            // installed wyc.
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(entry).Open()))
            {
                writer.WriteLine("Version=" + version);
            }
        }

        /// <summary>The service's Updater with the share of HKLM\Software\&lt;RegistryWy&gt; SharePath pointed at share while it is made.</summary>
        private static DPService.Updater ServiceUpdater(Utils utils, string share)
        {
            // The earlier SharePath is saved and is restored, or deleted if there was none, once
            // the Updater is built.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\" + new Constants().RegistryWy))
            {
                object sharePath = key.GetValue("SharePath");
                key.SetValue("SharePath", share);
                try
                {
                    return new DPService.Updater(utils);
                }
                finally
                {
                    if (sharePath == null)
                        key.DeleteValue("SharePath");
                    else
                        key.SetValue("SharePath", sharePath);
                }
            }
        }

        [Fact]
        public void ServiceUpdater_RunsTheUpdaterForANewerPackageOnlyAndReportsTheInstallAtTheNextStart()
        {
            string share = NewDir();
            string updates = Path.Combine(share, "SOLROTIA", "ServiceUpd");
            Directory.CreateDirectory(updates);
            string wyc = "UpdateTests.Service.wyc";
            // The installed wyc lives in the output folder, not in dirs, so it is deleted at the
            // end.
            string installed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, wyc);
            File.WriteAllText(installed, "Version=1.0" + Environment.NewLine);
            Package(Path.Combine(updates, "wyserverDPService.zip"), wyc, "2.0");
            File.WriteAllText(Path.Combine(updates, "protectioneserviceoffline.all.to.1.0.zip"), string.Empty);
            Utils utils = new Utils("UpdateTestsService");
            string checkLog = Path.Combine(utils.DirWorkFullName.ToString(), "SOLROTIA.CheckUpdateServiceOffline.log");
            string updateLog = Path.Combine(utils.DirWorkFullName.ToString(), "SOLROTIA.UpdateServiceOffline.log");
            // The log is deleted first, so the Exists checks see only what this test writes.
            File.Delete(checkLog);
            DPService.Updater updater = ServiceUpdater(utils, share);
            updater.VersionInstalled = new Version(1, 0);

            // With only the .to.1.0 marker, which equals the installed version, Start returns 1
            // and writes no check log.
            Assert.Equal(1, updater.Start(wyc));
            Assert.False(File.Exists(checkLog));

            File.WriteAllText(Path.Combine(updates, "protectioneserviceoffline.all.to.2.0.zip"), string.Empty);
            // The .to.2.0 marker makes Start return 2, log the check and run the install.
            Assert.Equal(2, updater.Start(wyc));
            Assert.Contains("Update available: version 2.0 (installed 1.0)", File.ReadAllText(checkLog));
            WaitFor(() => File.Exists(updateLog) && File.ReadAllText(updateLog).Contains("Updated successfully"));
            Assert.Equal("Version=2.0", File.ReadAllText(installed).Trim());

            // The next start reports the install once: it returns 0 and removes the install log.
            Assert.Equal(0, updater.Start(wyc));
            Assert.False(File.Exists(updateLog));
            File.Delete(installed);
        }

        [Fact]
        public void ServiceUpdater_ReportsAFailedInstallAndAFailedCheckWithoutUpdating()
        {
            string share = NewDir();
            string updates = Path.Combine(share, "SOLROTIA", "ServiceUpd");
            Directory.CreateDirectory(updates);
            // The package is not a zip, and an install log with an error is already present.
            File.WriteAllText(Path.Combine(updates, "wyserverDPService.zip"), "not a zip");
            File.WriteAllText(Path.Combine(updates, "protectioneserviceoffline.all.to.2.0.zip"), string.Empty);
            Utils utils = new Utils("UpdateTestsServiceErrors");
            string checkLog = Path.Combine(utils.DirWorkFullName.ToString(), "SOLROTIA.CheckUpdateServiceOffline.log");
            string updateLog = Path.Combine(utils.DirWorkFullName.ToString(), "SOLROTIA.UpdateServiceOffline.log");
            File.WriteAllText(updateLog, "Error: the files are in use");
            File.Delete(checkLog);
            DPService.Updater updater = ServiceUpdater(utils, share);
            updater.VersionInstalled = new Version(1, 0);

            // The first start only reports the earlier failed install. It returns 1, removes that
            // log and does not check.
            Assert.Equal(1, updater.Start("clientOffline.wyc"));
            Assert.False(File.Exists(updateLog));
            Assert.False(File.Exists(checkLog));

            // The second start checks, fails on the package and logs the error.
            Assert.Equal(1, updater.Start("clientOffline.wyc"));
            Assert.Contains("Error: ", File.ReadAllText(checkLog));
            Assert.False(File.Exists(updateLog));
        }

        /// <summary>The console's Updater on share, with its own work folder; returns the check and install log names.</summary>
        private TelnoTia.Updater ConsoleUpdater(string share, out string checkLog, out string updateLog)
        {
            Utils utils = new Utils("UpdateTestsConsole");
            checkLog = Path.Combine(utils.DirWorkFullName.ToString(), "SOLROTIA.CheckUpdateConsoleOffline.log");
            updateLog = Path.Combine(utils.DirWorkFullName.ToString(), "SOLROTIA.UpdateConsoleOffline.log");
            // The log is deleted first, so a check log from an earlier run is not read as this
            // test's.
            File.Delete(checkLog);
            return new TelnoTia.Updater(utils, null, null, share, new string[3]);
        }

        [Fact]
        public void ConsoleUpdater_ReportsNoUpdateWhenThePackageIsNotNewer()
        {
            string share = NewDir();
            string updates = Path.Combine(share, "SOLROTIA", "ConsoleUpd");
            Directory.CreateDirectory(updates);
            string wyc = Path.Combine(share, "client.wyc");
            // The installed wyc and the package both hold 1.5, so there is nothing to install.
            File.WriteAllText(wyc, "Version=1.5" + Environment.NewLine);
            Package(Path.Combine(updates, "wyserverTelnoTia.zip"), "client.wyc", "1.5");
            string checkLog, updateLog;

            ResponseMessage response = ConsoleUpdater(share, out checkLog, out updateLog).Start(wyc);

            Assert.Equal(0, response.Status);
            Assert.Equal(new[] { "Nessun aggiornamento disponibile." }, response.message);
            Assert.Contains("No update: the package holds version 1.5, version 1.5 is installed", File.ReadAllText(checkLog));
        }

        [Fact]
        public void ConsoleUpdater_ReportsTheOutcomeOfAnEarlierInstallOnceAndAFailedCheck()
        {
            string share = NewDir();
            string updates = Path.Combine(share, "SOLROTIA", "ConsoleUpd");
            Directory.CreateDirectory(updates);
            File.WriteAllText(Path.Combine(updates, "wyserverTelnoTia.zip"), "not a zip");
            string checkLog, updateLog;
            TelnoTia.Updater updater = ConsoleUpdater(share, out checkLog, out updateLog);

            // A successful earlier install gives status 0 and is reported once, because its log is
            // removed.
            File.WriteAllText(updateLog, "Updated successfully from version 1.0 to version 1.5 (3 files).");
            ResponseMessage response = updater.Start("clientOffline.wyc");
            Assert.Equal(0, response.Status);
            Assert.Equal(new[] { "Aggiornamento terminato" }, response.message);
            Assert.False(File.Exists(updateLog));

            // A failed install gives -1, with the log text as the second message.
            File.WriteAllText(updateLog, "Error: the files are in use");
            response = updater.Start("clientOffline.wyc");
            Assert.Equal(-1, response.Status);
            Assert.Equal(new[] { "Aggiornamento terminato con ERRORI.", "Error: the files are in use" }, response.message);

            // With no install log left, the start checks the bad package: "no update" comes first,
            // and the error second.
            response = updater.Start("clientOffline.wyc");
            Assert.Equal(-1, response.Status);
            Assert.Equal("Nessun aggiornamento disponibile.", response.message[0]);
            Assert.Contains("Error: ", response.message[1]);
        }
    }
}
