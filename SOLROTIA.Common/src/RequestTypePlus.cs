namespace SOLROTIA.Common
{
    /// <summary>
    /// The commands the service receives. The command parser (RequestType.How), the routing of
    /// the presenter (Main.ExamineInput) and the handlers (Request, RequestFromConsole) each name
    /// them in their own words: the names of one command are aliases of one value, given on one
    /// line as "handler = value, parser name, routing name". Numbers below 100 are the console's
    /// commands (those written in RequestFromConsole's "//N" comments kept), 100-199 those of the
    /// client programs, 200 and up the values that no handler answers or that only the jobs use.
    /// </summary>
    public enum RequestTypePlus
    {
        /// <summary>
        /// 0 is default(RequestTypePlus), so a zeroed or unset value reads as Sconosciuto.
        /// </summary>
        Sconosciuto = 0,

        // Console commands, answered by RequestFromConsole.Analyze.
        Import = 2, GetAllCustomers = Import,
        /// <summary>
        /// Every name on a line is the same number. Changing a number here changes it for the
        /// parser, the routing and the handler at once. The numbers skipped between lines belong to
        /// no command.
        /// </summary>
        CacheDeleteNoKa = 4, SolrotiaDeleteCacheTotal = CacheDeleteNoKa, RequestCheckDT_POOLED = CacheDeleteNoKa,
        Post_CacheDeleteAll = 5, SolrotiaDeleteCacheDetails = Post_CacheDeleteAll, RequestCheckUserPSW_POOLED = Post_CacheDeleteAll,
        LogLoad = 6, SolrotiaGetLog = LogLoad, RequestPOOLED_ActivationAOF = LogLoad,
        Details_Lock = 9, GetUpdateFromConsole = Details_Lock, Update = Details_Lock,
        Import_DBService = 15, GetSyncData = Import_DBService, RequestCheckPOOLED = Import_DBService,
        Import_DBProxy = 16, GetModelProxySyncData = Import_DBProxy, RequestSyncPOOLED = Import_DBProxy,
        Export_DBServiceUpdate = 17, GetUpdateSOLROTIA = Export_DBServiceUpdate, SoftwareUpdate = Export_DBServiceUpdate,
        /// <summary>
        /// Each alias must keep the value of its own line. Pointing a routing name at another line
        /// sends that command to another handler.
        /// </summary>
        Post_ActivationOLDX102019 = 26, DPSRCA_NOD = Post_ActivationOLDX102019, RequestCheckUserPSW_Analyze = Post_ActivationOLDX102019,
        Get = 28, SOLROTIACertO = Get, RequestAOF_JoinAOF = Get,
        GetOld = 29, SOLROTIACertPS = GetOld, RequestAOF_JoinAOF_POOLED = GetOld,
        GetOldPlus = 30, SOLROTIACertI = GetOldPlus, RequestGetVersionAOF = GetOldPlus,
        Export_Proxy = 38, DPSSETPROXY = Export_Proxy, RequestAOF_CheckAOF_POOLED = Export_Proxy,
        Details_KeepAliveOperationDelete = 39, DPSFAC = Details_KeepAliveOperationDelete, RequestCheckIsOpen = Details_KeepAliveOperationDelete,
        Details_KeepAliveDelete = 40, DPSCC = Details_KeepAliveDelete, RequestCheckIsOpenSendMail = Details_KeepAliveDelete,
        Post_ExtQueryOLD = 41, ManageBlackList = Post_ExtQueryOLD, RequestCheckDT = Post_ExtQueryOLD,
        Post_ExtQueryPlus = 42, GetParentsSyncData = Post_ExtQueryPlus, RequestSync = Post_ExtQueryPlus,
        Post_OLD = 43, GetParentSyncDataNew = Post_OLD, ActivateSoftwareAOF_WithAntiClone = Post_OLD,
        Post_OLDPlus = 44, GetParentsSyncData_New = Post_OLDPlus, ActivateSoftwareAOFWithAntiCloned = Post_OLDPlus,
        Details_KeepAliveUpdateTimeSpan = 52, DPSKA = Details_KeepAliveUpdateTimeSpan, RequestAOF_ActivationAOF_POOLED = Details_KeepAliveUpdateTimeSpan,
        Post_ServiceTimeoutUpdate = 53, DPSTA = Post_ServiceTimeoutUpdate, RequestAOF_CheckAOF = Post_ServiceTimeoutUpdate,
        Export_AutoUpdate = 58, SendAutoUpdate = Export_AutoUpdate, UpdateLauncher = Export_AutoUpdate,
        Post_WSRestartDelete = 59, DPSRCACA = Post_WSRestartDelete, RequestCheckAOF = Post_WSRestartDelete,
        Post_WSRestartDeletePlus = 60, DPSRCACAPD = Post_WSRestartDeletePlus, RequestAOF_ActivationAOF = Post_WSRestartDeletePlus,
        Check = 61, DPSRCACHECK = Check, RequestCheck = Check,
        Post_Activation = 62, DPSRCA = Post_Activation, RequestActivationAOF = Post_Activation,
        Post_ActivationPlus = 63, DPSRCAPD = Post_ActivationPlus, RequestAOF = Post_ActivationPlus,
        Put_Sync = 64, GetRslFromSecureList = Put_Sync, RequestActivationPOOLED = Put_Sync,
        Import_FingerPrint = 65, GetModelParentsSyncData = Import_FingerPrint, RequestPH = Import_FingerPrint,
        GetVersion = 66, GetSolrotiaVersion = GetVersion, RequestGetVersion = GetVersion,
        // The use report: also what the SetS job (ExecSynchSetS) sends.
        Put = 67, SendStatitics = Put, RequestActivation = Put,
        /// <summary>
        /// Debug and Post_TestMail are handler names for the update stream commands; the value, not
        /// the name, decides what is answered.
        /// </summary>
        Debug = 68, GetAutoUpdate = Debug, UpdateLauncherStream = Debug,
        Post_TestMail = 69, GetAutoUpdate_NOD = Post_TestMail, UpdateStream = Post_TestMail,
        /// <summary>
        /// This line gives only two names for 70.
        /// </summary>
        Post_TestMailPost = 70, SoftwareUpdateStream = Post_TestMailPost,

        // Client program commands, answered by Request.Analyze.
        Suspend = 100,
        GetDateTime = 101, SendCheckIsNew = GetDateTime,
        CheckConnection = 102, SetConnectionInactive = CheckConnection,
        GetFilesStatus = 103, GetManageAliveRequestProfiles = GetFilesStatus,
        CloseConnection = 104, SendApplicationExit = CloseConnection,
        RequestModuleOpen = 105, ManageEOFRequestProfiles = RequestModuleOpen,
        RequestModuleClose = 106, ManageUPDRequestProfiles = RequestModuleClose,
        RequestIsValidCheck = 107, CheckModuleUpdate = RequestIsValidCheck,
        RequestIsValidCheckRegistered = 108, GetGuids = RequestIsValidCheckRegistered,
        RequestRegistrationData = 109, GetClientStatusByReseller = RequestRegistrationData,
        SetCount = 110, GetClientCertificateListOfAClient = SetCount,
        SetCountInit = 111, GetClientCertificateListOfACert = SetCountInit,
        RequestEndDate = 112, GetClientStatusSystem = RequestEndDate,
        RequestModuleStartDate = 113, GetClientStatusBySecretCode = RequestModuleStartDate,
        RequestEndTime = 114, GetClientStatusBySWHouse = RequestEndTime,
        /// <summary>
        /// Three lines here carry three names each. The third is another name used for the same
        /// module-counter command.
        /// </summary>
        RequestCount = 115, GetClientStatus = RequestCount, GetModuleCounter = RequestCount,
        RequestCountInit = 116, GetClientModuleStatus = RequestCountInit, GetModuleCounterUsed = RequestCountInit,
        RequestRemoteCount = 117, GetClientCertificateList = RequestRemoteCount, GetModuleCounterResiduo = RequestRemoteCount,
        RequestModuleLevel = 118, GetClientStatusByModulePackageCode = RequestModuleLevel,
        RequestModuleEnabled = 119, GetClientStatusByAgency = RequestModuleEnabled,
        RequestWksNum = 120, GetClientStatusByWorkStation = RequestWksNum,
        RequestModuleCounters = 121, GetClientStatusByCustomer = RequestModuleCounters,
        OpenConnNr = 122, SetCustomerIdConnection = OpenConnNr,
        OpenConnRCA = 123, SetCustomerIdConnection_NOD = OpenConnRCA,
        OpenConnVersion = 124, GetModelParentSyncDataLast = OpenConnVersion,
        OpenConnPackages = 125, GetIdsModelSyncData_NOD = OpenConnPackages,
        OpenConnHosterRCA = 126, GetModelSyncData_NOD = OpenConnHosterRCA,
        OpenConnPrimaryRCARequest = 127, GetParentsClientProfiles = OpenConnPrimaryRCARequest,
        OpenConnSublicenseRequest = 128, GetInfoClientProfiles = OpenConnSublicenseRequest,
        OpenConnInfoRequest = 129, GetInfo = OpenConnInfoRequest,

        // No handler answers these; the jobs use the last three.
        UnAuthorized = 200,
        ActivateSoftware_WithAntiClone = 201,
        ActivateSoftwareWithAntiCloned = 202,
        // The counters job (ExecSynchSetC): GET with SETC and GETC.
        PostDetails_ActivationForce = 203, RequestCheckUserPSW = PostDetails_ActivationForce
    }

    /// <summary>The answers the service gives to client programs (Request.SendDataPlus).</summary>
    public enum ResponseTypePlus
    {
        /// <summary>
        /// Only ERROR is numbered. The others count up from it: CheckStatusOK is 1 and
        /// InstallationDescription is 46. Inserting a member anywhere but the end renumbers every
        /// member after it.
        /// </summary>
        ERROR = 0,
        CheckStatusOK,
        CheckStatusDUPL,
        CheckStatusERROR,
        CloseStatusOK,
        CloseStatusERROR,
        CloseConnectionOK,
        CloseConnectionERROR,
        CloseConnectionNotAllowed,
        OpenConnectionAlreadyOpened,
        OpenConnectionNotAllowed,
        RequestAccepted,
        NewInstallationStatus,
        NotNewInstallationStatus,
        ServiceStarted,
        ServiceNotStarted,
        ServiceSuspended,
        Stopped,
        Information,
        CommandSuccessfull,
        CommandFailed,
        RegistrationData,
        RegistrationDataError,
        EndDate,
        EndDateError,
        EndTime,
        EndTimeError,
        ModuleStartDate,
        ModuleStartDateError,
        ModuleCount,
        ModuleCountError,
        ModuleCounters,
        ModuleCountersError,
        ModuleEnabled,
        ModuleEnabledError,
        ModuleLevel,
        ModuleLevelError,
        RequestIsValidCheckTrue,
        RequestIsValidCheckFalse,
        WksNum,
        WksNumError,
        FilesStatus,
        FilesStatusError,
        ClientInfo,
        ServerInfo,
        LicenseInfo,
        InstallationDescription
    }
}
