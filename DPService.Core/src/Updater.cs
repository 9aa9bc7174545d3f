/*
 * Runs an offline self-update through an external wyUpdate.exe that sits beside the executing
 * assembly. The constructor reads a share folder from the registry and builds the update paths
 * under it. Start reads the result log of an earlier update run, and only when there is none does
 * it check the share for a newer versioned zip. In that case it runs the updater in check mode and
 * waits, and on exit code 2 kills the console process and launches the updater in update mode
 * without waiting. Proxy settings from solrotiaPresenter are appended to each updater command
 * line, with the password masked in logs.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using DPService.Model;
using SOLROTIA.Common;

namespace DPService
{
    public class Updater : IDisposable
    {
        /// <summary>
        /// Logging and work-directory helper supplied by the caller; both log file paths are built
        /// under its DirWorkFullName.
        /// </summary>
        private Utils utils;
        /// <summary>
        /// Source of proxy settings, read lazily by addProxyArguments the first time an updater
        /// command line is built; while it is null no proxy arguments are added.
        /// </summary>
        public DPService.Presenter.Main solrotiaPresenter { get; set; }
        /// <summary>
        /// Cached proxy settings, reused for every later updater command line once fetched; a
        /// failed fetch leaves it null, so the next command line retries.
        /// </summary>
        private Proxy proxy;

        //J20230918 - Start (File log creati dal WyServer)
        private string LogCheckUpdate = string.Empty;
        /// <summary>
        /// Result log written by the updater in update mode; whether it exists and what it contains
        /// decides, on the next Start, if a previous update succeeded or failed.
        /// </summary>
        private string LogUpdate = string.Empty;
        //J2023918 - End

        private string WYC = string.Empty;

        /// <summary>
        /// Folder on the share holding the package zip and the versioned zips, in the form
        /// share\ServiceNameShort\ServiceUpd after construction.
        /// </summary>
        private string server = string.Empty;
        /// <summary>
        /// Built from the same share and the same two segments as server, so both hold the same
        /// folder; the update run receives this folder while the check run receives the zip path
        /// inside it.
        /// </summary>
        private string updatePath = string.Empty;
        private string serverFullName = string.Empty;
        private string updatePathFullName = string.Empty;
        /// <summary>
        /// Compared with the version parsed from each versioned zip name; it stays null until it is
        /// set through VersionInstalled.
        /// </summary>
        private Version versionInstalled;

        //J2023918 - Start (File ZIP dell'internal da aggiornare; WyServer richiede il package.zip necessario in SOLROTIAShare$)
        private string ZipName = "wyserverDPService.zip";
        /// <summary>
        /// File-name prefix of the versioned zips; the text after it, without the .zip extension,
        /// must parse as a Version.
        /// </summary>
        private string ZipVersionName = $"protectioneserviceoffline.all.to.";
        //J2023918 - End

        public Version VersionInstalled { get => versionInstalled; set => versionInstalled = value; }

        public Updater(Utils utilityParam)
        {
            utils = utilityParam;

            // The SPS service uses its own package and versioned-zip names; every other
            // ServiceNameShort keeps the defaults above.
            if (new SOLROTIA.Plugin.Constants().ServiceNameShort == "SPS")
            {
                ZipName = "wyserverSPService.zip";
                ZipVersionName = $"solnoraprotectionserviceoffline.all.to.";
            }

            utils.DebugWrite("ZipName: " + ZipName, withLogging: true, withTracing: true);
            utils.DebugWrite("ZipVersionName: " + ZipVersionName, withLogging: true, withTracing: true);

            //J20230918 - Start (File log creati dal WyServer)
            LogCheckUpdate = Path.Combine(utils.DirWorkFullName.ToString(), $"{new SOLROTIA.Plugin.Constants().ServiceNameShort}.CheckUpdateService.log");
            // Start replaces both names with Offline variants before any method reads them, so
            // these values are never used for a check.
            LogUpdate = Path.Combine(utils.DirWorkFullName.ToString(), $"{new SOLROTIA.Plugin.Constants().ServiceNameShort}.UpdateService.log");
            //J2023918 - End (File log creati dal WyServer)

            server = GetMelrenoShare();  //J20230707 - Cambio la destinazione degli aggiornamenti

            utils.DebugWrite("Autoupdate Offline -> GetMelrenoShare(): " + server, withLogging: true, withTracing: true);
            
            utils.DebugWrite("Autoupdate Offline -> Destinazione degli aggiornamenti (DAShare$): " + server);
            updatePath = server;

            // Example: with service name SPS both folders become share\SPS\ServiceUpd and the
            // package path share\SPS\ServiceUpd\wyserverSPService.zip. An empty share yields a
            // relative path that starts at SPS.
            server = Path.Combine(server, new SOLROTIA.Plugin.Constants().ServiceNameShort);
            server = Path.Combine(server, "ServiceUpd");
            updatePath = Path.Combine(updatePath, new SOLROTIA.Plugin.Constants().ServiceNameShort);
            updatePath = Path.Combine(updatePath, "ServiceUpd");

            serverFullName = Path.Combine(server, ZipName);
            updatePathFullName = Path.Combine(updatePath, ZipName);

            utils.DebugWrite("Autoupdate Offline -> serverFullName: " + serverFullName, withLogging: true, withTracing: true);
            utils.DebugWrite("Autoupdate Offline -> updatePathFullName: " + updatePathFullName);
        }

        /// <summary>
        /// Returns 1 when no update is needed or when a check or an earlier update failed. Returns
        /// 2 when an update was found; this is set before the console is killed, so it is also
        /// returned when the kill fails and no update starts. Returns 0 after a successful earlier
        /// update, or for any other check result such as -1.
        /// </summary>
        public int Start(string wyc)
        {
            int returnUpdate = 0;

            // Points both logs at the Offline-named files before any check reads or deletes them.
            LogCheckUpdate = Path.Combine(utils.DirWorkFullName.ToString(), $"{new SOLROTIA.Plugin.Constants().ServiceNameShort}.CheckUpdateServiceOffline.log");
            LogUpdate = Path.Combine(utils.DirWorkFullName.ToString(), $"{new SOLROTIA.Plugin.Constants().ServiceNameShort}.UpdateServiceOffline.log");

            WYC = wyc;

            utils.DebugWrite("Autoupdate Offline -> Verifica se e' presente il risultato di un precedente update.");
            // A result log from a previous update run takes precedence: while one exists, no new
            // check is made.
            var result = CheckUpdateResult();
            switch (result)
            {
                case 0:
                    utils.DebugWrite("Autoupdate Offline -> Nessun risultato di un precedente update.");
                    utils.DebugWrite("Autoupdate Offline -> Verifica se e' disponibile un aggiornamento.");
                    // Exit codes are read as 0 no update, 1 error and 2 update available; any
                    // other value falls to default and leaves returnUpdate at 0.
                    result = CheckUpdateAvailableOffline();
                    switch (result)
                    {
                        case 0:
                            returnUpdate = 1;
                            utils.DebugWrite("Autoupdate Offline -> Nessun aggiornamento disponibile.");
                            utils.DebugWrite("Autoupdate Offline -> Nessun risultato di un precedente update.");
                            break;
                        case 1:
                            returnUpdate = 1;
                            utils.DebugWrite("Autoupdate Offline -> Verifica terminata con errori.");
                            utils.DebugWrite("Autoupdate Offline -> --- Start log Check Update ---");
                            utils.DebugWrite(File.ReadAllText(LogCheckUpdate));
                            utils.DebugWrite("Autoupdate Offline -> --- End log Check Update---");
                            utils.DebugWrite("Autoupdate Offline -> Verifica terminata con errori.");
                            utils.DebugWrite(File.ReadAllText(LogCheckUpdate));
                            break;
                        case 2:
                            returnUpdate = 2;
                            utils.DebugWrite("Autoupdate Offline -> Aggiornamenti disponibili.");
                            utils.DebugWrite("Autoupdate Offline -> Stop del servizio e inizio dell'aggiornamento.");
                            // Kills every process named ServiceNameShort plus Console, such as
                            // SPSConsole, and starts the update only when none of them is still
                            // running afterwards.
                            if (FindAndKillProcess(new SOLROTIA.Plugin.Constants().ServiceNameShort + "Console"))
                            {
                                StartUpdateOffline();    //J20231008 - Start Update Offline
                            }
                            else
                            {
                                utils.DebugWrite("Autoupdate Offline -> Il processo di chiusura della console non e' riuscito.");
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case 1:
                    returnUpdate = 1;
                    utils.DebugWrite("Autoupdate Offline -> Aggiornamento terminato con ERRORI.");
                    utils.DebugWrite("Autoupdate Offline -> --- Start log update ---");
                    utils.DebugWrite(File.ReadAllText(LogUpdate));
                    utils.DebugWrite("Autoupdate Offline -> --- End log update---");
                    utils.DebugWrite("Autoupdate Offline -> Aggiornamento terminato con ERRORI.");
                    utils.DebugWrite(File.ReadAllText(LogUpdate));
                    break;
                case 2:
                    utils.DebugWrite("Autoupdate Offline -> Aggiornamento terminato.");
                    break;
                default:
                    break;
            }

            // Removes the update log at the end of every call, so a recorded outcome is acted on
            // by a single Start.
            File.Delete(LogUpdate);
            return returnUpdate;
        }

        /// <summary>
        /// Kills each process with the given name, pausing 500 ms after each one, then waits 2 s
        /// more and lists the name again; any process still found makes the result false. Returns
        /// true when no process had that name. Exceptions are swallowed and leave the result as it
        /// was when they were thrown.
        /// </summary>
        public bool FindAndKillProcess(string name)
        {
            bool bResult = true;

            try
            {
                //check to kill the right process
                foreach (Process proc in Process.GetProcessesByName(name))
                {
                    utils.DebugWrite("Autoupdate Offline -> Chiusura di:" + proc.ProcessName + "  id: " + proc.Id.ToString());
                    proc.Kill();
                    System.Threading.Thread.Sleep(500);
                }

                System.Threading.Thread.Sleep(2000);

                foreach (Process proc in Process.GetProcessesByName(name))
                {
                    utils.DebugWrite("Autoupdate Offline -> Chiusura non riuscita di:" + proc.ProcessName + "  id: " + proc.Id.ToString());
                    bResult = false;
                }
            }
            catch
            {
            }

            return bResult;
        }

        //J20230918 - Start (File log creati dal WyServer)
        private int CheckUpdateResult()
        {
            // Returns 0 when the update log is absent, 2 when it contains Updated successfully,
            // and 1 for any other content, an empty file included.
            int result = 0;

            utils.DebugWrite($"Autoupdate Offline -> Verifica se esiste {LogUpdate}");

            if (File.Exists(LogUpdate))
            {
                utils.DebugWrite("Autoupdate Offline -> Esiste.");

                if (File.ReadAllText(LogUpdate).Contains("Updated successfully"))
                {
                    utils.DebugWrite("Autoupdate Offline -> Aggiornamento terminato con successo.");
                    result = 2;
                }
                else
                {
                    utils.DebugWrite("Autoupdate Offline -> Aggiornamento terminato con ERRORI.");
                    utils.DebugWrite("Autoupdate Offline -> --- Start log update ---");
                    utils.DebugWrite(File.ReadAllText(LogUpdate));
                    utils.DebugWrite("Autoupdate Offline -> --- End log update---");
                    
                    result = 1;
                }
            }

            return result;
        }
        //J2023918 - End (File log creati dal WyServer)

        private int CheckUpdateAvailableOffline()
        {
            //J20230918 - Start
            if (!File.Exists(serverFullName))
            {
                // Without the package zip on the share there is nothing to update, and the updater
                // is not run.
                return 0;
            }
            if (!File.Exists(updatePathFullName))
            {
                return 0;
            }
            //J2023918 - End

            bool checkUpdate = false;
            // Any exception in this block, such as a zip whose name suffix is not a valid version,
            // sets checkUpdate, so the updater still runs its own check.
            try
            {
                //J20230707  - Start - Nuovo aggiornamento Offline (07/2023)
                //Cerco tutti gli zip nella directory di destinazione DASHARE$
                var ZipVersionNames = Directory.GetFiles(server, ZipVersionName + "*.zip");

                //J20230707 - Start - Se la versione dello zip installata è minore di quella specificata
                //nello zip, viene effettuato l'aggiornamento
                foreach (var item in ZipVersionNames)
                {
                    utils.DebugWrite("Autoupdate Offline -> ZipVersionFullName: " + item);

                    var ZipVersionNameSplit = Path.GetFileNameWithoutExtension(item).Substring(ZipVersionName.Length);
                    Version versionUpdate = new Version(ZipVersionNameSplit);

                    utils.DebugWrite("Autoupdate Offline -> VersionUpdate: " + versionUpdate);
                    utils.DebugWrite("Autoupdate Offline -> VersionInstalled: " + VersionInstalled?.ToString());

                    // The first zip newer than the installed version is enough to run the check,
                    // so the order in which GetFiles returns the names does not affect the
                    // outcome.
                    if (versionUpdate > VersionInstalled)
                    {
                        utils.DebugWrite("Autoupdate Offline -> checkUpdate true ");
                        checkUpdate = true;
                        break;
                    }
                }
                //J20230707 - End
                //J20230707  - End - Nuovo aggiornamento Offline (07/2023)
            }
            catch (Exception ex)
            {
                utils.DebugWrite("Autoupdate Offline -> checkUpdate Exception: " + ex.Message);
                checkUpdate = true;
            }

            // In check mode the updater writes its findings to LogCheckUpdate and reports through
            // its exit code, which Start then interprets.
            if (checkUpdate)
            {
                //Delete the logfile if it exists
                File.Delete(LogCheckUpdate);

                //Get default updater
                var startUpdater = GetUpdater();

                //Setup arguments in logging mode
                startUpdater.Arguments = addProxyArguments($"/quickcheck /justcheck /noerr /outputinfo=\"{EscapeArgument(LogCheckUpdate)}\" -cdata=\"{EscapeArgument(WYC)}\" -server=\"{EscapeArgument(serverFullName)}\" -updatepath=\"{EscapeArgument(updatePathFullName)}\"");


                utils.DebugWrite(startUpdater.WorkingDirectory, withLogging: true, withTracing: true);
                utils.DebugWrite(startUpdater.FileName, withLogging: true, withTracing: true);
                utils.DebugWrite(HidePassword(startUpdater.Arguments), withLogging: true, withTracing: true);

                Process p;
                try
                {
                    p = Process.Start(startUpdater);
                }
                catch (Exception ex)
                {
                    // An updater that cannot be started leaves the service starting as usual.
                    utils.DebugWrite("Autoupdate Offline -> Errore di esecuzione del processo di update: " + ex.Message, withLogging: true, withTracing: true);
                    return -1;
                }
                // Waits at most ten minutes; the exit code read next becomes the result that Start
                // switches on.
                p.WaitForExit(600000);//10 minutes

                utils.DebugWrite($"ExitCode: {p.ExitCode}", withLogging: true, withTracing: true);

                return p.ExitCode; //J20230921 - Ritorno il valore dell'eseguibile (0 -> False, All other exit codes indicate that an error has occurred.) 
            }
            else
            {
                return 0; //J20230921 - Ritorno il valore dell'eseguibile (0 -> False, All other exit codes indicate that an error has occurred.)
            }
        }

        //J20080528 StartUpdateServiceOffline - SPS_Console.exe & SPS.exe
        private void StartUpdateOffline()
        {
            //Delete the logfile if it exists
            File.Delete(LogUpdate);

            //Start the updater
            var startUpdater = GetUpdater();

            //Setup arguments to look pretty unobstructive
            startUpdater.Arguments = addProxyArguments($"/fromservice -logfile=\"{EscapeArgument(LogUpdate)}\" -cdata=\"{EscapeArgument(WYC)}\" -server=\"{EscapeArgument(serverFullName)}\" -updatepath=\"{EscapeArgument(updatePath)}\"");

            // Unlike the check run, -updatepath here names the ServiceUpd folder rather than the
            // zip inside it.
            utils.DebugWrite(startUpdater.WorkingDirectory, withLogging: true, withTracing: true);
            utils.DebugWrite(startUpdater.FileName, withLogging: true, withTracing: true);
            utils.DebugWrite(HidePassword(startUpdater.Arguments), withLogging: true, withTracing: true);

            // The process is not awaited, so Start goes on while the update runs; the updater
            // writes its outcome to LogUpdate, which CheckUpdateResult reads on a later Start.
            Process.Start(startUpdater);
        }
        #region Private Update and Proxy Helper Functions

        /// <summary>
        /// Builds a start description for wyUpdate.exe in the directory of the executing assembly;
        /// each caller sets the arguments.
        /// </summary>
        private ProcessStartInfo GetUpdater()
        {
            //Strip the name of the file out of the CodeBase url
            var startInfo = new ProcessStartInfo()
            {
                WorkingDirectory = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath),
                FileName = "wyUpdate.exe"
            };
            // Windows looks for the file in WorkingDirectory, Mono in the current directory: name it in full.
            startInfo.FileName = Path.Combine(startInfo.WorkingDirectory, startInfo.FileName);
            return startInfo;
        }

        /// <summary>
        /// Adds proxy information to the supplied parameters
        /// </summary>
        private string addProxyArguments(string arguments)
        {
            // Proxy settings are fetched from the presenter only once. Without a presenter, or
            // after a failed fetch, proxy stays null and the arguments are returned unchanged.
            if (proxy == null && solrotiaPresenter != null)
            {
                try
                {
                    utils.DebugWrite($"GetModelProxy...");
                    proxy = solrotiaPresenter.GetModelProxy();
                    utils.DebugWrite($"GetModelProxy.");
                }
                catch (Exception ex)
                {
                    utils.DebugWrite($"GetModelProxy Exception: {ex.Message}");
                }
            }

            if (proxy != null)
            {
                string proxyAddress = String.Empty;

                if (!string.IsNullOrEmpty(proxy.ProxyAddress))
                {
                    proxyAddress += proxy.ProxyAddress;
                }
                // Example: address proxyhost with port 8080 gives proxyhost:8080, and a port
                // without an address gives :8080. A port of 0 or less is left out.
                if (proxy.ProxyPort > 0)
                {
                    proxyAddress = proxyAddress + ":" + proxy.ProxyPort.ToString();
                }

                // Each non-empty field is appended as its own quoted switch with escaped content,
                // so a quote or a trailing backslash inside a value cannot end the argument early.
                arguments += ((string.IsNullOrEmpty(proxyAddress)) ? string.Empty : string.Format(" -proxy:\"{0}\"", EscapeArgument(proxyAddress)));
                arguments += ((string.IsNullOrEmpty(proxy.ProxyUser)) ? string.Empty : string.Format(" -proxyu:\"{0}\"", EscapeArgument(proxy.ProxyUser)));
                arguments += ((string.IsNullOrEmpty(proxy.ProxyPassword)) ? string.Empty : string.Format(" -proxyp:\"{0}\"", EscapeArgument(proxy.ProxyPassword)));
                arguments += ((string.IsNullOrEmpty(proxy.ProxyDomain)) ? string.Empty : string.Format(" -proxyd:\"{0}\"", EscapeArgument(proxy.ProxyDomain)));
            }

            return arguments;
        }

        /// <summary>
        /// Escapes a value for the standard Windows command-line parsing rules, for use inside the
        /// callers' double quotes. Backslashes before a quote are doubled and the quote itself is
        /// escaped. Trailing backslashes are doubled so they do not escape the closing quote.
        /// Example: a\"b becomes a\\\"b, and C:\dir\ becomes C:\dir\\. Null and empty values are
        /// returned unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(value, @"(\\+)$", @"$1$1");
        }

        private static string HidePassword(string arguments)
        {
            if (string.IsNullOrEmpty(arguments))
                return arguments;

            // Replaces the whole quoted -proxyp value with ***, including any escaped quotes
            // inside it, so the logged command line carries no proxy password; all other switches
            // pass through unchanged.
            return Regex.Replace(arguments, @"-proxyp:""(?:\\.|[^""\\])*""", "-proxyp:\"***\"");
        }

        /// <summary>
        /// Reads ShareName, SharePath and SharePathFull from the machine registry under Software
        /// and the RegistryWy key. The values are taken only when all three come back, and only
        /// SharePath is returned. Any failure leaves an empty string.
        /// </summary>
        private string GetMelrenoShare()
        {
            string registryShareName = string.Empty;
            string registrySharePath = string.Empty;
            string registrySharePathFull = string.Empty;
            string registrySharePathFullResult = string.Empty;

            utils.DebugWrite($"GetMelrenoShare...", withLogging: true, withTracing: true);

            try
            {
                var registryKey = new SOLROTIA.Plugin.Constants().RegistryWy;

                utils.DebugWrite($"GetMelrenoShare -> GetRegKeys...", withLogging: true, withTracing: true);
                List<string> keys = new List<string>();
                keys.Add("ShareName");
                keys.Add("SharePath");
                keys.Add("SharePathFull");
                List<string> valuesRegistry = SOLROTIA.Common.MyRegistry.GetRegKeys(Registry.LocalMachine, "Software", registryKey, keys);

                if (valuesRegistry.Count == keys.Count)
                {
                    registryShareName = valuesRegistry[0];
                    registrySharePath = valuesRegistry[1];
                    registrySharePathFull = valuesRegistry[2];
                }
            }
            catch (Exception ex)
            {
                utils.DebugWrite("Errore SharePathFull: " + ex.Message, withLogging: true, withTracing: true);
            }

            registrySharePathFullResult = registrySharePath;

            utils.DebugWrite($"Autoupdate Offline -> registryShareName: {registryShareName} - registrySharePath: {registrySharePath} - registrySharePathFull: {registrySharePathFull} - registrySharePathFullResult: {registrySharePathFullResult}", withLogging: true, withTracing: true);

            return registrySharePathFullResult;
        }

        /// <summary>
        /// Returns the named value under filter as a string, or an empty string when the subkey or
        /// the value is missing or reading it fails.
        /// </summary>
        private string getRegistry(RegistryKey regBranch, string filter, string property)
        {
            string result = string.Empty;

            try
            {
                result = Convert.ToString(regBranch.OpenSubKey(filter).GetValue(property, string.Empty));
            }
            catch { }

            return result;
        }
        #endregion

        /// <summary>
        /// Drops the references and clears the log paths; the proxy object is only released, not
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (utils != null)
            {
                // The Utils belongs to the caller (the presenter keeps using it): it is released, not disposed.
                utils = null;
            }
            if (proxy != null)
            {
                proxy = null;
            }

            LogCheckUpdate = null;
            LogUpdate = null;
        }
    }
}
