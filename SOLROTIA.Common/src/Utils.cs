using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using SOLROTIA.Plugin;

namespace SOLROTIA.Common
{
    /// <summary>
    /// Folders, files and log of the service ("Service") or of the console ("Console"):
    /// &lt;root&gt;\Brand\Suite\Short\&lt;applicationType&gt;\{Log,Cache,Config,Work,SetS}, where root is
    /// CommonApplicationData for the service and Personal (Documents) for the console, or the
    /// "DataRoot" setting of Constants when it is given. The constructor creates the folders.
    /// </summary>
    public class Utils : IDisposable
    {
        private static readonly object logLock = new object();

        private string prefixLog;

        public Utils(string applicationType)
        {
            Constants constants = new Constants();
            bool isService = String.Compare(applicationType, "Service", true) == 0;
            string root = constants.DataRoot ?? Environment.GetFolderPath(isService ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.Personal);
            prefixLog = isService ? "PService" : "PSConsole";

            DirFullName = new StringBuilder(Path.Combine(root, constants.BrandName, constants.SuiteName, constants.ServiceNameShort, applicationType));
            DirLogFullName = CreateDir("Log");
            DirCacheFullName = CreateDir("Cache");
            DirConfigFullName = CreateDir("Config");
            DirWorkFullName = CreateDir("Work");
            DirSetSFullName = CreateDir("SetS");

            ConfigFullName = InConfig("Config.config");
            ConfigFullNameDUS = InConfig("ConfigDUS.config");
            ProxyFullName = InConfig("Proxy.config");
            DAShareFullName = InConfig("DAShare.config");
            KeepAliveFullName = InConfig("KeepAlive.config");
            TCPPortFullName = InConfig("TCPPort.config");
            UDPPortFullName = InConfig("UDPPort.config");
            NoAutoUpdateFullName = InConfig("NoAutoUpdate.config");
            ProtectionServerFullName = InConfig("ProtectionServer.config");
            CheckAliveFullName = InConfig("CheckAlive.config");
            VersionPHFullName = InConfig("VersionPH.config");

            DBFullName = new StringBuilder(Path.Combine(DirCacheFullName.ToString(), constants.NameDB));
            DbCustomerFullName = new StringBuilder(Path.Combine(DirCacheFullName.ToString(), constants.NameDBCustomer));
            DBStorageFullName = new StringBuilder(Path.Combine(DirCacheFullName.ToString(), "Storage.cache"));
            CustomerFullName = new StringBuilder(Path.Combine(DirCacheFullName.ToString(), "Customer.cache"));

            CertRequestName = new StringBuilder("Richiesta.PSCert");
            CertResponseName = new StringBuilder("Certificato.PSCert");
            CertRequestFullName = new StringBuilder(Path.Combine(DirWorkFullName.ToString(), CertRequestName.ToString()));
            CertResponseFullName = new StringBuilder(Path.Combine(DirWorkFullName.ToString(), CertResponseName.ToString()));
            UpdateOnlineDwnFullName = new StringBuilder(Path.Combine(DirWorkFullName.ToString(), "UpdateOnlineDwn.tmp"));
            UseOfProductFullName = new StringBuilder(Path.Combine(DirLogFullName.ToString(), "UseOfProduct.log"));
        }

