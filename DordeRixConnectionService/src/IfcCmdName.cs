/// <summary>
/// Names of the opera_method commands the service handles or relays. Each value is the method
/// string the window's layer sends or reads for the same command.
/// </summary>
public static class IfcCmdName
{
    // Service registry of the phone
    public const string sSrvRegGetDetailList    = "getSvcDetailsList";
    public const string sSrvRegRegister         = "registerService";

    // Directory service (phone book)
    public const string sGetPbDimension         = "getPbDimensions";
    public const string sGetPbFieldSize         = "getPbFieldSize";
    public const string sReadPbData             = "readPbData";
    public const string sWritePbData            = "writePbData";
    public const string sDeletePbData           = "deletePbData";
    public const string sGetGroupDimension      = "getGroupDimensions";
    public const string sReadGroupData          = "readGroupData";
    public const string sWriteGroupData         = "writeGroupData";

    // OMC services (OCMS data, file types, programmable keys)
    public const string sGetPhoneInfo           = "getPhoneInfo";
    public const string sGetFirmwareInfo        = "getFirmwareInfo";
    public const string sGetFileTypeList        = "getListOfFilesOfType";
    public const string sGetFileTypeMetadata    = "getFileTypeMetadata";
    public const string sSetExtLanguage         = "setExtLanguage";
    public const string sGetData                = "getData";
    public const string sSetData                = "setData";
    public const string sReadSkinList           = "readSkinList";
    public const string sGetPathFromType        = "getFilePathFromType";
    public const string sValidateFile           = "validateFile";
    public const string sReadFPKData            = "readFPKData";
    public const string sWriteFPKData           = "writeFPKData";
    public const string sReadFPKFunction        = "readFPKFunctionList";
    public const string sGetUserDataSpaceInfo   = "getUserDataSpaceInfo";

    // File service
    public const string sDeleteFile             = "deleteFile";
    public const string sMoveFile               = "moveFile";
    public const string sRenameFile             = "renameFile";
    public const string sReadDir                = "readDirectory";
    public const string sReadDirTree            = "readDirectoryTree";
    public const string sReadDirInfo            = "readDirectoryInfo";

    // Web service (HTTP file transfer tokens)
    public const string sGetHttpToken           = "getHttpToken";
    public const string sStartHttpToken         = "startFileTransferSession";
    public const string sStopHttpToken          = "stopFileTransferSession";

    // CSTA
    public const string sWriteCSTA              = "writeCSTAData";

    // Handled inside the service layer
    public const string sReadSLFile             = "readFileSL";
    public const string sWriteSLFile            = "writeFileSL";
    public const string sChangeSLFileProgress   = "changeFileProgress";
    public const string sChangeSLFileState      = "changeFileState";
    public const string sGetSLState             = "getSrvLayerState";
    public const string sChangeSLState          = "changeSrvLayerState";
    public const string sRegExtSvcIfc           = "registerSvcInterfaceSL";
    public const string sRegAllEventIfc         = "registerAllEventsSL";
}

/// <summary>
/// Interface name pairs. Index 0 names the phone's service: requests go out under it and the
/// phone's replies come back under it. Index 1 names requests and events arriving for the service
/// layer; the internal handlers are only known by index 1.
/// </summary>
public static class InterfaceName
{
    public static readonly string[] sServiceReg                 = { "ServiceRegistry", "ServiceRegistryEvent" };
    public static readonly string[] sDirectorySrv               = { "IfcDirectory", "IfcDirectoryEvent" };
    public static readonly string[] sFileSrv                    = { "IfcFile", "IfcFileEvent" };
    public static readonly string[] sOMCSrv                     = { "IfcOMC", "IfcOMCEvent" };
    public static readonly string[] sOMCSrv2                    = { "IfcOMC2", "IfcOMC2Event" };
    public static readonly string[] sCommsSrv                   = { "IfcComms", "IfcCommsEvent" };
    public static readonly string[] sCommExtdSrv                = { "IfcCommExtd", "IfcCommExtdEvent" };
    public static readonly string[] sPhysicSrv                  = { "IfcPhysic", "IfcPhysicEvent" };
    public static readonly string[] sRemoteKeyBSrv              = { "IfcRemoteKeyB", "IfcRemoteKeyBEvent" };
    public static readonly string[] sWebSrv                     = { "IfcWeb", "IfcWebEvent" };
    public static readonly string[] sCSTASrv                    = { "IfcCSTA", "IfcCSTAEvent" };
    public static readonly string[] sInternalFileHandler        = { "SLFileHandler", "SLFileHandlerRequest" };
    public static readonly string[] sInternalConnectionHandler  = { "SLConnectionHandler", "SLConnectionHandlerRequest" };
    public static readonly string[] sInternalServReg            = { "SLServiceRegistry", "SLServiceRegistryRequest" };
}
