/*
 * Runs a Windows service that checks at start that it runs as LocalSystem, unless a file named
 * nols exists in its data folder. It then arms a one-shot timer whose elapse creates and
 * initializes ServiceCore, and OnStop stops and disposes that core. The constructor builds the
 * data and log folder paths under the common application data folder. WriteLogStart appends to a
 * single start log and WriteDebug to a per-day log, and both swallow every failure.
 */
using System;
using System.ServiceProcess;
using System.Management;
using System.Threading;
using System.Timers;


using System.IO;

using System.Text;

using System.Runtime.Remoting;
using System.Security.Principal;

namespace DPService
{
    public class Main : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// OnStart sets AutoReset to false and enables this timer, so ServiceCore is built on a
        /// timer thread after the configured delay rather than inside OnStart.
        /// </summary>
        private System.Timers.Timer timerCheckStartService = new System.Timers.Timer();
        /// <summary>
        /// Stays null until the timer elapses, so OnStop skips the core's shutdown when the service
        /// stops before that.
        /// </summary>
        private ServiceCore serviceCore;

        private SOLROTIA.Plugin.Constants constants;

        /// <summary>
        /// Prefix of the daily debug log file name, giving names of the form
        /// PService_yyyy-MM-dd.LOG.
        /// </summary>
        private StringBuilder prefixLog = new StringBuilder("PService");

        /// <summary>
        /// Full path of ServiceStart.log; it stays null if path building in the constructor fails,
        /// and WriteLogStart then fails silently.
        /// </summary>
        private StringBuilder dirLogFullNameStart;
        private StringBuilder dirFullName;
        private StringBuilder dirLogFullName;

        private System.ComponentModel.IContainer components;

        public Main()
        {
            this.AutoLog = false;

            constants = new SOLROTIA.Plugin.Constants();

            try
            {
                // Directory Log
                dirFullName = new StringBuilder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), constants.BrandName));

                dirFullName = new StringBuilder(Path.Combine(dirFullName.ToString(), constants.SuiteName));
                dirFullName = new StringBuilder(Path.Combine(dirFullName.ToString(), constants.ServiceNameShort));

                dirFullName = new StringBuilder(Path.Combine(dirFullName.ToString(), "Service"));

                // Both log files live in this folder, and it is created here because neither
                // File.AppendAllText nor StreamWriter creates missing directories.
                dirLogFullName = new StringBuilder(Path.Combine(dirFullName.ToString(), "Log"));

                if (!Directory.Exists(dirLogFullName.ToString()))
                {
                    Directory.CreateDirectory(dirLogFullName.ToString());
                }

                dirLogFullNameStart = new StringBuilder(Path.Combine(dirLogFullName.ToString(), "ServiceStart.log"));
            }
            catch
            {
            }

            WriteLogStart("------ Main...");

            InitializeComponent();

            timerCheckStartService.Elapsed += new ElapsedEventHandler(timerCheckStartedService_Elapsed);
            // Only the interval is set here; the timer starts counting when OnStart enables it.
            timerCheckStartService.Interval = constants.TsCheckStartedServiceDelay.TotalMilliseconds;

            WriteLogStart("------ Main.");
        }

        /// <summary>
        /// Fires once per enable because AutoReset is false, and each firing replaces serviceCore
        /// with a new, initialized instance.
        /// </summary>
        private void timerCheckStartedService_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            WriteDebug("DUService - timerCheckStartedService_Elapsed...");

            WriteDebug("DUService - DUService.Core ServiceCore Initialize");
            
            serviceCore = new ServiceCore();
            serviceCore.Initialize();

            WriteDebug("DUService - timerCheckStartedService_Elapsed.");
        }

        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
        }

        protected override void OnStart(string[] args)
        {
            WriteLogStart("------ OnStart...");
            WriteDebug("DPService - OnStart...");

            try
            {
                // Asks the service control manager for 30 more seconds to finish starting; a
                // failure is only logged and the start goes on.
                RequestAdditionalTime(30 * 1000);
            }
            catch (Exception ex)
            {
                WriteDebug("DPService - OnStart RequestAdditionalTime Exception: " + ex.Message);
            }

            WriteDebug("DPService - Check WindowsIdentity");

            // An account other than LocalSystem may run the service only if the nols file exists;
            // otherwise ExitCode is set and the thrown exception makes the start fail.
            if (!WindowsIdentity.GetCurrent().IsSystem)
            {
                WriteDebug(string.Format("*** L'utente {0} non e' di tipo Local System. ***" ,
                                         WindowsIdentity.GetCurrent().Name));

                if(!File.Exists(Path.Combine(dirFullName.ToString(), "nols")))
                {
                    WriteDebug(string.Format("*** Non esiste il file: {0}  ***", 
                                             Path.Combine(dirFullName.ToString(), "nols")));

                    this.ExitCode = 1069;

                    throw new System.ApplicationException(string.Format("L'utente {0} non e' di tipo Local System.", 
                                                                        WindowsIdentity.GetCurrent().Name));
                }
            }

            WriteDebug("DPService - Timer Enabled");

            // The timer is set to fire once, so ServiceCore is created a single time after this
            // start.
            timerCheckStartService.AutoReset = false;
            timerCheckStartService.Enabled = true;

            WriteDebug("DPService - OnStart.");

            WriteLogStart("------ OnStart.");
        }

        protected override void OnStop()
        {
            try
            {
                WriteLogStart("------ OnStop...");

                WriteDebug("OnStop.");

                if (serviceCore != null)
                {
                    // Stops the core before disposing it, then clears the field so a later stop
                    // finds nothing to shut down.
                    serviceCore.StopService();
                    serviceCore.Dispose();
                    serviceCore = null;
                }

                if (constants != null)
                {
                    constants = null;
                }

                WriteLogStart("------ OnStop.");
            }
            catch (Exception ex)
            {
                WriteLogStart("------ OnStop Exception: " + ex.Message);
            }
        }

        protected override void OnContinue()
        {
        }

        /// <summary>
        /// Appends one line of the form "dd-MM-yyyy HH.mm.ss.fff | contents" to ServiceStart.log.
        /// </summary>
        private void WriteLogStart(string contents)
        {
            try
            {
                File.AppendAllText(dirLogFullNameStart.ToString(), String.Format("{0} | {1}{2}",
                                                                    DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss.fff"),
                                                                    contents,
                                                                    Environment.NewLine));
            }
            catch
            {
            }
        }

        public void WriteDebug(string bufferLog)
        {
            try
            {
                // Picks the file by the current date, so each calendar day gets its own
                // PService_yyyy-MM-dd.LOG in the log folder.
                StringBuilder dirLogFileName = 
                    new StringBuilder(Path.Combine(dirLogFullName.ToString(), string.Format("{1}_{0}.LOG", 
                                                    DateTime.Now.ToString("yyyy-MM-dd"), 
                                                    prefixLog)));

                for (int i = 0; i < 100; i++)
                {
                    // Prefixes the message with the time, as in "HH.mm.ss.fff;message", before it
                    // is appended.
                    bufferLog = DateTime.Now.ToString("HH.mm.ss.fff") + ";" + bufferLog;

                    using (StreamWriter sw = new StreamWriter(dirLogFileName.ToString(), true))
                    {
                        sw.WriteLine(bufferLog);

                        break;
                    }
                }
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not from a finalizer.
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the service name to DPService, the same name ProjectInstaller registers.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoLog = false;

            this.ServiceName = "DPService";
        }
    }
}