        #region Paths
        public StringBuilder DirFullName { get; private set; }
        public StringBuilder DirLogFullName { get; private set; }
        public StringBuilder DirCacheFullName { get; private set; }
        public StringBuilder DirConfigFullName { get; private set; }
        public StringBuilder DirWorkFullName { get; private set; }
        public StringBuilder DirSetSFullName { get; private set; }
        public StringBuilder ConfigFullName { get; private set; }
        public StringBuilder ConfigFullNameDUS { get; private set; }
        public StringBuilder ProxyFullName { get; private set; }
        public StringBuilder DAShareFullName { get; private set; }
        public StringBuilder KeepAliveFullName { get; private set; }
        public StringBuilder TCPPortFullName { get; private set; }
        public StringBuilder UDPPortFullName { get; private set; }
        public StringBuilder NoAutoUpdateFullName { get; private set; }
        public StringBuilder ProtectionServerFullName { get; private set; }
        public StringBuilder CheckAliveFullName { get; private set; }
        public StringBuilder VersionPHFullName { get; private set; }
        public StringBuilder DBFullName { get; private set; }
        public StringBuilder DbCustomerFullName { get; private set; }
        public StringBuilder DBStorageFullName { get; private set; }
        public StringBuilder CustomerFullName { get; private set; }
        public StringBuilder CertRequestName { get; private set; }
        public StringBuilder CertResponseName { get; private set; }
        public StringBuilder CertRequestFullName { get; private set; }
        public StringBuilder CertResponseFullName { get; private set; }
        public StringBuilder UpdateOnlineDwnFullName { get; private set; }
        public StringBuilder UseOfProductFullName { get; private set; }

        private StringBuilder CreateDir(string name)
        {
            StringBuilder dir = new StringBuilder(Path.Combine(DirFullName.ToString(), name));
            Directory.CreateDirectory(dir.ToString());
            return dir;
        }

        private StringBuilder InConfig(string name)
        {
            return new StringBuilder(Path.Combine(DirConfigFullName.ToString(), name));
        }
        #endregion

        #region Log
        public void DebugWrite(string message)
        {
            DebugWrite(message, true, true);
        }

        public void DebugWrite(string message, bool withLogging)
        {
            DebugWrite(message, withLogging, true);
        }

