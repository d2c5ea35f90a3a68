/*
 * Downloads the phone's function key definitions and key assignments into the cache returned by
 * DataCacheFactoryFPKS.GetDataCacheFactory, and uploads changed or cleared assignments, by
 * exchanging opera_method XML messages through a shared message multiplexer. DownloadFPKS runs on
 * a BackgroundWorker and sends readFPKFunctionList, then readFPKData. It hands each answer to
 * StoreFPKSFunctions or SaveFPKS, which fill the cache and keep an ArrayList in
 * DoWorkEventArgs.Result. SendModifiedFPKSToPhone and DeleteAllFPKSFromPhone read the cache back
 * and send a writeFPKData request whose fpklist is carried as CDATA text. Success is reported
 * through return values and the shared Module1.RequestOk flag, and progress as percentage and
 * message-key pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using PhoneCommunicationManager;
using SolbeTix;


/// <summary>
/// One instance is bound to one multiplexer for its whole life, and the download, upload and delete
/// operations can each be run on a worker thread through it.
/// </summary>
public class FPKSConsistencyChecker
{

    /// <summary>
    /// Every request leaves through SendMessageToPhone and every answer is read through
    /// GetFPKResponse on this object, so all operations of the instance share one channel to the
    /// phone.
    /// </summary>
    private OperaPhoneManager.MessageMultiplexer messageMultiplexer;
    /// <summary>
    /// Backing delegate for DordeRixManagerEvent; it stays null until the first handler is added,
    /// and the raise method checks for that.
    /// </summary>
    private DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler dordeRixManagerEventHandler;


    /// <summary>
    /// Custom add and remove accessors are used so that changes to the backing delegate happen
    /// under a lock.
    /// </summary>
    public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent
    {
        // Synchronized locks on this instance, so two threads subscribing at once cannot both read
        // the old delegate and lose one of the combined handlers.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            // Delegate.Combine returns a new delegate; when the field is still null, the result is
            // just the added handler.
            this.dordeRixManagerEventHandler = (DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler)Delegate.Combine(this.dordeRixManagerEventHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            // When the last handler is removed, Delegate.Remove returns null, which puts the event
            // back into its no-subscriber state.
            this.dordeRixManagerEventHandler = (DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler)Delegate.Remove(this.dordeRixManagerEventHandler, value);
        }
    }

    /// <summary>
    /// Raise method for DordeRixManagerEvent; nothing in the code shown here calls it.
    /// </summary>
    [SpecialName]
    protected void raise_DordeRixManagerEvent(object value0, ref DordeRixManagerEventArg value1)
    {
        // The delegate is copied into a local first, so that a handler removed on another thread
        // between the null check and the call cannot turn the field to null under the invoke.
        DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = this.dordeRixManagerEventHandler;
        if (handler != null)
        {
            // The argument is passed by reference, so a handler may replace it and the caller sees
            // whatever the last invoked handler left there.
            handler.Invoke(value0, ref value1);
        }
    }
    /// <summary>
    /// The multiplexer must be ready before any request method runs, because none of them checks it
    /// for null.
    /// </summary>
    public FPKSConsistencyChecker(ref OperaPhoneManager.MessageMultiplexer Reference)
    {
        this.messageMultiplexer = Reference;
    }

    /// <summary>
    /// Only clears the shared Module1.RequestDone flag; the worker and event arguments are not
    /// read.
    /// </summary>
    public void StartRequest(BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
    {
        Module1.RequestDone = false;
    }// end StartRequest

    /// <summary>
    /// Worker entry point for a full download: the function list is fetched first and the key data
    /// second, and the outcome is left in Module1.RequestOk rather than returned.
    /// </summary>
    public void DownloadFPKS(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // SaveFPKS later casts e.Result to ArrayList and adds rows to it, so a list is created
        // here when none exists; an existing value that is not an ArrayList makes this cast throw.
        if (e.Result != null)
        {
            ArrayList fctarray = (ArrayList)e.Result;
        }
        else
        {
            e.Result = new ArrayList();
        }
        Logging.LoggingHandler.Log("FPKConsistencyChecker:DownloadFPKS: Entering.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
        // Starts as true and can only be cleared by the steps below, so a single failed step
        // leaves the whole download marked as failed.
        Module1.RequestOk = true;

        //Cancel the operation if pending
        if (worker.CancellationPending)
        {
            // A cancel requested before the start means no message is sent to the phone at all.
            e.Cancel = true;
        }
        else
        {
            //first sent the "getFPKSFunctions" request to the phone and wait for the answer
            if (!SendRequestToDownloadFPKSFunctionList(worker, e))
            {
                // A failed function-list download only clears the flag; the key data is still
                // requested afterwards.
                Module1.RequestOk = false;
            }

            //now sent the "getFPKSData" request to the phone and wait for the answer
            if (!SendRequestToDownloadFPKSData(worker, e))
            {
                // Both requests always run when not cancelled, so a timeout on the first one is
                // followed by a second wait on the phone.
                Module1.RequestOk = false;
            }

            //Cancel if pending
            if (worker.CancellationPending)
            {
                // Cancellation is checked again after both exchanges, so a cancel that arrives
                // during them is still reported, even though any parsed data is already in the
                // cache.
                e.Cancel = true;
            }
        }
    }// end DownloadFPKS


    /// <summary>
    /// send the request that receive the FPKS from the phone
    /// </summary>
    /// <param name="worker"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public bool SendRequestToDownloadFPKSData(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // Sends readFPKData, waits for the reply and walks its parameter elements; returns false
        // only on timeout or when SaveFPKS fails, while a negative acknowledge or an unknown
        // parameter only clears Module1.RequestOk.
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSData: Entering.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
        int i;
        XmlDocument data = new XmlDocument();
        XmlNodeList parameter;
        XmlDocument fullSrc;
        String c;

        // create the XML diretive for the phone
        XmlDocument sendXML = new XmlDocument();
        // The request carries no parameters; only the method name tells the phone which data is
        // wanted.
        sendXML.LoadXml("<opera_method method=\"readFPKData\" type=\"request\"></opera_method>");

        // send the readFPKSFunctionList message to the phone
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSData: Sending getFPKSFunctions to phone.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
        // The request is sent before anything is read, so the reply fetched below is taken as the
        // answer to this request.
        this.messageMultiplexer.SendMessageToPhone(sendXML);

        //for process bar:
        worker.ReportProgress(25, "GUIActMsgLoadFPKdata");

        // read the answer from the phone
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSData: Waiting for getFPKSData response from phone.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
        XmlDocument recXML = new XmlDocument();

        fullSrc = new XmlDocument();
        // The answer is fetched through GetFPKResponse with the worker; a null result is treated
        // as a timeout below.
        fullSrc = this.messageMultiplexer.GetFPKResponse(worker);

        // On timeout the progress bar jumps to 100 with the timeout message key, and false makes
        // DownloadFPKS clear RequestOk.
        if (fullSrc == null)
        {
            //Time-out handling
            worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
            return false;
        }
        else
        {
            //Response receive

            parameter = fullSrc.GetElementsByTagName("parameter");

            //now parse the xml from the phone:
            Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSData: Response for getFPKSData from phone arrived. Parsing...", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
            // Each parameter element is handled by the value of its name attribute; the loop keeps
            // going after a failed acknowledge, so later data is still stored.
            for (i = 0; i < parameter.Count; i++)
            {
                // The name attribute is required on every parameter element; there is no fallback
                // when it is missing.
                c = parameter[i].Attributes.GetNamedItem("name").InnerText;
                if (c == "Acknowledge")
                {
                    // Surrounding whitespace is trimmed, so " SUCCESS " counts as success, but the
                    // comparison is case-sensitive, so "success" does not.
                    if (parameter[i].InnerText.Trim() != "SUCCESS")
                    {
                        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSData: Receiving FPK data was not SUCCESSFUL.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.ERROR);
                        // Only the flag is cleared here; the method can still return true if the
                        // data part is stored.
                        Module1.RequestOk = false;
                    }
                }
                else if (c == "FPKData")
                {
                    worker.ReportProgress(25, "GUIActMsgLoadFPKdata");
                    // SaveFPKS is given the whole response and reads the second
                    // opera_method/parameter element itself, not parameter[i], so the data is
                    // expected at that position.
                    if (!SaveFPKS(worker, e, fullSrc))
                    {
                        // A storage failure stops the loop at once, and any parameters after the
                        // FPKData one are not looked at.
                        return false;
                    }
                }
                else
                {
                    // Any parameter name other than the two expected ones marks the request as
                    // failed but is otherwise ignored.
                    Module1.RequestOk = false;
                }
            }
        }
        // True means only that an answer came and the data was stored without error; callers must
        // also check Module1.RequestOk for a negative acknowledge.
        return true;
    }// end SendRequestToDownloadFPKSData



    /// <summary>
    /// send the request that receive the FPK function list from the phone
    /// </summary>
    /// <param name="worker"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public bool SendRequestToDownloadFPKSFunctionList(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // Same exchange pattern as the data download, but for readFPKFunctionList; the payload
        // goes to StoreFPKSFunctions, which fills the function, subfunction, parameter and value
        // tables.
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSFunctionList: Entering.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
        int i;
        XmlDocument data = new XmlDocument();
        XmlNodeList parameter;
        XmlDocument fullSrc;
        String c;
        

        // create the XML diretive for the phone
        XmlDocument sendXML = new XmlDocument();
        // Unlike the data request, no progress is reported right after sending; the first report
        // comes only when the list is found in the answer.
        sendXML.LoadXml("<opera_method method=\"readFPKFunctionList\" type=\"request\"></opera_method>");

        // send the readFPKSFunctionList message to the phone
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSFunctionList: Sending getFPKSFunctions to phone.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
        this.messageMultiplexer.SendMessageToPhone(sendXML);

        // read the answer from the phone
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSFunctionList: Waiting for getFPKSFunctions response from phone.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
        XmlDocument recXML = new XmlDocument();
        
        fullSrc = new XmlDocument();
        // Reads the reply through the same GetFPKResponse call as the data download; a null result
        // means no answer came in time.
        fullSrc = this.messageMultiplexer.GetFPKResponse(worker);

        // A timeout reports 100 percent with the timeout key, so the progress bar ends here even
        // though DownloadFPKS still goes on to request the data.
        if (fullSrc == null)
        {
            //Time-out handling
            worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
            return false;
        }
        else
        {
            //Response receive

            parameter = fullSrc.GetElementsByTagName("parameter");

            //now parse the xml from the phone:
            Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSFunctionList: Response for getFPKSFuncions from phone arrived. Parsing...", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
            for (i = 0; i < parameter.Count; i++)
            {

                // The name attribute selects the branch, exactly as in the data download.
                c = parameter[i].Attributes.GetNamedItem("name").InnerText;

                if (c == "Acknowledge")
                {
                    // A non-SUCCESS acknowledge is logged as an error and clears the flag, but
                    // parsing of the list continues.
                    if (parameter[i].InnerText.Trim() != "SUCCESS")
                    {
                        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendRequestToDownloadFPKSFunctionList: Receiving FPK functions data was not SUCCESSFUL.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.ERROR);
                        Module1.RequestOk = false;
                    }
                }
                else if (c == "FPKFunctionList")
                {
                    //for a updated process bar:
                    worker.ReportProgress(25, "GUIActMsgLoadFPKFct");
                    // StoreFPKSFunctions also reads the second parameter element of the full
                    // response and sets e.Result to a list, which SaveFPKS relies on later.
                    if (!StoreFPKSFunctions(worker, e, fullSrc))
                    {
                        return false;
                    }

                }
                else
                {
                    // Unknown parameter names only clear the shared flag.
                    Module1.RequestOk = false;
                }
            }//for



        }//else
        // As with the data download, true here does not rule out a negative acknowledge recorded
        // in Module1.RequestOk.
        return true;
    }// end SendRequestToDownloadFPKSFunctionList



    /// <summary>
    /// send the modified FPKS to the phone
    /// </summary>
    /// <param name="worker"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public bool SendModifiedFPKSToPhone(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // Builds one writeFPKData request from the rows returned by
        // GetModifiedInUserConfig_StandardDataTable, sends it and checks the answer; returns true
        // only when the phone answers SUCCESS, and false when there is nothing to send, on an
        // error answer or on any exception.
        string parameterFunctionID;
        string keyID;
        string subString;

        ArrayList subParameterList = null;
        ArrayList currentParaList;

        XmlDocument sendXML = new XmlDocument();
        XmlDocument writeFPKData = new XmlDocument();
        XmlCDataSection writeFPKDataContent;

        DataCacheFactoryFPKS dataCache;
        FPKDataCache.FPK_UserConfig_StandardDataTable modifiedFPKDataTable;
        int len;
        int i;
        FPKDataCache.FPK_UserConfig_StandardRow fpkRow;
        String strr;
        Int32 nrOfFPK;

        // Makes sure e.Result holds a list, the same way as DownloadFPKS; an existing
        // non-ArrayList value makes the cast throw and the catch below return false.
        if (e.Result != null)
        {
            ArrayList fctarray2 = (ArrayList)e.Result;

        }
        else
        {
            e.Result = new ArrayList();
        }
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendModifiedFPKSToPhone: Entering.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

        try
        {
            // The cache holds both the downloaded function definitions and the user key rows,
            // which are read back here to rebuild the phone's format.
            dataCache = DataCacheFactoryFPKS.GetDataCacheFactory();

            // Outer envelope of the request; the key list is added into it at the end as a
            // document fragment.
            sendXML.LoadXml("<opera_method method=\"writeFPKData\" type=\"request\"></opera_method>");
            // The key list travels inside this FPKData parameter element, as a CDATA section
            // holding XML text.
            writeFPKData.LoadXml("<parameter type=\"xml\" name=\"FPKData\" direction=\"IN\"></parameter>");
            // The whole fpklist is built as plain text in this CDATA section, so every value must
            // be escaped by hand with GetXmlConfirmedString before it is appended.
            writeFPKDataContent = writeFPKData.CreateCDataSection("");
            writeFPKDataContent.AppendData("<fpklist>");

            int countRow1 = dataCache.GetFPK_UserConfig_StandardDataTable().Count;
            FPKDataCache.FPK_UserConfig_StandardDataTable datatable = dataCache.GetFPK_UserConfig_StandardDataTable();


            // Only rows marked as modified are sent; a null table and an empty table both end the
            // method with false, and no message goes to the phone.
            modifiedFPKDataTable = dataCache.GetModifiedInUserConfig_StandardDataTable();
            nrOfFPK = 0;
            Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendModifiedFPKSToPhone: modifiedfpks enter.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

            if (modifiedFPKDataTable != null)
            {
                nrOfFPK = modifiedFPKDataTable.Count;
            }
            else
            {
                nrOfFPK = 0;
                return false;
            }

            if (nrOfFPK == 0)
            {
                //no modified fpks
                return false;
            }

            //for every fpk row:
            for (i = 0; i < nrOfFPK; i++)
            {
                //get next fpk row
                fpkRow = modifiedFPKDataTable[i];

                //open fpk field:
                writeFPKDataContent.AppendData("<fpk>");
                //key
                writeFPKDataContent.AppendData("<key>");
                // The key id is escaped before it is written, like every other value taken from
                // the cache.
                keyID = fpkRow.FPK_ID.ToString();
                writeFPKDataContent.AppendData(GetXmlConfirmedString(keyID));
                writeFPKDataContent.AppendData("</key>");

                //label
                writeFPKDataContent.AppendData("<label>");

                strr = "";
                // Any exception while reading the label is logged, and the key is then sent with
                // an empty label instead of failing the whole request.
                try
                {

                    strr = fpkRow.FPK_Label.ToString();
                }
                catch (System.Exception exp)
                {
                    Logging.LoggingHandler.ExceptionLog(exp, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                    strr = "";
                }

                // The label text is escaped so that characters such as & or < cannot break the
                // fpklist markup.
                writeFPKDataContent.AppendData(GetXmlConfirmedString(strr));

                writeFPKDataContent.AppendData("</label>");

                //functionid
                writeFPKDataContent.AppendData("<functionid>");
                // The function id decides which of the two layouts below is used, through the
                // subfunction rows of its function.
                parameterFunctionID = fpkRow.Fct_ID.ToString();
                writeFPKDataContent.AppendData(GetXmlConfirmedString(parameterFunctionID));
                writeFPKDataContent.AppendData("</functionid>");

                //search for the FPK in the table
                FPKDataCache.FPKFunctionsRow row = dataCache.GetRowFromFunctionsTableWithFunctionId(parameterFunctionID);
                // A function that has subfunction rows is written with a subfunction element; one
                // without them gets its parameters directly inside the fpk element.
                FPKDataCache.FPKSubFunctionsRow[] rowsub = row.GetFPKSubFunctionsRows();

                //get the rows of the modified fpk
                FPKDataCache.FPK_UserConfig_StandardRow[] s = dataCache.GetRowFromFPK_UserConfig_StandardTableWithFPK_ID(keyID);

                // Parameter values are read from s[0], the first row in the main user table with
                // the same key id, not from the modified row itself.
                if (rowsub.Length != 0)
                {
                    writeFPKDataContent.AppendData("<subfunction>");
                    writeFPKDataContent.AppendData("<subfunctionid>");
                    // Parameter01 carries the chosen subfunction id, so the settings start at
                    // Parameter02.
                    subString = s[0].Parameter01.ToString();
                    writeFPKDataContent.AppendData(GetXmlConfirmedString(subString));

                    writeFPKDataContent.AppendData("</subfunctionid>");

                    // Every parameter keeps its own position, and empty ones are sent as empty
                    // values. Only trailing empty parameters are left out. For example, if
                    // Parameter02 is empty and Parameter03 is "x", then "x" is sent at position 1.
                    subParameterList = new System.Collections.ArrayList();
                    try
                    {
                        // Prefixing with an empty string turns a null value into "", so only an
                        // exception while reading the column reaches the catch.
                        subParameterList.Add("" + s[0].Parameter02);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        // On failure the column in the cached row is set to an empty string, and
                        // an empty value is added so that the later values keep their positions.
                        s[0].Parameter02 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter03);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter03 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter04);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter04 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter05);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter05 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter06);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter06 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter07);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter07 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter08);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter08 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter09);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter09 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter10);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter10 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter11);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter11 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter12);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter12 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter13);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter13 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter14);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter14 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter15);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter15 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter16);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter16 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter17);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter17 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter18);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter18 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter19);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter19 = "";
                        subParameterList.Add("");
                    }
                    try
                    {
                        subParameterList.Add("" + s[0].Parameter20);
                    }
                    catch (System.Exception exde)
                    {
                        Logging.LoggingHandler.ExceptionLog(exde, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                        s[0].Parameter20 = "";
                        subParameterList.Add("");
                    }
                    // Works backwards from the end and stops at the first non-empty value; if all
                    // nineteen values are empty, the list ends up with no entries and the
                    // placeholder branch below is used.
                    while (subParameterList.Count > 0 && String.IsNullOrEmpty((string)subParameterList[subParameterList.Count - 1]))
                    {
                        subParameterList.RemoveAt(subParameterList.Count - 1);
                    }

                    // At most nineteen values remain, from Parameter02 to Parameter20, so
                    // positions run from 0 to 18.
                    len = subParameterList.Count;

                    //for every parameter:
                    if (len != 0)
                    {
                        writeFPKDataContent.AppendData("<fctattributelist>");

                        for (int j = 0; j < len; j++)
                        {

                            // Every attribute gets the caption "Setting" and its zero-based list
                            // index as position, with the escaped value as the third attribute.
                            writeFPKDataContent.AppendData("<fctattribute caption=\"");
                            subString = "Setting";
                            writeFPKDataContent.AppendData(subString + "\"" + " ");

                            subString = Convert.ToString(j);
                            writeFPKDataContent.AppendData("position=\"" + Convert.ToString(subString) + "\"");

                            subString = "" + subParameterList[j];
                            // The value sits inside double quotes, so quotes are escaped here as
                            // well; a value such as say "hi" is written as say &quot;hi&quot;.
                            writeFPKDataContent.AppendData(" value=\"" + GetXmlConfirmedString(subString).Replace("\"", "&quot;") + "\"" + "/>");
                        }
                        writeFPKDataContent.AppendData("</fctattributelist>");
                    }
                    else
                    {
                        // With no values left, one placeholder attribute with an empty caption,
                        // position 0 and an empty value is still sent, so the subfunction always
                        // has an attribute list.
                        writeFPKDataContent.AppendData("<fctattributelist>");

                        writeFPKDataContent.AppendData("<fctattribute caption=\"");
                        subString = "";
                        writeFPKDataContent.AppendData(subString + "\"" + " ");

                        subString = "0";
                        writeFPKDataContent.AppendData("position=\"" + Convert.ToString(subString) + "\"");

                        subString = "";
                        writeFPKDataContent.AppendData(" value=\"" + subString + "\"" + "/>");
                        
                        writeFPKDataContent.AppendData("</fctattributelist>");
                    }
                    //end parameter:
                    writeFPKDataContent.AppendData("</subfunction>");

                    //end of fpk
                    writeFPKDataContent.AppendData("</fpk>");
                }// end if (rowsub.Length != 0)
                else
                {

                    //get list of FPK parameters:
                    FPKDataCache.FPKParametersRow[] parameterList = dataCache.GetRowFromParametersTableWithParameterId(row.ParameterID);

                    //get row of modifed fpk
                    FPKDataCache.FPK_UserConfig_StandardRow[] rowFPK = dataCache.GetRowFromFPK_UserConfig_StandardTableWithFPK_ID(keyID);

                    // Collects the plain function's values in order; unlike the subfunction case,
                    // empty values at the end are not removed.
                    currentParaList = new System.Collections.ArrayList();

                    try
                    {
                        // The number of parameter definitions for the function decides how many
                        // ParameterNN columns are read; with no definitions nothing is read.
                        int length2 = 0;

                        if (parameterList != null)
                        {
                            length2 = parameterList.Length;
                        }
                        string zeronum;
                        // for every parameter:
                        for (int j = 1; j <= length2; j++)
                        {

                            // Column names use two digits, so j = 3 reads "Parameter03" and j = 12
                            // reads "Parameter12".
                            if (j < 10)
                            {
                                zeronum = "0";
                            }
                            else
                            {
                                zeronum = "";
                            }

                            Object o = rowFPK[0]["Parameter" + zeronum + j];
                            // Any non-string value, such as a database null, is sent as an empty
                            // string.
                            if (o.GetType() == typeof(string))
                            {
                                subString = (string)o;
                            }
                            else
                            {
                                subString = string.Empty;
                            }
                            #region Replace-Routines for special chars
                            // Boolean values stored with a capital first letter are sent in lower
                            // case, so "True" becomes "true"; the replacement also applies inside
                            // longer text.
                            subString = subString.Replace("True", "true");
                            subString = subString.Replace("False", "false");
                            // For function 30, the characters >, < and - are sent as », « and ¬;
                            // SaveFPKS maps them back when the data is downloaded.
                            if (parameterFunctionID == "30")
                            {
                                subString = subString.Replace(">", "»");
                                subString = subString.Replace("<", "«");
                                subString = subString.Replace("-", "¬");
                            }
                            //Category work-around
                            if (parameterFunctionID == "31")
                            {
                                // For function 31, an empty second parameter is sent as "false"
                                // instead of an empty value.
                                if (j == 2)
                                {
                                    if (String.IsNullOrEmpty(subString))
                                    {
                                        subString = "false";
                                    }
                                }
                            }
                            #endregion

                            currentParaList.Add(subString);
                        }//for
                    }
                    catch (System.Exception excdd)
                    {
                        // An exception stops reading the remaining columns, but the values
                        // gathered so far are still sent.
                        Logging.LoggingHandler.ExceptionLog(excdd, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                    }

                    // When no value was collected, no fctattributelist is written for this key.
                    len = currentParaList.Count;

                    //for every parameter:
                    if (len != 0)
                    {
                        // Same attribute layout as the subfunction case: caption "Setting",
                        // zero-based position, escaped and quote-escaped value.
                        writeFPKDataContent.AppendData("<fctattributelist>");

                        for (int j = 0; j < len; j++)
                        {

                            writeFPKDataContent.AppendData("<fctattribute caption=\"");
                            subString = "Setting";
                            writeFPKDataContent.AppendData(subString + "\"" + " ");

                            subString = Convert.ToString(j);
                            writeFPKDataContent.AppendData("position=\"" + Convert.ToString(subString) + "\"");

                            subString = "" + currentParaList[j];
                            if (subString == null)
                            {
                                subString = "";
                            }
                            writeFPKDataContent.AppendData(" value=\"" + GetXmlConfirmedString(subString).Replace("\"", "&quot;") + "\"" + "/>");
                        }
                        writeFPKDataContent.AppendData("</fctattributelist>");
                    }

                    //end of fpk
                    writeFPKDataContent.AppendData("</fpk>");
                }//else
            }//end for (i = 0; i < nrOfFPK; i++)

            Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendModifiedFPKSToPhone: modifiedfpks exit.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
            //all FPKS were written to the fpks xml container:
            writeFPKDataContent.AppendData("</fpklist>");

            //bring writeFPKDataContent into a XML node
            XmlElement elem = writeFPKData.DocumentElement;
            // Appending the CDATA node puts the built text inside the FPKData parameter element.
            elem.AppendChild(writeFPKDataContent);
            //be shure. use the buildin xml parser of .net
            XmlDocumentFragment recXMLFrag = sendXML.CreateDocumentFragment();
            // Setting InnerXml parses the parameter element again, so the CDATA content must still
            // be well-formed XML text here or this assignment throws and the method returns false.
            recXMLFrag.InnerXml = writeFPKData.InnerXml;
            // The parsed fragment becomes the child of opera_method, which gives the request its
            // final shape.
            sendXML.DocumentElement.AppendChild(recXMLFrag);
            
            // The complete request is logged at debug level before sending.
            Logging.LoggingHandler.Log(sendXML.InnerXml.ToString(), Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

            //Send message to phone
            this.messageMultiplexer.SendMessageToPhone(sendXML);

            writeFPKData = new XmlDocument();
            //wait for phone response
            writeFPKData = this.messageMultiplexer.GetFPKResponse(worker);
            // Only the text of the first child of the reply's first node is checked, and it must
            // be exactly "SUCCESS" with no trimming; a null reply makes this line throw, and the
            // catch returns false.
            string strResult = writeFPKData.FirstChild.FirstChild.InnerText;

            if (strResult == "SUCCESS")
            {
                // Progress is reported only when a worker was supplied, so the method can also run
                // without one.
                if (worker != null)
                {
                    //for a updated process bar:
                    worker.ReportProgress(100, "GUIActMsgDownloadFPKFct");
                    worker.ReportProgress(100, "GUIActMsgReady");
                }
                return true;

            }
            else
            {

                //if no SUCCESS was delivered, there should be the error keys to read out:

                //Error parsing, write Debug Message in log.
                Logging.LoggingHandler.Log("FPKSConsistencyChecker:SendModifiedFPKSToPhone: error.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

                //Read the errorkeys and log them:
                XmlNodeList parameters;
                // On failure the reply is expected to list the rejected keys in its second
                // parameter element.
                parameters = writeFPKData.SelectNodes("opera_method/parameter");
                if (parameters.Count >= 2)
                {
                    XmlNode firstNode;
                    firstNode = parameters[1].FirstChild;

                    XmlDocument recXMLA = new XmlDocument();
                    // The text of that element is itself an XML document, which is loaded
                    // separately to read an errorfpkkeylist.
                    recXMLA.LoadXml(firstNode.InnerText);

                    XmlNodeList errorkeys;
                    // Each rejected key is only logged at debug level; nothing in the cache is
                    // changed.
                    errorkeys = recXMLA.SelectNodes("errorfpkkeylist/key");

                    int keycount;
                    keycount = errorkeys.Count;
                    int i2;
                    for (i2 = 0; i2 < keycount; i2++)
                    {
                        Logging.LoggingHandler.Log(errorkeys[i2].InnerText, Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
                    }
                }

                if (worker != null)
                {
                    //for a updated process bar:
                    worker.ReportProgress(50, "GUIActMsgError");
                    // The error is reported twice, first at 50 and then at 100 percent, so the
                    // progress bar ends on the error message key.
                    worker.ReportProgress(100, "GUIActMsgError");
                }
                return false;
            }

        }
        catch (System.Exception ex)
        {
            // Any exception while building, sending or checking is logged only, and the method
            // falls through to return false.
            Logging.LoggingHandler.ExceptionLog(ex, Logging.EXCEPTIONPOLICY.LOG_ONLY);
        }
        return false;
    }

    /// <summary>
    /// delete all FPKS on the phone
    /// </summary>
    /// <param name="worker"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public bool DeleteAllFPKSFromPhone(BackgroundWorker worker, DoWorkEventArgs e)
    {
        // Resets every key in the cache on the phone by sending a writeFPKData request in which
        // each key has an empty label, function id 0 and one empty attribute; returns true only on
        // a SUCCESS answer.
        Logging.LoggingHandler.Log("FPKSConsistencyChecker:DeleteAllFPKSFromPhone: Entering.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

        XmlDocument sendXML = new XmlDocument();
        XmlDocument writeFPKData = new XmlDocument();
        XmlCDataSection writeFPKDataContent;


        DataCacheFactoryFPKS dataCache;
        Int32 numberFPKTableRows;
        Int32 counter;
        string keyId;

        try
        {

            // The keys come from the full user table in the cache, not only from the modified
            // rows.
            dataCache = DataCacheFactoryFPKS.GetDataCacheFactory();
            Logging.LoggingHandler.Log("FPKSConsistencyChecker:GetDataCacheFactory: ok.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);


            // Same envelope and FPKData parameter as the upload, so the phone handles a reset as a
            // normal write.
            sendXML.LoadXml("<opera_method method=\"writeFPKData\" type=\"request\"></opera_method>");
            writeFPKData.LoadXml("<parameter type=\"xml\" name=\"FPKData\" direction=\"IN\"></parameter>");

            writeFPKDataContent = writeFPKData.CreateCDataSection("");
            writeFPKDataContent.AppendData("<fpklist>");


            numberFPKTableRows = 0;

            // The row count is taken before the loop; each row adds one fpk element.
            numberFPKTableRows = dataCache.GetFPK_UserConfig_StandardDataTable().Count;

            FPKDataCache.FPK_UserConfig_StandardDataTable tablex = dataCache.GetFPK_UserConfig_StandardDataTable();
            for (counter = 0; counter < numberFPKTableRows; counter++)
            {

                writeFPKDataContent.AppendData("<fpk>");

                writeFPKDataContent.AppendData("<key>");
                // The key id is appended without escaping, unlike in SendModifiedFPKSToPhone.
                keyId = tablex[counter].FPK_ID;
                writeFPKDataContent.AppendData(keyId);
                writeFPKDataContent.AppendData("</key>");

                //label ist nicht Pflicht, kann auch leer sein.
                writeFPKDataContent.AppendData("<label>");

                string strp = "";
                writeFPKDataContent.AppendData(strp);

                writeFPKDataContent.AppendData("</label>");

                //functionid auf 0 setzen
                writeFPKDataContent.AppendData("<functionid>");
                // Function id 0 is sent for every key, together with the empty label and attribute
                // below.
                string strc = "0";
                writeFPKDataContent.AppendData(strc);
                writeFPKDataContent.AppendData("</functionid>");

                // One placeholder attribute with an empty caption, position 0 and an empty value
                // is written for each key.
                writeFPKDataContent.AppendData("<fctattributelist>");

                writeFPKDataContent.AppendData("<fctattribute caption=\"");
                string str2 = "";
                writeFPKDataContent.AppendData(str2 + "\"" + " ");

                string str3 = "0";
                writeFPKDataContent.AppendData("position=\"" + Convert.ToString(str3) + "\"");

                string str4 = "";
                writeFPKDataContent.AppendData(" value=\"" + str4 + "\"" + "/>");

                writeFPKDataContent.AppendData("</fctattributelist>");

                writeFPKDataContent.AppendData("</fpk>");
            }//for

            //close the xml string
            writeFPKDataContent.AppendData("</fpklist>");

            XmlElement elem = writeFPKData.DocumentElement;
            // The CDATA text is placed in the parameter element and then parsed again into the
            // request, as in the upload.
            elem.AppendChild(writeFPKDataContent);
            //be shure. use the buildin xml parser of .net
            XmlDocumentFragment recXMLFrag = sendXML.CreateDocumentFragment();
            recXMLFrag.InnerXml = writeFPKData.InnerXml;
            sendXML.DocumentElement.AppendChild(recXMLFrag);

            Logging.LoggingHandler.Log(sendXML.InnerXml.ToString(), Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

            //Send message to phone
            this.messageMultiplexer.SendMessageToPhone(sendXML);

            writeFPKData = new XmlDocument();
            //wait for phone response
            writeFPKData = this.messageMultiplexer.GetFPKResponse(worker);

            // Success is checked the same way as in the upload, by the exact text "SUCCESS" in the
            // first child of the reply's first node.
            string strXml = writeFPKData.FirstChild.FirstChild.InnerText;

            if (strXml == "SUCCESS")
            {
                return true;
            }
            else
            {
                //Read the errorkeys and log them:
                XmlNodeList parameters;
                // Rejected keys are read from the second parameter element and logged at debug
                // level.
                parameters = writeFPKData.SelectNodes("opera_method/parameter");
                if (parameters.Count >= 2)
                {
                    XmlNode firstNode;
                    firstNode = parameters[1].FirstChild;

                    XmlDocument recXMLA = new XmlDocument();
                    recXMLA.LoadXml(firstNode.InnerText);

                    XmlNodeList errorkeys;
                    errorkeys = recXMLA.SelectNodes("errorfpkkeylist/key");

                    int keycount;
                    keycount = errorkeys.Count;
                    int i;
                    for (i = 0; i < keycount; i++)
                    {
                        Logging.LoggingHandler.Log(errorkeys[i].InnerText, Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);
                    }
                }
                // No progress is reported by this method; the caller only gets the boolean result.
                return false;
            }

        }
        catch (System.Exception ex)
        {
            // Exceptions, including a null reply from the multiplexer, are logged and turned into
            // false.
            Logging.LoggingHandler.ExceptionLog(ex, Logging.EXCEPTIONPOLICY.LOG_ONLY);
            return false;
        }
    }

    /// <summary>
    /// help function
    /// </summary>
    /// <param name="sKeyId"></param>
    /// <returns></returns>
    private string GetKeyNameForID(string sKeyId)
    {
        // Builds a localization key from the id; for id "5" it looks up "FPK_GUI_KEY_NAME_5".
        LocalizePCM locObj = new LocalizePCM();
        string sTranslateKeyName = "FPK_GUI_KEY_NAME_";
        sTranslateKeyName = sTranslateKeyName + sKeyId;
        sTranslateKeyName = locObj.GetTranslationText(sTranslateKeyName);
        // With no translation, the raw key id itself is used as the display name.
        if (sTranslateKeyName == null || sTranslateKeyName == "")
        {
            sTranslateKeyName = sKeyId;
        }
        return sTranslateKeyName;

    }

    /// <summary>
    /// help function
    /// </summary>
    /// <param name="sFPKString"></param>
    /// <returns></returns>
    private string GetFPKTranslationForString(string sFPKString)
    {
        // Tries the string itself as a localization key first.
        string sTranslate = new LocalizePCM().GetTranslationText(sFPKString);
        if (sTranslate == null || sTranslate == "")
        {
            // Without a translation, every occurrence of the markers is removed, wherever it sits;
            // "LABEL_REDIAL_TAG" becomes "REDIAL".
            sTranslate = sFPKString.Replace("NAME_", "");
            sTranslate = sTranslate.Replace("LABEL_", "");
            sTranslate = sTranslate.Replace("CF_", "");
            sTranslate = sTranslate.Replace("_TAG", "");
        }
        return sTranslate;
    }

    /// <summary>
    /// help function
    /// </summary>
    /// <param name="sFctId"></param>
    /// <param name="sSubFctId"></param>
    /// <returns></returns>
    private string GetCaptionForSubFunction(string sFctId, string sSubFctId)
    {
        // The key joins function and subfunction ids; function "7" with subfunction "2" looks up
        // "FPK_SUBFCT_CAPTION_7_2".
        LocalizePCM locObj = new LocalizePCM();
        string sTranslateSubFctCaption = "FPK_SUBFCT_CAPTION_";
        sTranslateSubFctCaption = sTranslateSubFctCaption + sFctId;
        sTranslateSubFctCaption = sTranslateSubFctCaption + "_";
        sTranslateSubFctCaption = sTranslateSubFctCaption + sSubFctId;
        sTranslateSubFctCaption = locObj.GetTranslationText(sTranslateSubFctCaption);
        // A missing translation gives an empty caption rather than falling back to the ids.
        if (sTranslateSubFctCaption == null || sTranslateSubFctCaption == "")
        {
            sTranslateSubFctCaption = "";
        }
        return sTranslateSubFctCaption;
    }

    /// <summary>
    /// help function
    /// </summary>
    /// <param name="sFctId"></param>
    /// <param name="sSubFctId"></param>
    /// <param name="sParaPos"></param>
    /// <returns></returns>
    private string GetCaptionForParameter(string sFctId, string sSubFctId, string sParaPos)
    {
        // Caption for a parameter of a subfunction; "7", "2" and position "0" look up
        // "FPK_SUBFCTPARA_CAPTION_7_2_0", with "" when there is no translation.
        LocalizePCM locObj = new LocalizePCM();
        string sTranslateParamCaption = "FPK_SUBFCTPARA_CAPTION_";
        sTranslateParamCaption = sTranslateParamCaption + sFctId;
        sTranslateParamCaption = sTranslateParamCaption + "_";
        sTranslateParamCaption = sTranslateParamCaption + sSubFctId;
        sTranslateParamCaption = sTranslateParamCaption + "_";
        sTranslateParamCaption = sTranslateParamCaption + sParaPos;
        sTranslateParamCaption = locObj.GetTranslationText(sTranslateParamCaption);
        if (sTranslateParamCaption == null || sTranslateParamCaption == "")
        {
            sTranslateParamCaption = "";
        }
        return sTranslateParamCaption;

    }

    /// <summary>
    /// help function
    /// </summary>
    /// <param name="sFctId"></param>
    /// <param name="sParaPos"></param>
    /// <returns></returns>
    private string GetCaptionForParameter(string sFctId, string sParaPos)
    {
        // Caption for a parameter of a function without subfunctions; "7" and position "0" look up
        // "FPK_PARA_CAPTION_7_0", with "" when there is no translation.
        LocalizePCM locObj = new LocalizePCM();
        string sTranslateParamCaption = "FPK_PARA_CAPTION_";
        sTranslateParamCaption = sTranslateParamCaption + sFctId;
        sTranslateParamCaption = sTranslateParamCaption + "_";
        sTranslateParamCaption = sTranslateParamCaption + sParaPos;
        sTranslateParamCaption = locObj.GetTranslationText(sTranslateParamCaption);
        if (sTranslateParamCaption == null || sTranslateParamCaption == "")
        {
            sTranslateParamCaption = "";
        }
        return sTranslateParamCaption;

    }

    /// <summary>
    /// help function
    /// </summary>
    /// <param name="sCheckXml"></param>
    /// <returns></returns>
    private string GetXmlConfirmedString(string sCheckXml)
    {
        // init of the settings for XML writer
        XmlWriterSettings elements = new XmlWriterSettings();
        // The string is written as text into a fragment-level writer, so &, < and > come back
        // escaped. Quotes are not escaped; callers that place the result inside attribute quotes
        // escape them.
        XmlWriter xw;
        // The XmlWriter writes into this StringWriter's StringBuilder, so ToString on the
        // StringWriter returns what was written.
        StringWriter sw = new StringWriter();

        elements.Indent = false;
        elements.NewLineOnAttributes = false;
        elements.OmitXmlDeclaration = true;
        // Fragment conformance lets a bare text node be written without a root element or
        // declaration.
        elements.ConformanceLevel = ConformanceLevel.Fragment;
        // create the xml document
        xw = XmlWriter.Create(sw.GetStringBuilder(), elements);

        // set text
        xw.WriteString(sCheckXml);
        // Flush pushes the buffered text into the builder; without it the result could be empty.
        xw.Flush();

        // For example, a<b&c comes back as a&lt;b&amp;c.
        return sw.ToString();
    }

    /// <summary>
    /// store FPK functions in the datacache dataset
    /// </summary>
    /// <param name="worker"></param>
    /// <param name="e"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    private bool StoreFPKSFunctions(BackgroundWorker worker, DoWorkEventArgs e, XmlDocument input)
    {
        // Parses the function list and fills the function, subfunction, parameter and value tables
        // row by row; any exception is logged and gives false, leaving the rows added before the
        // failure in the cache.
        try
        {
            XmlNodeList fargs;
            XmlNodeList subpargs;
            int pcounter;
            int fcounter;
            DataCacheFactoryFPKS dataCacheInstance;

            string flagReadOnly;
            int fct_args_per_node;
            string position;
            string caption;
            string value;
            XmlAttributeCollection attributeCollec;
            ArrayList saveAll;

            // e.Result is reused or replaced by a new list and written back, so SaveFPKS can
            // always cast it to ArrayList later in the same download.
            if (e.Result != null)
            {
                saveAll = (ArrayList)e.Result;
            }
            else
            {
                saveAll = new ArrayList();
            }
            e.Result = saveAll;

            Logging.LoggingHandler.Log("FPKSConsistencyChecker:StoreFPKSFunctions: Entering.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

            // parse response with the own parser first, then load it into the .net xml parser.
            XmlNodeList childvalue;
            XmlDocument parserFullSrc2;

            parserFullSrc2 = new XmlDocument();
            // The list is expected in the second opera_method/parameter element of the reply.
            XmlNode tmpNode = input.SelectNodes("opera_method/parameter")[1];

            OperaPhoneManager.XmlParser recParser = new OperaPhoneManager.XmlParser();
            XmlDocument dh = new XmlDocument();
            // The text is first run through OperaPhoneManager.XmlParser, and its result is then
            // reloaded into the standard XmlDocument.
            dh = recParser.ParseString(tmpNode.InnerText);
            try
            {
                // A load failure reports the load error key at 100 percent and ends with false
                // before any row is added.
                parserFullSrc2.LoadXml(dh.InnerXml.ToString());
            }
            catch (System.Exception excc)
            {

                Logging.LoggingHandler.ExceptionLog(excc, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                worker.ReportProgress(100, "GUIActMsgLoadFPKError");
                return false;
            }
            // Each fpkfunction element becomes one function row, and its subfunctions and
            // parameters are attached to that row.
            childvalue = parserFullSrc2.SelectNodes("fpkfunctionlist/fpkfunction");

            // now i have the nodes of all fpk functions.

            //for process bar
            worker.ReportProgress(50, "GUIActMsgLoadFPKFct");

            fcounter = childvalue.Count;

            // All rows are written into the same cache that later download and upload steps read.
            dataCacheInstance = DataCacheFactoryFPKS.GetDataCacheFactory();
            for (pcounter = 0; pcounter < fcounter; pcounter++)
            {
                FPKDataCache.FPKFunctionsRow fct_row;
                string fid;
                string fname;
                string fdeflabel;
                bool lock_shift;
                bool lock_user;
                #region read FPK Functions Ids and Labels
                // functionid, functionname, defaultlabel, shiftallow and userallow are all
                // required; a missing element throws and ends the method with false.
                fid = childvalue[pcounter].SelectSingleNode("functionid").InnerText;
                fname = childvalue[pcounter].SelectSingleNode("functionname").InnerText;
                // Names and default labels are stored as translated text when a translation
                // exists, and otherwise with their markers removed.
                fname = GetFPKTranslationForString(fname);

                fdeflabel = childvalue[pcounter].SelectSingleNode("defaultlabel").InnerText;
                fdeflabel = GetFPKTranslationForString(fdeflabel);

                // Convert.ToBoolean accepts only "true" or "false" in any letter case; other text
                // throws and stops the import.
                lock_shift = Convert.ToBoolean(childvalue[pcounter].SelectSingleNode("shiftallow").InnerText);

                lock_user = Convert.ToBoolean(childvalue[pcounter].SelectSingleNode("userallow").InnerText);

                // The returned row is the parent for the subfunction or parameter rows added
                // below.
                fct_row = dataCacheInstance.AddFPKFunction(fid, fname, fdeflabel, lock_shift, lock_user);
                #endregion

                // The count decides the layout: parameters are attached to subfunctions when there
                // are any, and to the function itself otherwise.
                fct_args_per_node = childvalue[pcounter].SelectNodes("subfunction").Count;
                fargs = childvalue[pcounter].SelectNodes("subfunction");

                // case: we have any sub functions in this function
                if (fct_args_per_node != 0)
                {
                    FPKDataCache.FPKSubFunctionsRow subfunct_row;
                    string subfid;
                    string subfname;
                    string subfdeflabel;
                    string subfcaption;

                    #region read the sub functions
                    for (int subfctargs_per_node = 0; subfctargs_per_node < fct_args_per_node; subfctargs_per_node++)
                    {
                        // subfunctionid, subfunctionname and subdefaultlabel are required for
                        // every subfunction.
                        subfid = fargs[subfctargs_per_node].SelectSingleNode("subfunctionid").InnerText;

                        subfname = fargs[subfctargs_per_node].SelectSingleNode("subfunctionname").InnerText;
                        subfname = GetFPKTranslationForString(subfname);

                        // The caption is looked up only from the ids; the phone's text for it is
                        // not used.
                        subfcaption = GetCaptionForSubFunction(fid, subfid);

                        subfdeflabel = fargs[subfctargs_per_node].SelectSingleNode("subdefaultlabel").InnerText;
                        subfdeflabel = GetFPKTranslationForString(subfdeflabel);

                        // Each subfunction row is linked to its function row, and its parameters
                        // attach to it.
                        subfunct_row = dataCacheInstance.AddFPKSubFunction(fct_row, subfid, subfname, subfdeflabel, subfcaption);

                        #region read parameter inside FPK file
                        // A subfunction without a fctattributelist is stored with no parameters.
                        if (fargs[subfctargs_per_node].SelectSingleNode("fctattributelist") != null)
                        {
                            subpargs = fargs[subfctargs_per_node].SelectNodes("fctattributelist/fctattribute");
                            int subpargs_total = subpargs.Count;

                            for (int subargs_per_node = 0; subargs_per_node < subpargs_total; subargs_per_node++)
                            {
                                attributeCollec = subpargs[subargs_per_node].Attributes;

                                //determine position in XML
                                position = attributeCollec.GetNamedItem("position").InnerText;

                                // Every attribute needs position, value and readonly attributes;
                                // the caption comes from the function id, subfunction id and
                                // position.
                                caption = GetCaptionForParameter(fid, subfid, position);

                                //read the value
                                value = attributeCollec.GetNamedItem("value").InnerText;

                                //read the readonly parameter
                                flagReadOnly = attributeCollec.GetNamedItem("readonly").InnerText;

                                // The parameter row keeps the position as given by the phone, and
                                // the readonly text as read.
                                FPKDataCache.FPKParametersRow para_row_stru = dataCacheInstance.AddFPKParameters(subfunct_row, position, caption, flagReadOnly, value);

                                //now if there are inner elements, save them
                                if (subpargs[subargs_per_node].HasChildNodes == true)
                                {
                                    int iChild;
                                    int numberOfChilds;
                                    string data;

                                    // Each child element of an attribute becomes one allowed
                                    // value, stored with its raw text and its translation.
                                    numberOfChilds = subpargs[subargs_per_node].ChildNodes.Count;

                                    for (iChild = 0; iChild < numberOfChilds; iChild++)
                                    {
                                        data = subpargs[subargs_per_node].ChildNodes[iChild].InnerText.ToString();
                                        dataCacheInstance.AddFPKDataValue(para_row_stru, data, GetFPKTranslationForString(data));
                                    }//for
                                }//if (subpargs[subargs_per_node].HasChildNodes == true)
                            }//for
                        }// if (fargs[subfctargs_per_node].SelectSingleNode("fctattributelist") != null)
                        #endregion
                    }//for
                    #endregion

                }// if (fct_args_per_node != 0)
                else
                {
                    // Functions without subfunctions may still carry parameters directly; without
                    // a fctattributelist they get none.
                    if ((XmlElement)childvalue[pcounter].SelectSingleNode("fctattributelist") != null)
                    {
                        // the other special case:
                        // a) no subfunction inside
                        // b) but world reading function
                        // i have still to read the parameter as anywhere else
                        subpargs = childvalue[pcounter].SelectNodes("fctattributelist/fctattribute");
                        int parameter_total = subpargs.Count;

                        for (int parameter_per_fctnode = 0; parameter_per_fctnode < parameter_total; parameter_per_fctnode++)
                        {
                            attributeCollec = subpargs[parameter_per_fctnode].Attributes;
                            position = attributeCollec.GetNamedItem("position").InnerText;

                            // The caption key here uses only the function id and position, through
                            // the two-argument overload.
                            caption = GetCaptionForParameter(fid, position);

                            //read the value
                            value = attributeCollec.GetNamedItem("value").InnerText;

                            //read the readonly parameter
                            flagReadOnly = attributeCollec.GetNamedItem("readonly").InnerText;

                            // Parameters are attached directly to the function row in this case.
                            FPKDataCache.FPKParametersRow para_row = dataCacheInstance.AddFPKParameters(fct_row, position, caption, flagReadOnly, value);

                            //now if there are inner elements, save them
                            if (subpargs[parameter_per_fctnode].HasChildNodes == true)
                            {
                                int iChild;
                                int numberOfChilds;
                                string data;

                                numberOfChilds = subpargs[parameter_per_fctnode].ChildNodes.Count;

                                for (iChild = 0; iChild < numberOfChilds; iChild++)
                                {
                                    data = subpargs[parameter_per_fctnode].ChildNodes[iChild].InnerText.ToString();
                                    // Child elements become allowed values, as in the subfunction
                                    // case.
                                    dataCacheInstance.AddFPKDataValue(para_row, data, GetFPKTranslationForString(data));

                                }//for
                            }//if (subpargs[parameter_per_fctnode].HasChildNodes == true)
                        }//for

                    }//if ((XmlElement)childvalue[pcounter].SelectSingleNode("fctattributelist") != null)

                }//else
            }//for

            //for updating process bar:
            worker.ReportProgress(75, "GUIActMsgLoadFPKFct");

            //for updating process bar:
            worker.ReportProgress(100, "GUIActMsgLoadFPKFct");
            // The two final reports move the progress bar through 75 to 100 percent once all
            // functions are stored.
            return true;
        }
        catch (System.Exception excc2)
        {
            // Any exception, such as a missing element or bad boolean text, is logged and returns
            // false without a progress message.
            Logging.LoggingHandler.ExceptionLog(excc2, Logging.EXCEPTIONPOLICY.LOG_ONLY);
            return false;
        }
    }


    /// <summary>
    /// help function
    /// </summary>
    /// <param name="worker"></param>
    /// <param name="e"></param>
    /// <param name="inputFPKS"></param>
    /// <returns></returns>
    private bool SaveFPKS(BackgroundWorker worker, DoWorkEventArgs e, XmlDocument inputFPKS)
    {
        // Parses the key data and adds one user-table row per fpk element, appending each returned
        // row to the ArrayList in e.Result; that list must already exist, as DownloadFPKS or
        // StoreFPKSFunctions ensure.
        string parameterFunctionID;
        bool parameterIsLocked;
        string parameterLabel;
        string keyName;
        string keyID;


        ArrayList memory;
        try
        {
            // parse response with the own parser first, then load it into the .net xml parser.
            XmlDocument parserFullSrc2;
            parserFullSrc2 = new XmlDocument();

            // A null e.Result makes the first Add below throw, and the catch turns that into an
            // error report and false.
            memory = (ArrayList)e.Result;


            Logging.LoggingHandler.Log("FPKSConsistencyChecker:SaveFPKS: Entering.", Logging.LOGCATEGORY.COMMUNICATION, 0, Logging.LOGSEVERITY.DEBUGGING);

            //for updating process bar:
            worker.ReportProgress(50, "GUIActMsgLoadFPKdata");

            // Takes the text of the first child of the second parameter element, which holds the
            // key list.
            XmlNode tmpNode = inputFPKS.SelectNodes("opera_method/parameter")[1].FirstChild;
            OperaPhoneManager.XmlParser recParser = new OperaPhoneManager.XmlParser();
            XmlDocument dh = new XmlDocument();
            // As for the function list, the text goes through OperaPhoneManager.XmlParser before
            // the standard parser loads it.
            dh = recParser.ParseString(tmpNode.InnerText);

            try
            {
                // A load failure reports the error key at 100 percent and adds no rows.
                parserFullSrc2.LoadXml(dh.InnerXml.ToString());
            }
            catch (System.Exception excc)
            {
                Logging.LoggingHandler.ExceptionLog(excc, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                worker.ReportProgress(100, "GUIActMsgError");
                return false;
            }



            XmlNodeList keys;

            // Each fpk element in the list becomes one table row.
            keys = parserFullSrc2.SelectNodes("fpklist/fpk");

            int argn;

            int memorySize;

            memorySize = 0;
            memorySize = keys.Count;

            String fsubctid = null;

            DataCacheFactoryFPKS dataCache;
            ArrayList fpkrow;

            dataCache = DataCacheFactoryFPKS.GetDataCacheFactory();

            for (argn = 0; argn < memorySize; argn++)
            {
                // key, locked, label and functionid elements are required in every fpk; a missing
                // one throws and ends the method with false.
                keyID = keys[argn].SelectSingleNode("key").InnerText;

                // The display name comes from localization, falling back to the key id.
                keyName = GetKeyNameForID(keyID);

                // An empty locked element counts as not locked; any other text must be a boolean
                // word, or the import stops.
                if (keys[argn].SelectSingleNode("locked").InnerText.Length != 0)
                {
                    parameterIsLocked = Convert.ToBoolean(keys[argn].SelectSingleNode("locked").InnerText);

                }
                else
                {
                    parameterIsLocked = false;
                }



                // An empty label element is stored as an empty string.
                if (keys[argn].SelectSingleNode("label").InnerText.Length != 0)
                {
                    parameterLabel = keys[argn].SelectSingleNode("label").InnerText;

                }
                else
                {
                    parameterLabel = "";
                }



                parameterFunctionID = keys[argn].SelectSingleNode("functionid").InnerText;

                Int32 subfunctionid_per_fctnode;
                // Only the first subfunction element of a key is read; any others are ignored.
                subfunctionid_per_fctnode = keys[argn].SelectNodes("subfunction").Count;

                XmlNodeList pargs;

                if (subfunctionid_per_fctnode != 0)
                {
                    // The subfunction id is stored in its own field, ahead of the setting values.
                    fsubctid = keys[argn].SelectNodes("subfunction")[0].SelectSingleNode("subfunctionid").InnerText;

                    if (keys[argn].SelectNodes("subfunction")[0].SelectSingleNode("fctattributelist") != null)
                    {
                        pargs = keys[argn].SelectNodes("subfunction")[0].SelectNodes("fctattributelist/fctattribute");
                        int parg_total;
                        parg_total = pargs.Count;

                        fpkrow = new System.Collections.ArrayList();

                        int bargn;

                        for (bargn = 0; bargn < parg_total; bargn++)
                        {
                            XmlAttributeCollection col;
                            col = pargs[bargn].Attributes;


                            string position = col.GetNamedItem("position").InnerText;

                            //read the value
                            string value = col.GetNamedItem("value").InnerText;

                            // Values are stored in element order; the position attribute does not
                            // change where a value lands.
                            fpkrow.Add(value);

                        }//for

                        int count;
                        // Pads the list to twenty entries; with 3 attributes, 17 empty strings are
                        // added, and with twenty or more nothing is added.
                        for (count = 0; count < 20 - parg_total; count++)
                        {

                            fpkrow.Add("");

                        }

                        // This call takes the subfunction id and nineteen values, so fpkrow[0]
                        // through fpkrow[18] are passed and any further values are dropped.
                        memory.Add(dataCache.AddRowToFPK_UserConfig_StandardTable(keyID, keyName, parameterFunctionID, parameterLabel, parameterIsLocked, fsubctid, fpkrow[0].ToString(), fpkrow[1].ToString(), fpkrow[2].ToString(), fpkrow[3].ToString(), fpkrow[4].ToString(), fpkrow[5].ToString(), fpkrow[6].ToString(), fpkrow[7].ToString(), fpkrow[8].ToString(), fpkrow[9].ToString(), fpkrow[10].ToString(), fpkrow[11].ToString(), fpkrow[12].ToString(), fpkrow[13].ToString(), fpkrow[14].ToString(), fpkrow[15].ToString(), fpkrow[16].ToString(), fpkrow[17].ToString(), fpkrow[18].ToString()));


                    }// if (keys[argn].SelectNodes("subfunction")[0].SelectSingleNode("fctattributelist") != null)
                    else
                    {
                        // A subfunction without an attribute list still gets a full row, with
                        // every setting empty.
                        ArrayList absSave;
                        absSave = new System.Collections.ArrayList();

                        int var;
                        for (var = 0; var < 20; var++)
                        {

                            absSave.Add("");

                        }

                        // Every entry of absSave is empty, so the row gets the subfunction id and
                        // nineteen empty values.
                        memory.Add(dataCache.AddRowToFPK_UserConfig_StandardTable(keyID, keyName, parameterFunctionID, parameterLabel, parameterIsLocked, fsubctid, absSave[0].ToString(), absSave[1].ToString(), absSave[2].ToString(), absSave[3].ToString(), absSave[4].ToString(), absSave[5].ToString(), absSave[6].ToString(), absSave[8].ToString(), absSave[8].ToString(), absSave[10].ToString(), absSave[10].ToString(), absSave[12].ToString(), absSave[12].ToString(), absSave[13].ToString(), absSave[14].ToString(), absSave[15].ToString(), absSave[16].ToString(), absSave[17].ToString(), absSave[18].ToString()));


                    }

                }// if (subfunctionid_per_fctnode != 0)
                else
                {
                    // Keys without a subfunction take their values straight from the fpk's own
                    // attribute list.
                    if (keys[argn].SelectSingleNode("fctattributelist") != null)
                    {
                        pargs = keys[argn].SelectNodes("fctattributelist/fctattribute");

                        int parg_total;
                        parg_total = pargs.Count;


                        ArrayList pargdbv;
                        pargdbv = new System.Collections.ArrayList();

                        int bargn;
                        for (bargn = 0; bargn < parg_total; bargn++)
                        {
                            XmlAttributeCollection col;
                            col = pargs[bargn].Attributes;


                            string position = col.GetNamedItem("position").InnerText;

                            //read the value
                            string value = col.GetNamedItem("value").InnerText;
                            //to secure special chars in fpk systematic

                            if (parameterFunctionID == "30")
                            {
                                // Reverses the character mapping used on upload for function 30,
                                // so » becomes > again, « becomes < and ¬ becomes -.
                                value = value.Replace("»", ">");
                                value = value.Replace("«", "<");
                                value = value.Replace("¬", "-");
                            }

                            pargdbv.Add(value);



                        }

                        int count;
                        // Pads to twenty entries, as in the subfunction case.
                        for (count = 0; count < 20 - parg_total; count++)
                        {

                            pargdbv.Add("");
                        }//for

                        // This call takes no subfunction id and twenty values, pargdbv[0] through
                        // pargdbv[19].
                        memory.Add(dataCache.AddRowToFPK_UserConfig_StandardTable(keyID, keyName, parameterFunctionID, parameterLabel, parameterIsLocked, pargdbv[0].ToString(), pargdbv[1].ToString(), pargdbv[2].ToString(), pargdbv[3].ToString(), pargdbv[4].ToString(), pargdbv[5].ToString(), pargdbv[6].ToString(), pargdbv[7].ToString(), pargdbv[8].ToString(), pargdbv[9].ToString(), pargdbv[10].ToString(), pargdbv[11].ToString(), pargdbv[12].ToString(), pargdbv[13].ToString(), pargdbv[14].ToString(), pargdbv[15].ToString(), pargdbv[16].ToString(), pargdbv[17].ToString(), pargdbv[18].ToString(), pargdbv[19].ToString()));

                    }
                    else
                    {
                        // A key with neither subfunction nor attribute list is stored with twenty
                        // empty values.
                        ArrayList pargdbv2;
                        pargdbv2 = new System.Collections.ArrayList();
                        int var;
                        for (var = 0; var < 20; var++)
                        {
                            pargdbv2.Add("");

                        }

                        memory.Add(dataCache.AddRowToFPK_UserConfig_StandardTable(keyID, keyName, parameterFunctionID, parameterLabel, parameterIsLocked, pargdbv2[0].ToString(), pargdbv2[1].ToString(), pargdbv2[2].ToString(), pargdbv2[3].ToString(), pargdbv2[4].ToString(), pargdbv2[5].ToString(), pargdbv2[6].ToString(), pargdbv2[7].ToString(), pargdbv2[8].ToString(), pargdbv2[9].ToString(), pargdbv2[10].ToString(), pargdbv2[11].ToString(), pargdbv2[12].ToString(), pargdbv2[13].ToString(), pargdbv2[14].ToString(), pargdbv2[15].ToString(), pargdbv2[16].ToString(), pargdbv2[17].ToString(), pargdbv2[18].ToString(), pargdbv2[19].ToString()));

                    }
                }



            }// for (argn = 0; argn < memorySize; argn++)


            //for updating process bar:
            worker.ReportProgress(75, "GUIActMsgLoadFPKdata");

            //for updating process bar:
            worker.ReportProgress(100, "GUIActMsgReady");
            // Reaching here means every fpk element was stored; the progress bar ends on the ready
            // message key.
            return true;

        }//try
        catch (System.Exception exc)
        {
            // Any exception, including a missing required element or a bad locked value, is
            // logged, reported as an error and returns false; rows added before it stay in the
            // cache.
            Logging.LoggingHandler.ExceptionLog(exc, Logging.EXCEPTIONPOLICY.LOG_ONLY);
            //for updating process bar:
            worker.ReportProgress(100, "GUIActMsgError");
            return false;
        }
    }//SaveFPKS

}
