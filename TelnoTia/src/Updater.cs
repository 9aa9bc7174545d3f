/*
 * Runs wyUpdate.exe, found in the directory of the running assembly, to check for and install
 * updates from a zip file on a network share. The constructor works out the share and builds the
 * log, server and zip paths; Start must then be called with the data that each updater run
 * receives as -cdata. Start first looks for the log left by an earlier update run, reports it and
 * deletes it. Only when no such log exists does it run a check; if the check finds updates, it
 * starts the update without waiting and ends the process. The check log and the update log sit in
 * the Utils working directory, and the update log carries the outcome of an update over to the
 * next start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using SOLROTIA.Common;
using TelnoTia.Model;

namespace TelnoTia
{
    public class Updater : IDisposable
    {
        /// <summary>
        /// Used for logging and for the working directory, and disposed by Dispose: the Updater
        /// takes ownership of the instance it is given.
        /// </summary>
        private Utils utils;
        /// <summary>
        /// Optional; when null, addProxyArguments adds no proxy switches and HideProxyPassword
        /// returns the arguments unchanged.
        /// </summary>
        Proxy proxy;

        /// <summary>
        /// The updater writes its check output here; Start reads it back into the response and the
        /// debug log.
        /// </summary>
        string LogCheckUpdate;
        /// <summary>
        /// An update run writes this log while the process is gone; if the file exists at the next
        /// start, it is the only record of how that update ended.
        /// </summary>
        string LogUpdate;
        EventLog eventLog1;

        string ZipName = "wyserverTelnoTia.zip";
        /// <summary>
        /// Set by Start; every updater command line passes it, escaped, as -cdata.
        /// </summary>
        string WYC;
        string server;
        string updatePath;
        string serverFullName;
        string updatePathFullName;


        public Updater(Utils utilityParam, Proxy proxyParam,
            EventLog eventLogParam, string versionPSConsoleSharePathFull, string[] versionPSConsoleShare)
        {

            if (eventLogParam != null)
            {
                this.eventLog1 = eventLogParam;
            }

            this.utils = utilityParam;

            if (proxyParam != null)
            {
                this.proxy = proxyParam;
            }

            this.LogCheckUpdate = Path.Combine(this.utils.DirWorkFullName.ToString(), String.Format("{0}.CheckUpdateConsoleOffline.log", new SOLROTIA.Plugin.Constants().ServiceNameShort));
            this.LogUpdate = Path.Combine(this.utils.DirWorkFullName.ToString(), String.Format("{0}.UpdateConsoleOffline.log", new SOLROTIA.Plugin.Constants().ServiceNameShort));

            // The share can be null when neither a full path nor a third array entry is given;
            // Path.Combine below then throws ArgumentNullException, so callers must supply one of
            // the two.
            this.server = GetMelrenoShare(versionPSConsoleSharePathFull, versionPSConsoleShare);

            this.utils.DebugWrite("Destinazione degli aggiornamenti (DAShare$): " + this.server);

            // For a share \\host\s, server and updatePath both become
            // \\host\s\<ServiceNameShort>\ConsoleUpd, and the zip paths add
            // wyserverTelnoTia.zip.
            this.updatePath = this.server;
            this.server = Path.Combine(this.server, new SOLROTIA.Plugin.Constants().ServiceNameShort);
            this.server = Path.Combine(this.server, "ConsoleUpd");
            this.updatePath = Path.Combine(this.updatePath, new SOLROTIA.Plugin.Constants().ServiceNameShort);
            this.updatePath = Path.Combine(this.updatePath, "ConsoleUpd");

            this.serverFullName = Path.Combine(server, ZipName);
            this.updatePathFullName = Path.Combine(updatePath, ZipName);
        }



        /// <summary>
        /// Prefers the full path and falls back to the third array entry. If the result names the
        /// share in the first entry on this very host, the second entry is used instead.
        /// </summary>
        private string GetMelrenoShare(string versionPSConsoleSharePathFull, string[] versionPSConsoleShare)
        {
            string share = null;

            if (String.IsNullOrEmpty(versionPSConsoleSharePathFull))
            {
                if (versionPSConsoleShare != null && versionPSConsoleShare.Length >= 3)
                {
                    share = versionPSConsoleShare[2];
                }
            }
            else
            {
                share = versionPSConsoleSharePathFull;
            }

            //check if digistart functions run on dalsource
            if (share != null && versionPSConsoleShare != null && share.CompareTo(String.Format(@"\\{0}\{1}",
                System.Net.Dns.GetHostName(), versionPSConsoleShare[0])) == 0)
            {
                // Example: full path empty, array {"s", "D:\\x", "\\\\h\\s"} on host "h": share
                // becomes "\\\\h\\s", which equals "\\\\h\\s" built from the host name, so "D:\\x"
                // is returned.
                share = versionPSConsoleShare[1];
            }

            return share;
        }


        /// <summary>
        /// Status is 0 when no update is found, when updates were found or when a previous update
        /// succeeded, and -1 for failures that left a log. The messages hold the text to show and,
        /// where there is one, the updater log.
        /// </summary>
        public ResponseMessage Start(string wyc)
        {
            ResponseMessage rm = new ResponseMessage();
            WYC = wyc;

            utils.DebugWrite("Verifica se e' presente il risultato di un precedente update.");

            // 0 means no earlier update log, 1 a log without the success text, 2 a successful
            // update.
            int foundUpdateResult = CheckUpdateResult();

            switch (foundUpdateResult)
            {
                case 0:
                    utils.DebugWrite("Nessun risultato di un precedente update.");
                    
                    utils.DebugWrite("Verifica se e' disponibile un aggiornamento.");
                    // Exit codes are handled as -1 for a failed run, 0 for no update, 1 for a
                    // check with errors and 2 for updates available. If the first check returns 1,
                    // the check runs once more and its result replaces the first.
                    int foundUpdate = CheckUpdateAvailableOffline(false);
                    if (foundUpdate == 1)
                    {
                        foundUpdate = CheckUpdateAvailableOffline(true);
                    }

                    switch (foundUpdate)
                    {
                        case -1:
                            rm.Status = 0;
                            rm.message.Add("Errore di esecuzione del processo di update.");
                            utils.DebugWrite("Errore di esecuzione del processo di update.");
                            break;
                        case 0:
                            rm.Status = 0;
                            rm.message.Add("Nessun aggiornamento disponibile.");
                            utils.DebugWrite("Nessun aggiornamento disponibile.");
                            break;
                        case 1:
                            rm.Status = -1;
                            rm.message.Add("Nessun aggiornamento disponibile.");
                            rm.message.Add(File.ReadAllText(LogCheckUpdate));
                            utils.DebugWrite("Verifica terminata con errori.");
                            utils.DebugWrite("--- Start log Check Update ---");
                            utils.DebugWrite(File.ReadAllText(LogCheckUpdate));
                            utils.DebugWrite("--- End log Check Update---");
                            break;
                        case 2:
                            rm.Status = 0;
                            rm.message.Add("Aggiornamenti disponibili.");
                            rm.message.Add(File.ReadAllText(LogCheckUpdate));
                            utils.DebugWrite("Aggiornamenti disponibili.");

                            utils.DebugWrite("Stop del servizio e inizio dell'aggiornamento.");
                            // The update process is started but not awaited; its log is read by
                            // CheckUpdateResult when the program starts again.
                            StartUpdateOffline();

                            // Ends the process at once, so the File.Delete and the return below
                            // are not reached in this case and the update log written by the new
                            // process is kept.
                            Environment.Exit(0);
                            break;
                    }
                    break;
                case 1:
                    rm.Status = -1;
                    rm.message.Add("Aggiornamento terminato con ERRORI.");
                    rm.message.Add(File.ReadAllText(LogUpdate));
                    utils.DebugWrite("Aggiornamento terminato con ERRORI.");
                    utils.DebugWrite("--- Start log update ---");
                    utils.DebugWrite(File.ReadAllText(LogUpdate));
                    utils.DebugWrite("--- End log update---");
                    break;
                case 2:
                    rm.Status = 0;
                    rm.message.Add("Aggiornamento terminato");
                    utils.DebugWrite("Aggiornamento terminato.");
                    break;
            }

            // Removing the log means a finished update is reported only once; on the next start
            // CheckUpdateResult returns 0 and a new check runs.
            File.Delete(LogUpdate);
            return rm;
        }

        private int CheckUpdateResult()
        {
            int result = 0;

            utils.DebugWrite("Verifica se esiste " + LogUpdate);
            if (File.Exists(LogUpdate))
            {
                utils.DebugWrite("Esiste.");
                // Success is recognised only by the text "Updated successfully" appearing anywhere
                // in the log.
                if (File.ReadAllText(LogUpdate).Contains("Updated successfully"))
                {
                    utils.DebugWrite("Aggiornamento terminato con successo.");
                    result = 2;
                }
                else
                {
                    utils.DebugWrite("Aggiornamento terminato con ERRORI.");
                    utils.DebugWrite("--- Start log update ---");
                    utils.DebugWrite(File.ReadAllText(LogUpdate));
                    utils.DebugWrite("--- End log update---");
                    result = 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Same check as the offline one, but with no -server or -updatepath, so the updater uses
        /// its own server settings.
        /// </summary>
        private int CheckUpdateAvailable()
        {
            try
            {
                File.Delete(LogCheckUpdate);

                ProcessStartInfo psi = GetUpdater();
                psi.Arguments = addProxyArguments(String.Format("/quickcheck /justcheck /noerr /outputinfo=\"{0}\" -cdata=\"{1}\"", LogCheckUpdate, EscapeArgument(WYC)));

                utils.DebugWrite(psi.WorkingDirectory, true, true);
                utils.DebugWrite(psi.FileName, true, true);
                utils.DebugWrite(HideProxyPassword(psi.Arguments), true, true);

                Process proc = Process.Start(psi);

                // wait up to 10 minutes for the process to exit,
                // we cannot wait indefinitely as there might be a bug in wyUpdate
                proc.WaitForExit(10 * 60 * 1000);

                // If the process is still running after the timeout, ExitCode throws
                // InvalidOperationException, and the catch turns that into -1.
                return proc.ExitCode;
            }
            catch (Exception ex)
            {
                utils.DebugWrite(String.Format("Errore CheckUpdateAvailable : {0}", ex.Message));
                return -1;
            }
        }

        /// <summary>
        /// Starts an update with /fromservice and does not wait; errors in starting the process are
        /// only logged.
        /// </summary>
        private void StartUpdate()
        {
            try
            {
                File.Delete(LogUpdate);

                ProcessStartInfo psi = GetUpdater();
                psi.Arguments = addProxyArguments(String.Format("/fromservice -logfile=\"{0}\" -cdata=\"{1}\"", this.LogUpdate, EscapeArgument(this.WYC)));

                // no need to wait this process
                Process.Start(psi);
                utils.DebugWrite(psi.WorkingDirectory, true, true);
                utils.DebugWrite(psi.FileName, true, true);
                utils.DebugWrite(HideProxyPassword(psi.Arguments), true, true);
            }
            catch (Exception ex)
            {
                utils.DebugWrite(String.Format("Errore StartUpdate : {0}", ex.Message));
            }
        }


        /// <summary>
        /// Returns 0, as if no update were available, when the zip is missing, without starting the
        /// updater.
        /// </summary>
        private int CheckUpdateAvailableOffline(bool isLocal)
        {
            if (File.Exists(this.serverFullName) == false)
            {
                return 0;
            }

            if (File.Exists(this.updatePathFullName) == false)
            {
                return 0;
            }

            try
            {
                // Deleting the old output first means a check that writes nothing cannot be
                // mistaken for a fresh one.
                File.Delete(LogCheckUpdate);

                ProcessStartInfo psi = GetUpdater();
                psi.Arguments = addProxyArguments(String
                    .Format("/quickcheck /justcheck /noerr /outputinfo=\"{0}\" -cdata=\"{1}\" -server=\"{2}\""
                    + " -updatepath=\"{3}\"",
                    LogCheckUpdate, EscapeArgument(WYC), this.serverFullName, this.updatePathFullName));

                utils.DebugWrite(psi.WorkingDirectory, true, true);
                utils.DebugWrite(psi.FileName, true, true);
                utils.DebugWrite(HideProxyPassword(psi.Arguments), true, true);

                Process proc = Process.Start(psi);

                // wait up to 10 minutes for the process to exit,
                // we cannot wait indefinitely as there might be a bug in wyUpdate
                proc.WaitForExit(10 * 60 * 1000);

                // Same timeout behaviour as CheckUpdateAvailable: an updater that runs too long
                // ends up as -1 through the catch.
                return proc.ExitCode;
            }
            catch (Exception ex)
            {
                utils.DebugWrite(String.Format("Errore CheckUpdateAvailableOffline : {0}", ex.Message));
                return -1;
            }
        }

        /// <summary>
        /// Starts the update from the zip on the share with /skipinfo and returns at once; its
        /// outcome is known only through LogUpdate at the next start.
        /// </summary>
        private void StartUpdateOffline()
        {
            try
            {
                File.Delete(LogUpdate);

                ProcessStartInfo psi = GetUpdater();
                psi.Arguments = addProxyArguments(String.Format("/skipinfo -logfile=\"{0}\" -cdata=\"{1}\""
                    + " -server=\"{2}\" -updatepath=\"{3}\"",
                    LogUpdate, EscapeArgument(WYC), this.serverFullName, this.updatePath));

                utils.DebugWrite(psi.WorkingDirectory, true, true);
                utils.DebugWrite(psi.FileName, true, true);
                utils.DebugWrite(HideProxyPassword(psi.Arguments), true, true);

                // no need to wait this process
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                utils.DebugWrite(String.Format("Errore StartUpdateOffline : {0}", ex.Message));
            }
        }




        /// <summary>
        /// The directory comes from the assembly's CodeBase URI converted to a local path, so URI
        /// escapes in the path are decoded.
        /// </summary>
        private ProcessStartInfo GetUpdater()
        {
            ProcessStartInfo psi = new ProcessStartInfo
                                       {
                                           WorkingDirectory = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath),
                                           FileName = "wyUpdate.exe",
                                       };
            // Windows looks for the file in WorkingDirectory, Mono in the current directory: name it in full.
            psi.FileName = Path.Combine(psi.WorkingDirectory, psi.FileName);
            return psi;
        }

        /// <summary>
        /// Appends quoted, escaped proxy switches and skips each empty field. Example: address "p"
        /// and port 8080 give -proxy:"p:8080"; a port alone gives -proxy:":8080"; a port of 0 or
        /// below is left out.
        /// </summary>
        private string addProxyArguments(string arguments)
        {
            if (proxy != null)
            {
                string proxyAndPort = string.Empty;
                if (string.IsNullOrEmpty(proxy.ProxyAddress) == false)
                {
                    proxyAndPort += proxy.ProxyAddress;
                }
                if (proxy.ProxyPort > 0)
                {
                    proxyAndPort += ":" + proxy.ProxyPort;
                }
                arguments += string.IsNullOrEmpty(proxyAndPort) ? string.Empty : String.Format(" -proxy:\"{0}\"", EscapeArgument(proxyAndPort));
                arguments += string.IsNullOrEmpty(proxy.ProxyUser) ? string.Empty : String.Format(" -proxyu:\"{0}\"", EscapeArgument(proxy.ProxyUser));
                arguments += string.IsNullOrEmpty(proxy.ProxyPassword) ? string.Empty : String.Format(" -proxyp:\"{0}\"", EscapeArgument(proxy.ProxyPassword));
                arguments += string.IsNullOrEmpty(proxy.ProxyDomain) ? string.Empty : String.Format(" -proxyd:\"{0}\"", EscapeArgument(proxy.ProxyDomain));
            }
            return arguments;
        }

        /// <summary>
        /// Applies the Windows command-line quoting rules so the value survives inside the double
        /// quotes the callers wrap around it; null and empty pass through.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Each quote becomes \" and the backslashes before it are doubled: a\"b becomes
            // a\\\"b.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote: C:\d\
            // becomes C:\d\\.
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        /// <summary>
        /// Only the logged copy is masked. The exact fragment addProxyArguments built is rebuilt
        /// and replaced, so any other formatting of the password would not match.
        /// </summary>
        private string HideProxyPassword(string arguments)
        {
            if (arguments == null || proxy == null || string.IsNullOrEmpty(proxy.ProxyPassword))
            {
                return arguments;
            }
            return arguments.Replace(String.Format(" -proxyp:\"{0}\"", EscapeArgument(proxy.ProxyPassword)), " -proxyp:\"****\"");
        }


        #region IDisposable Members

        /// <summary>
        /// Disposes the Utils given to the constructor, so the caller must not use it afterwards.
        /// </summary>
        public void Dispose()
        {
            if (utils != null)
            {
                utils.Dispose();
                utils = null;
            }

            if (proxy != null)
            {
                proxy = null;
            }

            LogCheckUpdate = null;
            LogUpdate = null;
        }

        #endregion
    }
}
