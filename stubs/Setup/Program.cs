// STAND-IN of the product's setup packages SOLROTIA.EXE (started with /S /v"/qn SILENTMODE=TRUE" /f2"<dir>\setup.log")
// and iSOLROTIA.EXE (/VERYSILENT /SUPPRESSMSGBOXES /LOG="<dir>\iSOLROTIA.EXE.LOG"), which can't be had here.
// Copy Setup.exe into the update folder under either name, beside version.txt / versionupd.txt
// (first line: the version the setup carries). The service copies it to SetupTemp and starts it; the
// stand-in installs nothing: it reads the version it carries from the folder named in its log switch,
// writes its log there and the "[ResponseResult] ResultCode= ErrorMessage=" file <dir>\SOLROTIA.EXE.response
// (0 and no message when the version was read, -1 and the error otherwise).
using System;
using System.IO;
using System.Linq;

namespace Setup
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string log = args.Where(a => a.StartsWith("/f2", StringComparison.OrdinalIgnoreCase) || a.StartsWith("/LOG=", StringComparison.OrdinalIgnoreCase))
                .Select(a => a.Substring(a.StartsWith("/f2", StringComparison.OrdinalIgnoreCase) ? 3 : 5).Replace('\\', Path.DirectorySeparatorChar)).FirstOrDefault();
            if (log == null)
            {
                Console.Error.WriteLine("Setup: no /f2 or /LOG= switch names the log file.");
                return 1;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(log));
            string setupName = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            int resultCode = 0;
            string errorMessage = string.Empty;
            try
            {
                string versionFile = new[] { "versionupd.txt", "version.txt" }.Select(f => Path.Combine(folder, f)).First(File.Exists);
                Version version = new Version(File.ReadAllLines(versionFile)[0].Trim());
                File.WriteAllText(log, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}Setup of version {4} completed.{3}", DateTime.Now, setupName, string.Join(" ", args), Environment.NewLine, version));
            }
            catch (Exception ex)
            {
                resultCode = -1;
                errorMessage = ex is InvalidOperationException ? "version.txt is missing in " + folder : ex.Message;
            }
            File.WriteAllText(Path.Combine(folder, "SOLROTIA.EXE.response"), string.Format("[ResponseResult]{0}ResultCode={1}{0}ErrorMessage={2}{0}", Environment.NewLine, resultCode, errorMessage));
            return resultCode == 0 ? 0 : 1;
        }
    }
}
