/*
 * Checks an extracted update folder and, when it offers a newer version than the one installed,
 * copies the setup executable into a common application-data folder and launches it hidden. Start
 * drives the flow: it validates the folder and setup files, reads the installed version through
 * getVersion from text files beside the running assembly, and reads the offered version through
 * getSetupVersionSOLROTIA from the folder. It then compares the two as System.Version values.
 * Failures are raised as plain Exception, most of them logged through Utility first, so Utility
 * must be set before Start is called.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using SOLROTIA.Common;
using System.Reflection;
using System.Security.Permissions;


namespace DPService.Model
{
    public class UpdateSoftware
    {
        /// <summary>
        /// Logger used by Start. It must be assigned before Start runs.
        /// </summary>
        public Utils Utility
        {
            get { return utils; }
            set { utils = value; }
        }
        private Utils utils;
        
        /// <summary>
        /// File names looked up inside the update folder. When both members of a pair are present,
        /// versionupd.txt wins over version.txt and SOLROTIA.EXE wins over iSOLROTIA.EXE.
        /// </summary>
        private string setupVersionName = "version.txt";
        private string setupVersionNameUpd = "versionupd.txt";
        private string setupName = "SOLROTIA.EXE";
        private string setupNameInno = "iSOLROTIA.EXE";
        
        /// <summary>
        /// Returns an empty StringBuilder after launching a setup, or one holding a message when
        /// the offered version is not newer. It does not wait for the setup to finish.
        /// </summary>
        public StringBuilder Start(string dirJaldavanUncompFullName)
        {
            StringBuilder stbRis = new StringBuilder();
            StringBuilder msiSetupFullNameSSIS = new StringBuilder(Path.Combine(dirJaldavanUncompFullName, setupVersionName));
            StringBuilder msiSetupFullNameUpd = new StringBuilder(Path.Combine(dirJaldavanUncompFullName, setupVersionNameUpd));
            StringBuilder setupFullNameSSIS = new StringBuilder(Path.Combine(dirJaldavanUncompFullName, setupName));
            StringBuilder setupFullNameInno = new StringBuilder(Path.Combine(dirJaldavanUncompFullName, setupNameInno));
            
            string dbDirTemp = null;
            string setupNameCopyFrom = null;
            string setupNameCopyTo = null;
            
            if (!Directory.Exists(dirJaldavanUncompFullName))
            {
                this.utils.DebugWrite(String.Format("La directory {0} non esiste.", dirJaldavanUncompFullName),true,true);
                throw new Exception(String.Format("La directory {0} non esiste.", dirJaldavanUncompFullName));
            }

            // Processing continues when either setup executable exists. When neither does, the
            // exception names the SOLROTIA.EXE path.
            if (!File.Exists(setupFullNameSSIS.ToString()) && !File.Exists(setupFullNameInno.ToString()))
            {
                if (!File.Exists(setupFullNameSSIS.ToString()))
                {
                    this.utils.DebugWrite(String.Format("Il file di setup {0} non esiste.", setupFullNameSSIS.ToString()), true, true);
                    throw new Exception(String.Format("Il file di setup {0} non esiste.", setupFullNameSSIS.ToString()));
                }
                if (!File.Exists(setupFullNameInno.ToString()))
                {
                    throw new Exception(String.Format("Il file di setup {0} non esiste.", setupFullNameInno.ToString()));
                }
            }
            
            //Legge i version.txt
            Version newVersion = null;
            Version curVersion = null;
            // At least one version file must be present; the exception message names version.txt.
            if (!File.Exists(msiSetupFullNameSSIS.ToString()) && !File.Exists(msiSetupFullNameUpd.ToString()))
            {
                this.utils.DebugWrite("Non è stato possibile determinare la versione da installare. E' assente il file", true,true);
                throw new Exception(String.Format("Non è stato possibile determinare la versione da installare. E' assente il file {0}", msiSetupFullNameSSIS.ToString()));
            }
            
            try
            {
                // getVersion returns null when no file or no matching line is found, and new
                // Version then throws. Text with only a major part, such as "2", also throws.
                // Either way the error is rewrapped as an installed-version failure.
                curVersion = new Version(getVersion("Version"));
            }
            catch (Exception ex)
            {
                this.utils.DebugWrite(String.Format("Non è stato possibile determinare la versione installata. {0}", ex.Message), true, true);
                throw new Exception(String.Format("Non è stato possibile determinare la versione installata. {0}", ex.Message));
            }
            try
            {
                // The offered version is the trimmed first line of versionupd.txt if present,
                // otherwise of version.txt.
                newVersion = new Version(getSetupVersionSOLROTIA(msiSetupFullNameSSIS.ToString(), msiSetupFullNameUpd.ToString()));
            }
            catch (Exception exc)
            {
                this.utils.DebugWrite(String.Format("Non è stato possibile determinare la versione da installare. {0}", exc.Message), true, true);
                throw new Exception(String.Format("Non è stato possibile determinare la versione da installare. {0}", exc.Message));
            }

            ProcessStartInfo psiSetup = null;
            StringBuilder strArgs = null;
            
            // Only a strictly greater version installs. For example, an offered "2.1.0" against an
            // installed "2.0.5" gives a positive result and installs, while equal versions take
            // the else branch. An offered "2.1.0" also beats an installed "2.1", because an unset
            // build part compares lower than 0.
            if (newVersion.CompareTo(curVersion) > 0)
            {
                // The arguments follow the same precedence as the file copied below: SOLROTIA.EXE
                // when present, otherwise iSOLROTIA.EXE.
                if (File.Exists(setupFullNameSSIS.ToString()))
                {
                    strArgs = new StringBuilder();
                    // For an update folder F, the log path becomes F\setup.log.
                    strArgs.AppendFormat("/S /v\"/qn SILENTMODE=TRUE\" /f2\"{0}\\setup.log\"", dirJaldavanUncompFullName);
                }
                else if (File.Exists(setupFullNameInno.ToString()))
                {
                    strArgs = new StringBuilder("/VERYSILENT /SUPPRESSMSGBOXES");
                    // For an update folder F, the log path becomes F\iSOLROTIA.EXE.LOG.
                    strArgs.AppendFormat(" /LOG=\"{0}\\{1}.LOG\"", dirJaldavanUncompFullName, setupNameInno);
                }
                this.utils.DebugWrite(String.Format("Arguments :  {0}", strArgs.ToString()), true, true);
                //Fa copiare il setup in una temp dove ha i diritti per farlo
                dbDirTemp = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "SetupTemp");
                this.utils.DebugWrite(String.Format("dbDirTemp :  {0}", dbDirTemp), true, true);
                // CreateDirectory does nothing when SetupTemp already exists, so repeated runs
                // reuse it.
                Directory.CreateDirectory(dbDirTemp);
                this.utils.DebugWrite(String.Format("creata dbDirTemp"), true, true);
                psiSetup = new ProcessStartInfo();
                if (File.Exists(setupFullNameSSIS.ToString()))
                {
                    setupNameCopyFrom = setupFullNameSSIS.ToString();
                    setupNameCopyTo = Path.Combine(dbDirTemp, setupName);
                }
                else
                {
                    setupNameCopyFrom = setupFullNameInno.ToString();
                    setupNameCopyTo = Path.Combine(dbDirTemp, setupNameInno);
                }


                this.utils.DebugWrite(String.Format("Delete {0}", setupNameCopyTo), true, true);
                // File.Copy without overwrite throws if the target exists, so any copy left by an
                // earlier run is removed first. File.Delete does not fail when the file is absent.
                File.Delete(setupNameCopyTo);
                this.utils.DebugWrite(String.Format("Copy da {0} a {1}",setupNameCopyFrom,setupNameCopyTo), true, true);
                File.Copy(setupNameCopyFrom, setupNameCopyTo);
                
                if (File.Exists(setupNameCopyTo))
                {
                    this.utils.DebugWrite(String.Format("Process.Start"), true, true);
                    psiSetup.FileName = setupNameCopyTo;
                    psiSetup.Arguments = strArgs.ToString();
                    psiSetup.WindowStyle = ProcessWindowStyle.Hidden;
                    // The setup starts hidden from the temp copy, and the method returns without
                    // checking its exit code.
                    Process.Start(psiSetup);
                }
                else
                {
                    string errMsg = String.Format("Il file di setup {0} non e' presente. Probabile errore nella copia da {1}", setupNameCopyTo, setupNameCopyFrom);
                    this.utils.DebugWrite(errMsg, true, true);
                    setupNameCopyFrom = null;
                    dbDirTemp = null;
                    setupNameCopyTo = null;
                    setupFullNameSSIS = null;
                    psiSetup = null;
                    strArgs = null;
                    throw new Exception(errMsg);
                }
            }
            else
            {
                // The same text is logged and returned, so the caller learns that nothing was
                // launched.
                this.utils.DebugWrite(String.Format("La versione da installare ({0}) è minore o uguale di quella installata ({1}).", newVersion.ToString(), curVersion.ToString()), true, true);
                stbRis.AppendFormat("La versione da installare ({0}) è minore o uguale di quella installata ({1}).", newVersion.ToString(), curVersion.ToString());
            }
            setupNameCopyFrom = null;
            dbDirTemp = null;
            setupNameCopyTo = null;
            setupFullNameSSIS = null;
            psiSetup = null;
            strArgs = null;

            return stbRis;
        }

        
        /// <summary>
        /// Reads the installed version from VersionUpd.txt, or from Version.txt when that is the
        /// only one present, in the folder of the executing assembly. It returns the value from the
        /// first line that starts with key followed by "=", ignoring case, or null when neither
        /// file or no such line exists.
        /// </summary>
        private string getVersion(string key)
        {
            string strRis = null;
            
            FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string dirJaldavanIntegrationFilesFullName = Path.Combine(fileInfo.DirectoryName, "Version.txt");
            string dirJaldavanIntegrationFullNameUpd = Path.Combine(fileInfo.DirectoryName, "VersionUpd.txt");

            string newVersionFullName = null;
            if (File.Exists(dirJaldavanIntegrationFilesFullName))
            {
                newVersionFullName = dirJaldavanIntegrationFilesFullName;
            }
            if (File.Exists(dirJaldavanIntegrationFullNameUpd))
            {
                newVersionFullName = dirJaldavanIntegrationFullNameUpd;
            }
            
            if (!string.IsNullOrEmpty(newVersionFullName))
            {
                string[] txtLines = File.ReadAllLines(newVersionFullName);
                if (txtLines != null && txtLines.Length > 0)
                {
                    foreach (string txtLine in txtLines)
                    {
                        // No spaces are allowed before the "=". For example, "VERSION=2.0.5"
                        // matches key "Version", but "Version = 2.0.5" does not.
                        if (txtLine.StartsWith(key + "=", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Only the text between the first and second "=" is kept, trimmed. For
                            // example, "Version=2.0=x" yields "2.0".
                            strRis = txtLine.Split('=')[1].Trim();
                            break;
                        }
                    }
                }

            }
            return strRis;
        }

        /// <summary>
        /// Returns the trimmed first line of fullnameUpd, or of fullname when only that file
        /// exists. It returns null when neither file exists or the chosen file is empty, and the
        /// line needs no key prefix.
        /// </summary>
        private string getSetupVersionSOLROTIA(string fullname, string fullnameUpd)
        {
            string strRis = null;
            string msiSetupFullName = null;

            if (File.Exists(fullname))
            {
                msiSetupFullName = fullname;
            }
            if (File.Exists(fullnameUpd))
            {
                msiSetupFullName = fullnameUpd;
            }
            
            if (!string.IsNullOrEmpty(msiSetupFullName))
            {
                string[] txtLines = File.ReadAllLines(msiSetupFullName);
                if (txtLines != null && txtLines.Length > 0)
                {
                    strRis = txtLines[0].ToString().Trim();
                }
            }
            return strRis;
        }
    }
}
