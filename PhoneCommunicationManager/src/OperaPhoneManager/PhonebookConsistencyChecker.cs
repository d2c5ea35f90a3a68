/*
 * Moves phonebook, group and image data between the PC side and the phone by sending XML request
 * documents through the message multiplexer and reading each reply with GetPhonebookResponse,
 * which returns null when no reply arrives. SendPhonebook pushes groups, images, a delete message
 * and two batches of chunked entry writes, then folds every acknowledgement into one boolean.
 * GetPhonebook pulls groups, images, the phonebook dimensions and then every entry in 32-entry
 * pages. The StoreMessageTo methods turn replies into grid rows and append them to the ArrayList
 * held in the worker's DoWorkEventArgs.Result, so the methods share that list along with the
 * RequestDone, RequestOk and dimension fields. SetMessageMultiplexerInstance has to be called
 * before SetFileLinkManagerInstance and before any request method.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Windows.Forms;
using Logging;
namespace OperaPhoneManager
{
    public partial class PhonebookConsistencyChecker
    {
        #region Members
        
        #region Instances of other classes
        /// <summary>
        /// Carries every request to the phone and hands back the replies; it is null until
        /// SetMessageMultiplexerInstance runs.
        /// </summary>
        private MessageMultiplexer MessageMultiplexerInstance;
        /// <summary>
        /// Used for file listings, transfers, deletes and free-space queries; it receives the
        /// multiplexer in SetFileLinkManagerInstance.
        /// </summary>
        private PhoneCommunicationManager.FileLinkManager FileLinkManagerInstance;
        /// <summary>
        /// Turns the literal XML request strings built in this class into XmlDocument objects
        /// before they are sent.
        /// </summary>
        private XmlParser XmlParserInstance;
        #endregion 
        #region Flags
        /// <summary>
        /// False from StartRequest until a GetPhonebook or SendPhonebook run reaches one of the
        /// exits that set it back; cancellation exits and some timeout exits leave it false.
        /// </summary>
        bool RequestDone;
        /// <summary>
        /// Overall status of a download: GetPhonebook sets it true at the start, and the reply
        /// parsers clear it on any non-SUCCESS acknowledgement or unknown parameter.
        /// </summary>
        bool RequestOk;
        #endregion
        #region Data saved for error handling
        
        // Dimensions of the phonebook. Needed for the writePbData
        int dimPhoneBookNumberOfEntries;
        /// <summary>
        /// Returned by getPhoneBookMaxNumberOfEntries; it holds zero until a getPbDimensions reply
        /// has been parsed.
        /// </summary>
        int dimPhoneBookMaxNumberOfEntries;

        // Need to get the Group dimensions because of current limitations on devices
        int dimGroupNumberOfEntries;
        /// <summary>
        /// Filled from the getGroupDimensions reply in GetGroups together with the two fields
        /// around it; the name limit comes from the fieldSize element.
        /// </summary>
        int dimGroupMaxNumberOfEntries;
        int dimGroupMaxNameLimit;

        /// <summary>
        /// Holds "uniqueid=ExternalID" strings for the entries of the reply being stored; the
        /// callers clear it around each stored message, so it only covers recent replies.
        /// </summary>
        System.Collections.ArrayList pairsExternalidUniqueid;
        #endregion

        #endregion Members

        #region Constructor
        /// <summary>
        /// Starts idle, so isRequestDone reports true before any request; the multiplexer and file
        /// link manager are still unset and must be injected before any transfer.
        /// </summary>
        public PhonebookConsistencyChecker()
        {
            XmlParserInstance   = new XmlParser();
            RequestDone         = true;
            pairsExternalidUniqueid = new System.Collections.ArrayList();
            pairsExternalidUniqueid.Clear();
        }
        #endregion constructor

        #region DordeRixManagerEvent handling
        public event SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;
        #endregion DordeRixManagerEventEvent handling

        /// <summary>
        /// Polled to see whether the current phonebook transfer has finished; see RequestDone for
        /// which exits set it.
        /// </summary>
        public bool isRequestDone()
        {
            return RequestDone;
        }

        /// <summary>
        /// Marks a request as running; it does nothing with the worker or the event arguments.
        /// </summary>
        public void StartRequest(BackgroundWorker worker, DoWorkEventArgs e)
        {
            RequestDone = false;
        }

        /// <summary>
        /// Gives the maxEntries value of the last parsed getPbDimensions reply, or zero if none has
        /// been parsed.
        /// </summary>
        public int getPhoneBookMaxNumberOfEntries()
        {
            return dimPhoneBookMaxNumberOfEntries;
        }

        /// <summary>
        /// Gives the maxEntries value from the last getGroupDimensions reply read by GetGroups.
        /// </summary>
        public int getGroupMaxNumberOfEntries()
        {
            return dimGroupMaxNumberOfEntries;
        }
        /// <summary>
        /// Must be called before SetFileLinkManagerInstance, which forwards whatever this field
        /// holds at that moment.
        /// </summary>
        public void SetMessageMultiplexerInstance(MessageMultiplexer mmInstance)
        {
            MessageMultiplexerInstance = mmInstance;
        }

        /// <summary>
        /// Passes the current multiplexer on to the file link manager, so if
        /// SetMessageMultiplexerInstance hasn't run yet the file link manager gets null.
        /// </summary>
        public void SetFileLinkManagerInstance(PhoneCommunicationManager.FileLinkManager flmInstance)
        {
            FileLinkManagerInstance = flmInstance;

            flmInstance.SetMessageMultiplexerInstance(MessageMultiplexerInstance);
        }
     
        /// <summary>
        /// Uses the old command interface (bUseNewCmdIfc false) for the image and ringtone paths.
        /// </summary>
        public bool SendPhonebook(BackgroundWorker worker, DoWorkEventArgs e)
        {
            bool bResult = SendPhonebook(worker, e, false);

            return bResult;
        }

        /// <summary>
        /// Saves the edited phonebook to the phone in a fixed order: groups, images, the delete
        /// message, the modified entries and then the new entries, checking for cancellation
        /// between stages. Each stage records its own success flag, and the result is true only
        /// when all of them hold and no memory-full reply was seen. On normal completion or an
        /// exception e.Result is replaced by a two-item list of the status text and the row list;
        /// early returns for cancel or timeout leave the row list itself in e.Result.
        /// </summary>
        public bool SendPhonebook(BackgroundWorker worker, DoWorkEventArgs e, bool bUseNewCmdIfc)
        {
            bool result = false;
            int i = 0;
            // Stays at this value unless a memory-full case sets the phonebook-full text; it
            // becomes the first item of the list put into e.Result.
            string SendStatus = "Error:";
            Boolean SendAllGroupsOk = true;
            // Code from SendImages: 1 counts as success and 0 is treated as the phone being full;
            // any other value only marks the image stage as failed.
            int ret = 1;
            Boolean SendImagesOk = true;
            Boolean DeleteSucceeded = true;
            Boolean FilesFull = false;
            string nodename;

            try
            {
                // Passed, initially empty, to SendImages and to both chunked write calls.
                NameValueCollection Selection = new NameValueCollection();
                // Note! result is an arraylist, because when working with grids.
                // It must be passed with the e.Result to worker complete event!!!
                ArrayList ResultArrayList = null;
                // Reusing an existing list keeps rows that earlier steps of the same worker run
                // already added.
                if (e.Result != null)
                    ResultArrayList = (System.Collections.ArrayList)e.Result; // Note, reuse the one already existing
                else
                {
                    ResultArrayList = new System.Collections.ArrayList();
                }
                e.Result = ResultArrayList;
                worker.ReportProgress(0, "GUIActMsgSavePB");
                LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: Entered", LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                // e.Argument must be an ArrayList of at least nine items: the first six are
                // skipped and items 7, 8 and 9 are the modified-entries write, new-entries write
                // and delete documents, any of which may be null to skip that stage. With fewer
                // items Current throws and the catch below ends the run.
                IEnumerator enu = ((ArrayList)e.Argument).GetEnumerator();
                for (int j = 0; j<6; j++)
                {
                    enu.MoveNext();
                }
                enu.MoveNext();
                XmlDocument xmlmessageWritePB_1 = (XmlDocument)enu.Current;
                enu.MoveNext();
                XmlDocument xmlmessageWritePB_2 = (XmlDocument)enu.Current;
                enu.MoveNext();
                XmlDocument xmlmessageDeleteEntries = (XmlDocument)enu.Current;

                // Send the groups first, it's easier ( Only 1 message )
                if (worker.CancellationPending == true)
                {
                    LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: cancel",
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                    e.Cancel = true;
                    return false;
                }
                // With the WorkPointLo feature set, groups and images are not sent at all and both
                // stages count as successful.
                if (PhoneCommunicationManager.StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isWorkPointLo())
                    SendAllGroupsOk = true;
                else
                {
                    // Cancellation is checked again right after this call because SendGroups
                    // itself never looks at CancellationPending.
                    SendAllGroupsOk = SendGroups(worker, bUseNewCmdIfc);

                    if (worker.CancellationPending == true)
                    {
                        LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: cancel groups",
                                LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                        e.Cancel = true;
                        return false;
                    }
                }
                // Send the image files to the phone
                if (PhoneCommunicationManager.StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isWorkPointLo())
                    ret = 1;
                else
                    ret = SendImages(worker, e, Selection, bUseNewCmdIfc);
                // For checking if sending the file succeeds...
                if (ret == 1)
                {
                    SendImagesOk = true;
                }
                else
                {
                    SendImagesOk = false;
                    // Only 0 is read as out of space; a negative code fails the stage without
                    // setting the full flag or the full status text.
                    if (ret == 0)
                    {
                        FilesFull = true;
                        SendStatus = "Error:Phonebook full!";
                    }
                }

                if (worker.CancellationPending == true)
                {
                    LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: cancel images",
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                    e.Cancel = true;
                    return false;
                }

                // Deletions go before the writes. A missing reply ends the run with false and
                // without the final e.Result packaging, while a non-SUCCESS acknowledgement only
                // clears DeleteSucceeded and the run goes on.
                if (xmlmessageDeleteEntries != null)
                {
                    MessageMultiplexerInstance.SendMessageToPhone(xmlmessageDeleteEntries);
                    // Reports 90 percent here, before the write stages report their own progress
                    // from 0 to 79.
                    worker.ReportProgress(90, "GUIActMsgDelEntries");
                    XmlDocument responseMessage_00_03 = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                    if(responseMessage_00_03 == null) 
                    {
                        worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
                        return false;
                    }
                    XmlNodeList xmlnodelist_00_03 = responseMessage_00_03.GetElementsByTagName("parameter");
                    for (int n = 0; n < xmlnodelist_00_03.Count; n++)
                    {
                        nodename = xmlnodelist_00_03[n].Attributes.GetNamedItem("name").InnerText;
                        // Only the Acknowledge parameter is checked in this reply; other parameter
                        // names are ignored, unlike in the delete-all methods.
                        if (nodename == "Acknowledge" && xmlnodelist_00_03[n].InnerText.Trim() != "SUCCESS")
                            DeleteSucceeded = false;
                    }

                }

                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return false;
                }

                // Obtain the actual phonebook dimensions from the phone.
                string xmlmessagetoPhone;
                // The dimensions are fetched just before writing because the new-entries chunker
                // below is given the current entry count and the capacity of the phone.
                xmlmessagetoPhone =
                    "<opera_method method=\"getPbDimensions\" type=\"request\" />";
                XmlDocument xmlmessageReadPbDimensions = XmlParserInstance.ParseString(xmlmessagetoPhone);
                LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: Sending getPbDimensions to phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                MessageMultiplexerInstance.SendMessageToPhone(xmlmessageReadPbDimensions);

                LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: Waiting for getPbDimensions response from phone.", 
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                XmlDocument responseMessage_2 = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                // Unlike the other timeouts in this method, this one also marks the request as
                // done and failed.
                if (responseMessage_2 == null)
                {
                    worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
                    RequestDone = true;
                    RequestOk = false;
                    return false;
                }

                LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: Response for getPbDimensions from phone arrived. Parsing...",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                XmlNodeList xmlnodelist_2 = responseMessage_2.GetElementsByTagName("parameter");
                XmlDocument subxml_2 = new XmlDocument();

                // Acknowledge and PhonebookDimensions are the expected parameters; any other name
                // clears RequestOk, which does not feed into this method's return value.
                for (int j = 0; j < xmlnodelist_2.Count; j++)
                {
                    nodename = xmlnodelist_2[j].Attributes.GetNamedItem("name").InnerText;
                    switch (nodename)
                    {

                        case "Acknowledge":
                            if (xmlnodelist_2[j].InnerText.Trim() != "SUCCESS")
                                RequestOk = false;
                            break;
                        case "PhonebookDimensions":
                            // The dimensions arrive as an XML string inside the parameter text and
                            // are parsed as a separate document, e.g. numEntries 70 and maxEntries
                            // 500; a missing element makes SelectSingleNode return null and the
                            // resulting exception ends the run in the catch.
                            StringReader stringrdr = new StringReader(xmlnodelist_2[j].InnerText.ToString().Trim());
                            subxml_2.Load(stringrdr);

                            XmlNode tempnode_2;

                            tempnode_2 = subxml_2.SelectSingleNode("//numEntries");
                            dimPhoneBookNumberOfEntries = (int)Convert.ToInt64(tempnode_2.InnerText);
                            tempnode_2 = subxml_2.SelectSingleNode("//maxEntries");
                            dimPhoneBookMaxNumberOfEntries = (int)Convert.ToInt64(tempnode_2.InnerText);

                            break;
                        default:
                            RequestOk = false;
                            break;
                    }
                }

                // Split the data into multiple messages, and send message by message to the server.
                int index2 = 0;
                Boolean bSendNewEntriesOk = true;
            
                if (xmlmessageWritePB_1 != null)
                {
                    LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: sendwritemessagechunked enter",
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                    // Modified entries are written with zero count and zero capacity, unlike the
                    // new entries below; the call returns how many messages it sent, and exactly
                    // that many replies are read back.
                    int num_messagelist_3 = MessageMultiplexerInstance.SendPbWriteMessageChunked(xmlmessageWritePB_1, ref index2, Selection, 0, 0);
                    LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: sendwritemessage exit",
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                    // Progress for this stage spans 0 to 39: with 4 messages the loop reports 0,
                    // 10, 20 and 30, each before reading the matching reply.
                    for (int i2 = 0; i2 < num_messagelist_3; i2++)
                    {
                        // Count the slotpercentage (reached full blocks)
                        int slotpercentage = (int)(Math.Floor((double)i2 * 40 / (double)num_messagelist_3) + 0);

                        // Update the send progression
                        worker.ReportProgress(slotpercentage, "GUIActMsgSendModEntries");

                        // Receive the respons message from Control
                        XmlDocument responseMessage = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                        // A missing reply abandons the run with false, skipping the final e.Result
                        // packaging and leaving RequestDone as it was.
                        if (responseMessage == null)
                        {
                            worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
                            return false;
                        }
                        XmlNodeList nodelist = responseMessage.GetElementsByTagName("parameter");
                        for (int j = 0; j < nodelist.Count; j++)
                        {
                            nodename = nodelist[j].Attributes.GetNamedItem("name").InnerText;

                            if (nodename == "Acknowledge")
                            {
                                // ERROR_MemoryFull sets the full flag and status text instead of
                                // bSendNewEntriesOk; any other text besides SUCCESS clears
                                // bSendNewEntriesOk.
                                if (nodelist[j].InnerText.Trim() == "ERROR_MemoryFull")
                                {
                                    FilesFull = true;
                                    SendStatus = "Error:Phonebook full!";
                                }
                                else if (nodelist[j].InnerText.Trim() != "SUCCESS")
                                    bSendNewEntriesOk = false;
                                // case of UniqueidInUse: we ignore it here since in this
                                // case we have already uploaded the unique ids of the entries
                            }
                        }
                    }
                }
                // Second handle the new entries, as always
                if (worker.CancellationPending == true)
                {
                    LoggingHandler.Log("PhonebookConsistencyChecker:SendPhonebook: canel last",
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                    e.Cancel = true;
                    return false;
                }

                // Starts at zero for the new-entries batch, as index2 did for the modified batch.
                int indexA = 0;
                Boolean bHandleNewBookEntriesOk = true;
                if (xmlmessageWritePB_2 != null)
                {
                    // New entries get the count and capacity read from getPbDimensions, e.g. 480
                    // of 500. A return of -1 is treated as the phonebook being full, and the reply
                    // loop below then runs zero times.
                    int num_messagelist_3 = MessageMultiplexerInstance.SendPbWriteMessageChunked(xmlmessageWritePB_2, ref indexA, Selection, dimPhoneBookNumberOfEntries, dimPhoneBookMaxNumberOfEntries);
                    if (-1 == num_messagelist_3)
                    {
                        SendStatus = "Error:Phonebook full!";
                        FilesFull = true;
                    }
                    // Progress for this stage spans 40 to 79: with 4 messages the reports are 40,
                    // 50, 60 and 70.
                    for (int i2 = 0; i2 < num_messagelist_3; i2++)
                    {
                        // Count the slotpercentage (reached full blocks)
                        int slotpercentage = (int)(Math.Floor((double)i2 * 40 / (double)num_messagelist_3) + 40);

                        // Update the send progression
                        worker.ReportProgress(slotpercentage, "GUIActMsgSendNewEntries");

                        // Receive the respons message from Control
                        XmlDocument responseMessage = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                        if (responseMessage == null)
                        {
                            worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
                            return false;
                        }
                        XmlNodeList nodelist = responseMessage.GetElementsByTagName("parameter");
                        for (int j = 0; j < nodelist.Count; j++)
                        {
                            nodename = nodelist[j].Attributes.GetNamedItem("name").InnerText;

                            if (nodename == "Acknowledge")
                            {
                                // Same rule as the modified batch: memory-full sets the full flag,
                                // any other non-SUCCESS text clears bHandleNewBookEntriesOk.
                                if (nodelist[j].InnerText.Trim() == "ERROR_MemoryFull")
                                {
                                    FilesFull = true;
                                    SendStatus = "Error:Phonebook full!";
                                }
                                else if (nodelist[j].InnerText.Trim() != "SUCCESS")
                                    bHandleNewBookEntriesOk = false;
                                // case of UniqueidInUse: we ignore it here since in this
                                // case we have already uploaded the unique ids of the entries
                            }
                        }
                        // Add results to result arraylist, to be transferred to operacontol to fill in the grid
                        if (bHandleNewBookEntriesOk == true)
                        {
                            // While every acknowledgement of the batch has been SUCCESS, each
                            // reply is stored as grid rows, with the pair list cleared first so it
                            // holds only this reply's entries. Once a reply fails, no later reply
                            // of the batch is stored, because the flag is never set back to true.
                            pairsExternalidUniqueid.Clear();
                            StoreMessageToPhonebookDataCache(worker, e, responseMessage);
                        }
                    }
                }

                // Every stage flag must hold and no memory-full reply may have been seen; e.g. one
                // ERROR_MemoryFull acknowledgement makes the result false even though the entry
                // flags stay true.
                if ((SendAllGroupsOk == true) && (SendImagesOk == true) && (DeleteSucceeded == true)
                        && (bSendNewEntriesOk == true) && (bHandleNewBookEntriesOk == true)
                        && (FilesFull == false)
                        )
                {
                    i = 1;
                }
                else
                {
                    i = 0;
                }

                // RequestDone is set here only on the path that ran through all stages.
                result = Convert.ToBoolean(i);
                RequestDone = true;
                // Updated progression, when ready.
                if (result == true)
                {
                    worker.ReportProgress(100, "GUIActMsgPBSaveSucc");
                }
                else
                {
                    worker.ReportProgress(100, "GUIActMsgPBSaveError");
                }
            }
            catch (System.Exception Exception)
            {
                // Any exception is logged and swallowed; result stays false and the packaging
                // below still runs.
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
            }

            // For return to DoWorkComponent, in case of someone needing this information.
            ArrayList retvals = new ArrayList();
            // The row list is taken back from e.Result and wrapped with the status text as
            // [SendStatus, rows], which replaces e.Result for the completion handler.
            ArrayList LoadResultArrayList;
            // If e.Result is null at this point, an empty list takes the place of the rows.
            if (e.Result != null)
                LoadResultArrayList = (System.Collections.ArrayList)e.Result;
            else
                LoadResultArrayList = new System.Collections.ArrayList();

            retvals.Add(SendStatus);
            retvals.Add(LoadResultArrayList);
            e.Result = retvals;
            return result;
        }

        /// <summary>
        /// Reads groups, images and the full phonebook from the phone into the row list in
        /// e.Result. All readPbData requests are sent first, in 32-entry pages plus one smaller
        /// page for the remainder, and only then are the replies read back in the same order and
        /// stored. Progress runs 1 to 9 while requesting and from 9 up to below 99 while reading,
        /// with GetImages reporting 100 on its own in between; cancellation is checked before each
        /// step and leaves RequestDone false.
        /// </summary>
        public void GetPhonebook(BackgroundWorker worker, DoWorkEventArgs e, bool bUseNewCmdIfc)
        {
            // Note! result is an arraylist, because when working with grids.
            // It must be passed with the e.Result to worker complete event!!!
            ArrayList resultArrayList = null;

            // Compared with isFPKEnabled at the end: the Ready message is reported only when that
            // flag is false.
            bool bIsKeyActive = true;
            try
            {
                if (e.Result != null)
                    resultArrayList = (System.Collections.ArrayList)e.Result; // Note, reuse the one already existing
                else
                {
                    resultArrayList = new System.Collections.ArrayList();
                }
                e.Result = resultArrayList;

                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Entering.", LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                // For request completion status
                RequestOk = true;
                // The number of entries requested per message.
                int amount = 32;
                // Get Groups
                worker.ReportProgress(1, "GUIActMsgDownloadGroup");
                XmlDocument responseMessage_01 = new XmlDocument();
                PhoneCommunicationManager.DataCacheFactory datacachefactory = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory();

                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                int i;
                string destPathAndFilename;

                // Groups, images and image files are read only when WorkPointLo is not set.
                if (PhoneCommunicationManager.StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isWorkPointLo() == false)
                {
                    if (GetGroups(worker, e) == false)
                        RequestOk = false;

                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // GetImages adds image rows to e.Result; a failure there only clears RequestOk
                    // and the download goes on.
                    if (GetImages(worker, e, bUseNewCmdIfc) == false)
                        RequestOk = false;

                    // get images from all phone index files
                    ArrayList imagepaths = FileLinkManagerInstance.getImageList(bUseNewCmdIfc);

                    // A null listing or any file whose download returns an empty path clears
                    // RequestOk; the loop still tries the remaining files.
                    if (imagepaths == null)
                        RequestOk = false;
                    else
                    {                     
                        for (i = 0; i < imagepaths.Count; i++)
                        {
                            // Each listed image is copied from the phone; the returned local path
                            // is only checked for being empty.
                            destPathAndFilename = FileLinkManagerInstance.getFile(worker, imagepaths[i].ToString());

                            if (destPathAndFilename == "")
                                RequestOk = false;
                        }
                    }
                }
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                // From here on progress 2 to 9 covers the request phase.
                worker.ReportProgress(2, "GUIActMsgDownloadPB");
                string xmlmessage = "<opera_method method=\"getPbDimensions\" type=\"request\" />";
                XmlDocument responseMessage_02 = XmlParserInstance.ParseString(xmlmessage);

                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Sending getPbDimensions to phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                MessageMultiplexerInstance.SendMessageToPhone(responseMessage_02);
                
                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Waiting for getPbDimensions response from phone.", 
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                // The variable that held the request document is reused for the reply.
                responseMessage_02 = MessageMultiplexerInstance.GetPhonebookResponse(worker);

                // A timeout here ends the download as done and failed before any entry is
                // requested.
                if (responseMessage_02 == null)
                {
                    worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
                    RequestDone = true;
                    RequestOk = false;
                    return;
                }

                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Response for getPbDimensions from phone arrived. Parsing...",
                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                XmlNodeList xmlnodelist_02 = responseMessage_02.GetElementsByTagName("parameter");

                // Acknowledge and PhonebookDimensions are the expected parameters; any other name
                // clears RequestOk while the loop goes on.
                for (i = 0; i < xmlnodelist_02.Count; i++)
                {
                    // Retrieve some data from the response for the Protocol item
                    string tempstr_02;
                    tempstr_02 = xmlnodelist_02[i].Attributes.GetNamedItem("name").InnerText;
                    switch (tempstr_02)
                    {
                        case "Acknowledge":
                            if (xmlnodelist_02[i].InnerText.Trim() != "SUCCESS")
                                RequestOk = false;
                            break;
                        case "PhonebookDimensions":
                            XmlDocument subxml_02 = new XmlDocument();
                            StringReader stringrdr = new StringReader(xmlnodelist_02[i].InnerText.ToString().Trim());
                            subxml_02.Load(stringrdr);
                            XmlNode tempnode_02;
                            tempnode_02 = subxml_02.SelectSingleNode("//numEntries");
                            dimPhoneBookNumberOfEntries = (int)Convert.ToInt64(tempnode_02.InnerText);
                            tempnode_02 = subxml_02.SelectSingleNode("//maxEntries");
                            dimPhoneBookMaxNumberOfEntries = (int)Convert.ToInt64(tempnode_02.InnerText);
                            break;
                        default:
                            RequestOk = false;
                            break;
                    }
                }

                worker.ReportProgress(3, "GUIActMsgDownloadPB");

                // get messages we need to send
                int iterations = (int)Math.Floor((double)(dimPhoneBookNumberOfEntries / amount));
                int remainingbookentries = (int)(dimPhoneBookNumberOfEntries % amount);

                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Response for getPbDimensions Parsed (entries:" +
                        Convert.ToString(dimPhoneBookNumberOfEntries) + ", maxentries:" + Convert.ToString(dimPhoneBookMaxNumberOfEntries) + ")",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Sending readPbData for 32 entry messages" +
                        "(messages:" + Convert.ToString(iterations) + ")", LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                // Send the message needed
                for (int j = 0; j < iterations; j++)
                {
                    // check if any operation is pending
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Page j asks for amount entries starting at index j * 32, so with 70 entries
                    // the pages start at 0 and 32; the literal 32 matches amount, so both must
                    // change together.
                    string xmlmessage_3 = "<opera_method method=\"readPbData\" type=\"request\"><parameter type=\"xml\" name=\"Selection\" direction=\"IN\"><![CDATA[" +
                    "<selection><sel id=\"\" number=\"" + Convert.ToString(j * 32) +
                    "\" amount=\"" + Convert.ToString(amount) + "\" /></selection>]]></parameter></opera_method>";
                    XmlDocument responseMessage_21 = XmlParserInstance.ParseString(xmlmessage_3);

                    MessageMultiplexerInstance.SendMessageToPhone(responseMessage_21);
                    // Send progress is floor(j * 3 / iterations) + 3, e.g. 3 and 4 for two pages.
                    worker.ReportProgress((int)(Math.Floor((double)j * 3 / iterations) + 3), "GUIActMsgDownloadPB");
                }
                // The remainder page starts where the full pages end, e.g. number 64 and amount 6
                // for 70 entries.
                if (remainingbookentries != 0)
                {
                    // check if any operation is pending
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }
                    LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Sending readPbData for rest of the entries (entries:"
                            + Convert.ToString(remainingbookentries) + ")", LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                    string xmlmessage_4 = "<opera_method method=\"readPbData\" type=\"request\"><parameter type=\"xml\" name=\"Selection\" direction=\"IN\"><![CDATA[" +
                     "<selection><sel id=\"\" number=\"" + Convert.ToString(iterations * amount) + "\" amount=\"" + Convert.ToString(remainingbookentries) + "\" /></selection>]]></parameter></opera_method>";
                    XmlDocument responseMessage_3 = XmlParserInstance.ParseString(xmlmessage_4);

                    MessageMultiplexerInstance.SendMessageToPhone(responseMessage_3);
                    // iterations * 3 / iterations is 3 for any positive count, so this reports 9;
                    // with no full pages the division would be 0 / 0, which is why that case
                    // reports 9 directly.
                    int sendpercentage = (int)(Math.Floor((double)iterations * 3 / iterations) + 6);

                    // Update the send progression
                    if (iterations == 0)
                        worker.ReportProgress(9, "GUIActMsgDownloadPB");
                    else
                        worker.ReportProgress(sendpercentage, "GUIActMsgDownloadPB");
                }

                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: All requests sent.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Start Reading back Responses for 32 entry messages.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                // Replies are read in the order the requests were sent, one per full page; each is
                // stored as rows before the pair list is cleared.
                for (int j = 0; j < iterations; j++)
                {
                    // check if any operation is pending
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    XmlDocument responsemessage = MessageMultiplexerInstance.GetPhonebookResponse(worker);

                    if (responsemessage == null)
                    {
                        // A missing reply ends the page loop early by pushing j to the end; the
                        // remainder reply is still read below.
                        j = iterations;
                    }
                    else
                    {
                        StoreMessageToPhonebookDataCache(worker, e, responsemessage);

                        // Clear the check list for next round
                        pairsExternalidUniqueid.Clear();

                        // Reading progress is floor(j * 90 / iterations) + 9, e.g. 9 and 54 for
                        // two pages.
                        int slotpercentage = (int)(Math.Floor((double)j * 90 / iterations) + 9);

                        worker.ReportProgress(slotpercentage, "GUIActMsgDownloadPB");
                    }
                }

                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Reading Responses for 32 entry messages done.", LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                if (remainingbookentries != 0)
                {
                    // check if any operation is pending
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Start Reading back Response message for rest of the entries.", 
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                    // The remainder reply is read last because its request went out last.
                    responseMessage_01 = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                    StoreMessageToPhonebookDataCache(worker, e, responseMessage_01);

                    pairsExternalidUniqueid.Clear();
                }
                // check if Key Solution; no further display controls for key solution
                if (PhoneCommunicationManager.StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled != bIsKeyActive)
                    worker.ReportProgress(100, "GUIActMsgReady");

                // Reached only when no cancellation, dimension timeout or exception stopped the
                // download.
                RequestDone = true;
                LoggingHandler.Log("PhonebookConsistencyChecker:GetPhonebook: Finished. Exiting.", 
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
            }
            catch (System.Exception Exception)
            {
                // Exceptions are logged and swallowed, leaving RequestDone unchanged and e.Result
                // with whatever rows were added before the failure.
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
            }
        }

        /// <summary>
        /// Upload a file of size less than whatever space remaining
        /// </summary>
        /// <param name="freeSpaceBytes">free space on the phone, updated after the upload</param>
        /// <param name="worker"></param>
        /// <param name="actFile">file on PC</param>
        /// <param name="actFileName">name of the file</param>
        /// <param name="actFilePath">directory on the phone</param>
        /// <returns>less than zero if error, 0 if overflow, 1 if uploaded</returns>
        public unsafe int UploadFile(int* freeSpaceBytes, BackgroundWorker worker, string actFile, string actFileName, string actFilePath)
        {
            // The phone path is normalized to forward slashes without a trailing one, e.g.
            // "\pics\" becomes "/pics".
            try
            {
                actFilePath = actFilePath.Replace(@"\", "/");
                actFilePath = actFilePath.Replace("//", "/");
                if (actFilePath.EndsWith("/") == true)
                    actFilePath = actFilePath.Remove(actFilePath.Length - 1);

                int fileSize = (int)Convert.ToUInt32(new System.IO.FileInfo(actFile).Length);
                // freeSpaceBytes is a running estimate owned by the caller and shared across
                // uploads; it is lowered here after each upload and only re-read from the phone
                // when needed.
                int spaceBytesRemaining = *freeSpaceBytes;
                bool refreshFreeSpace;
                int freespace;

                // we need to get new estimate on freespace when overflow is about to occur
                if (fileSize < spaceBytesRemaining)
                    refreshFreeSpace = !(spaceBytesRemaining - fileSize > 1024);
                else
                    refreshFreeSpace = true;

                // The phone is asked again only when the file doesn't fit or would leave 1024
                // bytes or less: with 10000 free, an 8000-byte file leaves 2000 and uses the
                // estimate, while a following 1500-byte file would leave 500 and triggers a
                // refresh.
                if (refreshFreeSpace)
                    *freeSpaceBytes = (int)FileLinkManagerInstance.getFreeUserDataSpace();

                freespace = *freeSpaceBytes;
                // The file must be strictly smaller than the free space, so an equal size returns
                // 0. The estimate is lowered before sending and stays lowered even when sendFile
                // fails and -1 is returned.
                if (fileSize < freespace)
                {
                    *freeSpaceBytes = freespace - fileSize;

                    if (!FileLinkManagerInstance.sendFile(worker, actFilePath + "/" + actFileName))
                        return -1;

                    return 1;
                }
                else
                {
                    // 0 tells the caller the phone is out of space; nothing was sent.
                    return 0;
                }
                
            }
            catch (System.Exception Exception)
            {
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
                // Exceptions, such as a missing local file, come back as -1.
                return -1;
            }
        }

        /// <summary>
        /// Upload a file of size less than whatever space remaining
        /// </summary>
        /// <param name="freeSpaceBytes">free space on the phone, updated after the upload</param>
        /// <param name="worker"></param>
        /// <param name="actFile">file on PC</param>
        /// <param name="actFileName">name of the file</param>
        /// <returns>less than zero if error, 0 if overflow, 1 if uploaded</returns>
        public unsafe int UploadFile(int* freeSpaceBytes, BackgroundWorker worker, string actFile, string actFileName)
        {
            string path;

            // The phone directory is derived from the local path under the root directory: with
            // root C:\root and file C:\root\pics\a.jpg the directory C:\root\pics becomes \pics
            // and then /pics.
            string rootDir = PhoneCommunicationManager.FileLinkManager.getRootDirectory();
            path = Path.GetDirectoryName(actFile);
            // calculate relative path
            path = path.Replace(rootDir, "");
            path = path.Replace(@"\", "/"); // Needs to be with forward slashes for backslashes do not work on the phones.

            // A file directly in the root gives an empty relative path, which becomes "/" here and
            // is stripped back to empty below, so the file goes to "/a.jpg".
            if (!path.StartsWith("/"))
                path = path.Insert(0, "/");

            // remove last "/"...
            if (path.EndsWith("/") == true)
                path = path.Remove(path.Length - 1);

            // The 5-argument overload normalizes the path again and does the space check and the
            // transfer.
            return UploadFile(freeSpaceBytes, worker, actFile, actFileName, path);
        }

        #region Clientside methods
        #region Sending methods
        /// <summary>
        /// Sends the whole groups data to the phone and checks the referenced ringtones.
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        public bool SendGroups(BackgroundWorker worker, bool bUseNewCmdIfc)
        {
            // Starts true and is cleared by a parameter other than GroupData, a missing group
            // message, a failed acknowledgement or an exception.
            bool result = true;
            // Number of Entry elements in the last GroupData parameter; the group message is sent
            // only when it is above zero.
            int ringtoneTotalFilesCount = 0;
            try
            {
                // Phone directory for ringtones, used to build the group XML and to match each
                // entry's file against the ringtone listing.
                string filetype = FileLinkManagerInstance.GetPhonePathFromPhoneFileType((int)PhoneCommunicationManager.FileType.RINGTONE, bUseNewCmdIfc);

                // Note! must remove the first char as the DataCache does not need the first "/" in the filetype!
                if (filetype.EndsWith("/") == true)
                    filetype = filetype.Remove(0, 1);

                // The data cache builds the whole writeGroupData request from the grid contents;
                // null means nothing was built and the method returns false.
                string writeGroupsMessage = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory().MakeXmlWholeGroupsForSL(filetype);
  
                if (writeGroupsMessage != null)
                {
                    XmlDocument messageDocument = XmlParserInstance.ParseString(writeGroupsMessage);

                    XmlNodeList msglist = messageDocument.GetElementsByTagName("parameter");

                    // Listing of ringtone files on the phone, compared below with the file each
                    // group references.
                    System.Collections.ArrayList ringtonepaths = FileLinkManagerInstance.getRingtoneList(bUseNewCmdIfc);

                    for (int j = 0; j < msglist.Count; j++)
                    {
                        if (msglist[j].Attributes.GetNamedItem("name").InnerText == "GroupData")
                        {
                            string ringtoneIndexostr = msglist[j].InnerText.Trim();

                            XmlDocument newDoc = new XmlDocument();
                            // The GroupData text is itself an XML document of Entry elements.
                            newDoc.LoadXml(ringtoneIndexostr);

                            XmlNodeList entrylst = newDoc.GetElementsByTagName("Entry");

                            XmlDocument entryDoc = new XmlDocument();
                            XmlNode node1;
                            ringtoneTotalFilesCount = entrylst.Count;
                            string entryOuterXMLStr;

                            for (int i = 0; i < ringtoneTotalFilesCount; i++)
                            {
                                // Parse the Entry, through an XmlDOcument...
                                entryOuterXMLStr = entrylst[i].OuterXml.ToString().Trim();

                                // Each Entry is reloaded on its own so that //fileinfo finds that
                                // entry's element and not the first one of the whole group
                                // document.
                                entryDoc.LoadXml(entryOuterXMLStr);

                                node1 = entryDoc.FirstChild;
                                string file = "";
                                string fileName = file;
                                string path = file;
                                // An empty Entry leaves path and file name empty and is skipped;
                                // an entry with children but no fileinfo element throws and ends
                                // the method with false.
                                if (node1.HasChildNodes == true)
                                {
                                    node1 = entryDoc.SelectSingleNode("//fileinfo");

                                    fileName = node1.Attributes.GetNamedItem("name").Value;
                                    path = node1.Attributes.GetNamedItem("directory").Value;
                                }

                                if (!path.Equals(string.Empty) && !fileName.Equals(string.Empty))
                                {
                                    string actFile = filetype + "/" + fileName;

                                    // A referenced ringtone that is not in the phone listing is
                                    // only logged; no file is sent from here.
                                    if (ringtonepaths.IndexOf(actFile) < 0)
                                    {
                                        LoggingHandler.Log("PhonebookConsistencyChecker:SendGroups: Found a file in groups XML and uploaded.",
                                                LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any parameter of the generated message other than GroupData marks
                            // the send as failed, though the message may still go out below.
                            result = false;
                        }
                    }

                    // Send the full groups message...
                    if (ringtoneTotalFilesCount > 0)
                    {
                        // The whole group set goes out as one message and one reply is read; with
                        // no Entry elements nothing is sent and the collected result is returned.
                        MessageMultiplexerInstance.SendMessageToPhone(messageDocument);

                        // Receive the writeGroupResponse, and check its status...
                        XmlDocument responseMessage_01 = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                        // No reply counts as failure, without a timeout message to the GUI.
                        if (responseMessage_01 == null)
                        {
                            return false;
                        }

                        XmlNodeList xmlnodelistAdd01 = responseMessage_01.GetElementsByTagName("parameter");

                        for (int j = 0; j < xmlnodelistAdd01.Count; j++)
                        {
                            string nodename = xmlnodelistAdd01[j].Attributes.GetNamedItem("name").InnerText;
                            if (nodename == "Acknowledge")
                            {
                                if (xmlnodelistAdd01[j].InnerText.Trim() != "SUCCESS")
                                    result = false;
                            }
                            else
                            {
                                // The reply may hold only Acknowledge parameters; any other name
                                // fails the send.
                                result = false;
                            }
                        }
                        return result;
                    }
                }
                else
                {
                    result = false;
                }               
            }
            catch (System.Exception Exception)
            {
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
                result = false;
            }

            return result;
        }
        #endregion sending methods
        #region Receiving methods


        #region getGroups
        /// <summary>
        /// Reads the group dimensions and the group data from the phone.
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        public bool GetGroups(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Entering.",
                                   LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                // This local hides the field of the same name, so the checks in this method set
                // only the returned value; StoreMessageToGroupDataCache still writes the field.
                bool RequestOk;

                RequestOk = true;

                PhoneCommunicationManager.DataCacheFactory datacachefactory = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory();

                string xmlmessagetophone = "<opera_method method=\"getGroupDimensions\" type=\"request\" />";
                XmlDocument rspMsg_00_02_2 = XmlParserInstance.ParseString(xmlmessagetophone);

                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Sending getGroupDimensions to phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                MessageMultiplexerInstance.SendMessageToPhone(rspMsg_00_02_2);

                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Waiting for getGroupDimensions response from phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                rspMsg_00_02_2 = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                // A missing dimensions reply reports a timeout and returns false before any group
                // data is requested.
                if (rspMsg_00_02_2 == null)
                {
                    worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
                    return false;
                }

                XmlNodeList xmlnodelist_00_02_2 = rspMsg_00_02_2.GetElementsByTagName("parameter");

                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Response for getGroupDimensions from phone arrived. Parsing...",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                // Acknowledge and GroupDimensions are the expected parameters; any other name
                // fails the request but parsing goes on.
                for (int i = 0; i < xmlnodelist_00_02_2.Count; i++)
                {
                    string tempstr_00_02_2;
                    tempstr_00_02_2 = xmlnodelist_00_02_2[i].Attributes.GetNamedItem("name").InnerText;
                    switch (tempstr_00_02_2)
                    {
                        case "Acknowledge":
                            if (xmlnodelist_00_02_2[i].InnerText.Trim() != "SUCCESS")
                            {
                                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Receiving Groups data was not SUCCESFUL.",
                                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.WARNING_VALUE);
                                RequestOk = false;
                            }
                            break;
                        case "GroupDimensions":
                            XmlDocument xmlsub_00_02_2 = new XmlDocument();

                            // The dimensions are an XML string in the parameter text with
                            // numEntries, maxEntries and fieldSize elements; a missing one throws
                            // and the catch returns false.
                            StringReader stringrdr_00_02_2 = new StringReader(xmlnodelist_00_02_2[i].InnerText.ToString().Trim());
                            xmlsub_00_02_2.Load(stringrdr_00_02_2);

                            XmlNode tempnode_00_02_2;

                            tempnode_00_02_2 = xmlsub_00_02_2.SelectSingleNode("//numEntries");
                            this.dimGroupNumberOfEntries = (int)Convert.ToInt64(tempnode_00_02_2.InnerText);
                            tempnode_00_02_2 = xmlsub_00_02_2.SelectSingleNode("//maxEntries");
                            this.dimGroupMaxNumberOfEntries = (int)Convert.ToInt64(tempnode_00_02_2.InnerText);
                            tempnode_00_02_2 = xmlsub_00_02_2.SelectSingleNode("//fieldSize");
                            this.dimGroupMaxNameLimit = (int)Convert.ToInt64(tempnode_00_02_2.InnerText);

                            break;
                        default:
                            RequestOk = false;
                            break;
                    }
                }

                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Response for getGroupDimensions Parsed (entries:" +
                        Convert.ToString(this.dimGroupNumberOfEntries) + ", maxentries:" + Convert.ToString(this.dimGroupMaxNumberOfEntries) + ", maxnamelimit:" + Convert.ToString(dimGroupMaxNameLimit) + ")",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Sending readGroupData",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                // All groups are requested in one message with amount ALL, so exactly one reply is
                // read back.
                string xmlmessage = "<opera_method method=\"readGroupData\" type=\"request\"><parameter type=\"xml\" name=\"Selection\" direction=\"IN\"><![CDATA[<selection><sel id=\"\" number=\"\" amount=\"ALL\" /></selection>]]></parameter></opera_method>";

                XmlDocument responseMessage = XmlParserInstance.ParseString(xmlmessage);

                MessageMultiplexerInstance.SendMessageToPhone(responseMessage);

                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Request sent.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Start Reading back Response -> Storing to grid.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                // The reply is passed on without a null check; with no reply the store step logs
                // its own exception and adds no rows.
                responseMessage = MessageMultiplexerInstance.GetPhonebookResponse(worker);
                StoreMessageToGroupDataCache(worker, e, responseMessage);

                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Reading Responses for 32 entry messages done.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                LoggingHandler.Log("PhonebookConsistencyChecker:GetGroups: Finished. Exiting.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                return RequestOk;
            }
            catch (System.Exception Exception)
            {
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
            }

            return false;
        }
        #endregion GetGroups

        #region send phonebook delete all method
        /// <summary>
        /// Asks the phone to delete every phonebook entry with one deletePbData request selecting
        /// ALL, then waits for its single reply. It returns true only when the reply holds nothing
        /// but SUCCESS acknowledgements; no reply, any other parameter, any other acknowledgement
        /// or an exception give false. A reply with no parameters at all counts as success.
        /// </summary>
        public bool SendDeleteAllPhonebookEntries(BackgroundWorker worker, DoWorkEventArgs e)
        {
            bool result = true;

            try
            {
                string xmlmessage =
                    "<opera_method method=\"deletePbData\" type=\"request\">" +
                    "<parameter type=\"xml\" name=\"Selection\" direction=\"IN\">" +
                    "<![CDATA[" +
                    "<selection><sel id=\"\" number=\"\" amount=\"ALL\"/></selection>" +
                    "]]></parameter></opera_method>";

                XmlParser parser = new XmlParser();

                // Note! XMLDocument datatype
                XmlDocument messageDocument = parser.ParseString(xmlmessage);


                // Send the message to control...
                LoggingHandler.Log("PhonebookConsistencyChecker::SendDeleteAllPhonebookEntries: Sending deletePbData to the phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                MessageMultiplexerInstance.SendMessageToPhone(messageDocument);

                // Wait for a response...
                LoggingHandler.Log("PhonebookConsistencyChecker::SendDeleteAllPhonebookEntries: Waiting for response message from phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                XmlDocument responseDoc = MessageMultiplexerInstance.GetPhonebookResponse(worker);

                if (responseDoc == null)
                {
                    LoggingHandler.Log("PhonebookConsistencyChecker::SendDeleteAllPhonebookEntries: nullptr ",
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                    return false;
                }


                // Parse the response received...
                XmlNodeList xn = responseDoc.GetElementsByTagName("parameter");

                // The first parameter that isn't a SUCCESS acknowledgement returns false at once.
                for (int j = 0; j < xn.Count; j++)
                {
                    if (xn[j].Attributes.GetNamedItem("name").InnerText == "Acknowledge")
                    {
                        if (xn[j].InnerText.Trim() != "SUCCESS")
                            return false;
                    }
                    else
                        return false;
                }
            }
            catch (Exception Ex)
            {
                LoggingHandler.ExceptionLog(Ex, EXCEPTIONPOLICY.LOGANDSWALLOW);
                result = false;
            }

            return result;
        }
        #endregion

        #region send Delete all images
        /// <summary>
        /// Deletes every image file listed on the phone, one by one, through the file link manager.
        /// A null listing or an exception gives false; null items are skipped and failed deletes
        /// are only logged, so true means the listing was walked, not that every file is gone.
        /// </summary>
        public bool SendDeleteAllImages(BackgroundWorker worker, DoWorkEventArgs e, bool bUseNewCmdIfc)
        {
            LoggingHandler.Log("PhonebookConsistencyChecker::SendDeleteAllImages",
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE); 
            try
            {
                // Create userfilelist images
                ArrayList ImagePaths = FileLinkManagerInstance.getImageList(bUseNewCmdIfc);

                if (ImagePaths == null)
                    return false;

                for (int i = 0; i < ImagePaths.Count; i++)
                {
                    if (ImagePaths[i] == null)
                        continue;

                    if (!FileLinkManagerInstance.DeleteFile(ImagePaths[i].ToString()))
                        LoggingHandler.Log(string.Format("Deleting file {0} failed", ImagePaths[i].ToString()),
                            LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE); 
                }
                return true;
            }
            catch (Exception Ex)
            {
                LoggingHandler.ExceptionLog(Ex, EXCEPTIONPOLICY.LOGANDSWALLOW);
            }

            return false;
        }

        /// <summary>
        /// Uses the old command interface for the image listing.
        /// </summary>
        public bool SendDeleteAllImages(BackgroundWorker worker, DoWorkEventArgs e)
        {
            return SendDeleteAllImages(worker, e, false);
        }
        #endregion send delete all images
        #region send delete all groups
        /// <summary>
        /// Clears the groups by writing group ids 1 to 16, each with an empty name and an empty
        /// fileinfo, in one writeGroupData message. The reply is judged like the delete-all-entries
        /// reply: only SUCCESS acknowledgements give true, and no reply or an exception gives
        /// false.
        /// </summary>
        public bool SendDeleteAllGroups(BackgroundWorker worker, DoWorkEventArgs e)
        {
            bool result = true;

            String sGroupElement = "<Entry><CallGroup>%GID%</CallGroup>" +
                                            "<CallGroupName></CallGroupName><fileinfo directory=\"\" name=\"\"/></Entry>";

            try
            {
                string xmlmessage =
                    "<opera_method method=\"writeGroupData\" type=\"request\"><parameter type=\"xml\" name=\"GroupData\" direction=\"IN\"><![CDATA[" +
                    "<group>";

                // The ids run 1 to 16 inclusive, so the fixed count of 16 decides how many groups
                // are cleared; e.g. i = 3 produces <CallGroup>3</CallGroup>.
                for (int i = 1; i <= 16; i++)
                {
                    String sTmp = sGroupElement.Replace("%GID%", Convert.ToString(i));
                    xmlmessage += sTmp;
                }

                xmlmessage += "</group>]]></parameter></opera_method>";

                XmlParser parser = new XmlParser();

                // Note! XMLDocument datatype
                XmlDocument messageDocument = parser.ParseString(xmlmessage);


                // Send the message to control...
                LoggingHandler.Log("PhonebookConsistencyChecker::SendDeleteAllPhonebookEntries: Sending deletePbData to the phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                MessageMultiplexerInstance.SendMessageToPhone(messageDocument);

                // Wait for a response...
                LoggingHandler.Log("PhonebookConsistencyChecker::SendDeleteAllPhonebookEntries: Waiting for response message from phone.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                XmlDocument responseDoc = MessageMultiplexerInstance.GetPhonebookResponse(worker);

                if (responseDoc == null)
                {
                    return false;
                }

                // Parse the response received...
                XmlNodeList xn = responseDoc.GetElementsByTagName("parameter");

                // The first parameter that isn't a SUCCESS acknowledgement returns false at once.
                for (int j = 0; j < xn.Count; j++)
                {
                    if (xn[j].Attributes.GetNamedItem("name").InnerText == "Acknowledge")
                    {
                        if (xn[j].InnerText.Trim() != "SUCCESS")
                            return false;
                    }
                    else
                        return false;
                }
            }
            catch (Exception Ex)
            {
                LoggingHandler.ExceptionLog(Ex, EXCEPTIONPOLICY.LOGANDSWALLOW);
                result = false;
            }

            return result;
        }
        #endregion send delete all groups

        #region send call number
        /// <summary>
        /// Asks the phone to dial a number by sending a CSTA MakeCall request with the phone's own
        /// DN as the calling device. Spaces are removed and XML special characters escaped, so "089
        /// 123" is sent as 089123. It returns false without sending when the busy-status query
        /// answers "true", and otherwise true as soon as the message is handed to the multiplexer;
        /// no reply is read.
        /// </summary>
        public bool SendCallNumber(string numberToCall)
        {
            //check if a call is in progress...
            if (PhoneCommunicationManager.StartupSL._ConnectionControllerInstance.RequestOcms(
                "phone-busy-status", "PCMMsgGetDataError") == "true")
                return false;

            //message 
            string message = 
                "<opera_method method=\"writeCSTAData\" type=\"request\"><parameter type=\"xml\" name=\"CSTAData\" direction=\"IN\"><![CDATA[<?xml version=\"1.0\" encoding=\"UTF-8\"?><MakeCall xmlns:csta=\"http://www.ecma-international.org/standards/ecma-323/csta/ed3\">" +
                "<callingDevice>" + 
                PhoneCommunicationManager.StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().DN + 
                "</callingDevice>" + 
                "<calledDirectoryNumber>" +
                System.Security.SecurityElement.Escape(numberToCall.Replace(" ", "")) + 
                "</calledDirectoryNumber></MakeCall>]]></parameter></opera_method>";

            //parse it as XML
            XmlDocument xmldoc = XmlParserInstance.ParseString(message);
            
            //finally send
            MessageMultiplexerInstance.SendMessageToPhone(xmldoc);

            return true;
        }
        #endregion

        #region getImages
        /// <summary>
        /// Adds the images found on the phone to the result list.
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        private bool GetImages(BackgroundWorker worker, DoWorkEventArgs e, bool bUseNewCmdIfc)
        {
            try
            {
                ArrayList result = null;
                // Rows are appended to the list already in e.Result, shared with the group and
                // phonebook rows of the same run.
                if (e.Result != null)
                    result = (System.Collections.ArrayList)e.Result; // either add to it, or, like normally for webservice replace it
                else
                {
                    result = new ArrayList();
                }
                e.Result = result; // in case it wasn't already existing, create a new. If the one already existing was still changed.

                PhoneCommunicationManager.DataCacheFactory datacachefactory = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory();

                // Reports 100 percent with the image message even though GetPhonebook continues
                // afterwards with lower values.
                worker.ReportProgress(100, "GUIActMsgDownloadImages");

                // A separate file link manager is created and given the shared multiplexer, so
                // this listing doesn't go through FileLinkManagerInstance.
                PhoneCommunicationManager.FileLinkManager flminstance = new PhoneCommunicationManager.FileLinkManager();
                flminstance.SetMessageMultiplexerInstance(MessageMultiplexerInstance);
                // A null listing throws on Count and the catch returns false.
                ArrayList FilespathArrayList = flminstance.getImageList(bUseNewCmdIfc);
                string rootdir = PhoneCommunicationManager.FileLinkManager.getRootDirectory();
                for (int i = 0; i <= FilespathArrayList.Count - 1; i++)
                {
                    // Phone paths become local paths under the root: root C:\root\ plus
                    // /pics/a.jpg gives C:\root\/pics/a.jpg, the first Replace removes the \/ join
                    // and the second turns the rest into C:\root\pics\a.jpg.
                    String mystring = rootdir + FilespathArrayList[i].ToString();
                    mystring = mystring.Replace("\\/", "\\");
                    mystring = mystring.Replace("/", "\\");

                    // Each row gets the bare file name, a.jpg in the example, and the full local
                    // path.
                    datacachefactory.ImageRowsToBeAddedToDataCache(result, Path.GetFileName(mystring), mystring);
                }

                return true;
            }

            catch (System.Exception Exception)
            {
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
                return false;
            }
        }
        #endregion getImages
        #endregion receivinge methods
        #endregion Client-server interface methods

        #region Storing data in cache
        /// <summary>
        /// Turns a readGroupData reply into group rows appended to the list in e.Result, creating
        /// and installing that list if e.Result is null. Every Entry of the GroupData parameter
        /// yields one row of name, ringtone file name and group id, unless its name is empty. A
        /// non-SUCCESS acknowledgement or unknown parameter clears the RequestOk field; exceptions
        /// such as a null reply or an Entry missing CallGroup, CallGroupName or fileinfo are logged
        /// and end the parsing with the rows added so far.
        /// </summary>
        private void StoreMessageToGroupDataCache(BackgroundWorker worker, DoWorkEventArgs e, XmlDocument actMessage)
        {
            ArrayList result = null;
            if (e.Result != null)
                result = (System.Collections.ArrayList)e.Result; // either add to it, or, like normally for webservice replace it
            else
            {
                result = new ArrayList();
            }

            try
            {

                e.Result = result; // in case it wasn't already existing, create a new. If the one already existing was still changed.

                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Entering.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                XmlDocument xmlsubdoc_2 = new XmlDocument();
                XmlDocument xmlsubdoc3 = new XmlDocument();
                XmlDocument xmlparsdoc = new XmlDocument();
                string callgroup = "";
                string groupname = "";
                string file = "";
                string path = file;
                string fileName = file;

                XmlNodeList xmlnodelist_2 = actMessage.GetElementsByTagName("parameter");
                PhoneCommunicationManager.DataCacheFactory datacachefactory = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory();

                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Start parsing XML response.", LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
     
                for (int j = 0; j < xmlnodelist_2.Count; j++)
                {
                    // Retrieve the parameters from the response
                    string temp;
                    temp = xmlnodelist_2[j].Attributes.GetNamedItem("name").InnerText;
                    switch (temp)
                    {

                        case "Acknowledge":
                            LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Acknowledge parameter found.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                            if (xmlnodelist_2[j].InnerText.Trim() != "SUCCESS")
                            {
                                RequestOk = false;
                            }
                            break;
                        case "GroupData":
                            LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: GroupData parameter found.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                            // Retrieve the specific data
                            StringReader stringrdr_2 = new StringReader(xmlnodelist_2[j].InnerText.ToString().Trim());
                            xmlsubdoc_2.Load(stringrdr_2);
                            XmlNodeList xmlnodelistsub_2 = xmlsubdoc_2.GetElementsByTagName("Entry");

                            for (int k = 0; k < xmlnodelistsub_2.Count; k++)
                            {
                                // Each Entry is reloaded alone so the // XPath queries below find
                                // that entry's own elements.
                                xmlsubdoc3.LoadXml(xmlnodelistsub_2[k].OuterXml.ToString().Trim());

                                XmlNode tempnode = xmlsubdoc3.FirstChild;
                                callgroup = "";
                                groupname = callgroup;
                                fileName = groupname;
                                path = fileName;
                                // An Entry without children keeps all values empty and is skipped
                                // by the empty-name check below.
                                if (tempnode.HasChildNodes == true)
                                {
                                    tempnode = xmlsubdoc3.SelectSingleNode("//CallGroup");
                                    callgroup = tempnode.InnerText;
                                    tempnode = xmlsubdoc3.SelectSingleNode("//CallGroupName");
                                    groupname = tempnode.InnerText;
                                    tempnode = xmlsubdoc3.SelectSingleNode("//fileinfo");

                                    fileName = tempnode.Attributes.GetNamedItem("name").Value;
                                    path = tempnode.Attributes.GetNamedItem("directory").Value;

                                    // This fixed name is replaced by its localized text before it
                                    // reaches the grid.
                                    if (groupname == "group.copied.contacts")
                                    {
                                        // group name has auto-name -> translate it ...
                                        groupname = new PhoneCommunicationManager.LocalizePCM().GetTranslationText(groupname);
                                    }
                                }
                                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Finished parsing. Start filling Phonebook data cache with data from XML.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                                // Can't add a group without name, so when name is empty, dont add at all.
                                if (groupname != "")
                                {
                                    // The directory attribute was read into path, but only the
                                    // group name, file name and group id go into the row.
                                    datacachefactory.GroupRowsToBeAddedToDataCache(result, groupname, fileName, callgroup);
                                    LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Line Added to grid.",
                                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                                }
                                else
                                {
                                    LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Line NOT Added to grid, because group is empty.",
                                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                                }

                            }
                            break;
                        default:
                            LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Unknown parameter found.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                            RequestOk = false;
                            break;
                    }
                }
                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToGroupDataCache: Finished. Exiting.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

            }
            catch (System.Exception Exception)
            {
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
            }
        }


        /// <summary>
        /// Turns one phonebook reply into rows appended to the list in e.Result and records a
        /// uniqueid=ExternalID pair for each Entry in pairsExternalidUniqueid. Each Entry must
        /// contain every field read below; the first missing one throws, the exception is logged
        /// and later entries of the reply are not stored. Text fields are cut to the MaxLength of
        /// their grid columns before the row is added.
        /// </summary>
        private void StoreMessageToPhonebookDataCache(BackgroundWorker worker, DoWorkEventArgs e, System.Xml.XmlDocument actMessage)
        {
            try
            {
                ArrayList result = null;
                if (e.Result != null)
                    result = (System.Collections.ArrayList)e.Result; // either add to it, or, like normally for webservice replace it
                else
                {
                    result = new ArrayList();
                }

                e.Result = result; // in case it wasn't already existing, create a new. If the one already existing was still changed.

                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Entering.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                XmlDocument xmlsubdoc = new XmlDocument();
                XmlDocument xmlsubdoc2 = new XmlDocument();
                XmlDocument xmlsubdoc3 = new XmlDocument();

                string uniqueid = "";
                string surname = "";
                string firstname = "";
                string office = "";
                string office2 = "";
                string mobile = "";
                string privat = "";
                string address = office;
                string address2 = office;
                string company = office;
                string jobfunction = office;
                string mail = office;
                string groupname = office;
                string pixfile = office;
                string DefaultNumber = office;
                bool VoiceDial = true;
                string ExternalID = office;
                PhoneCommunicationManager.DefImageType preferedImage;

                XmlNodeList xmlnodelist = actMessage.GetElementsByTagName("parameter");
                PhoneCommunicationManager.DataCacheFactory ampginstance = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory();

                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Start parsing XML response.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                for (int j = 0; j < xmlnodelist.Count; j++)
                {
                    // Retrieve the parameters from the response
                    string temp = xmlnodelist[j].Attributes.GetNamedItem("name").InnerText;
                    switch (temp)
                    {

                        case "Acknowledge":
                            LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Acknowledge parameter found.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                            if (xmlnodelist[j].InnerText.Trim() != "SUCCESS")
                            {
                                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Receiving PhoneBook data was not SUCCESFUL.",
                                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.WARNING_VALUE);
                                RequestOk = false;
                            }
                            break;
                        case "PhonebookData":
                            LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: PhonebookData parameter found.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                            // Retrieve the specific data

                            StringReader stringrdr = new StringReader(xmlnodelist[j].InnerText.ToString().Trim());
                            xmlsubdoc2.Load(stringrdr);
                            XmlNodeList xmlnodelistsub = xmlsubdoc2.GetElementsByTagName("Entry");
                            for (int k = 0; k < xmlnodelistsub.Count; k++)
                            {
                                StringReader stringrdr2 = new StringReader(xmlnodelistsub[k].OuterXml.ToString().Trim());
                                xmlsubdoc.Load(stringrdr2);

                                // Fields are fetched with the child indexer, which finds only
                                // direct children of Entry and gives null for a missing one.
                                XmlNode tempnode = xmlsubdoc["Entry"];

                                uniqueid = tempnode["UniqueID"].InnerText;
                                surname = tempnode["Surname"].InnerText;
                                firstname = tempnode["Firstname"].InnerText;
                                office = tempnode["Office"].InnerText;
                                office2 = tempnode["Office2"].InnerText;
                                mobile = tempnode["Mobile"].InnerText;
                                privat = tempnode["Private"].InnerText;
                                address = tempnode["Address"].InnerText;
                                address2 = tempnode["Address2"].InnerText;
                                company = tempnode["Company"].InnerText;
                                jobfunction = tempnode["JobFunction"].InnerText;
                                mail = tempnode["Email"].InnerText;
                                groupname = tempnode["Group"].InnerText;
                                // A group value of "0" means no group and becomes an empty name.
                                if (groupname == "0")
                                    groupname = "";
                                // Only the file name of the picture path is kept, e.g. a/b/pic.jpg
                                // becomes pic.jpg.
                                pixfile = Path.GetFileName(tempnode["Picture"].InnerText);
                                DefaultNumber = tempnode["DefaultNumber"].InnerText;
                                // The default-number code maps onto DefImageType: P1, B1, B2 and
                                // M1 map to the same-named values, "0" to NONE and anything else,
                                // including an empty text, to UNDEF.
                                if (DefaultNumber == "P1")
                                    preferedImage = PhoneCommunicationManager.DefImageType.P1;
                                else if (DefaultNumber == "B1")
                                    preferedImage = PhoneCommunicationManager.DefImageType.B1;
                                else if (DefaultNumber == "B2")
                                    preferedImage = PhoneCommunicationManager.DefImageType.B2;
                                else if (DefaultNumber == "M1")
                                    preferedImage = PhoneCommunicationManager.DefImageType.M1;
                                else if (DefaultNumber == "0")
                                    preferedImage = PhoneCommunicationManager.DefImageType.NONE;
                                else
                                    preferedImage = PhoneCommunicationManager.DefImageType.UNDEF;
                                // Only the exact lowercase text "true" turns voice dial on.
                                VoiceDial = (tempnode["VoiceDial"].InnerText == "true") ? true : false;
                                ExternalID = tempnode["ExternalID"].InnerText;

                                // Apply the Maximum length of the fields...
                                // ===========================================
                                int tempint = ampginstance.GetPhoneBookMaintenanceTable().LastNameColumn.MaxLength;
                                if (surname.Length > tempint)
                                    surname = surname.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().FirstNameColumn.MaxLength;
                                if (firstname.Length > tempint)
                                    firstname = firstname.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().Business1Column.MaxLength;
                                if (office.Length > tempint)
                                    office = office.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().Business2Column.MaxLength;
                                if (office2.Length > tempint)
                                    office2 = office2.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().MobileColumn.MaxLength;
                                if (mobile.Length > tempint)
                                    mobile = mobile.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().PrivateColumn.MaxLength;
                                if (privat.Length > tempint)
                                    privat = privat.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().CompanyColumn.MaxLength;
                                if (company.Length > tempint)
                                    company = company.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().Address1Column.MaxLength;
                                if (address.Length > tempint)
                                    address = address.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().Address2Column.MaxLength;
                                if (address2.Length > tempint)
                                    address2 = address2.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().PositionColumn.MaxLength;
                                if (jobfunction.Length > tempint)
                                    jobfunction = jobfunction.Substring(0, tempint);
                                tempint = ampginstance.GetPhoneBookMaintenanceTable().EmailColumn.MaxLength;
                                if (mail.Length > tempint)
                                    mail = mail.Substring(0, tempint);

                                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Finished parsing. Start filling Phonebook data cache with data from XML.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

                                // Add results to result arraylist, to be transferred to operacontrol to fill in the grid
                                pairsExternalidUniqueid.Add(uniqueid + "=" + ExternalID);
                                ampginstance.PBERowsToBeAddedToDataCache(result, uniqueid, preferedImage, surname, firstname, office, office2, mobile, privat, address, address2, company, jobfunction, mail, groupname, VoiceDial, pixfile, ExternalID);
                                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Finished adding line to grid.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                            }
                            break;
                        default:
                            LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Unknown parameter found.",
                                    LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
                            // Unknown parameters clear the RequestOk field, but parsing goes on
                            // with the next parameter.
                            RequestOk = false;
                            break;
                    }
                }
                LoggingHandler.Log("PhonebookConsistencyChecker:StoreMessageToPhonebookDataCache: Finished. Exiting.",
                        LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);

            }
            catch (System.Exception Exception)
            {
                // Exceptions are logged and swallowed; rows added before the failure stay in the
                // list.
                LoggingHandler.ExceptionLog(Exception, EXCEPTIONPOLICY.LOGANDSWALLOW);
            }
        }
        #endregion Storing data in cache

    }
}
