/*
 * Turns a decrypted socket command into a RequestTypePlus value and pulls its arguments out of the
 * text. How decodes the bytes as UTF-8 and splits them on ';'. It then tests the first field
 * against a fixed sequence of prefixes, and the first prefix that matches decides the type.
 * Depending on the type, it fills the caller's extraData or pinCode builders, writes module
 * numbers and positional session fields into the SocketRequest, and returns the type. A Utils
 * instance, created in the constructor and released in Dispose, is used only for debug logging and
 * for finding the config folder checked for debug.config.
 */
using System;
using System.Text;
using SOLROTIA.Common;
using DPService.Model;
using System.IO;

namespace DPService.Presenter
{
	/// <summary>
	/// Stateful only through the Utils helper and the debug flag, so one instance can classify many
	/// commands, but it must not be used after Dispose.
	/// </summary>
	public class RequestType : IDisposable
	{

        /// <summary>
        /// Created in the constructor and owned by this instance; Dispose releases it and sets it
        /// to null.
        /// </summary>
        private Utils utils;
        /// <summary>
        /// Turns on logging of every incoming command in How; set from the presence of debug.config
        /// in the config folder.
        /// </summary>
        private bool isFullDebug;
        /// <summary>
        /// Any error while checking for debug.config is swallowed, so a missing or unreadable
        /// config folder only leaves full debug off; the Utils constructor itself is outside the
        /// try and can still throw.
        /// </summary>
        public RequestType()
		{
            utils = new Utils("Service");
            try
            {
                if (File.Exists(Path.Combine(utils.DirConfigFullName.ToString(), "debug.config")))
                {
                    isFullDebug = true;
                }
            }
            catch
            {

            }
		}
		/// <summary>
		/// Returns Sconosciuto when no prefix matches. The ref builders are replaced only by the
		/// branches that use them, so otherwise the caller's instances come back untouched.
		/// Conversion errors (non-numeric fields, too short tokens, bad GUID or date) are not
		/// caught here and reach the caller.
		/// </summary>
		public RequestTypePlus How(byte[] commandByteDecrypted, DPService.Model.SocketRequest socketInfo, ref System.Text.StringBuilder extraData, ref System.Text.StringBuilder pinCode)
		{
			RequestTypePlus rp = RequestTypePlus.Sconosciuto;
			// Both offsets stay 0, so every BytesToString call below decodes the whole buffer from
			// its first byte.
			int start = 0;
			int end = 0;
			// -1 marks "not parsed"; only the branches that parse a module number overwrite these.
			int currentModuleProgressivo = -1;
			int currentModuleLivello = -1;
			// NUL characters become spaces so the Trim on the next line removes the unused zero
			// tail of the char buffer filled by BytesToString.
			StringBuilder stringCommand = this.BytesToString(commandByteDecrypted, start, commandByteDecrypted.Length).Replace("\0", " ");
			// Field 0 is the command token, with any argument glued to the prefix; the later
			// fields are either a single extra argument or the positional session fields read at
			// the end.
			string[] stringCommandproperties = stringCommand.ToString().Trim().Split(';');

            if (isFullDebug)
            {
                // Long commands are logged as their first 254 characters only.
                if (stringCommand.Length > 255)
                {
                    utils.DebugWrite("COMANDO : " + stringCommand.ToString(0, 254));
                }
                else
                {
                    utils.DebugWrite("COMANDO : " + stringCommand.ToString());
                }
            }
			// Every test below is also guarded by rp still being Sconosciuto, so the first
			// matching prefix wins and later blocks are skipped. Longer prefixes therefore have to
			// come before shorter ones that they start with, as SYNCH_NOD, SYNCH2PD_NOD and
			// SYNCH2_NOD do before SYNCH, CHECK_NOD before CHECK, EXIT before E, and
			// OPENCONN_VERSION and OPENCONN_NR before OPENCONN.
			if (stringCommandproperties[0].StartsWith("SOLROTIA_DATAPS") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetModelParentsSyncData;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_VERSION") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetSolrotiaVersion;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_STATISTICS") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SendStatitics; 
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_DELETECACHETOTAL") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SolrotiaDeleteCacheTotal;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_DELETECACHEDETAILS") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SolrotiaDeleteCacheDetails;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_GETLOG") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				// extraData gets the full decoded command, prefix included, decoded again from the
				// raw bytes, so the NUL characters are not replaced by spaces here.
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
				rp = RequestTypePlus.SolrotiaGetLog;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_UPDCONSOLE") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetUpdateFromConsole;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_RSL") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetRslFromSecureList;
			}
			if (stringCommandproperties[0].StartsWith("SetAutoUpdate") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SendAutoUpdate;
				// The argument, when present, is the second ';' field; without it extraData is
				// left as the caller passed it.
				if (stringCommandproperties.Length >= 2)
				{
					extraData = new StringBuilder(stringCommandproperties[1]);
				}
			}
			if (stringCommandproperties[0].StartsWith("DPSC_GETDATA") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetSyncData;
				if (stringCommandproperties.Length >= 2)
				{
					extraData = new StringBuilder(stringCommandproperties[1]);
				}
                 // Each DPSC_GETDATA command checks debug.config again, so creating or deleting
                 // the file turns full debug on or off for later commands on this instance without
                 // creating a new one; the path is logged every time.
                 try
                    {
                        utils.DebugWrite("debug.config: " + Path.Combine(utils.DirConfigFullName.ToString(), "debug.config"));
                        if (File.Exists(Path.Combine(utils.DirConfigFullName.ToString(), "debug.config")))
                        {
                            isFullDebug = true;
                        }
                        else
                        {
                            isFullDebug = false; 
                        }
                    }
                    catch (Exception ex)
                    {
                        utils.DebugWrite("DPSC_GETDATA Error debug.config: " + ex.Message);
                    }
            }
			if (stringCommandproperties[0].StartsWith("DPSC_GETMODELPROXY") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetModelProxySyncData;
				if (stringCommandproperties.Length >= 2)
				{
					extraData = new StringBuilder(stringCommandproperties[1]);
				}
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_UPDSW") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetUpdateSOLROTIA;
				if (stringCommandproperties.Length >= 2)
				{
					extraData = new StringBuilder(stringCommandproperties[1]);
				}
			}
			if (stringCommandproperties[0].StartsWith("SYNCH_NOD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetParentsSyncData ;
			}
		   if (stringCommandproperties[0].StartsWith("SYNCH2PD_NOD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetParentsSyncData_New;
			}
			if (stringCommandproperties[0].StartsWith("SYNCH2_NOD") & rp.Equals(RequestTypePlus.Sconosciuto))
             {
                 rp = RequestTypePlus.GetParentSyncDataNew;
             }
            if (stringCommandproperties[0].StartsWith("SYNCH") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.ManageBlackList;
			}
			// Because & binds tighter than &&, this reads as AUTOUPDATE && (not AUTOUPDATE_NOD &
			// unknown); the exclusion lets AUTOUPDATE_NOD reach its own block below.
			if (stringCommandproperties[0].StartsWith("AUTOUPDATE") && !stringCommandproperties[0].StartsWith("AUTOUPDATE_NOD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetAutoUpdate;
				if (stringCommandproperties.Length >= 2)
				{
					extraData = new StringBuilder(stringCommandproperties[1]);
				}
			}
			if (stringCommandproperties[0].StartsWith("AUTOUPDATE_NOD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetAutoUpdate_NOD;
				if (stringCommandproperties.Length >= 2)
				{
					extraData = new StringBuilder(stringCommandproperties[1]);
				}
			}
			if (stringCommandproperties[0].StartsWith("CHECK_NOD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.CheckModuleUpdate;
				// Whatever follows the prefix in field 0 is the pin code, e.g. CHECK_NOD1234 gives
				// "1234"; a bare prefix gives an empty builder, so pinCode is always replaced on
				// this path.
				if (stringCommandproperties[0].Length > "CHECK_NOD".Length)
				{
					pinCode = new StringBuilder(stringCommandproperties[0].Substring("CHECK_NOD".Length));
				}
				else
				{
					pinCode = new StringBuilder(string.Empty);
				}
			}
			if (stringCommandproperties[0].StartsWith("CHECK") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.CheckModuleUpdate;
				if (stringCommandproperties[0].Length > "CHECK".Length)
				{
					pinCode = new StringBuilder(stringCommandproperties[0].Substring("CHECK".Length));
				}
				else
				{
					pinCode = new StringBuilder(string.Empty);
				}
			}
			if (stringCommandproperties[0].StartsWith("LIVE") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetManageAliveRequestProfiles;
			}
			if (stringCommandproperties[0].StartsWith("CONN") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SetConnectionInactive;
			}
			if (stringCommandproperties[0].StartsWith("ISNEW") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SendCheckIsNew;
			}
			if (stringCommandproperties[0].StartsWith("EXIT") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SendApplicationExit;
			}
			// Reached by any remaining token starting with E: the last character is a one-digit
			// level and the characters between the E and it are the module number, e.g. E1234
			// gives Substring(1, 3) = "123" and level 4. A bare "E" makes Substring throw.
			if (stringCommandproperties[0].StartsWith("E") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.ManageEOFRequestProfiles;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(1, stringCommandproperties[0].Length - 2));
				currentModuleLivello = Convert.ToInt32(stringCommandproperties[0].Substring(stringCommandproperties[0].Length - 1, 1));
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			// Same layout as the E branch, e.g. U502 gives module 50 and level 2; it catches any
			// token starting with U that no earlier prefix matched.
			if (stringCommandproperties[0].StartsWith("U") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.ManageUPDRequestProfiles ;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(1, stringCommandproperties[0].Length - 2));
				currentModuleLivello = Convert.ToInt32(stringCommandproperties[0].Substring(stringCommandproperties[0].Length - 1, 1));
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			// SOLROTIA_RCACAPD, SOLROTIA_RCACA, SOLROTIA_RCAPD, SOLROTIA_RCA_NOD and
			// SOLROTIA_RCACHECK all start with SOLROTIA_RCA, so they must stay above the plain
			// SOLROTIA_RCA test.
			if (stringCommandproperties[0].StartsWith("SOLROTIA_RCACAPD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSRCACAPD ;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_RCACA") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSRCACA;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_RCAPD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSRCAPD ;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_RCA_NOD") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSRCA_NOD ;
				// Only the text after the prefix is kept; without any suffix extraData is not
				// replaced.
				if (stringCommandproperties[0].Length > "SOLROTIA_RCA_NOD".Length)
				{
					extraData = new StringBuilder(stringCommandproperties[0].Substring("SOLROTIA_RCA_NOD".Length));
				}
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_RCACHECK") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSRCACHECK;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_RCA") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSRCA;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_CERT_O") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SOLROTIACertO;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_CERT_PS") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SOLROTIACertPS;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_CERT_I") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SOLROTIACertI;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_FAC") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSFAC;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_CC") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSCC;
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_KA") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSKA;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_TA") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSTA;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			if (stringCommandproperties[0].StartsWith("SOLROTIA_SETPROXY") & rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.DPSSETPROXY;
				extraData = BytesToString(commandByteDecrypted, end, commandByteDecrypted.Length);
			}
			// The prefixes are grouped here and the type is chosen by a switch on the first two
			// characters. Only ProgressivoModulo is written to socketInfo; its LivelloModulo is
			// left as it was.
			if (stringCommandproperties[0].StartsWith("GT") || stringCommandproperties[0].StartsWith("C1") || stringCommandproperties[0].StartsWith("C2") || stringCommandproperties[0].StartsWith("C3") || stringCommandproperties[0].StartsWith("C4"))
			{
				if (rp.Equals(RequestTypePlus.Sconosciuto))
				{
					string customerCode_ = null;
					currentModuleLivello = 0;
					switch (stringCommandproperties[0].Substring(0, 2))
					{
						case "GT":
							// GT, C1 and C2 take everything after the two-letter prefix as the
							// number, e.g. GT42 gives 42; a bare prefix gives an empty string and
							// Convert throws.
							currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
							rp = RequestTypePlus.GetClientStatus;
							break;
						case "C1":
							currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
							rp = RequestTypePlus.GetClientModuleStatus;
							break;
						case "C2":
							currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
							rp = RequestTypePlus.GetClientCertificateList;
							break;
						case "C3":
							// C3 ends with a three-character code after the number: C312007 has
							// length 7, so Substring(2, 2) = "12" is the number and the last three
							// characters "007" go to customerCode_.
							currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 5));
							rp = RequestTypePlus.GetClientCertificateListOfAClient;
							customerCode_ = stringCommandproperties[0].Substring(stringCommandproperties[0].Length - 3, 3);
							break;
						case "C4":
							// C4 ends with a seven-character code: C451234567 has length 10, so
							// Substring(2, 1) = "5" is the number and "1234567" goes to
							// customerCode_.
							currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 9));
							rp = RequestTypePlus.GetClientCertificateListOfACert;
							customerCode_ = stringCommandproperties[0].Substring(stringCommandproperties[0].Length - 7, 7);
							break;
					}
					socketInfo.ProgressivoModulo = currentModuleProgressivo;
					// For GT, C1 and C2 customerCode_ is still null, which gives an empty builder.
					extraData = new StringBuilder(customerCode_);
				}
			}
			if (stringCommandproperties[0].StartsWith("GETALLCUSTOMERS") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetAllCustomers;
			}
			// The text after GETH, if any, goes to extraData; the GETIDS_NOD, OPENCONN_NR, GETP,
			// GETSL and GETINFO blocks below do the same, with the substring offset equal to the
			// prefix length (10, 11, 4, 5 and 7).
			if (stringCommandproperties[0].StartsWith("GETH") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetModelSyncData_NOD;
				if (stringCommandproperties[0].Length > 4)
				{
					extraData = new StringBuilder(stringCommandproperties[0].Substring(4));
				}
			}
			if (stringCommandproperties[0].StartsWith("GETIDS_NOD") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetIdsModelSyncData_NOD;
				if (stringCommandproperties[0].Length > 10)
				{
					extraData = new StringBuilder(stringCommandproperties[0].Substring(10));
				}
			}
			if (stringCommandproperties[0].StartsWith("OPENCONN_VERSION") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetModelParentSyncDataLast;
			}
			if (stringCommandproperties[0].StartsWith("OPENCONN_NR") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SetCustomerIdConnection_NOD;
				if (stringCommandproperties[0].Length > 11)
				{
					extraData = new StringBuilder(stringCommandproperties[0].Substring(11));
				}
			}
			if (stringCommandproperties[0].StartsWith("OPENCONN") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.SetCustomerIdConnection;
			}
			if (stringCommandproperties[0].StartsWith("GETP") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetParentsClientProfiles;
				if (stringCommandproperties[0].Length > 4)
				{
					extraData = new StringBuilder(stringCommandproperties[0].Substring(4));
				}
			}
			if (stringCommandproperties[0].StartsWith("GETSL") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetInfoClientProfiles;
				if (stringCommandproperties[0].Length > 5)
				{
					extraData = new StringBuilder(stringCommandproperties[0].Substring(5));
				}
			}
			if (stringCommandproperties[0].StartsWith("GETINFO") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetInfo;
				if (stringCommandproperties[0].Length > 7)
				{
					extraData = new StringBuilder(stringCommandproperties[0].Substring(7));
				}
			}
			if (stringCommandproperties[0].StartsWith("GETGUID") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetGuids;
			}
			// The two-letter status queries take the rest of field 0 as the number and set the
			// level to 0, e.g. GA17 gives 17; GD alone parses nothing and writes 0 for both.
			if (stringCommandproperties[0].StartsWith("GA") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetClientStatusByAgency;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
				currentModuleLivello = 0;
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}

            if (stringCommandproperties[0].StartsWith("GZ") && rp.Equals(RequestTypePlus.Sconosciuto))
            {
                rp = RequestTypePlus.GetClientStatusBySWHouse;
                currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
                currentModuleLivello = 0;
                socketInfo.ProgressivoModulo = currentModuleProgressivo;
                socketInfo.LivelloModulo = currentModuleLivello;
            }

			if (stringCommandproperties[0].StartsWith("GR") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetClientStatusByReseller;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
				currentModuleLivello = 0;
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			if (stringCommandproperties[0].StartsWith("GD") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetClientStatusSystem;
				currentModuleProgressivo = 0;
				currentModuleLivello = 0;
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			if (stringCommandproperties[0].StartsWith("GS") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetClientStatusBySecretCode;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
				currentModuleLivello = 0;
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			if (stringCommandproperties[0].StartsWith("GM") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetClientStatusByModulePackageCode;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
				currentModuleLivello = 0;
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			if (stringCommandproperties[0].StartsWith("GW") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetClientStatusByWorkStation;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
				currentModuleLivello = 0;
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			if (stringCommandproperties[0].StartsWith("GC") && rp.Equals(RequestTypePlus.Sconosciuto))
			{
				rp = RequestTypePlus.GetClientStatusByCustomer;
				currentModuleProgressivo = Convert.ToInt32(stringCommandproperties[0].Substring(2, stringCommandproperties[0].Length - 2));
				currentModuleLivello = 0;
				socketInfo.ProgressivoModulo = currentModuleProgressivo;
				socketInfo.LivelloModulo = currentModuleLivello;
			}
			// The types listed here do not carry the positional session fields, so their later ';'
			// fields are ignored by this step; every other recognized type has fields 1 to 11 read
			// by position, each one only if the split produced it.
			if (rp != RequestTypePlus.Sconosciuto && rp != RequestTypePlus.GetModelParentsSyncData && rp != RequestTypePlus.GetSolrotiaVersion && rp != RequestTypePlus.DPSRCA && rp != RequestTypePlus.DPSRCACHECK && rp != RequestTypePlus.DPSRCA_NOD && rp != RequestTypePlus.DPSRCAPD && rp != RequestTypePlus.DPSRCACA && rp != RequestTypePlus.DPSRCACAPD && rp != RequestTypePlus.DPSKA && rp != RequestTypePlus.DPSTA && rp != RequestTypePlus.DPSSETPROXY && rp != RequestTypePlus.DPSFAC && rp != RequestTypePlus.DPSCC && rp != RequestTypePlus.ManageBlackList && rp != RequestTypePlus.SOLROTIACertO && rp != RequestTypePlus.SOLROTIACertPS && rp != RequestTypePlus.SOLROTIACertI && rp != RequestTypePlus.GetSyncData && rp != RequestTypePlus.GetUpdateFromConsole && rp != RequestTypePlus.GetModelProxySyncData && rp != RequestTypePlus.GetUpdateSOLROTIA && rp != RequestTypePlus.GetAutoUpdate && rp != RequestTypePlus.GetAutoUpdate_NOD && rp != RequestTypePlus.GetRslFromSecureList && rp != RequestTypePlus.SendStatitics && rp != RequestTypePlus.SolrotiaDeleteCacheTotal && rp != RequestTypePlus.SolrotiaDeleteCacheDetails && rp != RequestTypePlus.SolrotiaGetLog && rp != RequestTypePlus.GetAllCustomers && rp != RequestTypePlus.SendAutoUpdate)
			{
				// Fields 1 to 7 must be integer text after trimming; an empty or non-numeric field
				// makes Convert.ToInt32 throw.
				if (stringCommandproperties.Length > 1)
				{
					socketInfo.HardwareID = Convert.ToInt32(stringCommandproperties[1].Trim());
				}
				if (stringCommandproperties.Length > 2)
				{
					socketInfo.RandomID = Convert.ToInt32(stringCommandproperties[2].Trim());
				}
				if (stringCommandproperties.Length > 3)
				{
					socketInfo.ProgClient = Convert.ToInt32(stringCommandproperties[3].Trim());
				}
				if (stringCommandproperties.Length > 4)
				{
					socketInfo.ServerID = Convert.ToInt32(stringCommandproperties[4].Trim());
				}
				if (stringCommandproperties.Length > 5)
				{
					socketInfo.SessionID = Convert.ToInt32(stringCommandproperties[5].Trim());
				}
				if (stringCommandproperties.Length > 6)
				{
					socketInfo.CustomerCode = Convert.ToInt32(stringCommandproperties[6].Trim());
				}
				if (stringCommandproperties.Length > 7)
				{
					socketInfo.WsID = Convert.ToInt32(stringCommandproperties[7].Trim());
				}
				if (stringCommandproperties.Length > 8)
				{
					socketInfo.PackageCode = stringCommandproperties[8].Trim();
				}
				if (stringCommandproperties.Length > 9)
				{
					// An empty field 9 stores the all-zero Guid; a non-empty value that is not a
					// valid GUID makes the constructor throw.
					if (stringCommandproperties[9].Trim() != "")
					{
						socketInfo.CustomerProductLicenseGUID = new Guid(stringCommandproperties[9].Trim());
					}
					else
					{
						socketInfo.CustomerProductLicenseGUID = new Guid();
					}
				}
				if (stringCommandproperties.Length > 10)
				{
					// Exactly eight characters are read as year (first four), month (next two) and
					// day (last two); any other length, or an empty field, falls back to the local
					// current time, while an out-of-range month or day makes the DateTime
					// constructor throw.
					if (stringCommandproperties[10].Trim() != "" && stringCommandproperties[10].Trim().Length == 8)
					{
						int currentYear = Convert.ToInt32(stringCommandproperties[10].Trim().Substring(0, 4));
						int currentMonth = Convert.ToInt32(stringCommandproperties[10].Trim().Substring(4, 2));
						int currentDay = Convert.ToInt32(stringCommandproperties[10].Trim().Substring(6, 2));
						socketInfo.CurrentDate = new DateTime(currentYear, currentMonth, currentDay);
					}
					else
					{
						socketInfo.CurrentDate = DateTime.Now;
					}
				}
				// Cleared first so that, when field 11 is missing, a user name from an earlier
				// request on the same socketInfo does not remain.
				socketInfo.WindowUser = string.Empty;
				if (stringCommandproperties.Length > 11)
				{
					if (stringCommandproperties[11].Trim() != "")
					{
						socketInfo.WindowUser = stringCommandproperties[11].Trim();
					}
					else
					{
						socketInfo.WindowUser = string.Empty;
					}
				}
			}

			stringCommand = null;
			stringCommandproperties = null;
			return rp;
		}

		/// <summary>
		/// Allocates one char per byte, which is enough because UTF-8 never yields more chars than
		/// bytes; slots the decoder leaves unfilled stay '\0', which How turns into spaces and
		/// trims away. The range start to start + lenght must lie inside commandByte.
		/// </summary>
		private StringBuilder BytesToString(byte[] commandByte, int start, int lenght)
		{
			char[] charText = new char[lenght];
			System.Text.Encoding.UTF8.GetDecoder().GetChars(commandByte, start, lenght, charText, 0);
			return new StringBuilder(new string(charText));
		}

		#region IDisposable Support

		/// <summary>
		/// Calling it again does nothing because utils is set to null after the first call; How
		/// must not be called afterwards, since it logs through utils.
		/// </summary>
		public void Dispose()
		{
			if (utils != null)
			{
				utils.Dispose();
				utils = null;
			}
		}
		#endregion

	}
}