        /// <summary>
        /// Appends "HH.mm.ss.fff;message" to the daily log (PService_yyyy-MM-dd.LOG or
        /// PSConsole_yyyy-MM-dd.LOG) when withLogging is set, and to the Trace listeners when
        /// withTracing is set. A failed write is ignored.
        /// </summary>
        public void DebugWrite(string message, bool withLogging, bool withTracing)
        {
            string line = DateTime.Now.ToString("HH.mm.ss.fff") + ";" + message;
            if (withTracing)
            {
                Trace.WriteLine(line);
            }
            if (!withLogging)
            {
                return;
            }
            try
            {
                lock (logLock)
                {
                    File.AppendAllText(Path.Combine(DirLogFullName.ToString(), string.Format("{0}_{1}.LOG", prefixLog, DateTime.Now.ToString("yyyy-MM-dd"))), line + Environment.NewLine);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the daily logs older than 30 days.
        /// </summary>
        public void DeleteLog()
        {
            foreach (string file in Directory.GetFiles(DirLogFullName.ToString(), prefixLog + "_*.LOG"))
            {
                try
                {
                    if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-30))
                    {
                        File.Delete(file);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Records an opened ("ALIVE") or refused ("DENIED") module in the use log, unless the use
        /// check is off (isCheck false).
        /// </summary>
        public void AddToUseOfProduct(string kind, string customerProductLicenseGUID, string customerCode, string packageCode, string progressivoModulo, bool isCheck)
        {
            if (!isCheck)
            {
                return;
            }
            lock (logLock)
            {
                File.AppendAllText(UseOfProductFullName.ToString(), string.Format("{0}|{1}|{2}|{3}|{4}|{5}{6}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), kind, customerProductLicenseGUID, customerCode, packageCode, progressivoModulo, Environment.NewLine));
            }
        }

        /// <summary>
        /// The modules of the use log as distinct "guid|module|error" lines (error 1 for DENIED),
        /// or null when there is no use log.
        /// </summary>
        public string[] DebugLoadModule()
        {
            if (!File.Exists(UseOfProductFullName.ToString()))
            {
                return null;
            }
            List<string> modules = new List<string>();
            foreach (string line in File.ReadAllLines(UseOfProductFullName.ToString()))
            {
                string[] d = line.Split('|');
                if (d.Length < 6)
                {
                    continue;
                }
                string module = string.Format("{0}|{1}|{2}", d[2], d[5], d[1] == "DENIED" ? 1 : 0);
                if (!modules.Contains(module))
                {
                    modules.Add(module);
                }
            }
            return modules.ToArray();
        }
        #endregion

        #region DB and cache
        public void DeleteDBCache()
        {
            File.Delete(DBFullName.ToString());
        }

        public void DeleteDBCustomerCache()
        {
            File.Delete(DbCustomerFullName.ToString());
        }

        public void DeleteKACache()
        {
            File.Delete(KeepAliveFullName.ToString());
        }

        /// <summary>Last write of the licence DB, DateTime.MinValue when there is none.</summary>
        public DateTime getDBDateTime()
        {
            return FileDate(DBFullName.ToString());
        }

        /// <summary>Last write of the ".last" copy of the licence DB, else of the DB itself.</summary>
        public DateTime getDBDateTimeLast()
        {
            string last = DBFullName.ToString() + ".last";
            return File.Exists(last) ? FileDate(last) : getDBDateTime();
        }

        public DateTime getDBStorageDateTime()
        {
            return FileDate(DBStorageFullName.ToString());
        }

        private static DateTime FileDate(string fullName)
        {
            return File.Exists(fullName) ? File.GetLastWriteTime(fullName) : DateTime.MinValue;
        }
        #endregion

        #region Version PH
        public void SaveVersionPH(string version)
        {
            File.WriteAllText(VersionPHFullName.ToString(), version);
        }

        /// <summary>The service version of the last phone-home, empty when none was saved.</summary>
        public string GetVersionPH()
        {
            return File.Exists(VersionPHFullName.ToString()) ? File.ReadAllText(VersionPHFullName.ToString()).Trim() : string.Empty;
        }

        public bool IsVersionPHUpdated(string versionCurrent)
        {
            return GetVersionPH() == versionCurrent;
        }
        #endregion

        #region SetS / PH state files
        // One file per licence GUID in the SetS folder: "<GUID>.PHToSend"/"<GUID>.SToSend" while a
        // phone-home (PH) or a use report (S) is due, renamed to ".PHSended"/".SSended" once sent.
        private static string Extension(bool isPH, bool sended)
        {
            return (isPH ? ".PH" : ".S") + (sended ? "Sended" : "ToSend");
        }

        private string[] SetSFiles(bool isPH, bool sended)
        {
            return Directory.GetFiles(DirSetSFullName.ToString(), "*" + Extension(isPH, sended));
        }

        public void SetSSetToSend(string customerProductLicenseGUID, bool isPH)
        {
            string fullName = Path.Combine(DirSetSFullName.ToString(), customerProductLicenseGUID + Extension(isPH, false));
            if (!File.Exists(fullName))
            {
                File.WriteAllText(fullName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>Full names of the files due, whose names without extension are the GUIDs.</summary>
        public string[] SetSGetAllToSend(bool isPH)
        {
            return SetSFiles(isPH, false);
        }

        public void SetSSetAllSended(bool isPH)
        {
            foreach (string fullName in SetSFiles(isPH, false))
            {
                string sended = Path.ChangeExtension(fullName, Extension(isPH, true));
                File.Delete(sended);
                File.Move(fullName, sended);
            }
        }

        public void SetSDeleteAllSended(bool isPH)
        {
            foreach (string fullName in SetSFiles(isPH, true))
            {
                File.Delete(fullName);
            }
        }

        public bool SetSGetExistSended(bool isPH)
        {
            return SetSFiles(isPH, true).Length > 0;
        }

        public bool SetSGetExistToSend(bool isPH)
        {
            return SetSFiles(isPH, false).Length > 0;
        }
        #endregion

        #region Strings
        public byte[] GetBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public string GetString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        public string GetString(byte[] data, int index, int count)
        {
            return Encoding.UTF8.GetString(data, index, count);
        }
        #endregion

        public void Dispose()
        {
        }
    }
}
