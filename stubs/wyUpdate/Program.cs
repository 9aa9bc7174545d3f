// STAND-IN of wyUpdate.exe, the third-party updater that the service's and the console's Updater
// classes start from their own folder; the real tool can't be had here.
// The package is a zip on the share (-server="<share>\<short>\ServiceUpd|ConsoleUpd\wyserver*.zip")
// holding the program files. The versions are "Version=x.y.z" lines: when the client data file (-cdata,
// relative to this exe's folder) exists, of that file installed and of the package's entry of that name;
// otherwise of VersionUpd.txt or Version.txt beside this exe and of the package's Version.txt.
//   check:   /quickcheck /justcheck /noerr /outputinfo="<file>" -cdata= -server= -updatepath=
//            writes what it found to the output file; exit 2 = update available, 0 = none, 1 = error.
//   install: /fromservice or /skipinfo -logfile="<file>" -cdata= -server= -updatepath=
//            unpacks the package into this exe's folder and logs "Updated successfully" (or the error).
// The proxy switches (-proxy: -proxyu: -proxyp: -proxyd:) are accepted and logged (no password); the
// share is a local folder, so no network is used.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace wyUpdate
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                int at = arg.IndexOfAny(new[] { '=', ':' }, 1);
                switches[at < 0 ? arg.Substring(1) : arg.Substring(1, at - 1)] = at < 0 ? string.Empty : arg.Substring(at + 1);
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            bool check = switches.ContainsKey("justcheck");
            string output = Get(switches, check ? "outputinfo" : "logfile");
            string server = Get(switches, "server");
            string text;
            int exitCode;
            try
            {
                string clientData = Path.Combine(folder, Get(switches, "cdata"));
                Version installed = ReadVersion(new[] { clientData, Path.Combine(folder, "VersionUpd.txt"), Path.Combine(folder, "Version.txt") }
                    .Where(File.Exists).Select(File.ReadAllLines).FirstOrDefault(), "installed");
                using (ZipArchive package = ZipFile.OpenRead(server))
                {
                    ZipArchiveEntry versionEntry = package.GetEntry(File.Exists(clientData) ? Path.GetFileName(clientData) : "Version.txt");
                    Version available;
                    using (StreamReader reader = new StreamReader(versionEntry == null ? Stream.Null : versionEntry.Open()))
                    {
                        available = ReadVersion(reader.ReadToEnd().Split('\n'), "package");
                    }
                    if (check)
                    {
                        exitCode = available > installed ? 2 : 0;
                        text = string.Format(exitCode == 2 ? "Update available: version {0} (installed {1})" : "No update: the package holds version {0}, version {1} is installed", available, installed);
                    }
                    else
                    {
                        foreach (ZipArchiveEntry entry in package.Entries.Where(e => e.Name.Length > 0))
                        {
                            string target = Path.Combine(folder, entry.FullName);
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            // A new file in place of the old one: a running program keeps the file it has open.
                            File.Delete(target);
                            entry.ExtractToFile(target);
                        }
                        exitCode = 0;
                        text = string.Format("Updated successfully from version {0} to version {1} ({2} files).", installed, available, package.Entries.Count(e => e.Name.Length > 0));
                    }
                }
            }
            catch (Exception ex)
            {
                exitCode = 1;
                text = "Error: " + ex.Message;
            }
            string proxy = string.Join(" ", new[] { "proxy", "proxyu", "proxyd" }.Where(switches.ContainsKey).Select(s => s + "=" + switches[s]));
            text = string.Format("{0:yyyy-MM-dd HH:mm:ss} server={1} updatepath={2}{3}{4}{5}{4}", DateTime.Now, server, Get(switches, "updatepath"),
                proxy.Length > 0 ? " " + proxy : string.Empty, Environment.NewLine, text);
            if (output.Length > 0)
            {
                File.WriteAllText(output, text);
            }
            Console.WriteLine(text);
            return exitCode;
        }

        private static string Get(Dictionary<string, string> switches, string name)
        {
            string value;
            return switches.TryGetValue(name, out value) ? value : string.Empty;
        }

        private static Version ReadVersion(IEnumerable<string> lines, string what)
        {
            string line = (lines ?? new string[0]).Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("Version=", StringComparison.OrdinalIgnoreCase));
            if (line == null)
            {
                throw new InvalidDataException(string.Format("no \"Version=\" line for the {0} version", what));
            }
            return new Version(line.Substring("Version=".Length).Trim());
        }
    }
}
