/*
 * Runs a background service: it builds a presenter, optionally runs an offline update check,
 * checks the local cache files, opens a TCP listener and a multicast UDP responder, and then
 * starts a background worker that repeatedly runs scheduled data synchronisation and clock
 * setting. TCP clients are accepted asynchronously into a shared socket list. Each client's bytes
 * are collected into frames that start and end with the 0xFF 0xFE marker, and each complete frame
 * is handed to the presenter. UDP discovery datagrams are answered with a pipe-separated message
 * that describes the host, port, products and customers. The flags isServiceStopped,
 * isServicePaused and isDomainOpen are shared by the worker loop, the socket callbacks and the
 * presenter calls, and StopService cancels the worker and closes the sockets.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using DPService.Model;
using DPService.Presenter;
using System.Collections;
using System.Collections.Generic;

using System.Threading;
using Microsoft.Win32;

using SOLROTIA.Plugin;
using SOLROTIA.Common;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Configuration;

namespace DPService
{
    /// <summary>
    /// Initialize is the entry point and creates the presenter. Almost every other member calls
    /// solrotiaPresenter, so they depend on Initialize having run first.
    /// </summary>
    public class ServiceCore : IDisposable
    {
        private Guid InternalGUID = System.Guid.NewGuid();

        /// <summary>
        /// Created in PreStartService. Logging, cache checks, port lookup, message building and
        /// request handling all go through this object.
        /// </summary>
        private DPService.Presenter.Main solrotiaPresenter;
        /// <summary>
        /// Per-day attempt counters for the three sync kinds. runTimerEvent2 replaces this object
        /// whenever its SyncDate is not today's date.
        /// </summary>
        private SyncDati _SyncDati = new SyncDati();
        /// <summary>
        /// Set by ServiceStopped when cache validation fails. OnDataReceived re-checks it before
        /// each frame, and it is passed to ExamineInput so requests are handled in stopped mode.
        /// </summary>
        private bool isServiceStopped;
        /// <summary>
        /// Passed by ref to the presenter's ExecSynch methods, which can change it. Its current
        /// value is handed to ExamineInput with every frame.
        /// </summary>
        private bool isServicePaused;

        private Constants constants;

        private string lastObjDisposedMessage = string.Empty;
        private bool serviceStarted;
        /// <summary>
        /// Makes runTimerEvent2 run the version check only on its first phone-home pass.
        /// </summary>
        private bool firstExecution = true;
        /// <summary>
        /// Digest of the storage file from the last isSameFile call. Setting it to null makes the
        /// next comparison fail, because a computed digest never equals null, so SetC is retried.
        /// </summary>
        private String MD5_SetC;

        /// <summary>
        /// Synchronized because accept callbacks and receive callbacks run on different pool
        /// threads. Slot i holds the socket of client number i + 1.
        /// </summary>
        private ArrayList workerSocketList = ArrayList.Synchronized(new ArrayList());
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        /// <summary>
        /// Stays false until the worker's start delay ends. OnReceiveUDP and UpdateMessageBroadcast
        /// use it to decide whether proxy requests are registered or answered with -1.
        /// </summary>
        private bool isDomainOpen;
        private System.ComponentModel.IContainer components;

        private StringBuilder sbLog = new StringBuilder();

        //TCP Server
        private bool isCloseTCP = false;
        /// <summary>
        /// Created once in WaitForData and reused for every BeginReceive on every client.
        /// </summary>
        private AsyncCallback pfnWorkerCallBack;
        private Socket mainSocketTCP;
        private IPEndPoint endPointLocal;
        /// <summary>
        /// Counts appended slots only. OnClientConnect uses it as the client number of a newly
        /// appended socket.
        /// </summary>
        private int clientCount = 0;
        /// <summary>
        /// Serializes OnDataReceived across all clients, so frame handling and presenter calls
        /// never overlap.
        /// </summary>
        private object thisLock  = new object();
        private string logFullName;

        //UDP Server
        private IPAddress mcastAddress = IPAddress.Parse(new Constants().MulticastGroup);
        private Socket serverSocketUDP;
        /// <summary>
        /// UDP receive buffer. It is replaced with a new 1024-byte array before each
        /// BeginReceiveFrom.
        /// </summary>
        private byte[] byteData = new byte[1024];
        private string hostService;
        /// <summary>
        /// Reply to plain and extended discovery datagrams. It is rebuilt by UpdateMessageBroadcast
        /// before each reply.
        /// </summary>
        private string messageBroadcast;
        /// <summary>
        /// Reply to proxy datagrams. It is only rebuilt when UpdateMessageBroadcast is called with
        /// typeMessage 1 or 2.
        /// </summary>
        private string messageBroadcast1;
        /// <summary>
        /// Filled by CheckIP.IsBusy during the port checks and logged when it is not empty.
        /// </summary>
        private string msgErrorPort = string.Empty;
        #region IDisposable Support
        private bool disposedValue = false; // Per rilevare chiamate ridondanti

        /// <summary>
        /// At this point solrotiaPresenter is still null, so WriteDebug's catch absorbs these calls
        /// and nothing is written.
        /// </summary>
        public ServiceCore()
        {
            WriteDebug("ServiceCore - Main Start");

            this.constants = new Constants();
            WriteDebug("ServiceCore - Main End");


        }

        /// <summary>
        /// Order matters here. PreStartService creates the presenter that the auto-update condition
        /// and every later step use, and StartServiceRun opens the sockets and starts the worker.
        /// </summary>
        public void Initialize()
        {
            WriteDebug("ServiceCore - Initialize");
            //Start core
            WriteDebug("ServiceCore - PreStartService...");
            this.PreStartService();
            WriteDebug("ServiceCore - PreStartService.");
            
            //Se abilitato esegue il controllo degli aggiornamenti
            if (this.constants.IsAutoUpdateEnabled && !solrotiaPresenter.ExistNoAutoUpdate())
            {
                WriteDebug("Autoupdate Offline -> Check...");
                // A true result means the updater returned 2. The method then waits 30 seconds,
                // logs, and continues with the normal start.
                bool ret = this.CheckUpdateOffline();
                WriteDebug("Autoupdate Offline -> End.");
                if (ret)
                {
                    WriteDebug("Restart service...");
                    Thread.Sleep(30000);
                    WriteDebug("Restart service fallito.");
                }
            }
            
            WriteDebug("Completamento dello start del servizio.");

            this.StartServiceRun();
        }


        /// <summary>
        /// Returns false when the presenter throws, so a failed check counts as a closed domain.
        /// </summary>
        private bool CheckIsDomainOpen(String checkDomain)
        {
            bool ret = false;
            try
            {
                WriteDebug("CheckIsDomainOpen...");
                ret = solrotiaPresenter.CheckIsDomainOpen(checkDomain);
            }
            catch(Exception e)
            {
                WriteDebug(string.Format("CheckIsDomainOpen with Exception: {0} ---",e.Message));
            }
            WriteDebug(string.Format("*** CheckIsDomainOpen: {0} ***",ret));
            return ret;
        }

        /// <summary>
        /// Only an updater result of exactly 2 gives true. With auto-update disabled, ret stays 0
        /// and the method returns false. The using block disposes the updater after Start returns.
        /// </summary>
        private bool CheckUpdateOffline()
        {
            int ret = 0;
            if (this.constants.IsAutoUpdateEnabled)
            {
                using (DPService.Updater updater = new DPService.Updater(this.solrotiaPresenter.utility))
                {
                    updater.solrotiaPresenter = this.solrotiaPresenter;
                    // The installed version comes from the presenter's "Version" key and is
                    // compared by the updater against the update description.
                    updater.VersionInstalled = this.getVersion();
                    ret = updater.Start("clientOffline.wyc");
                }
            }
            if (ret != 2)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// StartService first checks the cache and opens the TCP and UDP sockets. The start is then
        /// recorded in the event log, already-sent sets are deleted, and last of all the worker
        /// loop begins.
        /// </summary>
        private void StartServiceRun()
        {
            WriteDebug("StartServiceRun...");

            serviceStarted = true;
            WriteDebug(@"Start Service.");
            StartService();
            WriteDebug(@"Servizio operativo");
            WriteEvent("Servizio operativo.");
            WriteDebug("Delete Set.");
            this.DeleteSet();

            WriteDebug("Start AsyncWorker.");
            this.StartAsyncWorker();
        }

        /// <summary>
        /// The boolean chooses the set: true for the phone-home set, false for the S set. Each set
        /// is cleared only when its flag is enabled and the presenter reports sent entries.
        /// </summary>
        private void DeleteSet()
        {
            if (constants.IsPhoneHomeEnabled)
            {
                if (solrotiaPresenter.SetSGetExistSended(true))
                {
                    WriteDebug("Delete SetPHS.");
                    solrotiaPresenter.SetSDeleteAllSended(true);
                }
            }

            if (constants.IsPhoneHomeSetSEnabled)
            {
                if (solrotiaPresenter.SetSGetExistSended(false))
                {
                    WriteDebug("Delete SetS.");
                    solrotiaPresenter.SetSDeleteAllSended(false);
                }
            }
        }

        private void StartAsyncWorker()
        {
            // Handlers must be attached before RunWorkerAsync, or DoWork would have nothing to
            // run.
            InitializeBackgoundWorker();

            backgroundWorker1.RunWorkerAsync();
        }

        private void InitializeBackgoundWorker()
        {
            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.WorkerReportsProgress = true;
            // Needed so that CancelAsync in DisposeBackgoundWorker sets CancellationPending, which
            // is the only exit from the DoWork loop.
            backgroundWorker1.WorkerSupportsCancellation = true;

            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
            backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
        }

        /// <summary>
        /// CancelAsync only requests a stop, and the loop notices it after its current sleep.
        /// Handlers are detached and the field is nulled, so a second call does nothing.
        /// </summary>
        private void DisposeBackgoundWorker()
        {
            try
            {
                if (backgroundWorker1 != null)
                {
                    backgroundWorker1.CancelAsync();
                    backgroundWorker1.DoWork -= new DoWorkEventHandler(backgroundWorker1_DoWork);
                    backgroundWorker1.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
                    backgroundWorker1.ProgressChanged -= new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
                    backgroundWorker1.Dispose();
                    backgroundWorker1 = null;
                }
            }
            catch (Exception excp)
            {
                WriteDebug("DisposeBackgoundWorker Exception" + excp.Message);
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only logs how the worker ended. Cancelled is true after a normal stop, because DoWork
        /// sets e.Cancel.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                WriteDebug("backgroundWorker1_RunWorkerCompleted");
                if (e.Error != null)
                {
                    WriteDebug("backgroundWorker1_RunWorkerCompleted Error");
                }
                else if (e.Cancelled)
                {
                    WriteDebug("backgroundWorker1_RunWorkerCompleted Cancelled");
                }
            }
            catch (Exception excp)
            {
                WriteDebug("backgroundWorker1_RunWorkerCompleted Exception" + excp.Message);
            }
        }

        /// <summary>
        /// Runs on a pool thread for the whole service life. It logs the schedule, waits the start
        /// delay, sets isDomainOpen, and then calls runTimerEvent2 every TsBackgroundWorkerEvery
        /// until cancelled.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null)
            {
                // The timestamps start at 1 January 2000 so that elapsed-time checks such as the
                // NTP one pass on the first round. They are passed by ref so each pass sees when
                // the last successful run happened.
                DateTime dtPH = new DateTime(2000, 1, 1);
                DateTime dtSetC = new DateTime(2000, 1, 1);
                DateTime dtSetS = new DateTime(2000, 1, 1);
                DateTime dtNTP = new DateTime(2000, 1, 1);
                DateTime dtAutoUpdate = new DateTime(2000, 1, 1);

                try
                {
                    this.WriteDebug(string.Format("AsyncWorker -> Start dopo {0}\" - Check ogni {1}\" - IsPhoneHomeEnabled: {2} - IsPhoneHomeSetCEnabled: {3} - IsPhoneHomeSetSEnabled: {4} -  IsStorageEnabled: {5} - IsAutoNTP: {6}", constants.TsBackgroundWorkerStart.TotalSeconds, constants.TsBackgroundWorkerEvery.TotalSeconds, constants.IsPhoneHomeEnabled, constants.IsPhoneHomeSetCEnabled, constants.IsPhoneHomeSetSEnabled, constants.IsStorageEnabled,constants.IsAutoNTP));
                    // Only logged. The next phone-home time is the presenter's DB date plus
                    // TsPhoneHomeMax.
                    DateTime nextDatePH = solrotiaPresenter.getDBDateTime() +  this.constants.TsPhoneHomeMax;
                    WriteDebug(string.Format("Prossimo PH: {0}",nextDatePH.ToString("dd/MM/yyyy HH:mm")));
                } 
                catch(Exception exc)
                {
                    WriteDebug("backgroundWorker1_DoWork 1 Exception" + exc.Message);
                }
                // Blocks the worker thread for the start delay. During this time isDomainOpen is
                // still false.
                Thread.Sleep(this.constants.TsBackgroundWorkerStart);

                try
                {
                    // From here on, UDP proxy requests are answered with -1 and no longer register
                    // the sender as a proxy client.
                    isDomainOpen = true;
                }
                catch(Exception exc)
                {
                    WriteDebug(string.Format("AsyncWorker CheckIsDomainOpen Exception: {0}", exc.Message));
                }
                
                try
                {
                    while (!worker.CancellationPending)
                    {
                        try
                        {
                            // Exceptions from one pass are logged here so the loop goes on to the
                            // next pass.
                            runTimerEvent2("AsyncWorker", ref dtPH, ref dtSetC, ref dtSetS, ref dtNTP, ref dtAutoUpdate);
                        }
                        catch (Exception exce)
                        {
                            WriteDebug(string.Format("AsyncWorker Exception: {0}", exce.Message));
                        }
                        // Cancellation is checked only after this sleep, so stopping can take up
                        // to one full interval.
                        Thread.Sleep(this.constants.TsBackgroundWorkerEvery);
                    }
                    // Marks the run as cancelled, so RunWorkerCompleted sees Cancelled rather than
                    // a normal finish.
                    e.Cancel = true;

                }
                catch (Exception excp)
                {
                    WriteDebug("backgroundWorker1_DoWork 2 Exception" + excp.Message);
                }
            }
        }


        /// <summary>
        /// Compares the stored phone-home version with the running version. If they match, a sync
        /// is run only while the service is stopped. If they differ, the new version is saved first
        /// and then a sync is run with the last argument set to true.
        /// </summary>
        private void versionPhoneHomeOrServiceStopped()
        {
            if (solrotiaPresenter.IsVersionPHUpdated(getVersion().ToString()))
            {
                if (this.isServiceStopped)
                {
                    WriteDebug("Verifica cache fallita. Servizo sospeso - Tentativo di allineamento dei dati...");
                    solrotiaPresenter.ExecSynch(ref this.isServicePaused, "PHScheduled", false);
                }
            }
            else
            {
                WriteDebug(string.Format("Check VersionPH - Precedente: {0} - Attuale: {1}", solrotiaPresenter.GetVersionPH(), getVersion()));
                WriteDebug("Nuova versione del servizio - Allineamento dati...");
                solrotiaPresenter.SaveVersionPH(getVersion().ToString());
                solrotiaPresenter.ExecSynch(ref this.isServicePaused, "PHScheduled", true);
            }
        }

        /// <summary>
        /// One scheduler pass. It runs up to four independent sections (phone-home, SetC, SetS and
        /// NTP), each gated by its Constants flag. Each sync kind is limited by a per-day counter:
        /// the check is strictly greater than NrMax, so a run still happens when the counter equals
        /// NrMax. dtPH, dtSetC and dtSetS record the time of the last run.
        /// </summary>
        private void runTimerEvent2(string sourceEvent, ref DateTime dtPH, ref DateTime dtSetC, ref DateTime dtSetS, ref DateTime dtNTP, ref DateTime dtAutoUpdate)
        {
            
            WriteDebug(string.Format("Run -> sourceEvent: {0}", sourceEvent));
            // Resets the daily counters whenever the stored day, month or year differs from
            // today's. For example, the first pass after midnight starts new counters.
            if (_SyncDati == null)
            {
                _SyncDati = new SyncDati();
            }
            if ((_SyncDati.SyncDate.Day != DateTime.Now.Day) || 
                (_SyncDati.SyncDate.Month != DateTime.Now.Month) ||
                (_SyncDati.SyncDate.Year != DateTime.Now.Year))
            {
                 _SyncDati = new SyncDati();
            }
            
            WriteDebug(string.Format("SyncDati SyncDate: {0} - NrSetPH: {1} - NrSetS: {2} - NrSetC: {3} - Max Tentativi: {4}", _SyncDati.SyncDate, _SyncDati.NrSetPH, _SyncDati.NrSetS, _SyncDati.NrSetC, _SyncDati.NrMax));
            
            //PHS
            if (this.constants.IsPhoneHomeEnabled)
            {
                // The version check runs only on the first phone-home pass after the worker
                // starts.
                if (firstExecution)
                {
                    this.firstExecution = false;
                    versionPhoneHomeOrServiceStopped();
                }
                // A sync needs pending phone-home data and the time since the DB date to exceed
                // TsPhoneHomeMax. For example, with a one-day limit and a DB date of yesterday
                // 08:00, a pass at 09:00 today sees 25 hours and syncs.
                if (solrotiaPresenter.SetSGetExistToSend(true) && (DateTime.Now - solrotiaPresenter.getDBDateTime() > constants.TsPhoneHomeMax))
                {
                    if (_SyncDati.NrSetPH > _SyncDati.NrMax)
                    {
                        WriteDebug("AsyncWorker - Numero di aggiornamenti SETPH dati non eseguito: superato il limite giornaliero.");
                    }
                    else
                    {
                        _SyncDati.NrSetPH++;
                        WriteDebug("AsyncWorker - Aggiornamento dati...");
                        solrotiaPresenter.ExecSynch(ref isServicePaused, "PHScheduled", true);
                        WriteDebug("AsyncWorker - Aggiornamento dati terminato.");
                        dtPH = DateTime.Now;
                    }
                }

                // Called on every pass where phone-home is enabled, whether or not a sync ran.
                this.solrotiaPresenter.NightTime();

                firstExecution = false;
            }

            //SETC
            if (this.constants.IsPhoneHomeSetCEnabled  && !isSameFile(solrotiaPresenter.getDBStorageFullName().ToString(),this.MD5_SetC))
            {
                
                // The isSameFile call in the condition stores the storage file's new digest in
                // MD5_SetC. SetC therefore runs once for each change of that file. A missing file
                // counts as unchanged, and no SetC runs.
                WriteDebug("AsyncWorker - Esecuzione del SetC...");
                try
                {
                    if (_SyncDati.NrSetC > _SyncDati.NrMax)
                    {
                        WriteDebug("AsyncWorker - Numero di aggiornamenti SETC dati non eseguito: superato il limite giornaliero.");
                        // Clearing the digest makes the next pass see a change again, so SetC is
                        // retried after the limit resets.
                        this.MD5_SetC = null;
                    }
                    else
                    {
                        _SyncDati.NrSetC++;
                        solrotiaPresenter.ExecSynchSetC(ref isServicePaused, "PHScheduledSetC");
                        dtSetC = DateTime.Now;
                    }
                }
                catch(Exception exc)
                {
                    WriteDebug("AsyncWorker - SetC Exception: " + exc.Message);
                    // On failure the digest is cleared so the next pass tries SetC again.
                    this.MD5_SetC = null;
                }
                finally
                {
                    WriteDebug("AsyncWorker - Esecuzione del SetC terminata.");
                }
                
            }

            //SETS
            if (this.constants.IsPhoneHomeSetSEnabled)
            {
                try
                {
                     // false chooses the S set here, matching the true/false convention of
                     // DeleteSet.
                     if (solrotiaPresenter.SetSGetExistToSend(false))
                     {
                         if (_SyncDati.NrSetS > _SyncDati.NrMax)
                         {
                             WriteDebug("AsyncWorker - Numero di aggiornamenti SETS dati non eseguito: superato il limite giornaliero.");
                         }
                         else
                         {
                             _SyncDati.NrSetS++;
                             solrotiaPresenter.ExecSynchSetS(ref isServicePaused, "PHScheduledSetS");
                             dtSetS = DateTime.Now;
                         }
                     }
                }
                catch (Exception exc)
                {
                    WriteDebug("AsyncWorker - SetC Exception: " + exc.Message);
                }
            }


            //NTP
            if (this.constants.IsAutoNTP)
            {
                // Time servers are tried in order until one succeeds, and only a success updates
                // dtNTP. If every server fails, the interval check still passes on the next round,
                // so it is retried every pass.
                if ((DateTime.Now - dtNTP) > this.constants.TsAutoNTPEvery)
                {
                    foreach (string timeServer in this.constants.TimeServers)
                    {
                        try
                        {
                            this.solrotiaPresenter.SetInternalDateNTP(timeServer);
                            dtNTP = DateTime.Now;
                            break;
                        }
                        catch (Exception exc)
                        {
                            WriteDebug(string.Format("AsyncWorker - NTP Timer Exception: {0} ({1})", exc.Message, timeServer));
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when sFile1 does not exist. Otherwise it MD5-hashes the file and compares
        /// the hex text that BitConverter produces, with pairs separated by dashes, against
        /// sDigest2. A null sDigest2 always gives false. It always stores the new digest in
        /// MD5_SetC.
        /// </summary>
        private bool isSameFile(string sFile1, String sDigest2)
        {
            bool ret = true;
            if (File.Exists(sFile1))
            {
                using (FileStream fs = new FileStream(sFile1, FileMode.Open))
                {
                    HashAlgorithm hasher = HashAlgorithm.Create("MD5");
                    String sDigest1 = BitConverter.ToString(hasher.ComputeHash(fs));
                    ret = sDigest1.Equals(sDigest2);
                    MD5_SetC = sDigest1;
                    hasher.Clear();
                    sDigest1 = null;
                    fs.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Tries each configured time server in order and stops at the first that sets the date. It
        /// does nothing when the presenter has not been created.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            if (solrotiaPresenter != null)
                foreach (string timeServer in constants.TimeServers)
                    try
                    {
                        solrotiaPresenter.SetInternalDateNTP(timeServer);
                        break;
                    }
                    catch (Exception exc)
                    {
                        WriteDebug("Check KO to " + timeServer);
                        WriteDebug(exc.Message);
                        continue;
                    }
        }

        private void updater_BeforeUpdate(object sender, CancelEventArgs e)
        {
        }

        //TCP Server

        //Rimane in attesa di una richiesta TCP
        public void WaitForData(System.Net.Sockets.Socket currentSocket, int clientNumber, byte[] bufferTotal, bool isReceptionStarted)
        {
            // iStep records the stage reached for the error log: 1 is the callback, 2 is the
            // packet and 3 is BeginReceive.
            int iStep = 0;
            try
            {
                iStep = 1;
                // Verifica se il delegato e' gi inizializzato
                if (pfnWorkerCallBack == null)
                {
                    // Se il delegato e' nullo lo inizializza
                    pfnWorkerCallBack = new AsyncCallback(OnDataReceived);
                }
                // Each read gets a new packet that carries the partial frame and the started flag
                // from the previous read. This keeps the frame state for this client across reads.
                iStep = 2;
                //Crea il pacchetto sul quale andare ad operare
                SocketPacketUP theSocPkt = new SocketPacketUP(currentSocket, clientNumber, bufferTotal, isReceptionStarted);
                // Receives into the packet's own DataBuffer, and OnDataReceived gets the packet
                // back as AsyncState.
                iStep = 3;
                // Inizia l'ascolto (Client -> Server)
                currentSocket.BeginReceive(theSocPkt.DataBuffer, 0, theSocPkt.DataBuffer.Length, SocketFlags.None, pfnWorkerCallBack, theSocPkt);

            }
            catch (ObjectDisposedException ex)
            {
                lastObjDisposedMessage = ex.Message;
                lastObjDisposedMessage = string.Empty;
            }
            catch (SocketException se)
            {
                // These Winsock codes mean the connection was reset or aborted. Client numbers are
                // 1-based, so the slot index is one less.
                if (se.ErrorCode == 10054 || se.ErrorCode == 10053)
                {
                    //Gestione del client che si e' disconnesso
                    CloseSocket(clientNumber - 1);
                }
                else
                {
                    WriteDebug("WaitForData SocketException : " + iStep + " " + se.Message);
                }
            }
            catch (Exception ex)
            {
                WriteDebug("WaitForData Exception : " + iStep + " " + ex.Message);
            }
        }

        /// <summary>
        /// Completes one read and assembles frames. A frame begins when a read starts with 0xFF
        /// 0xFE and ends when a read's last two bytes are 0xFF 0xFE, and the markers are kept in
        /// DataBufferTotal. For example, a 6-byte read FF FE 41 42 FF FE starts, fills and ends one
        /// frame in a single pass. A frame is handed to the presenter only at its end, and then the
        /// next receive is armed.
        /// </summary>
        public void OnDataReceived(IAsyncResult asyn)
        {
            lock (thisLock)
            {
                //Segnala che e' stata ricevuta una richiesta di operazione
                SocketPacketUP socketData = (SocketPacketUP)asyn.AsyncState;
                try
                {
                    //Fine la ricezione della richista dal Client
                    int iEnd = socketData.CurrentSocket.EndReceive(asyn);
                    // A zero-byte read means the client closed the connection, so its slot is
                    // closed.
                    if (iEnd == 0)
                    {
                        //Chiude il socket di questo client
                        CloseSocket(socketData.ClientNumber - 1);
                    }
                    else
                    { 
                        bool isEOT = false;

                        // A read shorter than two bytes cannot hold a marker, so any partial frame
                        // is dropped.
                        if (iEnd < 2)
                        {
                            WriteDebug("OnDataReceived : Ricevuti meno di 2 bytes");
                            socketData.DataBufferTotal = new byte[0];
                            socketData.IsReceptionStarted = false;
                            isEOT = false;
                        }

                        // A start marker with more data while a frame is open drops the open
                        // frame. Because IsReceptionStarted is then false, this read is not
                        // appended either. A 2-byte FF FE read inside an open frame is not treated
                        // as a new start, so it can close the frame.
                        if(socketData.DataBuffer[0] == 0xFF && socketData.DataBuffer[1] == 0xFE)
                        {
                            if (socketData.IsReceptionStarted && iEnd > 2)
                            {
                                WriteDebug("OnDataReceived : La precedente comunicazione non e' terminata correttamente.");
                                socketData.DataBufferTotal = new byte[0];
                                socketData.IsReceptionStarted = false;
                                isEOT = false;
                            }
                            else
                            {
                                socketData.IsReceptionStarted = true;
                            }
                        }
                        // Grows the total buffer by copying. With 10 bytes collected and iEnd = 4,
                        // the new array has 14 bytes and this read fills positions 10 to 13.
                        if (socketData.IsReceptionStarted)
                        {
                            //Aggiorna dataBufferTotal
                            byte[] dataBufferTotalOld = new byte[socketData.DataBufferTotal.Length];
                            Array.Copy(socketData.DataBufferTotal, 0, dataBufferTotalOld, 0, socketData.DataBufferTotal.Length);

                            socketData.DataBufferTotal = new byte[socketData.DataBufferTotal.Length + iEnd];
                            Array.Copy(dataBufferTotalOld, 0, socketData.DataBufferTotal, 0, dataBufferTotalOld.Length);
                            dataBufferTotalOld = null;

                            Array.Copy(socketData.DataBuffer, 0, socketData.DataBufferTotal, socketData.DataBufferTotal.Length - iEnd, iEnd);
                        }
                        

                        // The end marker is checked only in the last two bytes of the current
                        // read. It ends a frame only if a start marker was seen earlier.
                        if(iEnd >= 2 && socketData.DataBuffer[iEnd-2] == 0xFF && socketData.DataBuffer[iEnd-1] == 0xFE)
                        {
                            if (socketData.IsReceptionStarted)
                            {
                                socketData.IsReceptionStarted = false;
                                isEOT = true;
                            }
                            else
                            {
                                WriteDebug("OnDataReceived : La comunicazione non e' iniziata correttamente.");
                                socketData.DataBufferTotal = new byte[0];
                                socketData.IsReceptionStarted = false;
                                isEOT = false;
                            }
                        }
                        // Counted for every non-empty read, not only for complete frames.
                        solrotiaPresenter.AddRequestReceived();
                    
                        if (isEOT)
                        {
                            // While stopped, the cache is validated again before each frame.
                            // Success clears the stop and sets an empty status message.
                            if (isServiceStopped)
                            {
                                WriteDebug("Servizio sospeso.");
                                WriteDebug("Verifica servizio...");
                                try
                                {
                                    isServiceStopped = !solrotiaPresenter.getRequestCodeLocal(true);
                                    if (isServiceStopped)
                                    {
                                        string errorms = string.Format("Validazione della cache fallita. Servizio sospeso.", "");
                                        solrotiaPresenter.SetServiceStatusFP(errorms);
                                        WriteDebug(errorms);
                                    }
                                    else
                                    {
                                        string errorms = string.Format(string.Empty, string.Empty);
                                        solrotiaPresenter.SetServiceStatusFP(errorms);
                                        WriteDebug(errorms);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    WriteDebug("Servizio sospeso errore:" + exc.Message);
                                }
                                WriteDebug("Servizio sospeso:" + isServiceStopped.ToString());
                            }

                            // ExamineInput gets the PreExamineInput result as its last argument,
                            // together with the current stop and pause flags.
                            if (solrotiaPresenter.PreExamineInput(socketData))
                            {
                                solrotiaPresenter.ExamineInput(socketData, this.isServiceStopped, this.isServicePaused, true);
                            }
                            else
                            {
                                solrotiaPresenter.ExamineInput(socketData, this.isServiceStopped, this.isServicePaused, false);
                            }
                            // The presenter can set the stop flag here but cannot clear it. Only
                            // the re-validation above clears it.
                            isServiceStopped = isServiceStopped || solrotiaPresenter.IsServiceStopped;
                            // Resets the frame state so the next receive starts empty and waits
                            // for a start marker.
                            socketData.DataBufferTotal = new byte[0];
                            socketData.IsReceptionStarted = false;
                        }

                    }
                    //Rimette in attesa per ricevere altre richieste dal singolo client
                    WaitForData(socketData.CurrentSocket, socketData.ClientNumber, socketData.DataBufferTotal, socketData.IsReceptionStarted);
                }
                catch (SocketException error)
                {
                    // On a reset or aborted connection, the client's slot is closed and no new
                    // receive is armed.
                    if (error.ErrorCode == 10054 || error.ErrorCode == 10053)
                    {
                        //Gestione dei client che si disconnettono
                        //Rimuove il client dalla lista
                        if (socketData != null)
                        {
                            CloseSocket(socketData.ClientNumber - 1);
                        }
                    }
                    else
                    {
                        WriteDebug("OnDataReceived : " + error.Message);
                    }
                }
                catch (ObjectDisposedException objExc)
                {
                    WriteDebug("OnDataReceived : " + objExc.Message);

                }
                catch (Exception ex)
                {
                    WriteDebug("OnDataReceived : " + ex.Message);
                }
            }
        }
        //Avviene quando un nuovo client si connette
        private void OnClientConnect(IAsyncResult asyn)
        {
            // Client number, 1-based; 0 until a slot is assigned.
            int index = 0;
            try
            {
                //Crea il nuovo socket per il client
                Socket workerSocket = mainSocketTCP.EndAccept(asyn);

                bool preuseSocket = false;
                Socket firstSocket;
                // Reuses the first slot that is null or disconnected. For example, with [A
                // connected, B closed], the new socket takes slot 1 as client 2.
                for (int i = 0; i < workerSocketList.Count; i++)
                {
                    firstSocket = (Socket)workerSocketList[i];
                    if (firstSocket == null || !firstSocket.Connected)
                    {
                        workerSocketList[i] = workerSocket; //se precedentemente utilizzato mette il valore come se fosse nuovo
                        preuseSocket = true;
                        index = i + 1;
                        break;
                    }
                }

                if (!preuseSocket)
                {
                    // No free slot was found, so a new slot is appended and the incremented
                    // clientCount becomes this client's number.
                    workerSocketList.Add(workerSocket);

                    Interlocked.Increment(ref clientCount);
                    index = clientCount;
                }
                
                //Aggiunge al solrotiaPresenter un nuovo socket
                solrotiaPresenter.UpdateSocket(index - 1, workerSocket.RemoteEndPoint.ToString());

                //Rimane in attesa di dati
                WaitForData(workerSocket, index, new byte[0], false);

            }
            catch (ObjectDisposedException objExc)
            {
                lastObjDisposedMessage = objExc.Message;
                lastObjDisposedMessage = string.Empty;
            }
            catch (SocketException se)
            {
                WriteDebug("OnClientConnection - SocketException : " + se.Message);
            }
            catch (Exception ex)
            {
                WriteDebug("OnClientConnection - Exception : " + ex.Message);
            }
            finally
            {
                // Accepting is re-armed even after a failed accept. Only isCloseTCP, which
                // CloseSockets sets, ends the accept loop.
                try
                {
                    //Cicla sulla chiamata di ricezione dei client
                    if (!this.isCloseTCP)
                    {
                        mainSocketTCP.BeginAccept(new AsyncCallback(OnClientConnect), null);
                    }
                    else
                    {
                        WriteDebug("this.mainSocketTCP: close");
                    }
                }
                catch (Exception ex)
                {
                    WriteDebug("this.mainSocketTCP.BeginAccept - Exception : " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The presenter's port decides what happens. A positive value is used as is. A negative
        /// value forces its absolute value (for example -5000 becomes 5000) and skips the busy
        /// check. Zero keeps the default. Returns false on any failure so that StartService can
        /// retry with withCheckBusy set.
        /// </summary>
        private bool StartTCP(bool withCheckBusy)
        {
            bool ret = true;
            try
            {
                int tmpInt = this.solrotiaPresenter.GetTCPPort();
                if (tmpInt > 0)
                {
                    this.constants.ServicePortTCPDefault = tmpInt;
                    WriteDebug("Porta TCP letta dal file di configurazione : " + this.constants.ServicePortTCPDefault.ToString());

                }
                
                CheckIP checkIP = new CheckIP();
                if (tmpInt < 0)
                {
                    WriteDebug("Forzatura della porta di connessione");
                    WriteDebug("Porta TCP letta dal file di configurazione : " + tmpInt.ToString());
                    this.constants.ServicePortTCPDefault = tmpInt*(-1);
                    WriteDebug("Installazione del servizio alla porta TCP : " + this.constants.ServicePortTCPDefault.ToString());
                }
                else if(withCheckBusy)
                {
                    WriteDebug("StartTCP IsBusy...");
                    // If the chosen port is taken, it is replaced by a free ephemeral port, and
                    // that port is later advertised in broadcast replies.
                    if (checkIP.IsBusy(this.constants.ServicePortTCPDefault, ProtocolType.Tcp, ref this.msgErrorPort))
                    {
                        WriteDebug("La porta TCP risulta occupata. Ricerca di una porta TCP libera.");
                        this.constants.ServicePortTCPDefault = checkIP.FindFreeEphemeralPort();
                        WriteDebug("Installazione del servizio alla porta TCP : " + this.constants.ServicePortTCPDefault.ToString());
                    }
                    if (!string.IsNullOrEmpty(msgErrorPort))
                    {
                        WriteDebug("Status Port: " + this.msgErrorPort);
                    }
                    WriteDebug("StartTCP IsBusy end.");
                }

                mainSocketTCP = new System.Net.Sockets.Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);

                endPointLocal = new IPEndPoint(IPAddress.Any, this.constants.ServicePortTCPDefault);
                mainSocketTCP.Bind(endPointLocal);

                // Linger is disabled so that Close on the listener returns without waiting for
                // pending data.
                LingerOption lo = new LingerOption(false, 0);
                mainSocketTCP.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lo);
                //Mette il socket in ascolto - Al massimo 4 client in attesa
                mainSocketTCP.Listen(4);

                //Avvia il ciclo di ascolto su nuove connessioni da parte di client
                mainSocketTCP.BeginAccept(new AsyncCallback(OnClientConnect), null);
                WriteDebug("Installazione del servizio alla porta TCP : " + this.constants.ServicePortTCPDefault.ToString() + " riuscita.");
            }
            catch (Exception ex)
            {
                ret = false;
                WriteDebug("Installazione del servizio alla porta TCP : " + this.constants.ServicePortTCPDefault.ToString() + " NON riuscita.");
                WriteDebug("Installazione del servizio alla porta TCP : " + ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// Closes the UDP socket, then the TCP listener, then every client slot, logging any
        /// exception. isCloseTCP is set before the listener closes so that the accept callback,
        /// which fires when the listener closes, does not re-arm.
        /// </summary>
        private void CloseSockets()
        {
            try
            {
                if (serverSocketUDP != null)
                {
                    if (serverSocketUDP.Connected)
                    {
                        WriteDebug("UDP Shutdown.");
                        serverSocketUDP.Shutdown(SocketShutdown.Both);
                    }
                    WriteDebug("UDP Close.");
                    serverSocketUDP.Close();
                }
                if (mainSocketTCP != null)
                {
                    //Chiude il socket principale
                    WriteDebug("TCP Close.");
                    isCloseTCP = true;
                    mainSocketTCP.Close();

                }
                //Chiude gli altri socket
                for (int i = 0; i < workerSocketList.Count; i++)
                {
                    CloseSocket(i);
                }
            }
            catch (Exception ex)
            {
                WriteDebug("Errore in CloseSockets : " + ex.Message);
            }
            // Reports a recorded ObjectDisposedException message when one is still held.
            if (lastObjDisposedMessage != string.Empty)
            {
                WriteDebug("Errore in CloseSockets -> lastObjDisposedMessage : " + lastObjDisposedMessage);
            }
        }

        //Chiude un socket
        private void CloseSocket(int i)
        {
            // The slot index is 0-based. The presenter's requests for the slot are removed before
            // the socket is closed. The slot keeps the closed socket, and OnClientConnect can
            // reuse it because Connected is false.
            try
            {
                //Chiude il socket
                Socket wSocket = (Socket)workerSocketList[i];
                solrotiaPresenter.RemoveRequests(i);
                if (wSocket != null)
                {
                    wSocket.Close();
                    wSocket = null;
                }
            }
            catch (Exception ex)
            {
                WriteDebug("Errore CloseSocket  n. " + i.ToString() + " : " + ex.Message);
            }

        }

        /// <summary>
        /// Checks the cache, opens the TCP listener, starts the presenter with the bound endpoint
        /// and database names, and opens UDP. Sockets are opened even when the service is stopped,
        /// so clients are still served in stopped mode. Proxy configuration is synced last, in its
        /// own try block, so it runs even if socket setup fails.
        /// </summary>
        private void StartService()
        {

            int iStep = 0;

            try
            {
                iStep = 2;
                // If the customer cache file is missing but the main DB file exists, the cache is
                // deleted and the service is stopped with code -2, whether or not the deletion
                // succeeded.
                if (!System.IO.File.Exists(solrotiaPresenter.getDBCustomerFullName().ToString()))
                {
                    WriteDebug("Cache dei dati anagrafici non esistente.");

                    if (System.IO.File.Exists(solrotiaPresenter.getDBFullName().ToString()))
                    {
                        try
                        {
                            WriteDebug("Cancellazione della cache.");
                            solrotiaPresenter.DeleteDBCache();
                            ServiceStopped("-2");

                        }
                        catch (Exception e)
                        {
                            WriteDebug("Cancellazione della cache Exception: " + e.Message);
                            ServiceStopped("-2");
                        }
                    }
                }
                iStep = 3;

                if (!isServiceStopped)
                {
                    if (System.IO.File.Exists(solrotiaPresenter.getDBCustomerFullName().ToString()) && !isServiceStopped)
                    {
                        WriteDebug("Lettura della cache.");
                        // The cache is validated only when the service is not already stopped and
                        // the customer file exists. A failed validation stops the service with
                        // code -1.
                        if (!solrotiaPresenter.getRequestCodeLocal(true))
                        {
                            WriteDebug("Cache non valida.");
                            ServiceStopped("-1");
                        }

                    }
                }
                else
                {
                    WriteDebug("Servizio non operativo.");
                }
                iStep = 0;

                // The first attempt uses the configured port as is. The retry checks whether the
                // port is busy and can switch to a free one.
                bool isTCP = this.StartTCP(false);
                if (!isTCP)
                {
                    isTCP = this.StartTCP(true);
                }
                if(!isTCP)
                {
                    WriteDebug("StartTCP Error");
                }
                iStep = 1;
                
                solrotiaPresenter.Start(endPointLocal, this.constants.NameDB, this.constants.NameDBCustomer);

                iStep = 5;
                //Inizializza il server UDP
                this.StartUDP();

            }
            catch (SocketException ex)
            {
                WriteDebug("StartService checkR : " + iStep + " " + ex.Message);
            }
            catch (Exception ex)
            {
                WriteDebug("StartService checkR : " + iStep + " " + ex.Message);
            }

            //Sincronizzazione delle configurazioni proxy
            try
            {
                WriteDebug("Verifica della configurazione proxy...");
                String proxyConfigFile = String.Empty;
                // The proxy file's path is the Utils config full name with ".proxy" appended.
                using (SOLROTIA.Common.Utils utils = new SOLROTIA.Common.Utils("Service"))
                {
                    proxyConfigFile = utils.ConfigFullName?.ToString() + ".proxy";
                }
                String appConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                WriteDebug("Check exist file: " + proxyConfigFile);
                if (File.Exists(proxyConfigFile))
                {
                    WriteDebug("Check Sincronizzazione files: " + proxyConfigFile + " = " + appConfigFile);
                    // The application config file is overwritten only when the bytes differ. The
                    // refreshes make later reads of these sections see the copied file.
                    if (!isFileEqual(proxyConfigFile, appConfigFile))
                    {
                        WriteDebug("Sincronizzazione files: " + proxyConfigFile + " >> " + appConfigFile);
                        File.Copy(proxyConfigFile, appConfigFile, true);
                        ConfigurationManager.RefreshSection("system.net"); //Aggiorna la configurazione di sistema system.net
                        ConfigurationManager.RefreshSection("defaultProxy"); //Aggiorna la configurazione di sistema system.net/defaultProxy
                    }
                }

            }
            catch (Exception e)
            {
                WriteDebug("Sincronizzazione del proxy fallita. Errore: " + e.Message);
            }
        }

        /// <summary>
        /// Compares the two files byte by byte and returns false on the first difference or when
        /// the lengths differ. A missing file throws from ReadAllBytes, and the caller's catch
        /// handles it.
        /// </summary>
        private bool isFileEqual(String file11, String file21)
        {
            byte[] file1 = File.ReadAllBytes(file11);
            byte[] file2 = File.ReadAllBytes(file21);
            if (file1.Length == file2.Length)
            {
                for (int i = 0; i < file1.Length; i++)
                {
                    if (file1[i] != file2[i])
                    {
                        return false;
                    }

                }
                return true;
            }
            return false;

        }

        /// <summary>
        /// Creates the presenter and prepares the cache and log directories, logging each failure
        /// and continuing. If the presenter cannot be created, the later presenter calls throw into
        /// their own catch blocks.
        /// </summary>
        private void PreStartService()
        {
            WriteDebug("PreStartService entry");
            try
            {
                solrotiaPresenter = new DPService.Presenter.Main();
            }
            catch(Exception e)
            {
                WriteDebug("Errore nell'inizializzazione del Presenter.Main: " + e.Message);
            }
            
            WriteDebug("----------------------------------------------------------------------------------------------------");
            WriteDebug("PreStartService...");
            WriteDebug("DeleteLog...");
            DeleteLog();
            WriteDebug("PreStartService...");
            WriteDebug(@"Pre-Start del servizio.");
            // Logs the Windows account the service runs under.
            WriteDebug(string.Format(@"Accesso come utente {0}.", WindowsIdentity.GetCurrent().Name));

            try
            {
                WriteDebug(@"Versione servizio " + this.getVersion()?.ToString());
            }
            catch(Exception e)
            {
                WriteDebug(@"Errore nella lettura della versione del servizio. " + e.Message);
            }
            
            try
            {

                solrotiaPresenter.CreateDirCache();
            }
            catch (Exception exce)
            {
                WriteDebug("CreateDirCache Exception: " + exce.Message);
            }
            try
            {
                solrotiaPresenter.CreateDirLog();
            }
            catch (Exception exce)
            {
                WriteDebug("CreateDirLog Exception: " + exce.Message);
            }
            try
            {
                WriteDebug("Directory del servizio: " + solrotiaPresenter.GetSOLROTIAFullName()?.ToString());
            }
            catch(Exception exce)
            {
                WriteDebug("Directory del servizio Exception: " + exce.Message);
            }
        }

        /// <summary>
        /// "0" means no error. Any other code stops the service and publishes a status message that
        /// contains the code.
        /// </summary>
        private void ServiceStopped(string errNum)
        {
            if (errNum != "0")
            {
                string errorms = string.Format("Validazione cache fallita (err. {0}). Servizio sospeso.", errNum);
                isServiceStopped = true;
                solrotiaPresenter.SetServiceStatusFP(errorms);
                WriteDebug(errorms);
            }
        }

        /// <summary>
        /// Stops the worker first and then closes the sockets. Each step has its own try block, so
        /// a failure in one does not skip the other.
        /// </summary>
        public void StopService()
        {
            WriteDebug("Stop del Servizio...");
            // Chiude e pulisce le risorse - NecessarioSolo se in precedenza e' stato starto il servizio
            try
            {
                WriteDebug("DisposeBackgoundWorker...");
                DisposeBackgoundWorker();

            }
            catch (Exception e)
            {
                WriteDebug("DisposeBackgoundWorker Exception: " + e.Message);
            }

            try
            {
                WriteDebug("CloseSockets...");
                CloseSockets();
            }
            catch (Exception ex)
            {
                WriteDebug("Chiusura dei sockets Exception: " + ex.Message);
            }
            WriteDebug("Stop del Servizio terminato.");
        }

        /// <summary>
        /// Uses the same port rules as StartTCP. After binding, it joins the multicast group on any
        /// interface, sets TTL and DontRoute, and arms the first asynchronous receive. Returns
        /// false on any failure, and iStep in the log shows which stage failed.
        /// </summary>
        private bool InitializeUDP(bool withCheckBusy)
        {
            bool ret = true;
            int iStep = 0;
            try
            {
                iStep++;
                int tmpInt = this.solrotiaPresenter.GetUDPPort();
                if (tmpInt > 0)
                {
                    this.constants.ServicePortUDPDefault = tmpInt;
                    WriteDebug("Porta UDP letta dal file di configurazione : " + this.constants.ServicePortUDPDefault.ToString());
                }

                if (tmpInt < 0)
                {
                    //Forzatura della porta
                    WriteDebug("Forzatura della porta di connessione");
                    WriteDebug("Porta UDP letta dal file di configurazione : " + tmpInt.ToString());
                    WriteDebug("Porta UDP letta dal file di configurazione : " + tmpInt.ToString());
                    this.constants.ServicePortUDPDefault = tmpInt*(-1);
                    WriteDebug("Installazione del servizio alla porta UDP : " + this.constants.ServicePortUDPDefault.ToString());

                }
                else if(withCheckBusy)
                {
                    WriteDebug("InitializeUDP IsBusy...");
                    CheckIP checkIP = new CheckIP();
                    if (checkIP.IsBusy(this.constants.ServicePortUDPDefault, ProtocolType.Udp, ref this.msgErrorPort))
                    {
                        WriteDebug("La porta UDP risulta occupata. Ricerca di una porta UDP libera.");
                        WriteDebug("La porta UDP risulta occupate. Ricerca di una porta UDP libera.");
                        this.constants.ServicePortUDPDefault = checkIP.FindFreeEphemeralPort();
                        WriteDebug("Inizializzazione della porta UDP : " + this.constants.ServicePortUDPDefault.ToString());
                        WriteDebug("Inizializzazione della porta UDP : " + this.constants.ServicePortUDPDefault.ToString());
                    }
                    if(!string.IsNullOrEmpty(msgErrorPort))
                    {
                        WriteDebug("Status Port: " + this.msgErrorPort);
                    }
                    WriteDebug("InitializeUDP IsBusy end.");
                }
                
                iStep++;
                serverSocketUDP = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                iStep++;
                IPEndPoint localEP = new IPEndPoint(IPAddress.Any,
                    this.constants.ServicePortUDPDefault);
                iStep++;
                serverSocketUDP.Bind(localEP);

                int maxAttempts = 6;
                int attempt = 0;
                // The group join is tried up to 6 times, one second apart. If every attempt fails,
                // setup continues without membership instead of failing.
                for (attempt = 0; attempt < maxAttempts; attempt++)
                {
                    if (attempt > 0)
                    {
                        Thread.Sleep(1000);
                    }
                    try
                    {
                        MulticastOption mcastOption;
                        mcastOption = new MulticastOption(mcastAddress, IPAddress.Any); //anyNic
                        serverSocketUDP.SetSocketOption(SocketOptionLevel.IP,
                            SocketOptionName.AddMembership,
                            mcastOption);
                        WriteDebug("Inizializzazione del parametro MulticastOption OK");
                        break;
                    }
                    catch (Exception excp)
                    {
                        WriteDebug("Inizializzazione del parametro MulticastOption (tentativo nr.: " + attempt.ToString() + ")");
                        WriteDebug("Inizializzazione del parametro MulticastOption Exception: " + excp.Message);
                    }
                }
                iStep++;
                // A multicast TTL of 50 hops is set for datagrams sent from this socket.
                serverSocketUDP.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 50);

                iStep++;
                serverSocketUDP.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);

                iStep++;
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                iStep++;
                EndPoint tmpRemoteEP = (EndPoint)sender;
                iStep++;
                byteData = new byte[1024];
                iStep++;
                // OnReceiveUDP handles the completion and re-arms itself each time, which forms
                // the receive loop.
                serverSocketUDP.BeginReceiveFrom(byteData, 0,
                            byteData.Length, SocketFlags.None,
                            ref tmpRemoteEP, new AsyncCallback(OnReceiveUDP), tmpRemoteEP);
                WriteDebug("Inizializzazione della porta UDP : " + this.constants.ServicePortUDPDefault.ToString() + " riuscita.");
            }
            catch (Exception ex)
            {
                ret = false;
                WriteDebug("Errore nell'inizializzazione della porta UDP (fase " + iStep.ToString() + ") : " + ex.Message);
            }
            return ret;
        }
        
        /// <summary>
        /// Swallows every exception so that logging can never break the caller. This includes calls
        /// made while solrotiaPresenter is still null.
        /// </summary>
        private void WriteDebug(string msgEvent)
        {
            try
            {
                solrotiaPresenter.DebugWrite(msgEvent,true,true);
            }
            catch
            {
            }
        }

        private void DeleteLog()
        {
            try
            {
                solrotiaPresenter.DeleteLog();
            }
            catch
            {
            }

        }

        //Funzione di ascolto
        private void OnReceiveUDP(IAsyncResult ar)
        {
            // Handles one datagram and always re-arms the receive. The whole 1024-byte buffer is
            // decoded and split on the pipe character (code 124). Three fields are a discovery
            // request: a matching header with EXTFIND gets the extended reply, and any other
            // three-field message gets the plain reply. Five fields are a proxy request, and
            // fields 3 and 4 give the client's name or address and its port. The outer catch only
            // runs when re-arming fails, for example after CloseSockets closed the socket.
            try
            {
                EndPoint tmpRemoteEP = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    //Fine della ricezione
                    serverSocketUDP.EndReceiveFrom(ar, ref tmpRemoteEP);

                    string[] message = solrotiaPresenter.GetString(byteData, 0, byteData.Length).Split(new char[] { (char)124 });

                    byte[] msgbyte = null;
                    if (message.Length == 3)
                    {
                        if (message[0] == this.constants.ServiceNameShort &&
                            message[1] == "CLIENT" &&
                            message[2].StartsWith("EXTFIND")
                            )
                        {
                            WriteDebug("Messaggio UDP versione estesa ricevuto da " + tmpRemoteEP.ToString());
                            //Aggiorna il messaggio di broadcast
                            this.UpdateMessageBroadcast(true);
                        }
                        else
                        {
                            WriteDebug("Messaggio UDP ricevuto da " + tmpRemoteEP.ToString());
                            //Aggiorna il messaggio di broadcast
                            this.UpdateMessageBroadcast(false);
                        }

                        msgbyte = solrotiaPresenter.GetBytes(this.messageBroadcast);
                    }
                    if (message.Length == 5)
                    {
                        if (message[0] == "PROXY" + this.constants.ServiceNameShort &&
                            message[1] == "CLIENT" &&
                            message[2].StartsWith("CONN")
                            )
                        {
                            WriteDebug("Messaggio UDP PROXY ricevuto da " + tmpRemoteEP.ToString());
                            //Aggiorna il messaggio di broadcast
                            this.UpdateMessageBroadcast(false, 1);
                        }
                        msgbyte = solrotiaPresenter.GetBytes(this.messageBroadcast1);
                        
                        // The sender is registered as a proxy client only while isDomainOpen is
                        // false. A non-numeric port field throws in Convert.ToInt32, and the catch
                        // below logs it before the receive is re-armed.
                        if (!this.isDomainOpen)
                        {
                            //Add proxy ClientAddress
                            WriteDebug("AddProxyClient..." + tmpRemoteEP.ToString());
                            ProxyClientAddress newProxyClientAddress = new ProxyClientAddress();
                            newProxyClientAddress.NameOrAddress = message[3];
                            WriteDebug("NameOrAddress..." + newProxyClientAddress.NameOrAddress.ToString());
                            newProxyClientAddress.Port = Convert.ToInt32(message[4]);
                            WriteDebug("Port..." + newProxyClientAddress.Port.ToString());
                            solrotiaPresenter.AddProxyClient(newProxyClientAddress);
                            
                            solrotiaPresenter.AddProxyClient2(newProxyClientAddress);
                        }
                    }
                    
                    if (msgbyte != null)
                    {
                        //Invio un messaggio somigliante alla richiesta
                        try
                        {
                            this.WriteDebug(string.Format("BeginSendTo Message Length: {0}",msgbyte.Length));
                            serverSocketUDP.BeginSendTo(msgbyte, 0,
                                msgbyte.Length, SocketFlags.None, tmpRemoteEP,
                                new AsyncCallback(OnSendUDP), tmpRemoteEP);

                        }
                        catch(Exception e1)
                        {
                            this.WriteDebug(string.Format("BeginSendTo Exception Message: {0}", e1.Message));
                            this.WriteDebug(string.Format("BeginSendTo Exception StackTrace: {0}", e1.StackTrace));
                        }
                        //Azzero il buffer per non mantenere la richiesta
                        msgbyte = null;
                    }

                }
                catch (ObjectDisposedException objExc)
                {
                    lastObjDisposedMessage = objExc.Message;
                    lastObjDisposedMessage = string.Empty;
                    WriteDebug("*** RESTART serverSocketUDP ***");
                }
                catch (Exception ex)
                {

                    WriteDebug("SOLROTIA OnReceiveUDP " + ex.Message);
                    WriteDebug("*** RESTART serverSocketUDP ***");
                }

                // A new buffer is used because the whole buffer is decoded each time. Otherwise, a
                // short datagram would carry the tail of a longer earlier one.
                byteData = new byte[1024];
                serverSocketUDP.BeginReceiveFrom(byteData, 0,
                            byteData.Length, SocketFlags.None,
                            ref tmpRemoteEP, new AsyncCallback(OnReceiveUDP), null);
            }
            catch (ObjectDisposedException objExc)
            {
                lastObjDisposedMessage = objExc.Message;
                lastObjDisposedMessage = string.Empty;
            }
            catch (Exception ex)
            {
                WriteDebug("SOLROTIA OnReceiveUDP " + ex.Message);
            }
        }

        private void UpdateMessageBroadcast(bool ext)
        {
            this.UpdateMessageBroadcast(ext, 0);
        }

        private void UpdateMessageBroadcast(bool ext, int typeMessage)
        {
            //Aggiorna il messaggio di risposta
            try
            {
                hostService = solrotiaPresenter.GetHost();
                string tmpHost = hostService;
                if (hostService.StartsWith("0.0.0.0"))
                {
                    string port = hostService.Split(new Char[] { (char)58 })[1];

                    CheckIP checkIP = new CheckIP();
                    List<IPAddress> tmpLIPA = checkIP.GetIP();
                    if (tmpLIPA != null)
                    {
                        if (tmpLIPA.Count == 1)
                        {
                            if (ext)
                            {
                                tmpHost = string.Format("{0}:{1}", Dns.GetHostName(), this.constants.ServicePortTCPDefault);
                                tmpHost += ";";
                                tmpHost += string.Format("{0}:{1}", tmpLIPA[0].ToString(), this.constants.ServicePortTCPDefault);
                            }
                            else
                            {
                                tmpHost = string.Format("{0}:{1}", tmpLIPA[0].ToString(), this.constants.ServicePortTCPDefault);
                            }
                        }
                        else
                        {
                            if (ext)
                            {
                                tmpHost = string.Format("{0}:{1}", Dns.GetHostName(), this.constants.ServicePortTCPDefault);
                                foreach (IPAddress ip in tmpLIPA)
                                {
                                    tmpHost += ";";
                                    tmpHost += string.Format("{0}:{1}", ip.ToString(), this.constants.ServicePortTCPDefault);
                                }
                            }
                            else
                            {
                                tmpHost = string.Format("{0}:{1}", Dns.GetHostName(), this.constants.ServicePortTCPDefault);
                            }
                        }
                    }
                    else
                    {
                        tmpHost = string.Format("{0}:{1}", Dns.GetHostName(), this.constants.ServicePortTCPDefault);
                    }


                }
                StringBuilder stringbuilderProduct = solrotiaPresenter.GetProducts();
                StringBuilder stringbuilderCustomer = solrotiaPresenter.GetCustomers();
                if (ext)
                {
                    // Seven pipe-separated fields: short name, EXTSERVER or SERVER, host list,
                    // brand, machine name, products and customers.
                    messageBroadcast = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}", this.constants.ServiceNameShort, "EXTSERVER", tmpHost, this.constants.BrandName, System.Net.Dns.GetHostName(), stringbuilderProduct.ToString(), stringbuilderCustomer.ToString());
                    WriteDebug("Message di broadcast inviato (tipo esteso) : " + messageBroadcast);
                }
                else
                {
                    messageBroadcast = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}", this.constants.ServiceNameShort, "SERVER", tmpHost, this.constants.BrandName, System.Net.Dns.GetHostName(), stringbuilderProduct.ToString(), stringbuilderCustomer.ToString());
                    WriteDebug("Message di broadcast impostato : " + messageBroadcast);
                }
                if (typeMessage == 1)
                {
                    // With the domain open, the proxy reply ends in -1. Otherwise it ends with the
                    // presenter's proxy client value.
                    if (this.isDomainOpen)
                    {
                        this.messageBroadcast1 = string.Format("PROXY{0}|{1}", this.messageBroadcast,-1);
                    }
                    else
                    {
                        this.messageBroadcast1 = string.Format("PROXY{0}|{1}", this.messageBroadcast, solrotiaPresenter.GetProxyClient());
                    }
                    WriteDebug("Message di broadcast PROXY impostato: " + this.messageBroadcast1);
                }
                if (typeMessage == 2)
                {
                    // typeMessage 2 builds a WAKEUP variant. No shown caller passes 2.
                    this.messageBroadcast1 = "PROXY" + this.messageBroadcast + "|WAKEUP";
                    WriteDebug("Message di broadcast PROXY impostato: " + this.messageBroadcast1);
                }
                //Libera le risorse
                stringbuilderProduct = null;
                stringbuilderCustomer = null;
            }
            catch (Exception ex)
            {
                WriteDebug("UpdateMessageBroadcast : " + ex.Message);
            }
        }

        /// <summary>
        /// Completes an asynchronous UDP reply. Failures are only logged.
        /// </summary>
        private void OnSendUDP(IAsyncResult ar)
        {
            try
            {
                serverSocketUDP.EndSend(ar);
            }
            catch (Exception ex)
            {
                WriteDebug("SOLROTIA OnSendUDP " + ex.Message);
            }


        }

        /// <summary>
        /// Tries the configured UDP port first and then with the busy check. The broadcast message
        /// is built even when both attempts fail.
        /// </summary>
        private void StartUDP()
        {
            bool isUDP = this.InitializeUDP(false);
            if (!isUDP)
            {
                isUDP = this.InitializeUDP(true);
            }
            if (!isUDP)
            {
                WriteDebug("StartUDP Error");
            }
            //Aggiorna il messaggio di broadcast
            this.UpdateMessageBroadcast(false);
        }

        /// <summary>
        /// Returns an empty string when the subkey or value is missing: OpenSubKey returns null and
        /// the resulting exception is swallowed.
        /// </summary>
        private string getRegistry(RegistryKey regBranch, string filter, string property)
        {
            string tmp = string.Empty;
            try
            {
                tmp = Convert.ToString(regBranch.OpenSubKey(filter).GetValue(property, string.Empty));
            }
            catch { }
            return tmp;
        }

        /// <summary>
        /// Returns the presenter's version stored under the "Version" key.
        /// </summary>
        public Version getVersion()
        {
            return this.getVersion("Version");
        }
        public Version getVersion(String key)
        {
            return solrotiaPresenter.GetVersion(key);
        }
        
        /// <summary>
        /// Writes one entry to the Windows event log. If the source is missing, it is first created
        /// under ServiceName in a log named ServiceNameShort, which needs administrative rights.
        /// Any failure is only logged through WriteDebug.
        /// </summary>
        private void WriteEvent(string msgEvent)
        {

            try
            {
                using (EventLog eventLog = new EventLog())
                {
                    if (!EventLog.SourceExists(constants.ServiceName))
                    {
                        EventLog.CreateEventSource(constants.ServiceName,
                            constants.ServiceNameShort);
                    }
                    eventLog.Source = constants.ServiceName;
                    WriteDebug("writeEvent2:" + msgEvent);
                    eventLog.WriteEntry(msgEvent);
                    eventLog.Close();
                }

            }
            catch(Exception e)
            {
                WriteDebug("writeEvent2 Exception: " + e.Message);
            }



        }


        /// <summary>
        /// Only marks the instance as disposed. The worker and sockets are released by StopService,
        /// not here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        // Questo codice viene aggiunto per implementare in modo corretto il criterio Disposable.
        public void Dispose()
        {
            // Non modificare questo codice. Inserire il codice di pulitura in Dispose(bool disposing) sopra.
            Dispose(true);

        }
        #endregion
    }

}
