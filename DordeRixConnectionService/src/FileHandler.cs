/*
 * Queues file read and write requests from a local application and drives each one through a
 * message exchange with a phone plus an HTTP transfer, one request and one file at a time.
 * RequestAppl parses a request and queues it. CheckFileRequBuffer is the central step function: it
 * advances the head request's state and the current file's state, and sends the next message.
 * Phone replies arrive through ResponsePhone, transfer callbacks through the Event methods, and
 * missing answers through the one-shot timeout timer; each of these updates a state and calls
 * CheckFileRequBuffer again. Outgoing messages are stored in a field and announced with
 * PhoneServiceEvent, and a listener then fetches them with GetXmlAppl or GetXmlPhone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using DordeRixConnectionService;

/// <summary>
/// Keeps a queue of requests in which only the head entry is worked on, since every step reads
/// FileRequList[0]; Dispose goes through Exit, which stops the timer, drops the queue and cancels a
/// running transfer.
/// </summary>
public class FileHandler : IDisposable
{
    #region "Structures"
    /// <summary>
    /// Per-file step of a transfer. Values from NONE to FINISH follow the normal path in order;
    /// downloads skip RENAME through WAIT_VALIDATE. Every value from ERROR on is a failure, and the
    /// code detects failures with a &gt;= ERROR comparison, so new error values must stay after
    /// ERROR and new step values before it.
    /// </summary>
    public enum LINKSTATE
    {
        NONE = 0,
        START,
        WAIT_START,
        SEND,
        PROGRESS,
        STOP,
        WAIT_STOP,
        RENAME,
        WAIT_RENAME,
        VALIDATE,
        WAIT_VALIDATE,
        FINISH,
        ERROR,
        ERROR_HTTP,
        ERROR_HTTP_TIMEOUT,
        ERROR_HTTP_507_INSUFFICIENT_STORAGE,
        ERROR_HTTP_404_NOT_FOUND,
        ERROR_START_TOKEN,
        ERROR_START_TOKEN_TIMEOUT,
        ERROR_STOP_TOKEN,
        ERROR_STOP_TOKEN_TIMEOUT,
        ERROR_RENAME,
        ERROR_RENAME_TIMEOUT,
        ERROR_VALIDATE,
        ERROR_VALIDATE_TIMEOUT,
        ERROR_FILE_LENGTH
    }
    /// <summary>
    /// State of a whole request. TOKEN and WAIT_TOKEN cover fetching one HTTP token per file,
    /// PROGRESS covers the per-file work and FINISH ends it. Values from ERROR on are failures:
    /// CheckFileRequBuffer hands &gt;= ERROR to CheckFileRequError and completes the request on
    /// &gt;= ERROR_TOKEN, so the order of these values carries meaning.
    /// </summary>
    public enum REQUSTATE
    {
        NONE = 0,
        TOKEN,
        WAIT_TOKEN,
        PROGRESS,
        FINISH,
        ERROR,
        ERROR_TOKEN,
        ERROR_TOKEN_TIMEOUT,
        ERROR_RESET
    }
    /// <summary>
    /// One file of a request: the phone-side directory and name, the PC-side temporary directory
    /// and name, the data type sent with uploads, the token the phone assigned for its transfer,
    /// and the current step.
    /// </summary>
    public class FileLink
    {
        public LINKSTATE FileLinkState;
        /// <summary>
        /// Defaults to User when RequestAppl finds no datatype attribute or an empty one;
        /// StartUpload turns any value other than Unknown, User and Admin into User.
        /// </summary>
        public string sDataType;
        /// <summary>
        /// Filled by position from the phone's token list. It names the transfer session, and for
        /// uploads it is also the file name in the phone's temporary directory.
        /// </summary>
        public string sToken;
        public string sDirPhone;
        public string sFilePhone;
        public string sDirPC;
        public string sFilePC;
    }
    /// <summary>
    /// One application request. iFileLinkCount is the index of the file being handled in
    /// FileLinkList; it only grows, and once it equals the list length every file has been handled
    /// and the request is marked FINISH.
    /// </summary>
    public class FileRequest
    {
        /// <summary>
        /// Identifier passed in by the caller of RequestAppl and returned as text in every event
        /// raised for this request, so the listener can match messages to requests.
        /// </summary>
        public int iRequID;
        public REQUSTATE FileRequState;
        /// <summary>
        /// True for a read from the phone, false for a write. It chooses download or upload, and
        /// decides whether a confirmed stop token ends the file at FINISH or leads on to rename and
        /// validation.
        /// </summary>
        public bool bDownload;
        public int iFileLinkCount;
        public FileLink[] FileLinkList;
    }
    /// <summary>
    /// Attribute and timestamp snapshot used by the file info helpers near the end of the class.
    /// </summary>
    public class FileInfoData
    {
        public System.IO.FileAttributes Attribute;
        public DateTime LastWriteTime;
        public DateTime AccessTime;
    }
    #endregion

    #region "Attributes"
    /// <summary>
    /// Phone directory where uploads land under their token name; SendRenameFile moves them from
    /// here after the backslash is turned into a forward slash.
    /// </summary>
    const string sTmpPhonePath = "\\tmp";
    /// <summary>
    /// Page name handed to the channel handler's FileDownload call; the upload constant holds the
    /// same page name.
    /// </summary>
    const string sTransfPageDown = "transfer_file.html";
    const string sTransfPageUp = "transfer_file.html";

    /// <summary>
    /// Channel handler that performs the HTTP transfers, reports whether one is running, cancels it
    /// and sets the proxy; only the constructor that takes a reference assigns it.
    /// </summary>
    CommsChannelHandler RefCommsChHandler;
    /// <summary>
    /// Last message built for the local application. Each new message overwrites it, so a listener
    /// has to read it with GetXmlAppl while handling the event that announced it.
    /// </summary>
    string sXmlMsgOutAppl;
    /// <summary>
    /// Last message built for the phone, overwritten by every Send method just before it raises
    /// FH_PHONE_EVENT.
    /// </summary>
    string sXmlMsgOutPhone;
    /// <summary>
    /// FIFO queue of pending requests. Index 0 is the active request and is removed once its
    /// completion reply has been sent.
    /// </summary>
    List<FileRequest> FileRequList;
    /// <summary>
    /// Failure count for the current step, shared by all retries. It returns to 0 on success, when
    /// a file is skipped and when a new request is loaded; reaching 2 ends the retries. It also
    /// lengthens the timeout of every resent phone message.
    /// </summary>
    int iErrorCount;
    /// <summary>
    /// One-shot timer armed whenever a message goes to the phone and stopped when a matching reply
    /// arrives; on expiry TimeOutEvent turns the waiting state into a timeout error.
    /// </summary>
    System.Timers.Timer TimeOutTimer;
    int iCurrFileLength;
    /// <summary>
    /// Set just before this class cancels a still running transfer in order to start a new one, so
    /// that the single cancellation error this causes is ignored; any progress or completion event
    /// clears it again.
    /// </summary>
    bool bCancelBeforeSend;
    #endregion

    #region "Events"
    /// <summary>
    /// Raised for every outgoing message. The argument names the source, says whether the message
    /// is an update for the application (FH_APP_EVENT), a reply to it (FH_APP_RESP_EVENT) or a
    /// message for the phone (FH_PHONE_EVENT), and carries the request id as text.
    /// </summary>
    public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent;

    protected void raise_PhoneServiceEvent(object sender, PhoneServiceEventArg e)
    {
        // Copies the delegate to a local first, so that a handler removed by another thread
        // between the null check and the call cannot cause a null invocation.
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(sender, e);
        }
    }
    #endregion

    #region "Control Methods"
    /// <summary>
    /// Creates the queue and timer without a channel handler.
    /// </summary>
    public FileHandler()
    {
        InitClass();
    }

    /// <summary>
    /// Stores the channel handler used for all transfers and cancellations, then creates the queue
    /// and timer through InitClass.
    /// </summary>
    public FileHandler(ref CommsChannelHandler Reference)
    {
        RefCommsChHandler = Reference;

        InitClass();
    }

    /// <summary>
    /// Shuts the handler down: it stops the timer, empties the queue and cancels a running
    /// transfer. Unlike ResetRequests, it sends no error or completion messages for the requests it
    /// drops.
    /// </summary>
    public void Exit()
    {
        const bool mCONSTANT = true;

        Logging.LoggingHandler.Log("FileHandler Stop TimeOut   /FileHandler::StopTimeOutTimer()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        //Stop
        TimeOutTimer.Stop();

        //Clear Buffers
        FileRequList.RemoveRange(0, FileRequList.Count);

        //Send Inform Message
        if (RefCommsChHandler.FileTransferIsInProgress == mCONSTANT)
        {
            RefCommsChHandler.CancelFileTransfer();
        }
    }
    #endregion

    #region "Local Application Interface"
    /// <summary>
    /// Entry point for application messages. The message is parsed and checked against the service
    /// schema. A read or write request becomes a FileRequest appended to the queue, and a user-data
    /// space query is answered at once. Any exception, such as a missing attribute, is logged and
    /// the request is dropped, because the queue is only touched after all file links have been
    /// built.
    /// </summary>
    public void RequestAppl(string sXmlMsg, int iIdNumber)
    {
        const bool mCONSTANT = true;
        string sMethodValue;
        int i;
        XmlNodeList NodeList;
        FileRequest FileSLRequ;
        XmlDocument XDoc;
        String sFileSLLink;
        sFileSLLink = null;
        FileLink AFileLink;
        XmlSchemaSet Schemaset;
        Schemaset = new XmlSchemaSet();
        XDoc = new XmlDocument();
        // Keeps the parser from fetching external resources referenced by the incoming message.
        XDoc.XmlResolver = null;
        int iSplitSpaceScreensaver;
        int iSplitSpaceRingtone;
        XmlReader oSchemaReader = XmlReader.Create(new StringReader(new ServiceLayer.NewDataSet().GetXmlSchema()));
        FileSLRequ = new FileHandler.FileRequest();
        //Mod 10.06.2010 Seg Fault: Input Exception Handling
        try
        {
            // The schema comes from the service layer's typed data set and is registered under
            // urn:opera_message; it is reused for every document loaded in this method.
            Schemaset.Add("urn:opera_message", oSchemaReader);

            XDoc.LoadXml(sXmlMsg);
            XDoc.Schemas = Schemaset;
            // Validation problems only reach ValidationCallBack, which logs them, so a message
            // that breaks the schema is still processed.
            XDoc.Validate(new ValidationEventHandler(ValidationCallBack));

            //Get OperaMethod
            NodeList = XDoc.GetElementsByTagName("opera_method");
            // Exactly one opera_method element is required; with any other count the message is
            // ignored without a reply.
            if (NodeList.Count == 1)
            {
                sMethodValue = NodeList[0].Attributes.GetNamedItem("method").InnerText.Trim();
                // Reads and writes share one path; bDownload records the direction for every later
                // step.
                if (sMethodValue.Equals(IfcCmdName.sReadSLFile) == mCONSTANT || sMethodValue.Equals(IfcCmdName.sWriteSLFile) == mCONSTANT)
                {
                    if (sMethodValue.Equals(IfcCmdName.sReadSLFile) == mCONSTANT)
                    {
                        Logging.LoggingHandler.Log("FileHandler Appl Request ReadFile  /FileHandler::RequestAppl()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
                        FileSLRequ.bDownload = true;
                    }
                    else
                    {
                        Logging.LoggingHandler.Log("FileHandler Appl Request WriteFile  /FileHandler::RequestAppl()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
                        FileSLRequ.bDownload = false;
                    }

                    //Get Parameter
                    NodeList = XDoc.GetElementsByTagName("parameter");
                    // Only the first parameter element is read, and its name must be FileSLLink or
                    // the request is ignored.
                    sMethodValue = NodeList[0].Attributes.GetNamedItem("name").InnerText.Trim();
                    if (sMethodValue.Equals("FileSLLink") == mCONSTANT)
                    {
                        sFileSLLink = NodeList[0].InnerText.Trim();
                        // The link list holds several filelinkinfo siblings, which do not form a
                        // well-formed document on their own, so they are wrapped in a temporary
                        // root before loading. Example: two entries become
                        // <TmpHelpRoot><filelinkinfo/><filelinkinfo/></TmpHelpRoot>.
                        sFileSLLink = "<TmpHelpRoot>" + sFileSLLink + "</TmpHelpRoot>";

                        XDoc.LoadXml(sFileSLLink);
                        XDoc.Schemas = Schemaset;
                        XDoc.Validate(new ValidationEventHandler(ValidationCallBack));

                        //Get FileLinkList
                        NodeList = XDoc.GetElementsByTagName("filelinkinfo");
                        // A list without filelinkinfo entries queues nothing, so every queued
                        // request has at least one file; the progress calculation divides by the
                        // list length and the steps index element 0.
                        if (NodeList.Count > 0)
                        {
                            FileSLRequ.iRequID = iIdNumber;
                            FileSLRequ.FileLinkList = new FileLink[NodeList.Count];
                            // NONE lets CheckFileRequBuffer treat the entry as a new job and start
                            // its token request.
                            FileSLRequ.FileRequState = REQUSTATE.NONE;

                            //Prepare Requests
                            FileSLRequ.iFileLinkCount = 0;
                            for (i = 0; i < NodeList.Count; i++)
                            {
                                FileSLRequ.FileLinkList[i] = new FileLink();
                                // directory, name, tempdirectory and tempname are required.
                                // GetNamedItem returns null for a missing one, the following
                                // InnerText throws, and the catch at the end drops the whole
                                // request.
                                sMethodValue = NodeList[i].Attributes.GetNamedItem("directory").InnerText.Trim();
                                FileSLRequ.FileLinkList[i].sDirPhone = sMethodValue;
                                sMethodValue = NodeList[i].Attributes.GetNamedItem("name").InnerText.Trim();
                                FileSLRequ.FileLinkList[i].sFilePhone = sMethodValue;
                                sMethodValue = NodeList[i].Attributes.GetNamedItem("tempdirectory").InnerText.Trim();
                                FileSLRequ.FileLinkList[i].sDirPC = sMethodValue;
                                sMethodValue = NodeList[i].Attributes.GetNamedItem("tempname").InnerText.Trim();
                                FileSLRequ.FileLinkList[i].sFilePC = sMethodValue;
                                FileSLRequ.FileLinkList[i].sDataType = "User";
                                if (NodeList[i].Attributes.GetNamedItem("datatype") != null)
                                {
                                    sMethodValue = NodeList[i].Attributes.GetNamedItem("datatype").InnerText.Trim();
                                    if (sMethodValue.Length > 0)
                                    {
                                        FileSLRequ.FileLinkList[i].sDataType = sMethodValue;
                                    }
                                }
                                AFileLink = FileSLRequ.FileLinkList[i];
                                string sFileSlash = "\\";
                                Logging.LoggingHandler.Log("FileHandler Appl Request File Lin (Phone:" + AFileLink.sDirPhone + sFileSlash + AFileLink.sFilePhone + ", Pc:" + AFileLink.sDirPC + sFileSlash + AFileLink.sFilePC + ")  /FileHandler::RequestAppl()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
                            }

                            //Add Requests
                            FileRequList.Add(FileSLRequ);
                            // Only a request that lands in an empty queue starts processing here;
                            // later ones wait until CheckFileRequBuffer removes the finished head
                            // and promotes them.
                            if (FileRequList.Count == 1)
                            {
                                CheckFileRequBuffer();
                            }
                        }
                    }
                }
                else if (sMethodValue.Equals(IfcCmdName.sGetUserDataSpaceInfo) == mCONSTANT)
                {
                    // The space reply uses fixed values rather than asking the phone: total
                    // 10000000, used 10, and zero for both split entries.
                    int iSpace = 10000000;
                    int iSpaceUsed = 10;
                    iSplitSpaceRingtone = 0;
                    iSplitSpaceScreensaver = 0;
                    // The space info is an XML fragment carried as CDATA in a parameter element;
                    // the reply puts a SUCCESS acknowledge in front of it and gets its
                    // opera_method wrapper from GetOperaMethod.
                    sMethodValue = "<parameter type=\"string\" name=\"spaceinfo\" direction=\"OUT\">"
                                + "<![CDATA[<spaceinfo>"
                                + "<totalbytes>" + iSpace.ToString() + "</totalbytes>"
                                + "<usedbytes>" + iSpaceUsed.ToString() + "</usedbytes>"
                                + "<splitspaceinfo>"
                                + "<splitbytes name ="
                                + '"'
                                + "NAME_SPACE_SCREENSAVER_TAG"
                                + '"' + ">" + iSplitSpaceScreensaver.ToString() + "</splitbytes>"
                                + "<splitbytes name ="
                                + '"'
                                + "NAME_SPACE_RINGTONE_TAG"
                                + '"' + ">" + iSplitSpaceRingtone.ToString() + "</splitbytes>"
                                + "</splitspaceinfo>"
                                + "</spaceinfo>"
                                + "]]>"
                                + "</parameter>";
                    sMethodValue = GetXmlAck("SUCCESS") + sMethodValue;
                    sMethodValue = GetOperaMethod(sMethodValue, IfcCmdName.sGetUserDataSpaceInfo, "response");
                    sXmlMsgOutAppl = sMethodValue;

                    // This query is answered directly with FH_APP_RESP_EVENT and the caller's id,
                    // without touching the queue.
                    raise_PhoneServiceEvent(this, new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_APP_RESP_EVENT, Convert.ToString(iIdNumber)));
                }
            }
        }
        catch (Exception Exc)
        {
            // Parse, schema and attribute failures all end here; nothing is queued and no reply is
            // sent.
            Logging.LoggingHandler.ExceptionLog(Exc, Logging.EXCEPTIONPOLICY.NOTIFY_USER);
        }
    }


    /// <summary>
    /// Returns the last application message stored by RequestAppl or one of the SendAppl methods; a
    /// later message overwrites it.
    /// </summary>
    public string GetXmlAppl()
    {
        return sXmlMsgOutAppl;
    }
    #endregion

    #region "Phone Handling"

    /// <summary>
    /// Handles a reply from the phone. The method name picks the branch, and a branch acts only if
    /// the head request or its current file is in the matching WAIT state; otherwise the reply is
    /// ignored and nothing is rechecked. An acting branch stops the timer, starts from the error
    /// state, switches to the success state only when an Acknowledge parameter reads SUCCESS,
    /// stores the state and then lets CheckFileRequBuffer take the next step.
    /// </summary>
    public void ResponsePhone(string sXmlMsg)
    {
        const bool mCONSTANT = true;
        string sMethodValue;
        XmlNodeList ParaNodeList;
        XmlDocument XDoc;
        LINKSTATE CurrLinkState = default(LINKSTATE);
        int i;
        int j;
        int iIndex;
        int k;
        int l;
        int m;
        int n;
        int o;
        XmlNodeList TokenList = null;
        REQUSTATE CurrRequState;
        bool bHttpSuccess;
        XmlSchemaSet Schemaset;
        Exception Exc = null;
        Schemaset = new XmlSchemaSet();
        XDoc = new XmlDocument();
        XDoc.XmlResolver = null;
        XmlReader oSchemaReader = XmlReader.Create(new StringReader(new ServiceLayer.NewDataSet().GetXmlSchema()));
        int p;
        int q;
        int r;
        int u;
        int v;
        int w;
        int x;
        bHttpSuccess = false;
        //Mod Seg Fault: Input Exception Handling
        try
        {
            Schemaset.Add("urn:opera_message", oSchemaReader);

            XDoc.LoadXml(sXmlMsg);
            XDoc.Schemas = Schemaset;
            XDoc.Validate(new ValidationEventHandler(ValidationCallBack));

            Logging.LoggingHandler.Log("FileHandler Phone Response Received  /FileHandler::ResponsePhone()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

            ParaNodeList = XDoc.GetElementsByTagName("opera_method");
            if (ParaNodeList.Count == 1)
            {
                sMethodValue = ParaNodeList[0].Attributes.GetNamedItem("method").InnerText.Trim();
                // Replies that arrive while the queue is empty are dropped, since every branch
                // indexes the head request.
                if (FileRequList.Count > 0)
                {
                    // StartFileTransferSession
                    if (sMethodValue.Equals(IfcCmdName.sStartHttpToken) == mCONSTANT)
                    {
                        Logging.LoggingHandler.Log("FileHandler Resp Start File Tranf Token  /FileHandler::ResponsePhone()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

                        //Is actual answer
                        x = FileRequList[0].iFileLinkCount;
                        // Comparing against WAIT_START filters late or repeated replies: after the
                        // first reply the state has moved on, so a second one returns here.
                        if (FileRequList[0].FileLinkList[x].FileLinkState == LINKSTATE.WAIT_START)
                        {
                            //Stop TimeOut
                            StopTimeOutTimer();

                            CurrLinkState = LINKSTATE.ERROR_START_TOKEN;

                            //Check answer
                            ParaNodeList = XDoc.GetElementsByTagName("parameter");
                            for (o = 0; o < ParaNodeList.Count; o++)
                            {
                                sMethodValue = ParaNodeList[o].Attributes.GetNamedItem("name").InnerText.Trim();
                                if (sMethodValue.Equals("Acknowledge") == mCONSTANT)
                                {
                                    sMethodValue = ParaNodeList[o].InnerText.Trim();
                                    if (sMethodValue.Equals("SUCCESS") == mCONSTANT)
                                    {
                                        CurrLinkState = LINKSTATE.SEND;
                                    }
                                }
                            }
                            u = FileRequList[0].iFileLinkCount;
                            FileRequList[0].FileLinkList[u].FileLinkState = CurrLinkState;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // StopFileTransferSession
                    else if (sMethodValue.Equals(IfcCmdName.sStopHttpToken) == mCONSTANT)
                    {
                        Logging.LoggingHandler.Log("FileHandler Resp Stop File Tranf Token  /FileHandler::ResponsePhone()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

                        //Ist gültige Antwort
                        w = FileRequList[0].iFileLinkCount;
                        if (FileRequList[0].FileLinkList[w].FileLinkState == LINKSTATE.WAIT_STOP)
                        {
                            //TimeOut stop
                            StopTimeOutTimer();

                            CurrLinkState = LINKSTATE.ERROR_STOP_TOKEN;

                            //check Antwort
                            ParaNodeList = XDoc.GetElementsByTagName("parameter");
                            for (n = 0; n < ParaNodeList.Count; n++)
                            {
                                sMethodValue = ParaNodeList[n].Attributes.GetNamedItem("name").InnerText.Trim();
                                if (sMethodValue.Equals("Acknowledge") == mCONSTANT)
                                {
                                    sMethodValue = ParaNodeList[n].InnerText.Trim();
                                    if (sMethodValue.Equals("SUCCESS") == mCONSTANT)
                                    {
                                        // After the stop token a download is complete, while an
                                        // upload still sits in the phone's temporary directory and
                                        // has to be renamed and validated.
                                        if (FileRequList[0].bDownload == true)
                                        {
                                            CurrLinkState = LINKSTATE.FINISH;
                                        }
                                        else
                                        {
                                            CurrLinkState = LINKSTATE.RENAME;
                                        }
                                    }
                                }
                            }
                            v = FileRequList[0].iFileLinkCount;
                            FileRequList[0].FileLinkList[v].FileLinkState = CurrLinkState;

                        }
                        else
                        {
                            return;
                        }
                    }
                    // GetFileTransferToken
                    else if (sMethodValue.Equals(IfcCmdName.sGetHttpToken) == mCONSTANT)
                    {
                        Logging.LoggingHandler.Log("FileHandler Resp Get Token  /FileHandler::ResponsePhone()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

                        //Ist gültige Antwort
                        if (FileRequList[0].FileRequState == REQUSTATE.WAIT_TOKEN)
                        {
                            CurrRequState = REQUSTATE.ERROR_TOKEN;
                            // Success needs both a SUCCESS acknowledge and enough tokens; without
                            // the acknowledge, a parsed token list still ends as ERROR_TOKEN.
                            bHttpSuccess = false;
                            StopTimeOutTimer();

                            //check Antwort
                            ParaNodeList = XDoc.GetElementsByTagName("parameter");
                            for (k = 0; k < ParaNodeList.Count; k++)
                            {
                                sMethodValue = ParaNodeList[k].Attributes.GetNamedItem("name").InnerText.Trim();
                                if (sMethodValue.Equals("Acknowledge") == mCONSTANT)
                                {
                                    sMethodValue = ParaNodeList[k].InnerText.Trim();
                                    if (sMethodValue.Equals("SUCCESS") == mCONSTANT)
                                    {
                                        bHttpSuccess = true;
                                    }
                                }
                                else if (sMethodValue.Equals("TokenList") == mCONSTANT)
                                {
                                    sMethodValue = ParaNodeList[k].InnerText.Trim();
                                    //<TokenList>
                                    //  <httptokenlist>
                                    //		<httptoken>Token0</httptoken>
                                    //		<httptoken>Token1</httptoken>
                                    //	</httptokenlist>
                                    //</TokenList>
                                    XDoc.LoadXml(sMethodValue);
                                    XDoc.Schemas = Schemaset;
                                    XDoc.Validate(new ValidationEventHandler(ValidationCallBack));

                                    TokenList = XDoc.GetElementsByTagName("httptoken");
                                    l = FileRequList[0].FileLinkList.Length;
                                    // Each file needs its own token, matched by position, so token
                                    // m goes to file m. Example: three files and four tokens fill
                                    // files 0 to 2 and drop the fourth, while two tokens for three
                                    // files leave the request in ERROR_TOKEN.
                                    if (TokenList.Count >= l)
                                    {
                                        for (m = 0; m < TokenList.Count; m++)
                                        {
                                            //maybe phone sends to many tokens
                                            if (m < FileRequList[0].FileLinkList.Length)
                                            {
                                                FileRequList[0].FileLinkList[m].sToken = TokenList[m].InnerText.Trim();
                                            }
                                        }
                                        CurrRequState = REQUSTATE.PROGRESS;
                                    }
                                }
                            }
                            if (bHttpSuccess == false)
                            {
                                CurrRequState = REQUSTATE.ERROR_TOKEN;
                            }

                            FileRequList[0].FileRequState = CurrRequState;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // RenameFile
                    // MoveFile
                    else if (sMethodValue.Equals(IfcCmdName.sRenameFile) == mCONSTANT || sMethodValue.Equals(IfcCmdName.sMoveFile) == mCONSTANT)
                    {
                        Logging.LoggingHandler.Log("FileHandler Resp Rename File  /FileHandler::ResponsePhone()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

                        //Ist gültige Antwort
                        j = FileRequList[0].iFileLinkCount;
                        if (FileRequList[0].FileLinkList[j].FileLinkState == LINKSTATE.WAIT_RENAME)
                        {
                            //TimeOut stop
                            StopTimeOutTimer();

                            CurrLinkState = LINKSTATE.ERROR_RENAME;

                            //check Antwort
                            ParaNodeList = XDoc.GetElementsByTagName("parameter");
                            for (i = 0; i < ParaNodeList.Count; i++)
                            {
                                sMethodValue = ParaNodeList[i].Attributes.GetNamedItem("name").InnerText.Trim();
                                if (sMethodValue.Equals("Acknowledge") == mCONSTANT)
                                {
                                    sMethodValue = ParaNodeList[i].InnerText.Trim();
                                    if (sMethodValue.Equals("SUCCESS") == mCONSTANT)
                                    {
                                        // A successful rename leads to validation, which
                                        // SendValidateFile answers itself on phones without that
                                        // feature.
                                        CurrLinkState = LINKSTATE.VALIDATE;
                                    }
                                }
                            }
                            iIndex = FileRequList[0].iFileLinkCount;
                            FileRequList[0].FileLinkList[iIndex].FileLinkState = CurrLinkState;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // ValidateFile
                    else if (sMethodValue.Equals(IfcCmdName.sValidateFile) == mCONSTANT)
                    {
                        Logging.LoggingHandler.Log("FileHandler Resp Validate File  /FileHandler::ResponsePhone()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

                        //Ist gültige Antwort
                        p = FileRequList[0].iFileLinkCount;
                        if (FileRequList[0].FileLinkList[p].FileLinkState == LINKSTATE.WAIT_VALIDATE)
                        {
                            //TimeOut stop
                            StopTimeOutTimer();

                            CurrLinkState = LINKSTATE.ERROR_VALIDATE;

                            //check Antwort
                            ParaNodeList = XDoc.GetElementsByTagName("parameter");
                            for (q = 0; q < ParaNodeList.Count; q++)
                            {
                                sMethodValue = ParaNodeList[q].Attributes.GetNamedItem("name").InnerText.Trim();
                                if (sMethodValue.Equals("Acknowledge") == mCONSTANT)
                                {
                                    sMethodValue = ParaNodeList[q].InnerText.Trim();
                                    if (sMethodValue.Equals("SUCCESS") == mCONSTANT)
                                    {
                                        CurrLinkState = LINKSTATE.FINISH;
                                    }
                                }
                            }

                            r = FileRequList[0].iFileLinkCount;
                            FileRequList[0].FileLinkList[r].FileLinkState = CurrLinkState;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Unknown method names are ignored without rechecking the queue.
                        return;
                    }

                    // Reached only by a branch that changed a state; this sends the next message
                    // or handles the error just recorded.
                    CheckFileRequBuffer();
                }
            }
        }
        catch (Exception exception1)
        {
            Exc = exception1;
            Logging.LoggingHandler.ExceptionLog(Exc, Logging.EXCEPTIONPOLICY.NOTIFY_USER);
        }
    }

    /// <summary>
    /// Returns the last phone message; each Send method overwrites it just before raising
    /// FH_PHONE_EVENT.
    /// </summary>
    public string GetXmlPhone()
    {
        return sXmlMsgOutPhone;
    }
    #endregion

    #region "PSS Event Interface"
    /// <summary>
    /// Progress callback for downloads. It is forwarded to the application only while the current
    /// file is in PROGRESS, and SendApplProgressXml turns the file percentage into a figure for the
    /// whole request.
    /// </summary>
    public void EventDownloadProgress(string sFile, string sUserState, int iBytesReceived, int iTotalBytes, int iPercentage)
    {
        // Any progress or completion event means a cancelled transfer is over, so a later
        // cancellation error is no longer expected.
        bCancelBeforeSend = false;
        Logging.LoggingHandler.Log("FileHandler File DownloadProgress (" + sFile + ", Bytes:" + Convert.ToString(iBytesReceived) + " of " + Convert.ToString(iTotalBytes) + ")  /FileHandler::EventDownloadProgress()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (FileRequList != null)
        {
            if (FileRequList.Count > 0)
            {
                int iIndex = FileRequList[0].iFileLinkCount;
                int iPerIndex;
                if (FileRequList[0].FileLinkList[iIndex].FileLinkState == LINKSTATE.PROGRESS)
                {
                    iCurrFileLength = iTotalBytes;
                    iPerIndex = FileRequList[0].iFileLinkCount;
                    SendApplProgressXml(iPercentage, FileRequList[0].FileLinkList[iPerIndex].sFilePhone);
                }
            }
        }
    }


    /// <summary>
    /// Accepted only for a download request whose current file is in PROGRESS. The file moves to
    /// STOP, the application is told the file is FINISH, and CheckFileRequBuffer then sends the
    /// stop token for the session.
    /// </summary>
    public void EventDownloadComplete(string sFile)
    {
        const bool mCONSTANT = true;
        bCancelBeforeSend = false;
        Logging.LoggingHandler.Log("FileHandler File DownloadComplete (" + sFile + ")  /FileHandler::EventDownloadComplete()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (FileRequList != null)
        {
            if (FileRequList.Count > 0)
            {
                int iIndex = FileRequList[0].iFileLinkCount;
                int iPercentageCompleteIndex;
                if ((FileRequList[0].FileLinkList[iIndex].FileLinkState == LINKSTATE.PROGRESS && FileRequList[0].bDownload == mCONSTANT))
                {
                    int iFileLinkCountIndex = FileRequList[0].iFileLinkCount;
                    FileRequList[0].FileLinkList[iFileLinkCountIndex].FileLinkState = LINKSTATE.STOP;
                    iPercentageCompleteIndex = FileRequList[0].iFileLinkCount;
                    SendApplProgressStateXml(FileRequList[0].FileLinkList[iPercentageCompleteIndex].sFilePhone, "FINISH");
                    CheckFileRequBuffer();
                }
            }
        }
    }


    /// <summary>
    /// Callers without an HTTP status report UnknownError, which maps to ERROR_HTTP.
    /// </summary>
    public void EventDownloadError(string sFile, string sError)
    {
        EventDownloadError(sFile, sError, HttpStatus.UnknownError);
    }

    /// <summary>
    /// Turns a failed download into an error state for the current file and lets
    /// CheckFileRequBuffer retry or skip it. Errors count only while the file is in PROGRESS; that
    /// state is already set when StartDownload reports its own failures.
    /// </summary>
    public void EventDownloadError(string sFile, string sError, HttpStatus httpStatusError)
    {
        const bool mCONSTANT = true;

        // A cancellation is recognised by its text or by its status. When bCancelBeforeSend is
        // set, it is the expected result of StartDownload or StartUpload cancelling an older
        // transfer, so it is consumed once and ignored.
        if (sError.Contains("Cancelled") == mCONSTANT ||
            sError.Contains("RequestCanceled") == mCONSTANT ||
            httpStatusError == HttpStatus.Cancelled ||
            httpStatusError == HttpStatus.RequestCanceled)
        {
            if (bCancelBeforeSend == mCONSTANT)
            {
                bCancelBeforeSend = false;
                Logging.LoggingHandler.Log("FileHandler Cancled ignored (" + sFile + ", Error:" + sError + ")  /FileHandler::EventDownloadError()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
                return;
            }
        }
        Logging.LoggingHandler.Log("FileHandler File DownloadError (" + sFile + ", Error:" + sError + ")  /FileHandler::EventDownloadError()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (FileRequList != null)
        {
            if (FileRequList.Count > 0)
            {
                int iIndex = FileRequList[0].iFileLinkCount;
                LINKSTATE ErrorLinkState;
                if (FileRequList[0].FileLinkList[iIndex].FileLinkState == LINKSTATE.PROGRESS)
                {
                    // 507 and 404 get their own states because CheckFileRequError skips the file
                    // at once for them, while a plain ERROR_HTTP is retried once.
                    ErrorLinkState = LINKSTATE.ERROR_HTTP; // Default

                    if (httpStatusError == HttpStatus.InsufficientStorage) // Mod 2010-10-18 Error Handling 507
                    {
                        ErrorLinkState = LINKSTATE.ERROR_HTTP_507_INSUFFICIENT_STORAGE;
                    }
                    else if (httpStatusError == HttpStatus.NotFound)
                    {
                        ErrorLinkState = LINKSTATE.ERROR_HTTP_404_NOT_FOUND;
                    }
                    int iFileLinkCountIndex = FileRequList[0].iFileLinkCount;
                    FileRequList[0].FileLinkList[iFileLinkCountIndex].FileLinkState = ErrorLinkState;
                    CheckFileRequBuffer();
                }
            }
        }
    }


    /// <summary>
    /// Same as EventDownloadProgress for uploads; the state check does not look at the direction.
    /// </summary>
    public void EventUploadProgress(string sFile, string sUserState, int iBytesReceived, int iTotalBytes, int iPercentage)
    {
        bCancelBeforeSend = false;
        Logging.LoggingHandler.Log("FileHandler File UploadProgress (" + sFile + ", Bytes:" + Convert.ToString(iBytesReceived) + " of " + Convert.ToString(iTotalBytes) + ")  /FileHandler::EventUploadProgress()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (FileRequList != null)
        {
            if (FileRequList.Count > 0)
            {
                int iIndex = FileRequList[0].iFileLinkCount;
                int iPerIndex;
                if (FileRequList[0].FileLinkList[iIndex].FileLinkState == LINKSTATE.PROGRESS)
                {
                    iCurrFileLength = iTotalBytes;
                    iPerIndex = FileRequList[0].iFileLinkCount;
                    SendApplProgressXml(iPercentage, FileRequList[0].FileLinkList[iPerIndex].sFilePhone);
                }
            }
        }
    }


    /// <summary>
    /// Accepted only for an upload request whose current file is in PROGRESS; STOP then leads to
    /// the stop token, the rename and the validation.
    /// </summary>
    public void EventUploadComplete(string sFile)
    {
        bCancelBeforeSend = false;
        Logging.LoggingHandler.Log("FileHandler File UploadComplete (" + sFile + ")  /FileHandler::EventUploadComplete()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (FileRequList != null)
        {
            if (FileRequList.Count > 0)
            {
                int iIndex = FileRequList[0].iFileLinkCount;
                int iProgStateCompleteIndex;
                if (FileRequList[0].FileLinkList[iIndex].FileLinkState == LINKSTATE.PROGRESS && FileRequList[0].bDownload == false)
                {
                    int iFileLinkCountIndex = FileRequList[0].iFileLinkCount;
                    FileRequList[0].FileLinkList[iFileLinkCountIndex].FileLinkState = LINKSTATE.STOP;
                    iProgStateCompleteIndex = FileRequList[0].iFileLinkCount;
                    SendApplProgressStateXml(FileRequList[0].FileLinkList[iProgStateCompleteIndex].sFilePhone, "FINISH");
                    CheckFileRequBuffer();
                }
            }
        }
    }


    public void EventUploadError(string sFile, string sError)
    {
        EventUploadError(sFile, sError, HttpStatus.UnknownError);
    }

    /// <summary>
    /// Upload counterpart of EventDownloadError. Only 507 gets its own state here; every other
    /// status, 404 included, becomes ERROR_HTTP and is retried once.
    /// </summary>
    public void EventUploadError(string sFile, string sError, HttpStatus httpStatusError)
    {
        const bool mCONSTANT = true;
        if (sError.Contains("Cancelled") == mCONSTANT ||
            sError.Contains("RequestCanceled") == mCONSTANT ||
            httpStatusError == HttpStatus.Cancelled ||
            httpStatusError == HttpStatus.RequestCanceled)
        {
            if (bCancelBeforeSend == mCONSTANT)
            {
                bCancelBeforeSend = false;
                Logging.LoggingHandler.Log("FileHandler Cancled ignored (" + sFile + ", Error:" + sError + ")  /FileHandler::EventUploadError()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
                return;
            }
        }
        Logging.LoggingHandler.Log("FileHandler File UploadError (" + sFile + ", Error:" + sError + ")  /FileHandler::EventUploadError()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (FileRequList != null)
        {
            if (FileRequList.Count > 0)
            {
                int iIndex = FileRequList[0].iFileLinkCount;
                LINKSTATE ErrorLinkState;
                if (FileRequList[0].FileLinkList[iIndex].FileLinkState == LINKSTATE.PROGRESS)
                {
                    ErrorLinkState = LINKSTATE.ERROR_HTTP; // Default
                    if (httpStatusError == HttpStatus.InsufficientStorage) // Mod 2010-10-18 Error Handling 507
                    {
                        ErrorLinkState = LINKSTATE.ERROR_HTTP_507_INSUFFICIENT_STORAGE;
                    }
                    int iFileLinkCountIndex = FileRequList[0].iFileLinkCount;
                    FileRequList[0].FileLinkList[iFileLinkCountIndex].FileLinkState = ErrorLinkState;
                    CheckFileRequBuffer();
                }
            }
        }
    }
    #endregion

    #region "Condition Handling"
    /// <summary>
    /// Aborts every queued request and tells the application about each one. A request already in
    /// PROGRESS first gets an ERROR progress state. Each request is then marked ERROR_RESET, which
    /// GetCompleteAckString reports as ERROR_RESET, and a completion reply is sent. Finally a
    /// running transfer is cancelled.
    /// </summary>
    public void ResetRequests()
    {
        const bool mCONSTANT = true;
        Logging.LoggingHandler.Log("FileHandler Stop TimeOut   /FileHandler::StopTimeOutTimer()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        //Stop
        TimeOutTimer.Stop();

        //Clear Buffers
        if (FileRequList.Count > 0)
        {
            do
            {
                if (FileRequList[0].FileRequState == REQUSTATE.PROGRESS)
                {
                    SendApplProgressStateXml("", "ERROR");
                }
                // The state is set before SendApplCompleteXml because the acknowledge is derived
                // from it, and the entry is removed only afterwards because the send methods read
                // FileRequList[0].
                FileRequList[0].FileRequState = REQUSTATE.ERROR_RESET;
                SendApplCompleteXml();
                FileRequList.RemoveAt(0);
            }
            while (FileRequList.Count > 0);
        }
        //Send Inform Message
        if (RefCommsChHandler.FileTransferIsInProgress == mCONSTANT)
        {
            RefCommsChHandler.CancelFileTransfer();
        }
    }
    #endregion

    #region "Transmitting Messages"
    /// <summary>
    /// Shared constructor setup. The timer is one-shot, so every wait arms it again through
    /// StartTimeOutTimer and an expiry raises a single TimeOutEvent.
    /// </summary>
    void InitClass()
    {
        FileRequList = new List<FileRequest>();

        TimeOutTimer = new System.Timers.Timer();
        iErrorCount = 0;
        bCancelBeforeSend = false;
        sXmlMsgOutAppl = "";
        sXmlMsgOutPhone = "";

        TimeOutTimer.AutoReset = false;
        TimeOutTimer.Elapsed += new ElapsedEventHandler(TimeOutEvent);
    }

    /// <summary>
    /// Step function called after every state change. For a request in PROGRESS it first moves past
    /// a finished file, handles an error on the current file, then takes exactly one action on that
    /// file and returns. Otherwise it finishes or fails the head request, promotes the next one and
    /// sends its token request. Any exception is caught, and the step ends where it failed.
    /// </summary>
    void CheckFileRequBuffer()
    {
        const bool mCONSTANT = true;
        FileLink LinkDown;
        FileLink AFileLink;
        try
        {
            int j;
            int k;
            int m;
            int o;
            int q;

            //FileRequState and FileLinkState
            if (FileRequList.Count > 0)
            {
                Logging.LoggingHandler.Log("FileHandler FileRequState (" + Convert.ToString(FileRequList[0].FileRequState) + ")  /FileHandler::CheckFileRequBuffer()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
                Logging.LoggingHandler.Log("FileHandler FileLinkCount (" + Convert.ToString(FileRequList[0].iFileLinkCount) + " of " + Convert.ToString(FileRequList[0].FileLinkList.Length) + ")  /FileHandler::CheckFileRequBuffer()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
                k = FileRequList[0].iFileLinkCount;
                Logging.LoggingHandler.Log("FileHandler Current FileLinkState (" + Convert.ToString(FileRequList[0].FileLinkList[k].FileLinkState) + ")  /FileHandler::CheckFileRequBuffer()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
            }

            //Checkt state and set next state. (Start->SEND;Rename,Validate->WAIT_RENAME,WAIT_VALIDATE;Request_Error->No Increment)
            if (FileRequList.Count > 0)
            {
                // Per-file work runs only once the tokens are known; in TOKEN or WAIT_TOKEN the
                // head request waits for the phone.
                if (FileRequList[0].FileRequState == REQUSTATE.PROGRESS)
                {
                    //Check File and handle buffer
                    if (FileRequList.Count > 0)
                    {
                        m = FileRequList[0].iFileLinkCount;
                        // A finished file moves the index on. If files remain, the application
                        // gets a 0 % report for the next one, and the same call goes on below to
                        // start it. Example: after file 0 of 3 finishes, iFileLinkCount becomes 1
                        // and the overall figure sent is 033%.
                        if (FileRequList[0].FileLinkList[m].FileLinkState == LINKSTATE.FINISH)
                        {
                            FileRequList[0].iFileLinkCount += 1;
                            if (FileRequList[0].iFileLinkCount < FileRequList[0].FileLinkList.Length)
                            {
                                //Send new request
                                o = FileRequList[0].iFileLinkCount;
                                SendApplProgressXml(0, FileRequList[0].FileLinkList[o].sFilePhone);
                            }
                        }
                    }
                    //Check if state is a section error
                    if (FileRequList.Count > 0
                        && FileRequList[0].iFileLinkCount < FileRequList[0].FileLinkList.Length
                        && FileRequList[0].FileLinkList[FileRequList[0].iFileLinkCount].FileLinkState >= LINKSTATE.ERROR)
                    {
                        CheckFileRequError();
                    }
                    else
                    {
                        // No error on the current file, so the retry count starts over.
                        iErrorCount = 0;
                    }

                    //Handle File Structure
                    if (FileRequList.Count > 0)
                    {
                        // Once the index has reached the list length every file has been handled,
                        // and the request is marked FINISH whether or not each file succeeded;
                        // GetCompleteAckString sorts out the result.
                        q = FileRequList[0].FileLinkList.Length;
                        if (FileRequList[0].iFileLinkCount < q)
                        {
                            if (FileRequList.Count > 0)
                            {
                                j = FileRequList[0].iFileLinkCount;
                                // SEND means the phone accepted the start token. The file goes to
                                // PROGRESS before the transfer starts, so that callbacks and the
                                // synchronous errors from StartDownload or StartUpload pass their
                                // PROGRESS check.
                                if (FileRequList[0].FileLinkList[j].FileLinkState == LINKSTATE.SEND)
                                {
                                    int iProgressIndex = FileRequList[0].iFileLinkCount;
                                    FileRequList[0].FileLinkList[iProgressIndex].FileLinkState = LINKSTATE.PROGRESS;

                                    //File Request 
                                    if (FileRequList[0].bDownload == mCONSTANT)
                                    {
                                        //Dowload
                                        int iFileLinkCountIndex = FileRequList[0].iFileLinkCount;
                                        StartDownload(FileRequList[0].FileLinkList[iFileLinkCountIndex]);
                                    }
                                    else
                                    {
                                        //Upload
                                        int iFileLinkUpload = FileRequList[0].iFileLinkCount;
                                        StartUpload(FileRequList[0].FileLinkList[iFileLinkUpload]);
                                    }
                                    return;
                                }
                            }
                            if (FileRequList.Count > 0)
                            {
                                int iStartNow = FileRequList[0].iFileLinkCount;
                                // NONE falls through to START within the same call, so a new file
                                // sends its start token right away.
                                if (FileRequList[0].FileLinkList[iStartNow].FileLinkState == LINKSTATE.NONE)
                                {
                                    int iStartIndex = FileRequList[0].iFileLinkCount;
                                    FileRequList[0].FileLinkList[iStartIndex].FileLinkState = LINKSTATE.START;
                                }
                            }
                            if (FileRequList.Count > 0)
                            {
                                int iStartCheck = FileRequList[0].iFileLinkCount;
                                if (FileRequList[0].FileLinkList[iStartCheck].FileLinkState == LINKSTATE.START)
                                {
                                    int iStateWaitStart = FileRequList[0].iFileLinkCount;
                                    // Each WAIT state is stored before its message is sent,
                                    // because a reply handed to ResponsePhone during the send,
                                    // such as the built-in validate reply, is accepted only in
                                    // that WAIT state.
                                    FileRequList[0].FileLinkList[iStateWaitStart].FileLinkState = LINKSTATE.WAIT_START;

                                    int iSendStart = FileRequList[0].iFileLinkCount;
                                    SendPhoneStartToken(FileRequList[0].FileLinkList[iSendStart].sToken);

                                    return;
                                }
                            }
                            if (FileRequList.Count > 0)
                            {
                                int iStopCheck = FileRequList[0].iFileLinkCount;
                                if (FileRequList[0].FileLinkList[iStopCheck].FileLinkState == LINKSTATE.STOP)
                                {
                                    int iLinkStateStop = FileRequList[0].iFileLinkCount;
                                    FileRequList[0].FileLinkList[iLinkStateStop].FileLinkState = LINKSTATE.WAIT_STOP;
                                    int iStopIndex = FileRequList[0].iFileLinkCount;
                                    SendPhoneStopToken(FileRequList[0].FileLinkList[iStopIndex].sToken);

                                    return;
                                }
                            }
                            if (FileRequList.Count > 0)
                            {
                                int iRenameCheck = FileRequList[0].iFileLinkCount;
                                if (FileRequList[0].FileLinkList[iRenameCheck].FileLinkState == LINKSTATE.RENAME)
                                {
                                    int iWaitRenameIndex = FileRequList[0].iFileLinkCount;
                                    FileRequList[0].FileLinkList[iWaitRenameIndex].FileLinkState = LINKSTATE.WAIT_RENAME;

                                    int iLinkParaIndex = FileRequList[0].iFileLinkCount;
                                    AFileLink = FileRequList[0].FileLinkList[iLinkParaIndex];
                                    // Moves the uploaded file from the temporary directory, where
                                    // it carries its token as name, to its final phone path.
                                    // Example: token Token0, directory /data/ringtones and name
                                    // a.mp3 move /tmp/Token0 to /data/ringtones/a.mp3.
                                    SendRenameFile(sTmpPhonePath, AFileLink.sToken, AFileLink.sDirPhone, AFileLink.sFilePhone);

                                    return;
                                }
                            }
                            if (FileRequList.Count > 0)
                            {
                                int iValidCheck = FileRequList[0].iFileLinkCount;
                                if (FileRequList[0].FileLinkList[iValidCheck].FileLinkState == LINKSTATE.VALIDATE)
                                {
                                    int iLinkValidateIndex = FileRequList[0].iFileLinkCount;
                                    FileRequList[0].FileLinkList[iLinkValidateIndex].FileLinkState = LINKSTATE.WAIT_VALIDATE;

                                    int iValGetLink = FileRequList[0].iFileLinkCount;
                                    LinkDown = FileRequList[0].FileLinkList[iValGetLink];
                                    SendValidateFile(LinkDown.sDirPhone, LinkDown.sFilePhone);

                                    return;
                                }
                            }
                        }
                        else
                        {
                            //Check End of Requests
                            FileRequList[0].FileRequState = REQUSTATE.FINISH;
                        }
                    }
                }
            }

            //Check First File if Error
            if (FileRequList.Count > 0)
            {
                // Request-level errors, meaning a failed or timed-out token request, go to
                // CheckFileRequError, which sets the state back to TOKEN on the first failure.
                if (FileRequList[0].FileRequState >= REQUSTATE.ERROR)
                {
                    CheckFileRequError();
                }
            }

            //Send Finish/Error
            if (FileRequList.Count > 0)
            {
                // FINISH, or an error that CheckFileRequError left in place after the second
                // failure, ends the request: the application gets the completion reply and the
                // head is removed.
                if (FileRequList[0].FileRequState == REQUSTATE.FINISH || FileRequList[0].FileRequState >= REQUSTATE.ERROR_TOKEN)
                {
                    SendApplCompleteXml();
                    FileRequList.RemoveAt(0);
                }
            }

            //Load new Job
            if (FileRequList.Count > 0)
            {
                // A newly promoted request starts at NONE; it gets a fresh error count and moves
                // to TOKEN. A retried request is already at TOKEN and keeps its count.
                if (FileRequList[0].FileRequState == REQUSTATE.NONE)
                {
                    iErrorCount = 0;
                    FileRequList[0].FileRequState = REQUSTATE.TOKEN;
                }
            }

            //Send Messages
            if (FileRequList.Count > 0)
            {
                // TOKEN, whether new or set back for a retry, sends one token request sized to the
                // file count and waits in WAIT_TOKEN.
                if (FileRequList[0].FileRequState == REQUSTATE.TOKEN)
                {
                    FileRequList[0].FileRequState = REQUSTATE.WAIT_TOKEN;
                    SendPhoneGetToken(FileRequList[0].FileLinkList.Length);
                }
            }

        }
        //Mod 10.06.2010 Seg Fault: Input Exception Handling
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Decides between retry and giving up. For a file error it picks the step to resend; the
    /// second failure in a row skips the file and, for transfer and start errors, tells the
    /// application ERROR. For a request error the first failure goes back to TOKEN, and the second
    /// leaves the error in place so the request is completed. Example: ERROR_RENAME at count 0 sets
    /// the file back to RENAME, and a second ERROR_RENAME raises the count to 2 and skips the file.
    /// </summary>
    void CheckFileRequError()
    {
        const bool mCONSTANT = true;
        LINKSTATE RetryLinkState = default(LINKSTATE);
        bool bProgressError = default(bool);
        int j;
        int k;
        int m;
        if (FileRequList.Count > 0)
        {
            int iErrorPointIndex = FileRequList[0].iFileLinkCount;
            Logging.LoggingHandler.Log("FileHandler FileRequError (FileRequState:" + Convert.ToString(FileRequList[0].FileRequState) + ", FileLinkState:" + Convert.ToString(FileRequList[0].FileLinkList[iErrorPointIndex].FileLinkState) + ", ErrorCount:" + Convert.ToString(iErrorCount) + ")  /FileHandler::CheckFileRequError()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

            if (FileRequList[0].FileRequState == REQUSTATE.PROGRESS)
            {
                m = FileRequList[0].iFileLinkCount;
                switch (FileRequList[0].FileLinkList[m].FileLinkState)
                {
                    case LINKSTATE.ERROR_HTTP:
                    case LINKSTATE.ERROR_HTTP_TIMEOUT:
                        bProgressError = true;
                        RetryLinkState = LINKSTATE.SEND;
                        break;
                    // 507 and 404 preset the count to 2, so the increment below always reaches the
                    // limit and the file is skipped without a retry.
                    case LINKSTATE.ERROR_HTTP_507_INSUFFICIENT_STORAGE:
                    case LINKSTATE.ERROR_HTTP_404_NOT_FOUND:
                        bProgressError = true;
                        iErrorCount = 2;
                        break;
                    case LINKSTATE.ERROR_START_TOKEN:
                    case LINKSTATE.ERROR_START_TOKEN_TIMEOUT:
                        bProgressError = true;
                        RetryLinkState = LINKSTATE.START;
                        break;
                    case LINKSTATE.ERROR_STOP_TOKEN:
                    case LINKSTATE.ERROR_STOP_TOKEN_TIMEOUT:
                        // Failures after the transfer do not set bProgressError, so skipping such
                        // a file sends no ERROR state to the application.
                        RetryLinkState = LINKSTATE.STOP;
                        break;
                    case LINKSTATE.ERROR_RENAME:
                    case LINKSTATE.ERROR_RENAME_TIMEOUT:
                        RetryLinkState = LINKSTATE.RENAME;
                        break;
                    case LINKSTATE.ERROR_VALIDATE:
                    case LINKSTATE.ERROR_VALIDATE_TIMEOUT:
                        RetryLinkState = LINKSTATE.VALIDATE;
                        break;
                    case LINKSTATE.ERROR_FILE_LENGTH:
                        RetryLinkState = LINKSTATE.SEND;
                        break;
                    // Any other state, plain ERROR included, leaves everything unchanged.
                    default:
                        return;
                }

                k = iErrorCount + 1;
                iErrorCount = k;
                if (k >= 2)
                {
                    iErrorCount = 0;
                    // A skipped file keeps its error state, which later makes GetCompleteAckString
                    // report ERROR_FILE or ERROR_MEMORY_FULL and keeps the file out of the
                    // returned link list.
                    FileRequList[0].iFileLinkCount += 1;
                    if (bProgressError == mCONSTANT)
                    {
                        SendApplProgressStateXml("", "ERROR");
                    }
                }
                else
                {
                    // Every retry state is one that CheckFileRequBuffer acts on, so the caller
                    // resends right after this returns.
                    m = FileRequList[0].iFileLinkCount;
                    FileRequList[0].FileLinkList[m].FileLinkState = RetryLinkState;
                }
            }
            else if (FileRequList[0].FileRequState >= REQUSTATE.ERROR)
            {
                j = iErrorCount + 1;
                iErrorCount = j;
                if (j >= 2)
                {
                    iErrorCount = 0;
                    // Only token failures send an ERROR state here. The error state itself stays,
                    // so CheckFileRequBuffer completes and removes the request next.
                    if (FileRequList[0].FileRequState == REQUSTATE.ERROR_TOKEN || FileRequList[0].FileRequState == REQUSTATE.ERROR_TOKEN_TIMEOUT)
                    {
                        SendApplProgressStateXml("", "ERROR");
                    }
                }
                else
                {
                    // Going back to TOKEN makes CheckFileRequBuffer send the token request again,
                    // with a 60-second timeout because iErrorCount is now 1.
                    FileRequList[0].FileRequState = REQUSTATE.TOKEN;
                }
            }
        }
    }

    /// <summary>
    /// Reports progress of the current file as a share of the whole request, wraps it as a
    /// change-progress request and announces it for the head request.
    /// </summary>
    void SendApplProgressXml(int iBytesPercentage, string sFileInfo)
    {
        string sXml;
        string sXmlProgress;
        sXmlProgress = GetXmlProgress(GetProgressPercentage(iBytesPercentage), sFileInfo);
        sXml = GetOperaMethod(sXmlProgress, IfcCmdName.sChangeSLFileProgress, "request");

        Logging.LoggingHandler.Log("FileHandler Send Request Progress (" + sFileInfo + ": " + Convert.ToString(GetProgressPercentage(iBytesPercentage)) + "%)   /FileHandler::SendApplProgressXml()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        sXmlMsgOutAppl = sXml;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        // FH_APP_EVENT marks these intermediate updates, as opposed to the final FH_APP_RESP_EVENT
        // reply.
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_APP_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }

    /// <summary>
    /// Same report, computed from a byte count instead of a percentage.
    /// </summary>
    void SendApplProgressXml(int iBytesReceived, int iTotalBytes, string sFileInfo)
    {
        string sXml;
        string sXmlProgress;
        sXmlProgress = GetXmlProgress(GetProgressPercentage(iBytesReceived, iTotalBytes), sFileInfo);
        sXml = GetOperaMethod(sXmlProgress, IfcCmdName.sChangeSLFileProgress, "request");

        Logging.LoggingHandler.Log("FileHandler Send Request Progress (" + sFileInfo + ": " + Convert.ToString(GetProgressPercentage(iBytesReceived, iTotalBytes)) + "%)   /FileHandler::SendApplProgressXml()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        sXmlMsgOutAppl = sXml;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_APP_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }

    /// <summary>
    /// Sends a file state such as FINISH or ERROR; an empty file name is passed when an error is
    /// reported for the request rather than a named file.
    /// </summary>
    void SendApplProgressStateXml(string sFileInfo, string sProgressState)
    {
        string sXml;
        string sXmlProgressState;
        sXmlProgressState = GetXmlProgressState(sProgressState, sFileInfo);
        sXml = GetOperaMethod(sXmlProgressState, IfcCmdName.sChangeSLFileState, "request");

        Logging.LoggingHandler.Log("FileHandler Send Request Progress State (" + sFileInfo + ": " + sProgressState + ")   /FileHandler::SendApplProgressStateXml()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        sXmlMsgOutAppl = sXml;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_APP_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }

    /// <summary>
    /// Builds the final reply to the application's read or write request: an acknowledge from
    /// GetCompleteAckString followed by the list of finished files, under the method name the
    /// application used. It reads FileRequList[0], so callers send it before removing the head.
    /// </summary>
    void SendApplCompleteXml()
    {
        const bool mCONSTANT = true;
        string sXml;
        string sMethod;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        string sXmlAck;
        sXmlAck = GetCompleteAckString(FileRequList[0]);

        Logging.LoggingHandler.Log("FileHandler Send Request Complete (Ack:" + sXmlAck + ")   /FileHandler::SendApplCompleteXml()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        sXml = GetXmlAck(sXmlAck);
        sXml = sXml + GetXmlFileLinkList(FileRequList[0], "OUT");
        if (FileRequList[0].bDownload == mCONSTANT)
        {
            sMethod = IfcCmdName.sReadSLFile;
        }
        else
        {
            sMethod = IfcCmdName.sWriteSLFile;
        }
        sXml = GetOperaMethod(sXml, sMethod, "response");
        sXmlMsgOutAppl = sXml;
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_APP_RESP_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }
    #endregion

    #region "Sending Phone Messages"
    /// <summary>
    /// Asks the phone to open a transfer session for one token and arms the timeout. The wait grows
    /// with the retry count: iErrorCount 0 gives 20 seconds and 1 gives 60 seconds.
    /// </summary>
    void SendPhoneStartToken(string sTokenData)
    {
        Logging.LoggingHandler.Log("FileHandler Start File Transf Session (Token:" + sTokenData + ")   /FileHandler::SendPhoneStartToken()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        int i;
        int j;
        string sXml;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        sXml = GetXmlToken(sTokenData);
        sXml = GetOperaMethod(sXml, IfcCmdName.sStartHttpToken, "request");

        //Set TimeOut
        i = 0;
        j = 0;
        // The loop adds 1, 2, 3 and so on up to iErrorCount + 1, giving (n + 1)(n + 2) / 2: 1 for
        // 0, 3 for 1, 6 for 2. A negative count skips the loop, and the result is raised to 1.
        if (0 <= iErrorCount)
        {
            int iSelect = iErrorCount;
            do
            {
                i = j + i + 1;
                j = j + 1;
            }
            while (j <= iSelect);
        }
        if (i <= 0)
        {
            i = 1;
        }
        StartTimeOutTimer(i * 20);

        sXmlMsgOutPhone = sXml;
        // FH_PHONE_EVENT tells the listener to fetch the stored message with GetXmlPhone.
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_PHONE_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }

    /// <summary>
    /// Feeds a ready-made successful startFileTransferSession reply into ResponsePhone, which
    /// advances the file only if it is waiting in WAIT_START.
    /// </summary>
    void SendPhoneStartTokenResponseHack()
    {
        const string FILE_SENDING_PHONE_START_TOKEN_RESPONSE_HACK = "<opera_method method=\"startFileTransferSession\" type=\"response\">"
                                           + "<parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\">"
                                           + "<![CDATA[" + "SUCCESS" + "]]>"
                                           + "</parameter>"
                                           + "</opera_method>";

        ResponsePhone(FILE_SENDING_PHONE_START_TOKEN_RESPONSE_HACK);
    }

    /// <summary>
    /// Closes the transfer session of a token after a completed transfer, with the same growing
    /// timeout as the start token.
    /// </summary>
    void SendPhoneStopToken(string sTokenData)
    {
        Logging.LoggingHandler.Log("FileHandler Stop File Transf Session (Token:" + sTokenData + ")   /FileHandler::SendPhoneStopToken()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        int i;
        int j;
        string sXml;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        sXml = GetXmlToken(sTokenData);
        sXml = GetOperaMethod(sXml, IfcCmdName.sStopHttpToken, "request");

        //Set TimeOut
        i = 0;
        j = 0;
        if (0 <= iErrorCount)
        {
            int iSelect = iErrorCount;
            do
            {
                i = j + i + 1;
                j = j + 1;
            }
            while (j <= iSelect);
        }
        if (i <= 0)
        {
            i = 1;
        }
        StartTimeOutTimer(i * 20);

        sXmlMsgOutPhone = sXml;
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_PHONE_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }

    /// <summary>
    /// Feeds a ready-made successful stopFileTransferSession reply into ResponsePhone, which acts
    /// only in WAIT_STOP.
    /// </summary>
    void SendPhoneStopTokenResponseHack()
    {
        const string FILE_SENDING_PHONE_STOP_TOKEN_RESPONSE_HACK = "<opera_method method=\"stopFileTransferSession\" type=\"response\">"
                                          + "<parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\">"
                                          + "<![CDATA[" + "SUCCESS" + "]]>"
                                          + "</parameter>"
                                          + "</opera_method>";

        ResponsePhone(FILE_SENDING_PHONE_STOP_TOKEN_RESPONSE_HACK);
    }

    /// <summary>
    /// Requests one token per file of the head request; the reply is handled in the token branch of
    /// ResponsePhone.
    /// </summary>
    void SendPhoneGetToken(int iAmount)
    {
        Logging.LoggingHandler.Log("FileHandler Get Token (Amount:" + Convert.ToString(iAmount) + ")   /FileHandler::SendPhoneGetToken()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        int i;
        int j;
        string sXml;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        sXml = GetXmlAmount(iAmount);
        sXml = GetOperaMethod(sXml, IfcCmdName.sGetHttpToken, "request");

        //Set TimeOut
        i = 0;
        j = 0;
        if (0 <= iErrorCount)
        {
            int iSelect = iErrorCount;
            do
            {
                i = j + i + 1;
                j = j + 1;
            }
            while (j <= iSelect);
        }
        if (i <= 0)
        {
            i = 1;
        }
        StartTimeOutTimer(i * 20);

        sXmlMsgOutPhone = sXml;
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_PHONE_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }

    /// <summary>
    /// Builds a successful getHttpToken reply with iAmount tokens named Token0, Token1 and so on,
    /// and feeds it to ResponsePhone. Example: iAmount 2 yields Token0 and Token1, while 0 or less
    /// yields an empty list, which fails the count check there.
    /// </summary>
    void SendPhoneGetTokenResponseHack(int iAmount)
    {
        int i;
        string sXmlTokenNode;
        const string sXmlGetTokRespHackHead = "<opera_method method=\"getHttpToken\" type=\"response\">"
                                + "<parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\">"
                                + "<![CDATA[" + "SUCCESS" + "]]>"
                                + "</parameter>"
                                + "<parameter type=\"xml\" name=\"TokenList\" direction=\"OUT\">"
                                + "<![CDATA[" + "<httptokenlist>";
        const string sXmlGetTokRespHackTail = "</httptokenlist>" + "]]>" + "</parameter>" + "</opera_method>";
        sXmlTokenNode = "";
        i = 0;
        if (0 < iAmount)
        {
            do
            {
                sXmlTokenNode = sXmlTokenNode + "<httptoken>" + "Token" + string.Format("{0:D}", i) + "</httptoken>";
                i = i + 1;
            }
            while (i < iAmount);
        }

        string sXmlGetTokRespHack = sXmlGetTokRespHackHead + sXmlTokenNode + sXmlGetTokRespHackTail;
        ResponsePhone(sXmlGetTokRespHack);
    }

    /// <summary>
    /// Asks the phone to move a file, with backslashes in both directories turned into slashes.
    /// Phones with init done and mobility file handling get moveFile, the others renameFile, and
    /// both replies end in the same branch of ResponsePhone.
    /// </summary>
    void SendRenameFile(string sDirSrc, string sFileSrc, string sDirDest, string sFileDest)
    {
        const bool mCONSTANT = true;
        int i;
        string sXml;
        int j;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        string sSlash = "/";
        Logging.LoggingHandler.Log("FileHandler Move File (Source:" + sDirSrc + sSlash + sFileSrc + ", Destination: " + sDirDest + sSlash + sFileDest + ")   /FileHandler::SendRenameFile()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
        sXml = GetXmlRename(sDirSrc.Replace("\\", "/"), sFileSrc, sDirDest.Replace("\\", "/"), sFileDest);

        if (PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE._INIT_DONE) == mCONSTANT
            && PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.MOBILITY_FILE_HANDLING) == mCONSTANT)
        {
            sXml = GetOperaMethod(sXml, IfcCmdName.sMoveFile, "request");
        }
        else
        {
            sXml = GetOperaMethod(sXml, IfcCmdName.sRenameFile, "request");
        }

        //Set TimeOut
        i = 0;
        j = 0;
        if (0 <= iErrorCount)
        {
            int iSelect = iErrorCount;
            do
            {
                i = j + i + 1;
                j = j + 1;
            }
            while (j <= iSelect);
        }
        if (i <= 0)
        {
            i = 1;
        }
        StartTimeOutTimer(i * 20);

        sXmlMsgOutPhone = sXml;
        PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_PHONE_EVENT, Convert.ToString(FileRequList[0].iRequID));
        PhoneServiceEventLocal = PhoneServiceEvent;
        if (PhoneServiceEventLocal != null)
        {
            PhoneServiceEventLocal(this, EventArgument);
        }
    }

    /// <summary>
    /// Feeds a ready-made successful moveFile reply into ResponsePhone, which acts only in
    /// WAIT_RENAME.
    /// </summary>
    void SendMoveFileResponseHack()
    {
        const string FILE_SENDING_MOVE_RESPONSE_HACK = "<opera_method method=\"moveFile\" type=\"response\">"
                                                + "<parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\">"
                                                + "<![CDATA[" + "SUCCESS" + "]]>"
                                                + "</parameter>"
                                                + "</opera_method>";

        ResponsePhone(FILE_SENDING_MOVE_RESPONSE_HACK);
    }

    /// <summary>
    /// Same as SendMoveFileResponseHack with the renameFile method name.
    /// </summary>
    void SendRenameFileResponseHack()
    {
        const string FILE_SENDING_RENAME_RESPONSE_HACK = "<opera_method method=\"renameFile\" type=\"response\">"
                                                + "<parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\">"
                                                + "<![CDATA[" + "SUCCESS" + "]]>"
                                                + "</parameter>"
                                                + "</opera_method>";

        ResponsePhone(FILE_SENDING_RENAME_RESPONSE_HACK);
    }

    /// <summary>
    /// Asks the phone to validate the final file, whose type is derived from its directory by
    /// GetPhoneFileType.
    /// </summary>
    void SendValidateFile(string sDir, string sFile)
    {
        const bool mCONSTANT = true;
        Logging.LoggingHandler.Log("FileHandler Validate File (Source:" + sDir + "/" + sFile + ")   /FileHandler::SendValidateFile()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        string sXml;
        PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventLocal;
        string sValidDir;
        sValidDir = sDir.Replace("\\", "/");
        sXml = GetXmlValidate(GetPhoneFileType(sValidDir), sFile);
        sXml = GetOperaMethod(sXml, IfcCmdName.sValidateFile, "request");

        // Only phones with init done and user data management get the request. For the others, a
        // SUCCESS reply is fed straight into ResponsePhone, which moves the file from
        // WAIT_VALIDATE to FINISH and runs CheckFileRequBuffer again before this call returns.
        if (PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE._INIT_DONE) == mCONSTANT
            && PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.USER_DATA_MANAGEMENT_S1) == mCONSTANT)
        {
            StartTimeOutTimer(CalculateTimeOutTimer(20));

            //Send message
            sXmlMsgOutPhone = sXml;
            PhoneServiceEventArg EventArgument = new PhoneServiceEventArg(EVENTSOURCE.FILEHANDLER, EVENTREASON.FH_PHONE_EVENT, Convert.ToString(FileRequList[0].iRequID));
            PhoneServiceEventLocal = PhoneServiceEvent;
            if (PhoneServiceEventLocal != null)
            {
                PhoneServiceEventLocal(this, EventArgument);
            }
        }
        else
        {
            // Older phones support no validation response
            ResponsePhone("<opera_method method=\"validateFile\" type=\"response\"><parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\"><![CDATA[SUCCESS]]></parameter></opera_method>");
        }
    }

    /// <summary>
    /// Feeds the same ready-made validate reply that SendValidateFile uses for older phones.
    /// </summary>
    void SendValidateFileResponseHack()
    {
        ResponsePhone("<opera_method method=\"validateFile\" type=\"response\"><parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\"><![CDATA[SUCCESS]]></parameter></opera_method>");
    }
    #endregion

    #region "Request Attributes"
    /// <summary>
    /// Overall progress in percent for the head request. Each file gets an equal share of 1 / file
    /// count; finished files count fully, and the current file adds its own fraction, capped at 100
    /// %. Example: four files, index 1, 50 % gives a share of 0.25, a base of 0.25 and 0.125 on
    /// top, so 37.5. Outside PROGRESS the result is 0.
    /// </summary>
    float GetProgressPercentage(int iBytesPercentage)
    {
        float fProgressPercentage;
        if (FileRequList[0].FileRequState == REQUSTATE.PROGRESS)
        {
            float fStepState;
            float fFileProgress;
            fStepState = (float)(1d / FileRequList[0].FileLinkList.Length);
            fProgressPercentage = (float)(FileRequList[0].iFileLinkCount * (double)fStepState);
            if (iBytesPercentage <= 100)
            {
                fFileProgress = (float)(iBytesPercentage / 100d);
            }
            else
            {
                fFileProgress = 1f;
            }
            fProgressPercentage = (float)((float)((float)((double)fFileProgress * fStepState) + (double)fProgressPercentage) * 100d);
        }
        else
        {
            fProgressPercentage = 0;
        }

        return fProgressPercentage;
    }

    /// <summary>
    /// Same calculation from bytes. A received count at or above the total counts as a complete
    /// file, which also keeps a total of 0 out of the division. Example: three files, index 2, 250
    /// of 1000 bytes gives 0.667 + 0.083, so 75 %.
    /// </summary>
    float GetProgressPercentage(int iBytesReceived, int iTotalBytes)
    {
        float fProgressPercentage;
        if (FileRequList[0].FileRequState == REQUSTATE.PROGRESS)
        {
            float fStepState;
            float fFileProgress;
            fStepState = (float)(1d / FileRequList[0].FileLinkList.Length);
            fProgressPercentage = (float)(FileRequList[0].iFileLinkCount * (double)fStepState);
            if (iBytesReceived < iTotalBytes)
            {
                fFileProgress = (float)((double)iBytesReceived / (double)iTotalBytes);
            }
            else
            {
                fFileProgress = 1f;
            }
            fProgressPercentage = (float)((float)((float)((double)fFileProgress * fStepState) + (double)fProgressPercentage) * 100d);
        }
        else
        {
            fProgressPercentage = 0;
        }

        return fProgressPercentage;
    }
    #endregion

    #region "Request Attributes"

    bool IsByteSizeOk(string sFile, int iFileBytes)
    {
        return true;
    }

    /// <summary>
    /// Maps the final request state to the acknowledge text. Token failures give ERROR_TOKENLIST
    /// and a reset gives ERROR_RESET. Otherwise the result is SUCCESS unless some file is not
    /// FINISH (ERROR_FILE), and any file in the 507 state overrides that with ERROR_MEMORY_FULL,
    /// because that loop runs second. Example: FINISH, ERROR_HTTP_507_INSUFFICIENT_STORAGE, FINISH
    /// gives ERROR_MEMORY_FULL.
    /// </summary>
    string GetCompleteAckString(FileRequest FileRequData)
    {
        string sAck = "SUCCESS";
        int b;
        int i;
        int iSearchFile;
        int iSearchHttp;
        int iErrorLength;
        switch (FileRequData.FileRequState)
        {
            // Handles both timeout and basic error
            case REQUSTATE.ERROR_TOKEN:
            case REQUSTATE.ERROR_TOKEN_TIMEOUT:
                sAck = "ERROR_TOKENLIST";
                break;
            case REQUSTATE.ERROR_RESET:
                sAck = "ERROR_RESET";
                break;
            default:
                iSearchFile = 0;
                b = FileRequData.FileLinkList.Length;
                i = b;
                if (0 < i)
                {
                    do
                    {
                        if (FileRequData.FileLinkList[iSearchFile].FileLinkState != LINKSTATE.FINISH)
                        {
                            sAck = "ERROR_FILE";
                        }
                        iSearchFile = iSearchFile + 1;
                    }
                    while (iSearchFile < i);
                }
                iSearchHttp = 0;
                iErrorLength = b;
                if (0 < iErrorLength)
                {
                    do
                    {
                        if (FileRequData.FileLinkList[iSearchHttp].FileLinkState == LINKSTATE.ERROR_HTTP_507_INSUFFICIENT_STORAGE)
                        {
                            sAck = "ERROR_MEMORY_FULL";
                        }
                        iSearchHttp = iSearchHttp + 1;
                    }
                    while (iSearchHttp < iErrorLength);
                }
                break;
        }
        return sAck;
    }
    #endregion

    #region "HTTP Transfer"
    /// <summary>
    /// Starts the HTTP download of one file into its PC temporary path. The phone path is
    /// directory/name with slashes, and the PC path is directory\name with backslashes. Failures
    /// are reported through EventDownloadError, which runs CheckFileRequBuffer again before this
    /// call returns.
    /// </summary>
    void StartDownload(FileLink LinkDown)
    {
        const bool mCONSTANT = true;
        string sDownHttp;
        string sDownPC;
        sDownHttp = LinkDown.sDirPhone + "/" + LinkDown.sFilePhone;
        sDownHttp = sDownHttp.Replace("\\", "/");
        // The data prefix is stripped when init done or mobility file handling is missing, or when
        // the security enhancements feature is present. Both replacements remove every occurrence;
        // for example, /data/ringtones/a.mp3 becomes /ringtones/a.mp3.
        if (PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE._INIT_DONE) != mCONSTANT
            || PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.MOBILITY_FILE_HANDLING) != mCONSTANT
            || PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.HFA_SECURITY_ENHANCEMENTS))
        {
            sDownHttp = sDownHttp.Replace("/data", ""); // Restore OSSO Namespace
            sDownHttp = sDownHttp.Replace("data", "");  // Catch unix start direction
        }
        sDownPC = LinkDown.sDirPC + "\\" + LinkDown.sFilePC;
        sDownPC = sDownPC.Replace("/", "\\");

        string sToken = LinkDown.sToken;
        Logging.LoggingHandler.Log("FileHandler Start Http Download (Phone:" + sDownHttp + ", PC:" + sDownPC + ")   /FileHandler::StartDownload()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        // The PC directory is created if needed; if that fails, the download is not attempted and
        // ERROR_PathNotExist is reported.
        if (CheckCreateDirectory(LinkDown.sDirPC) == mCONSTANT)
        {
            // A transfer still running on the shared channel is cancelled first. bCancelBeforeSend
            // is set beforehand so that the resulting cancellation error is ignored. The method
            // then polls in 100 ms steps until the transfer stops or i passes 10, and in the
            // second case reports ERROR_NotCanceled and does not start.
            if (RefCommsChHandler.FileTransferIsInProgress == mCONSTANT)
            {
                int i;

                i = 0;
                bCancelBeforeSend = true;
                RefCommsChHandler.CancelFileTransfer();

                // Begin: Mod 22.03.2011 PMP Deadlock Mod
                if (RefCommsChHandler.FileTransferIsInProgress == mCONSTANT)
                {
                    do
                    {
                        Thread.Sleep(100);

                        i = i + 1;
                    }
                    while (i <= 10 && RefCommsChHandler.FileTransferIsInProgress == mCONSTANT);

                    if (i > 10)
                    {
                        EventDownloadError(sDownHttp, "ERROR_NotCanceled", HttpStatus.UnknownError);
                        return; // Waits 1 sec at max, then aborts
                    }
                }
            }

            string sProxyEmptyString = "";
            // The proxy is switched off with empty settings before every transfer.
            RefCommsChHandler.ProxySetting(ProxyState.Off, sProxyEmptyString, sProxyEmptyString, sProxyEmptyString, sProxyEmptyString, null);

            // A false return means the channel did not start the download. It is reported as
            // ERROR_NotStarted with UnknownError, which leads to one retry.
            if (RefCommsChHandler.FileDownload(sTransfPageDown, sDownHttp, sDownPC, sToken, false) == false)
            {
                EventDownloadError(sDownHttp, "ERROR_NotStarted");
            }
        }
        else
        {
            EventDownloadError(sDownHttp, "ERROR_PathNotExist");
        }
    }

    /// <summary>
    /// Starts the HTTP upload of one PC file. The phone-side target is the token itself, so token
    /// Token0 gives /Token0, and SendRenameFile later moves the file out of the temporary
    /// directory. An older transfer is cancelled the same way as in StartDownload.
    /// </summary>
    void StartUpload(FileLink LinkUp)
    {
        const bool mCONSTANT = true;
        string sUpHttp;
        string sUpPC;
        string sDataType;
        sUpHttp = "\\" + LinkUp.sToken;
        sUpHttp = sUpHttp.Replace("\\", "/");
        sUpPC = LinkUp.sDirPC + "\\" + LinkUp.sFilePC;
        sUpPC = sUpPC.Replace("/", "\\");
        string sToken = LinkUp.sToken;
        sDataType = LinkUp.sDataType;

        Logging.LoggingHandler.Log("FileHandler Start Http Upload (Phone:" + sUpHttp + ", PC:" + sUpPC + ")   /FileHandler::StartUpload()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (RefCommsChHandler.FileTransferIsInProgress == mCONSTANT)
        {
            int i;

            i = 0;
            bCancelBeforeSend = true;
            RefCommsChHandler.CancelFileTransfer();

            // Begin: Mod 22.03.2011 PMP Deadlock Mod
            if (RefCommsChHandler.FileTransferIsInProgress == mCONSTANT)
            {
                do
                {
                    Thread.Sleep(100);

                    i = i + 1;
                }
                while (i <= 10 && RefCommsChHandler.FileTransferIsInProgress == mCONSTANT);

                if (i > 10)
                {
                    EventUploadError(sUpHttp, "ERROR_NotCanceled", HttpStatus.UnknownError);
                    return; // Waits 1 sec at max, then aborts
                }
            }
        }

        string sProxyEmptyString = "";
        RefCommsChHandler.ProxySetting(ProxyState.Off, sProxyEmptyString, sProxyEmptyString, sProxyEmptyString, sProxyEmptyString, null);

        // Only sets new datatype in case the client is from a newer generation and calls a newer function
        // Fallback for older HTTP protocols to old (without DataType) upload function

        // Begin Mod 09.03.2011
        // Force default user data type for unknown data types
        if (sDataType.Equals("Unknown") == false && sDataType.Equals("User") == false && sDataType.Equals("Admin") == false)
        {
            sDataType = "User";
        }

        bool bUploadSuccess;
        if (PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE._INIT_DONE) == mCONSTANT
            && PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.USER_DATA_MANAGEMENT_S1) == mCONSTANT)
        {
            bUploadSuccess = RefCommsChHandler.FileUpload(sTransfPageUp, sUpHttp, sUpPC, sToken, sDataType, false);
        }
        else
        {
            string sTransfPageUpLocalTemp = sTransfPageUp;
            bUploadSuccess = RefCommsChHandler.FileUpload(sTransfPageUpLocalTemp, sUpHttp, sUpPC, sToken, null, false);
        }

        //End Mod 09.03.2011

        if (bUploadSuccess == false)
        {
            EventUploadError(sUpHttp, "ERROR_NotStarted");
        }
    }
    #endregion

    #region "File Handling"
    /// <summary>
    /// Returns true when the directory exists or was created; any exception from the check or the
    /// creation gives false.
    /// </summary>
    bool CheckCreateDirectory(string sCheckDir)
    {
        try
        {
            if (Directory.Exists(sCheckDir) == false)
            {
                Directory.CreateDirectory(sCheckDir);
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
    #endregion

    #region "Handling Timeout"
    /// <summary>
    /// Re-arms the one-shot timer; stopping it first restarts the countdown even if an earlier wait
    /// was still running. The interval is in milliseconds, so 20 seconds become 20000.
    /// </summary>
    void StartTimeOutTimer(int iSec)
    {
        //On Timeout call kind of main error handling.
        //In Case of response timeout retry.
        Logging.LoggingHandler.Log("FileHandler Start TimeOut (Sec:" + Convert.ToString(iSec) + ")   /FileHandler::StartTimeOutTimer()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        TimeOutTimer.Stop();
        TimeOutTimer.Interval = iSec * 1000;
        TimeOutTimer.Start();
    }

    void StopTimeOutTimer()
    {
        Logging.LoggingHandler.Log("FileHandler Stop TimeOut   /FileHandler::StopTimeOutTimer()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        TimeOutTimer.Stop();
    }

    /// <summary>
    /// Same growing timeout as in the Send methods, returned instead of applied: iSec times the
    /// factor for iErrorCount, so 20 gives 20 for a count of 0 and 60 for a count of 1.
    /// </summary>
    int CalculateTimeOutTimer(int iSec)
    {
        int i;
        int j;
        i = 0;
        j = 0;
        if (0 <= iErrorCount)
        {
            int iSelect = iErrorCount;
            do
            {
                i = j + i + 1;
                j = j + 1;
            }
            while (j <= iSelect);
        }
        if (i <= 0)
        {
            i = 1;
        }
        return i * iSec;
    }

    /// <summary>
    /// Runs when the phone did not answer in time. A request still waiting for tokens becomes
    /// ERROR_TOKEN_TIMEOUT, and in PROGRESS the current file's step becomes the matching timeout
    /// error. Other request states and unlisted file states are left alone and nothing is
    /// rechecked; otherwise CheckFileRequBuffer then retries or gives up as for any other error.
    /// </summary>
    void TimeOutEvent(object source, ElapsedEventArgs e)
    {
        Logging.LoggingHandler.Log("FileHandler TimeOut Event   /FileHandler::TimeOutEvent()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);

        if (FileRequList.Count > 0)
        {
            if (FileRequList[0].FileRequState == REQUSTATE.TOKEN || FileRequList[0].FileRequState == REQUSTATE.WAIT_TOKEN)
            {
                FileRequList[0].FileRequState = REQUSTATE.ERROR_TOKEN_TIMEOUT;
            }
            else if (FileRequList[0].FileRequState == REQUSTATE.PROGRESS)
            {
                LINKSTATE ErrorLinkState;
                int iErrorIndex;
                int iLinkErrorIndex = FileRequList[0].iFileLinkCount;
                switch (FileRequList[0].FileLinkList[iLinkErrorIndex].FileLinkState)
                {
                    case LINKSTATE.WAIT_START:
                    case LINKSTATE.START:
                        ErrorLinkState = LINKSTATE.ERROR_START_TOKEN_TIMEOUT;
                        break;
                    // SEND and PROGRESS map to an HTTP timeout, which CheckFileRequError retries
                    // like ERROR_HTTP.
                    case LINKSTATE.SEND:
                    case LINKSTATE.PROGRESS:
                        ErrorLinkState = LINKSTATE.ERROR_HTTP_TIMEOUT;
                        break;
                    case LINKSTATE.STOP:
                    case LINKSTATE.WAIT_STOP:
                        ErrorLinkState = LINKSTATE.ERROR_STOP_TOKEN_TIMEOUT;
                        break;
                    case LINKSTATE.RENAME:
                    case LINKSTATE.WAIT_RENAME:
                        ErrorLinkState = LINKSTATE.ERROR_RENAME_TIMEOUT;
                        break;
                    case LINKSTATE.VALIDATE:
                    case LINKSTATE.WAIT_VALIDATE:
                        ErrorLinkState = LINKSTATE.ERROR_VALIDATE_TIMEOUT;
                        break;
                    default:
                        return;
                }

                iErrorIndex = FileRequList[0].iFileLinkCount;
                FileRequList[0].FileLinkList[iErrorIndex].FileLinkState = ErrorLinkState;
            }
            else
            {
                return;
            }
            CheckFileRequBuffer();
        }
    }
    #endregion

    #region "Get static XML-Parameter Data"
    /// <summary>
    /// Wraps a message body in an opera_method element carrying the method and type attributes. The
    /// body is read as a fragment, so several sibling parameters are copied as they are, and an
    /// empty body gives an element without children. The output has no declaration and no line
    /// breaks.
    /// </summary>
    public string GetOperaMethod(string sXmlData, string sMethod, string sMethodType)
    {
        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        XmlReaderSettings XReaderSet;
        System.IO.StringWriter sResult = new System.IO.StringWriter();
        XReaderSet = new XmlReaderSettings();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        XReaderSet.CheckCharacters = false;
        XReaderSet.ConformanceLevel = ConformanceLevel.Fragment;
        XmlReader XNodeReader = XmlReader.Create(new StringReader(sXmlData), XReaderSet);

        XWriter.WriteStartElement("opera_method");
        XWriter.WriteAttributeString("method", sMethod);
        XWriter.WriteAttributeString("type", sMethodType);
        if (sXmlData.Length > 0)
        {
            XWriter.WriteNode(XNodeReader, false);
        }
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Writes the Acknowledge parameter, an OUT string whose text is stored as CDATA; this is the
    /// parameter ResponsePhone looks for in phone replies.
    /// </summary>
    public string GetXmlAck(string sAckData)
    {
        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "string");
        XWriter.WriteAttributeString("name", "Acknowledge");
        XWriter.WriteAttributeString("direction", "OUT");
        XWriter.WriteCData(sAckData);
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Lists only the files that reached FINISH, each as a filelinkinfo element, and stores that
    /// list as CDATA in a FileSLLink parameter, the same structure RequestAppl parses. A reply
    /// without any finished file carries an empty list.
    /// </summary>
    public string GetXmlFileLinkList(FileRequest FileRequData, string sDirecetion)
    {
        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        FileLink FileDataLink;
        FileLink[] FileLinkBuffer;
        int i;
        string sXmlFileInfo;
        string sPhonePath;
        string sPhoneFile;
        string sPath;
        string sFile;
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        sXmlFileInfo = "";
        i = 0;
        FileLinkBuffer = FileRequData.FileLinkList;
        if (0 < FileLinkBuffer.Length)
        {
            do
            {
                FileDataLink = FileLinkBuffer[i];
                if (FileDataLink.FileLinkState == LINKSTATE.FINISH)
                {
                    sPhonePath = FileDataLink.sDirPhone;
                    sPhoneFile = FileDataLink.sFilePhone;
                    sPath = FileDataLink.sDirPC;
                    sFile = FileDataLink.sFilePC;
                    sXmlFileInfo = sXmlFileInfo + GetPhoneFileXmlLinkInfo(sPhonePath, sPhoneFile, sPath, sFile);
                }
                i = i + 1;
                FileLinkBuffer = FileRequData.FileLinkList;
            }
            while (i < FileLinkBuffer.Length);
        }

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "xml");
        XWriter.WriteAttributeString("name", "FileSLLink");
        XWriter.WriteAttributeString("direction", sDirecetion);
        XWriter.WriteCData(sXmlFileInfo);
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// One filelinkinfo element with the four path attributes that RequestAppl reads; the data type
    /// is not written back.
    /// </summary>
    public string GetPhoneFileXmlLinkInfo(string sPhonePath, string sPhoneFile, string sPath, string sFile)
    {
        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        XWriter.WriteStartElement("filelinkinfo");
        XWriter.WriteAttributeString("directory", sPhonePath);
        XWriter.WriteAttributeString("name", sPhoneFile);
        XWriter.WriteAttributeString("tempdirectory", sPath);
        XWriter.WriteAttributeString("tempname", sFile);
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Two IN parameters, file name and percent. The percent is rounded to a whole number and
    /// zero-padded to three digits with a % sign: 37.5 gives 038%, 5 gives 005% and 100 gives 100%.
    /// </summary>
    public string GetXmlProgress(float fProgPer, string sFileInfo)
    {
        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        string sProgPer;
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        sProgPer = string.Format("{0:D3}", Convert.ToInt32(fProgPer));
        sProgPer = sProgPer + "%";

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "string");
        XWriter.WriteAttributeString("name", "ProgressFileName");
        XWriter.WriteAttributeString("direction", "IN");
        XWriter.WriteCData(sFileInfo);
        XWriter.WriteEndElement();

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "string");
        XWriter.WriteAttributeString("name", "ProgressPercent");
        XWriter.WriteAttributeString("direction", "IN");
        XWriter.WriteCData(sProgPer);
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Same layout as GetXmlProgress, with a ProgressState value such as FINISH or ERROR in place
    /// of the percent.
    /// </summary>
    public string GetXmlProgressState(string sFileState, string sFileInfo)
    {
        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "string");
        XWriter.WriteAttributeString("name", "ProgressFileName");
        XWriter.WriteAttributeString("direction", "IN");
        XWriter.WriteCData(sFileInfo);
        XWriter.WriteEndElement();

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "string");
        XWriter.WriteAttributeString("name", "ProgressState");
        XWriter.WriteAttributeString("direction", "IN");
        XWriter.WriteCData(sFileState);
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Single Token parameter used by the start and stop session requests.
    /// </summary>
    public string GetXmlToken(string sTokenData)
    {
        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "string");
        XWriter.WriteAttributeString("name", "Token");
        XWriter.WriteAttributeString("direction", "IN");
        XWriter.WriteCData(sTokenData);
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Unlike the other parameters, the number is carried in a value attribute and the element has
    /// no content.
    /// </summary>
    public string GetXmlAmount(int iAmount)
    {
        //<parameter type="int" value="<<NUMBER>>" name="Amount" direction="IN"/>

        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

        XWriter.WriteStartElement("parameter");
        XWriter.WriteAttributeString("type", "int");
        XWriter.WriteAttributeString("value", string.Format("{0:D}", iAmount));
        XWriter.WriteAttributeString("name", "Amount");
        XWriter.WriteAttributeString("direction", "IN");
        XWriter.WriteEndElement();
        XWriter.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Builds the two fileinfo elements, source first and destination second, in a separate writer
    /// and embeds their text as CDATA in a FileRename parameter; their order is the only thing that
    /// tells source from destination.
    /// </summary>
    public string GetXmlRename(string sDirSrc, string sFileSrc, string sDirDest, string sFileDest)
    {
        XmlWriter XWriterOut;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        XmlWriter XWriterInfo;
        System.IO.StringWriter sResult = new System.IO.StringWriter();
        System.IO.StringWriter sOpt = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriterOut = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);
        XWriterInfo = XmlWriter.Create(sOpt.GetStringBuilder(), XWriterSet);

        XWriterInfo.WriteStartElement("fileinfo");
        XWriterInfo.WriteAttributeString("directory", sDirSrc);
        XWriterInfo.WriteAttributeString("name", sFileSrc);
        XWriterInfo.WriteEndElement();

        XWriterInfo.WriteStartElement("fileinfo");
        XWriterInfo.WriteAttributeString("directory", sDirDest);
        XWriterInfo.WriteAttributeString("name", sFileDest);
        XWriterInfo.WriteEndElement();
        XWriterInfo.Flush();

        XWriterOut.WriteStartElement("parameter");
        XWriterOut.WriteAttributeString("type", "xml");
        XWriterOut.WriteAttributeString("name", "FileRename");
        XWriterOut.WriteAttributeString("direction", "IN");
        XWriterOut.WriteCData(sOpt.ToString());
        XWriterOut.WriteEndElement();
        XWriterOut.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Writes the file type as its numeric enum value and the bare file name in a fileinfo element,
    /// embedded as CDATA in a FileSelection parameter.
    /// </summary>
    public string GetXmlValidate(TYPE_INFO.PHONE_FILE_TYPE PhoneFileType, string sFile)
    {
        XmlWriter XWriterOut;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        XmlWriter XWriterInfo;
        System.IO.StringWriter sResult = new System.IO.StringWriter();
        System.IO.StringWriter sOpt = new System.IO.StringWriter();

        XWriterSet.Indent = false;
        XWriterSet.NewLineChars = "";
        XWriterSet.NewLineOnAttributes = false;
        XWriterSet.OmitXmlDeclaration = true;
        XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
        XWriterOut = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);
        XWriterInfo = XmlWriter.Create(sOpt.GetStringBuilder(), XWriterSet);

        XWriterInfo.WriteStartElement("fileinfo");
        XWriterInfo.WriteAttributeString("type", Convert.ToString((int)PhoneFileType));
        XWriterInfo.WriteAttributeString("name", sFile);
        XWriterInfo.WriteEndElement();
        XWriterInfo.Flush();

        XWriterOut.WriteStartElement("parameter");
        XWriterOut.WriteAttributeString("type", "xml");
        XWriterOut.WriteAttributeString("name", "FileSelection");
        XWriterOut.WriteAttributeString("direction", "IN");
        XWriterOut.WriteCData(sOpt.ToString());
        XWriterOut.WriteEndElement();
        XWriterOut.Flush();

        return sResult.ToString();
    }

    /// <summary>
    /// Overload that derives the file type from the directory.
    /// </summary>
    public string GetXmlValidate(string sDir, string sFile)
    {
        return GetXmlValidate(GetPhoneFileType(sDir), sFile);
    }

    /// <summary>
    /// Maps a phone directory to a file type by substring, tested in the order ringtones,
    /// screensavers, music, images; the first hit wins and anything else is UNKNOWN. Example:
    /// /data/images/ringtones gives RINGER.
    /// </summary>
    TYPE_INFO.PHONE_FILE_TYPE GetPhoneFileType(string sDirectory)
    {
        const bool mCONSTANT = true;
        TYPE_INFO.PHONE_FILE_TYPE PhoneFileType = TYPE_INFO.PHONE_FILE_TYPE.UNKNOWN;
        if (sDirectory.Contains("ringtones") == mCONSTANT)
        {
            PhoneFileType = TYPE_INFO.PHONE_FILE_TYPE.RINGER;
        }
        else if (sDirectory.Contains("screensavers") == mCONSTANT)
        {
            PhoneFileType = TYPE_INFO.PHONE_FILE_TYPE.SCREENSAVER;
        }
        else if (sDirectory.Contains("music") == mCONSTANT)
        {
            PhoneFileType = TYPE_INFO.PHONE_FILE_TYPE.HOLD_MUSIC;
        }
        else if (sDirectory.Contains("images") == mCONSTANT)
        {
            PhoneFileType = TYPE_INFO.PHONE_FILE_TYPE.PICTURE_CLIP;
        }
        return PhoneFileType;
    }

    /// <summary>
    /// Reads attributes and a timestamp from a small XML fragment: the text of the attributes
    /// element, then the text of the element after it as a date. The letters a, r and h add Archive
    /// (together with Normal), ReadOnly and Hidden, so rh gives Normal, ReadOnly and Hidden. If
    /// reading or parsing fails, the attributes gathered so far are kept and the time stays at its
    /// default. AccessTime is not set.
    /// </summary>
    public FileInfoData GetFileInfoOfXml(string sXmlFileInfo)
    {
        System.IO.FileAttributes fattrInfo;
        string sInfo;
        XmlReader XReader;
        FileInfoData FileInfoDataOwn;
        XmlReaderSettings XReaderSet = new XmlReaderSettings();
        FileInfoDataOwn = new FileInfoData();
        fattrInfo = System.IO.FileAttributes.Normal;
        DateTime dtInfo = default(DateTime);

        XReaderSet.CheckCharacters = false;
        XReaderSet.ConformanceLevel = ConformanceLevel.Fragment;
        XReader = XmlReader.Create(new StringReader(sXmlFileInfo), XReaderSet);
        try
        {
            XReader.ReadToFollowing("attributes");
            sInfo = XReader.ReadElementContentAsString();
            if (sInfo.Contains("a"))
            {
                fattrInfo = System.IO.FileAttributes.Archive | System.IO.FileAttributes.Normal;
            }
            if (sInfo.Contains("r"))
            {
                fattrInfo = fattrInfo | System.IO.FileAttributes.ReadOnly;
            }
            if (sInfo.Contains("h"))
            {
                fattrInfo = fattrInfo | System.IO.FileAttributes.Hidden;
            }
            sInfo = XReader.ReadElementContentAsString();
            dtInfo = DateTime.Parse(sInfo);
        }
        catch (Exception)
        {
        }
        FileInfoDataOwn.LastWriteTime = dtInfo;
        FileInfoDataOwn.Attribute = fattrInfo;
        return FileInfoDataOwn;
    }

    /// <summary>
    /// Snapshot of a PC file's last write time, last access time and attributes; for a missing file
    /// every field keeps its default.
    /// </summary>
    public FileInfoData ReadFileInfo(string sFile)
    {
        const bool mCONSTANT = true;
        FileInfoData FileInfoDataOwn = new FileInfoData();
        if (System.IO.File.Exists(sFile) == mCONSTANT)
        {
            System.IO.FileInfo fiFile;
            DateTime dtLastAccess;
            fiFile = new System.IO.FileInfo(sFile);
            DateTime dtLastWrite = fiFile.LastWriteTime;
            FileInfoDataOwn.LastWriteTime = dtLastWrite;
            dtLastAccess = fiFile.LastAccessTime;
            FileInfoDataOwn.AccessTime = dtLastAccess;
            FileInfoDataOwn.Attribute = fiFile.Attributes;
        }
        return FileInfoDataOwn;
    }

    /// <summary>
    /// Applies a snapshot to an existing file and does nothing if the file is missing. The
    /// attributes are reset to Normal first, and the stored ones are applied only after the times.
    /// The creation time is set to the stored last write time.
    /// </summary>
    public void WriteFileInfo(FileInfoData FileInfoDataOut, string sFile)
    {
        const bool mCONSTANT = true;
        if (System.IO.File.Exists(sFile) == mCONSTANT)
        {
            System.IO.FileInfo fiFile;
            fiFile = new System.IO.FileInfo(sFile);
            fiFile.Attributes = System.IO.FileAttributes.Normal;
            fiFile.LastWriteTime = FileInfoDataOut.LastWriteTime;
            fiFile.CreationTime = FileInfoDataOut.LastWriteTime;
            fiFile.LastAccessTime = FileInfoDataOut.AccessTime;
            fiFile.Attributes = FileInfoDataOut.Attribute;
        }
    }

    /// <summary>
    /// Returns the whole file as Base64 inside a filedata element, or an empty string when the file
    /// does not exist; WriteFileXmlData reverses this.
    /// </summary>
    public string ReadFileXmlData(string sFile)
    {
        const bool mCONSTANT = true;

        XmlWriter XWriter;
        XmlWriterSettings XWriterSet = new XmlWriterSettings();
        byte[] bBuffer;
        System.IO.FileStream FileIn;
        System.IO.BinaryReader bIn;
        System.IO.StringWriter sResult = new System.IO.StringWriter();

        if (System.IO.File.Exists(sFile) == mCONSTANT)
        {
            FileIn = new System.IO.FileStream(sFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            bIn = new System.IO.BinaryReader(FileIn);
            bBuffer = new byte[(int)FileIn.Length];
            bIn.Read(bBuffer, 0, (int)FileIn.Length);
            bIn.Close();

            XWriterSet.Indent = false;
            XWriterSet.NewLineChars = "";
            XWriterSet.NewLineOnAttributes = false;
            XWriterSet.OmitXmlDeclaration = true;
            XWriterSet.ConformanceLevel = ConformanceLevel.Fragment;
            XWriter = XmlWriter.Create(sResult.GetStringBuilder(), XWriterSet);

            XWriter.WriteStartElement("filedata");
            XWriter.WriteBase64(bBuffer, 0, bBuffer.Length);
            XWriter.WriteEndElement();
            XWriter.Flush();
        }
        return sResult.ToString();
    }

    /// <summary>
    /// Recreates a file from the Base64 content of the first filedata element. An existing file is
    /// deleted first, and the data is decoded in 1024-byte chunks until the reader returns 0.
    /// Errors are caught and not reported; if decoding stops part way, the bytes written so far
    /// stay in the file.
    /// </summary>
    public void WriteFileXmlData(string sData, string sFile)
    {
        const bool mCONSTANT = true;
        XmlReaderSettings XReaderSet = new XmlReaderSettings();
        try
        {
            if (System.IO.File.Exists(sFile) == mCONSTANT)
            {
                System.IO.File.Delete(sFile);
            }

            int iReadNumber;
            XmlReader XReader;
            byte[] bTranfBuffer;
            const int iTransferBuffer = 1024;
            System.IO.FileStream FileOut = new System.IO.FileStream(sFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
            System.IO.BinaryWriter bOut = new System.IO.BinaryWriter(FileOut);
            bTranfBuffer = new byte[iTransferBuffer];
            XReaderSet.CheckCharacters = false;
            XReaderSet.ConformanceLevel = ConformanceLevel.Fragment;
            XReader = XmlReader.Create(new StringReader(sData), XReaderSet);
            try
            {
                XReader.ReadToFollowing("filedata");
                while (true)
                {
                    iReadNumber = XReader.ReadElementContentAsBase64(bTranfBuffer, 0, iTransferBuffer);
                    if (iReadNumber <= 0)
                    {
                        break;
                    }
                    bOut.Write(bTranfBuffer, 0, iReadNumber);
                }
            }
            catch (Exception)
            {
            }
            FileOut.Close();
        }
        catch (Exception)
        {
        }
    }
    #endregion

    #region "Validate XML"
    /// <summary>
    /// Schema validation only logs each problem at debug level and never throws, so validation does
    /// not stop processing.
    /// </summary>
    protected static void ValidationCallBack(Object sender, ValidationEventArgs e)
    {
        Logging.LoggingHandler.Log("File Handler XML Problem (" + e.Message + ")  /FileHandler::ValidationCallBack()/", Logging.LOGCATEGORY.DEBUG, 0, Logging.LOGSEVERITY.DEBUG);
    }
    #endregion

    #region "Exit"
    /// <summary>
    /// Exit runs whatever the disposing flag says.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Exit();
        }
        else
        {
            Exit();
        }
    }

    /// <summary>
    /// Public dispose; runs Exit through Dispose(true).
    /// </summary>
    public void Dispose()
    {
        Dispose(true);

        // Ensure that the destructor is not called.
        GC.SuppressFinalize(this);
    }
    #endregion
}
