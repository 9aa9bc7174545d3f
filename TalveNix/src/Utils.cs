/*
 * Builds a fixed folder layout under a data root, creates its four folders on disk, and hands out
 * full paths to those folders and to the files kept in them. The constructor has to resolve the
 * folders before the file paths, because each file path is joined onto a stored folder field.
 * Every getter returns the stored StringBuilder itself, so a caller that edits one changes the
 * path every later caller sees. DebugWrite appends timestamped entries to one log file per day in
 * the log folder and discards any error it meets.
 */
using System;
using System.Text;
using System.IO;
using TalveNix;

namespace TalveNix
{
    public class Utils
    {
        /// <summary>
        /// Path segments under the data root, used in the order brand, suite, short service name,
        /// which is not the order they are declared in.
        /// </summary>
        private string brandName;
        private string serviceNameShort; 
        private string suiteName;
       
        /// <summary>
        /// Fixed leaf names: the first four are joined under the console root, and the file names
        /// below are joined under one of those folders.
        /// </summary>
        private StringBuilder dirLogName = new StringBuilder("Log");
        private StringBuilder dirCacheName = new StringBuilder("Cache");
        private StringBuilder dirConfigName = new StringBuilder("Config");
        private StringBuilder dirWorkName = new StringBuilder("Work");


        private StringBuilder dirConsoleName = new StringBuilder("Console");
        private StringBuilder customerName = new StringBuilder("Customer.cache");
        private StringBuilder proxyName = new StringBuilder("Proxy.config");
        private StringBuilder configName = new StringBuilder("Config.config");
        private StringBuilder certRequestName = new StringBuilder("Richiesta.PSCert");
        private StringBuilder certResponseName = new StringBuilder("Certificato.PSCert");

        /// <summary>
        /// Set once in the constructor; the file paths read these, so they must be filled in first.
        /// </summary>
        private StringBuilder dirLogFullName;
        private StringBuilder dirCacheFullName;
        private StringBuilder dirConfigFullName;
        private StringBuilder dirWorkFullName;

        private StringBuilder customerFullName;
        private StringBuilder proxyFullName;
        private StringBuilder configFullName;
        private StringBuilder certRequestFullName;
        private StringBuilder certResponseFullName;

        public Utils(string brandNameParam, string serviceNameShortParam, string suiteNameParam)
        {
            brandName = brandNameParam;
            serviceNameShort = serviceNameShortParam;
            suiteName = suiteNameParam;

            // If these four lines moved below the file-path lines, the initializers would call
            // ToString on null fields and throw NullReferenceException. A failed CreateDirectory,
            // for example from denied access, propagates out of the constructor.
            dirLogFullName = createDirLog();
            dirCacheFullName = createDirCache();
            dirConfigFullName = createDirConfig();
            dirWorkFullName = createDirWork();
            customerFullName = initializeCustomerFullName();
            configFullName = initializeConfigFullName();
            certRequestFullName = initializeCertRequestFullName();
            certResponseFullName = initializeCertResponseFullName();
            proxyFullName = initializeProxyFullName();
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parents, so the first of these calls
        /// builds the whole chain from the root down. An existing folder is left untouched.
        /// </summary>
        private StringBuilder createDirWork()
        {
            StringBuilder DirWorkFullName = initializeDirWorkFullName();
            if (!Directory.Exists(DirWorkFullName.ToString()))
            {
                Directory.CreateDirectory(DirWorkFullName.ToString());
            }
            return DirWorkFullName;
        }
        private StringBuilder createDirConfig()
        {
            StringBuilder DirConfigFullName = initializeDirConfigFullName();
            if (!Directory.Exists(DirConfigFullName.ToString()))
            {
                Directory.CreateDirectory(DirConfigFullName.ToString());
            }
            return DirConfigFullName;
        }

        private StringBuilder createDirCache()
        {
            StringBuilder DirCacheFullName = initializeDirCacheFullName();
            if (!Directory.Exists(DirCacheFullName.ToString()))
            {
                Directory.CreateDirectory(DirCacheFullName.ToString());
            }
            return DirCacheFullName;
        }

        private StringBuilder createDirLog()
        {
            StringBuilder DirLogFullName = initializeDirLogFullName();
            if (!Directory.Exists(DirLogFullName.ToString()))
            {
                Directory.CreateDirectory(DirLogFullName.ToString());
            }
            return DirLogFullName;
        }

        /// <summary>
        /// Each call rebuilds the console root from scratch, so the DataRoot setting is read again
        /// for every folder.
        /// </summary>
        private StringBuilder initializeDirWorkFullName()
        {
            return new StringBuilder(Path.Combine(initializeDirConsole().ToString(), dirWorkName.ToString()));
        }

        private StringBuilder initializeDirConfigFullName()
        {
            return new StringBuilder(Path.Combine(initializeDirConsole().ToString(), dirConfigName.ToString()));
        }

        private StringBuilder initializeDirCacheFullName()
        {
            return new StringBuilder(Path.Combine(initializeDirConsole().ToString(), dirCacheName.ToString()));
        }

        private StringBuilder initializeDirLogFullName()
        {
            return new StringBuilder(Path.Combine(initializeDirConsole().ToString(), dirLogName.ToString()));
        }

        /// <summary>
        /// With DataRoot unset and the segments B, S and V, the result is the Personal folder, then
        /// B\S\V\Console. A null segment makes Path.Combine throw ArgumentNullException, and a
        /// rooted segment makes it drop every part before it.
        /// </summary>
        private StringBuilder initializeDirConsole()
        {
            // The console root is Documents (or the DataRoot setting), then brand, then suite, then
            // short service name, then Console, in that order.
            return new StringBuilder(Path.Combine(new StringBuilder(Path.Combine(new StringBuilder(Path.Combine(new StringBuilder(Path.Combine(System.Configuration.ConfigurationManager.AppSettings["DataRoot"] ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal), brandName)).ToString(), suiteName)).ToString(), serviceNameShort)).ToString(), dirConsoleName.ToString()));
        }

