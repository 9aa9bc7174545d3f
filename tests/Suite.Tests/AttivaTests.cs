using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using SOLROTIA.Common;
using TelnoTia.Model;
using TelnoTia.View;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// Runs Attiva.exe as the console does (its own process, under the test's X display), with a
    /// private HOME and an Attiva.exe.config whose UrlWS points at the stand-in.
    /// </summary>
    [Collection("Attiva process")]
    public class AttivaTests : IDisposable
    {
        private static readonly string AttivaDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../TalveNix/bin/Debug"));
        private readonly string root = Path.Combine(Path.GetTempPath(), "attiva-" + Guid.NewGuid().ToString("N"));

        private string WorkDir { get { return Path.Combine(root, "home/MELRENO/CommunicationServices/SOLROTIA/Console"); } }

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        private int Run(string exeName, string url, params string[] args)
        {
            string app = Path.Combine(root, "app");
            Directory.CreateDirectory(app);
            foreach (string file in Directory.GetFiles(AttivaDir, "*.dll"))
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            File.Copy(Path.Combine(AttivaDir, "Attiva.exe"), Path.Combine(app, exeName));
            File.Copy(Path.Combine(AttivaDir, "Attiva.exe.config"), Path.Combine(app, exeName + ".config"));
            return Start(Path.Combine(app, exeName), url, args);
        }

        /// <summary>Runs an Attiva whose config lies beside it, pointed at the given URL.</summary>
        private int Start(string exe, string url, params string[] args)
        {
            File.WriteAllText(exe + ".config", File.ReadAllText(exe + ".config").Replace("http://127.0.0.1:8731/RequestCode.asmx", url));
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"") { UseShellExecute = false };
            info.EnvironmentVariables["HOME"] = Path.Combine(root, "home");
            info.EnvironmentVariables.Remove("http_proxy");
            info.EnvironmentVariables.Remove("HTTP_PROXY");
            using (Process process = Process.Start(info))
            {
                bool ended = process.WaitForExit(120000);
                if (!ended)
                    process.Kill();
                Assert.True(ended, "Attiva did not end");
                return (sbyte)process.ExitCode;
            }
        }

        private string Request()
        {
            Directory.CreateDirectory(root);
            string request = Path.Combine(root, "Richiesta.PSCert");
            File.WriteAllBytes(request, new byte[] { 1, 2, 3 });
            return request;
        }

        [Theory]
        [InlineData("Get2", new string[0])]
        [InlineData("Get4", new[] { "/CA1:AB12 ", "/CA2: CD34" })]
        [InlineData("GetOld2", new[] { "/CC:C001", "/HWID:HW01" })]
        public void SilentRun_SendsTheRequest_WritesTheRefusalAndExitsMinusOne(string operation, string[] extra)
        {
            using (ActivationStandIn standIn = new ActivationStandIn())
            {
                string request = Request();
                string[] args = new string[extra.Length + 3];
                args[0] = "/INPUTFILE:" + request;
                args[1] = "/outputdir:" + root;
                args[2] = "/SILENT";
                extra.CopyTo(args, 3);
                Assert.Equal(-1, Run("Attiva.exe", standIn.Url, args));
                Assert.Equal("Errore : " + operation + " - " + ActivationService.Program.Refusal + " (Codice errore : 2)", File.ReadAllText(Path.Combine(WorkDir, "Work/Attiva.response")));
                Assert.False(File.Exists(Path.Combine(root, "Certificato.PSCert")));
            }
        }

        [Fact]
        public void SilentRun_WithoutInputFile_StopsBeforeTheService()
        {
            Directory.CreateDirectory(root);
            Assert.Equal(-1, Run("Attiva.exe", "http://127.0.0.1:9/RequestCode.asmx", "/INPUTFILE:" + Path.Combine(root, "missing.PSCert"), "/OUTPUTDIR:" + root, "/SILENT"));
            Assert.False(File.Exists(Path.Combine(WorkDir, "Work/Attiva.response")));
        }

        [Fact]
        public void SilentRun_WhenTheSavedProxyFails_RetriesWithTheDefaultProxy()
        {
            using (ActivationStandIn standIn = new ActivationStandIn())
            {
                string request = Request();
                Directory.CreateDirectory(Path.Combine(WorkDir, "Config"));
                // A manual proxy whose address can't be used; the password is "" encrypted with the proxy key.
                File.WriteAllText(Path.Combine(WorkDir, "Config/Proxy.config"), "<ProxySetup><ProxySet>Manual</ProxySet><ProxyAddress>proxy non valido</ProxyAddress><ProxyPort>8080</ProxyPort><ProxyPassword>o9hqtsSitl+5k0Ln8TDpXQ==</ProxyPassword></ProxySetup>");
                Assert.Equal(-1, Run("Attiva.exe", standIn.Url, "/INPUTFILE:" + request, "/OUTPUTDIR:" + root, "/SILENT"));
                Assert.EndsWith("(Codice errore : 2)", File.ReadAllText(Path.Combine(WorkDir, "Work/Attiva.response")));
            }
        }

        /// <summary>Mono's own call that sets the arguments Environment.GetCommandLineArgs returns.</summary>
        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        [Fact]
        public void ConsoleExport_LeavesAFolderFromWhichAttivaRuns()
        {
            CommonTestSettings.Apply();
            string folder = Path.Combine(root, "export");
            Directory.CreateDirectory(folder);
            // The presenter copies from Application.StartupPath, the folder of args[0]: the console's, as TelnoTia.exe runs it.
            string[] args = Environment.GetCommandLineArgs();
            mono_runtime_set_main_args(1, new[] { Path.Combine(AttivaDir, "../../../TelnoTia/bin/Debug/TelnoTia.exe") });
            try
            {
                using (TelnoTia.Presenter.Console console = new TelnoTia.Presenter.Console())
                {
                    ucCustomerPrimary customer = new ucCustomerPrimary();
                    console.RegisterView(customer);
                    // The view raises the command with the folder the user chose; the boxes are answered Yes.
                    using (ViewsTests.Show(customer))
                    using (ViewsTests.AnswerYes())
                        ViewsTests.Raise(customer, "cmdCertManualExport", folder);
                }
            }
            finally
            {
                mono_runtime_set_main_args(args.Length, args);
            }
            Assert.True(File.Exists(Path.Combine(folder, "leggimi.htm")));
            // Impostazioni > Salva with a password: the console's proxy file, which Attiva reads from the console's folder.
            Utils consoleUtils = new Utils("Console");
            try
            {
                using (Methods model = new Methods(new Main(), new Proxy()))
                    Assert.Equal(0, model.SetModelProxyLocal(new ProxySetup { ProxySet = ProxySetType.NoProxy, ProxyPassword = "segreta" }).Status);
                string config = Path.Combine(folder, "Attiva.exe.config");
                File.WriteAllText(config, File.ReadAllText(config).Replace("<appSettings>", "<appSettings><add key=\"DataRoot\" value=\"" + CommonTestSettings.DataRoot + "\" />"));
                using (ActivationStandIn standIn = new ActivationStandIn())
                {
                    Assert.Equal(-1, Start(Path.Combine(folder, "Attiva.exe"), standIn.Url, "/INPUTFILE:" + Request(), "/OUTPUTDIR:" + root, "/SILENT"));
                    Assert.Equal("Errore : Get2 - " + ActivationService.Program.Refusal + " (Codice errore : 2)", File.ReadAllText(Path.Combine(consoleUtils.DirWorkFullName.ToString(), "Attiva.response")));
                }
            }
            finally
            {
                File.Delete(consoleUtils.ProxyFullName.ToString());
            }
        }

        [Fact]
        public void Run_AsAttiva45_LogsItsOwnName()
        {
            Directory.CreateDirectory(root);
            Run("Attiva45.exe", "http://127.0.0.1:9/RequestCode.asmx", "/SILENT");
            Assert.Contains(";Richiamo di Attiva45.exe", File.ReadAllText(Directory.GetFiles(Path.Combine(WorkDir, "Log"))[0]));
        }
    }
}
