/*
 * Starts a Windows service. Main builds a log path under the common application data folder,
 * creates that folder, and passes one Main service instance to ServiceBase.Run, logging a line
 * before and after each step. writeLog appends to the path held in the shared dirLogFullName
 * field, so Main must set it before the first log call. If setup throws, the field stays empty and
 * writeLog's own catch swallows every failed write.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Text;
using SOLROTIA.Plugin;
using SOLROTIA.Core;

namespace DPService
{
    static class Program
    {
        /// <summary>
        /// Empty until Main assigns it, so writeLog has nowhere to write before then.
        /// </summary>
        private static StringBuilder dirLogFullName = new StringBuilder();

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            try
            {
                SOLROTIA.Plugin.Constants DPServiceConstants = new SOLROTIA.Plugin.Constants();

                StringBuilder dirLog = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                // Each Combine adds one folder level, giving
                // CommonAppData\BrandName\CommunicationServices\ServiceNameShort\Service\Log.
                dirLog = new StringBuilder(Path.Combine(dirLog.ToString(), DPServiceConstants.BrandName));
                dirLog = new StringBuilder(Path.Combine(dirLog.ToString(), "CommunicationServices"));
                dirLog = new StringBuilder(Path.Combine(dirLog.ToString(), DPServiceConstants.ServiceNameShort));
                dirLog = new StringBuilder(Path.Combine(dirLog.ToString(), "Service"));
                dirLog = new StringBuilder(Path.Combine(dirLog.ToString(), "Log"));
                // CreateDirectory also creates any missing parent folders, so one call builds the
                // whole chain.
                if (!Directory.Exists(dirLog.ToString()))
                {
                    Directory.CreateDirectory(dirLog.ToString());
                }
                dirLogFullName = new StringBuilder(Path.Combine(dirLog.ToString(), "ServiceStart.log"));
            }
            catch
            {
            }

            writeLog("-- Start");

            writeLog("---- ServiceBase[] ServicesToRun...");
            writeLog("---- ServiceBase[] ServicesToRun.");

            writeLog("---- ServicesToRun = new ServiceBase[] { new Main() };...");
            ServiceBase[] ServicesToRun = new ServiceBase[] { new Main() };
            writeLog("---- ServicesToRun = new ServiceBase[] { new Main() };.");
            
            writeLog("---- ServiceBase.Run(ServicesToRun);...");
            // Run blocks until the service stops, so the lines after it are written only at
            // shutdown.
            ServiceBase.Run(ServicesToRun);
            writeLog("---- ServiceBase.Run(ServicesToRun);.");
            

            writeLog("-- End");
        }

        private static void writeLog(String message)
        {
            try
            {
                if (File.Exists(dirLogFullName.ToString()))
                {
                    // Once the file exceeds 48000 bytes it is deleted and restarted with a DELETE
                    // line, which caps its size.
                    if(File.ReadAllBytes(dirLogFullName.ToString()).Length > 48000)
                    {
                        File.Delete(dirLogFullName.ToString());
                        File.AppendAllText(dirLogFullName.ToString()
                        , String.Format("{0} | {1}{2}", DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss.fff"), "DELETE " + dirLogFullName.ToString(), Environment.NewLine));
                    }
                }

                File.AppendAllText(dirLogFullName.ToString()
                    , String.Format("{0} | {1}{2}", DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss.fff"), message, Environment.NewLine));
            }
            catch { }
        }
    }
}