        /// <summary>
        /// The customer file sits in Cache, the config and proxy files in Config, and both
        /// certificate files in Work.
        /// </summary>
        private StringBuilder initializeCustomerFullName()
        {
            return new StringBuilder(Path.Combine(dirCacheFullName.ToString(), customerName.ToString()));
        }

        private StringBuilder initializeConfigFullName()
        {
            return new StringBuilder(Path.Combine(dirConfigFullName.ToString(), configName.ToString()));
        }

        private StringBuilder initializeProxyFullName()
        {
            return new StringBuilder(Path.Combine(dirConfigFullName.ToString(), proxyName.ToString()));
        }

        private StringBuilder initializeCertRequestFullName()
        {
            return new StringBuilder(Path.Combine(dirWorkFullName.ToString(), certRequestName.ToString()));
        }

        private StringBuilder initializeCertResponseFullName()
        {
            return new StringBuilder(Path.Combine(dirWorkFullName.ToString(), certResponseName.ToString()));
        }
        
        /// <summary>
        /// This returns the stored builder, not a copy.
        /// </summary>
        public StringBuilder GetCustomerFullName()
        {
            return customerFullName;
        }

        public StringBuilder GetConfigFullName()
        {
            return configFullName;
        }

        public StringBuilder GetProxyFullName()
        {
            return proxyFullName;
        }

        public StringBuilder GetCertRequestFullName()
        {
            return certRequestFullName;
        }

        public StringBuilder GetCertResponseFullName()
        {
            return certResponseFullName;
        }


        /// <summary>
        /// Only the bare file name, not joined to the Work folder.
        /// </summary>
        public StringBuilder GetCertRequestName()
        {
            return certRequestName;
        }

        public StringBuilder GetCertResponseName()
        {
            return certResponseName;
        }        
       
        /// <summary>
        /// Always writes and always ends the entry with a line break.
        /// </summary>
        public void DebugWrite(string bufferLog)
        {
            DebugWrite(bufferLog, true, true);
        }

        /// <summary>
        /// When forceWrite is false nothing happens. Otherwise the target is PSConsole_ followed by
        /// today's date as year-month-day and .LOG, so each day starts a new file.
        /// </summary>
        public void DebugWrite(string bufferLog, bool forceWrite, bool forceNewLine) 
        {
            try
            {
                if (forceWrite)
                {

                    StringBuilder bf = new StringBuilder(Path.Combine(dirLogFullName.ToString(), string.Format("PSConsole_{0}.LOG", DateTime.Now.ToString("yyyy-MM-dd"))));

                    // Prefixes the current time in the culture's long time pattern and a
                    // semicolon, so "ready" becomes something like "14:05:09;ready".
                    bufferLog = (DateTime.Now.ToString("T") + ";" + bufferLog);

                    // Passing true opens the file for appending and creates it if it is missing;
                    // the using block closes it after every entry.
                    using (StreamWriter writer = new StreamWriter(bf.ToString(), true))
                    {
                        // Without the line break, the next entry, with its own timestamp,
                        // continues on the same line.
                        if (forceNewLine)
                        {
                            writer.WriteLine(bufferLog);
                        }
                        else
                        {
                            writer.Write(bufferLog);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Like the file getters, these return the shared stored builders.
        /// </summary>
        public StringBuilder GetDirConfigFullName()
        {
            return dirConfigFullName;
        }

        public StringBuilder GetDirCacheFullName()
        {
            return dirCacheFullName;
        }

        public StringBuilder GetDirLogFullName()
        {
            return dirLogFullName;
        }

        public StringBuilder GetDirWorkFullName()
        {
            return dirWorkFullName;
        }




    }




}
