/*
 * Routes XML messages between the phone manager's modules and the phone over a PmAppIpc
 * connection. Two receiver threads, started in the constructor, drain the IPC layer's shared
 * request and response queues. They read each message's opera_method method attribute, put the raw
 * text into one of nine per-module synchronized queues, and signal that queue's static IsLoaded
 * event. The module getters block on those events in 120 s windows, dequeue, set the matching
 * InProgress event and return the parsed document. Sending goes the other way through the send
 * methods and the chunked phonebook writer; SetIpcInstance must follow construction, and Dispose
 * stops both threads.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Collections;
using System.Threading;
using RemoteMessageBroker;
using Logging;
using System.Xml;
using System.IO;
using System.ComponentModel;
using SolbeTix;
using System.Windows.Forms;
using PhoneCommunicationManager;

namespace OperaPhoneManager
{
    /// <summary>
    /// This class handles message exchang between phonemanager and phone.
    /// </summary>
    public class MessageMultiplexer : IDisposable
    {
        /// <summary>
        /// Timeout behaviour while waiting for a phone response.
        /// </summary>
        public enum TIMEOUT : int
        {
            /// <summary>
            /// A single wait of up to 120 s for the final down/upload reply. In
            /// GetFileManagerDownUpLoadResponse every case other than infiniteShowProgress with a
            /// worker behaves this way.
            /// </summary>
            timeout120s = 0,
            /// <summary>
            /// Keeps waiting as long as progress messages keep arriving, with each one restarting a
            /// 120 s window, and reports them through the BackgroundWorker. It only takes effect
            /// when a worker is passed.
            /// </summary>
            infiniteShowProgress = 1,
        }

        /// <summary>
        /// Each module queue has a pair of auto-reset events. The receiver thread sets IsLoaded
        /// after enqueuing and then waits at most 1 ms on InProgress, which the consuming getter
        /// sets after dequeuing. Because the fields are static, all instances share them, and every
        /// constructor call replaces them.
        /// </summary>
        public static EventWaitHandle fpkReceiveMessageBufferIsLoaded;
        public static EventWaitHandle fpkReceiveMessageBufferInProgress;

        public static EventWaitHandle phoneSettingsReceiveMessageBufferIsLoaded;
        public static EventWaitHandle phoneSettingsReceiveMessageBufferInProgress;

        public static EventWaitHandle phoneBookReceiveMessageBufferIsLoaded;
        public static EventWaitHandle phoneBookReceiveMessageBufferInProgress;

        public static EventWaitHandle fileManagerReceiveMessageBufferIsLoaded;
        public static EventWaitHandle fileManagerReceiveMessageBufferInProgress;

        /// <summary>
        /// The DownUpLoad Receive pair carries the final readFileSL and writeFileSL replies. The
        /// DownUpLoad Request pair below carries the phone's own changeFileProgress and
        /// changeFileState messages, which are read while a transfer runs.
        /// </summary>
        public static EventWaitHandle fileManagerDownUpLoadReceiveMessageBufferIsLoaded;
        public static EventWaitHandle fileManagerDownUpLoadReceiveMessageBufferInProgress;

        public static EventWaitHandle fileManagerDownUpLoadRequestMessageBufferIsLoaded;
        public static EventWaitHandle fileManagerDownUpLoadRequestMessageBufferInProgress;

        public static EventWaitHandle fileManagerUserSpaceReceiveMessageBufferIsLoaded;
        public static EventWaitHandle fileManagerUserSpaceReceiveMessageBufferInProgress;

        /// <summary>
        /// The connection controller has two directions: request events for phone-initiated
        /// changeSrvLayerState messages, and response events for getSrvLayerState and
        /// registerApplication replies.
        /// </summary>
        public static EventWaitHandle connectionControllerRequestMessageBufferIsLoaded;
        public static EventWaitHandle connectionControllerRequestMessageBufferInProgress;
        public static EventWaitHandle connectionControllerResponseMessageBufferIsLoaded;
        public static EventWaitHandle connectionControllerResponseMessageBufferInProgress;


        /// <summary>
        /// Application id passed with every SendRequest call. The constructor sets it to 1; because
        /// it is public, callers can change it before sending.
        /// </summary>
        public int appId;
        /// <summary>
        /// XmlConstructorInstance turns outgoing documents into strings for the IPC layer, and
        /// XmlParserInstance turns dequeued strings back into documents for the getters.
        /// </summary>
        public XmlConstructor XmlConstructorInstance;
        public XmlParser XmlParserInstance;
        /// <summary>
        /// Stays empty until the response thread sees a message without opera_method.
        /// GetLastErrorMessage uses this emptiness to decide whether to ask the IPC layer instead.
        /// </summary>
        private string LastErrorMessage;
        /// <summary>
        /// Null until SetIpcInstance runs, and null again after
        /// StopMessageMultiplexerCommunication. The receiver threads poll it, and every send
        /// dereferences it.
        /// </summary>
        private PmAppIpc IpcInstance;
        private Thread receiverThreadResponse;
        private Thread receiverThreadRequest;
        /// <summary>
        /// Set by each receiver thread on every exit path, so StopMessageMultiplexerCommunication
        /// can tell within 100 ms whether the thread ended by itself before it aborts it.
        /// </summary>
        private AutoResetEvent waitReceiverResponseThreadEvent;
        private AutoResetEvent waitReceiverRequestThreadEvent;
        /// <summary>
        /// Raw XML strings routed by the receiver threads, one queue per consumer. Each queue is
        /// wrapped by Queue.Synchronized, so a single Enqueue, Dequeue or Count is thread-safe, but
        /// a Count check followed by Dequeue is not one atomic step.
        /// </summary>
        private Queue phonebookReceiveMessageBuffer;
        private Queue fileManagerReceiveMessageBuffer;
        private Queue fileManagerDownUpLoadReceiveMessageBuffer;
        private Queue fileManagerDownUpLoadRequestMessageBuffer;
        private Queue fileManagerUserSpaceReceiveMessageBuffer;
        private Queue fpkReceiveMessageBuffer;
        private Queue phoneSettingsReceiveMessageBuffer;
        private Queue connectionControllerResponseMessageBuffer;
        private Queue connectionControllerRequestMessageBuffer;
        /// <summary>
        /// Checked by both receiver loops, the down/upload progress loop and the phonebook chunk
        /// loop. Nothing sets it back to false, so a stopped instance cannot be restarted.
        /// </summary>
        private bool bShutdown = false;

        /// <summary>
        /// Event raised on a fatal communication error.
        /// </summary>
        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;

        /// <summary>
        /// Constructor.
        /// </summary> 
        public MessageMultiplexer()
        {
            // Order matters here: queues and events are built before the receiver threads start,
            // because the threads use both as soon as they connect. The threads start at the end
            // but idle, polling every 50 ms, until SetIpcInstance supplies a connected instance.
            this.LastErrorMessage = string.Empty;
            this.appId = 1;
            this.bShutdown = false;

            this.XmlConstructorInstance = new XmlConstructor();
            this.XmlParserInstance = new XmlParser();

            this.phonebookReceiveMessageBuffer = new Queue();
            // Queue.Synchronized returns a wrapper around the plain queue. The field keeps only
            // the wrapper, so every access goes through its lock.
            this.phonebookReceiveMessageBuffer = Queue.Synchronized(this.phonebookReceiveMessageBuffer);
            this.phonebookReceiveMessageBuffer.Clear();

            this.fileManagerReceiveMessageBuffer = new Queue();
            this.fileManagerReceiveMessageBuffer = Queue.Synchronized(this.fileManagerReceiveMessageBuffer);
            this.fileManagerReceiveMessageBuffer.Clear();

            this.fileManagerDownUpLoadReceiveMessageBuffer = new Queue();
            this.fileManagerDownUpLoadReceiveMessageBuffer = Queue.Synchronized(this.fileManagerDownUpLoadReceiveMessageBuffer);
            this.fileManagerDownUpLoadReceiveMessageBuffer.Clear();
                        
            this.fileManagerDownUpLoadRequestMessageBuffer = new Queue();
            this.fileManagerDownUpLoadRequestMessageBuffer = Queue.Synchronized(this.fileManagerDownUpLoadRequestMessageBuffer);
            this.fileManagerDownUpLoadRequestMessageBuffer.Clear();

            this.fileManagerUserSpaceReceiveMessageBuffer = new Queue();
            this.fileManagerUserSpaceReceiveMessageBuffer = Queue.Synchronized(this.fileManagerUserSpaceReceiveMessageBuffer);
            this.fileManagerUserSpaceReceiveMessageBuffer.Clear();

            this.fpkReceiveMessageBuffer = new Queue();
            this.fpkReceiveMessageBuffer = Queue.Synchronized(this.fpkReceiveMessageBuffer);
            this.fpkReceiveMessageBuffer.Clear();

            this.phoneSettingsReceiveMessageBuffer = new Queue();
            this.phoneSettingsReceiveMessageBuffer = Queue.Synchronized(this.phoneSettingsReceiveMessageBuffer);
            this.phoneSettingsReceiveMessageBuffer.Clear();

            this.connectionControllerRequestMessageBuffer = new Queue();
            this.connectionControllerRequestMessageBuffer = Queue.Synchronized(this.connectionControllerRequestMessageBuffer);
            this.connectionControllerRequestMessageBuffer.Clear();

            this.connectionControllerResponseMessageBuffer = new Queue();
            this.connectionControllerResponseMessageBuffer = Queue.Synchronized(this.connectionControllerResponseMessageBuffer);
            this.connectionControllerResponseMessageBuffer.Clear();


            // Every event starts unsignaled and resets automatically, so one WaitOne consumes one
            // Set. A Set with no waiter stays pending until the next wait, and a second Set on an
            // already signaled event adds nothing. Assigning the static fields here replaces the
            // handles that any existing instance uses.
            phoneBookReceiveMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            phoneBookReceiveMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerReceiveMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerReceiveMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerDownUpLoadReceiveMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerDownUpLoadReceiveMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerDownUpLoadRequestMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerDownUpLoadRequestMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerUserSpaceReceiveMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            fileManagerUserSpaceReceiveMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            fpkReceiveMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            fpkReceiveMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            phoneSettingsReceiveMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            phoneSettingsReceiveMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            connectionControllerResponseMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            connectionControllerResponseMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
            connectionControllerRequestMessageBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
            connectionControllerRequestMessageBufferInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);

            this.waitReceiverResponseThreadEvent = new AutoResetEvent(false);
            this.waitReceiverRequestThreadEvent = new AutoResetEvent(false);
            
            // Both threads are foreground threads because IsBackground is left false. They keep
            // the process alive until StopMessageMultiplexerCommunication ends them.
            this.receiverThreadResponse = new Thread(new ThreadStart(ReceiverLoopResponse));
            this.receiverThreadResponse.Start();
            
            this.receiverThreadRequest = new Thread(new ThreadStart(ReceiverLoopRequest));
            this.receiverThreadRequest.Start();
        }


        #region Destruction
        /// <summary>
        /// Called by the finalizer.
        /// </summary>
        private void Close()
        {
            // Does the same shutdown work as Dispose; it is reached only from the finalizer.
            this.StopMessageMultiplexerCommunication();
        }

        /// <summary>
        /// IDisposable interface.
        /// </summary>
        /// <param name="disposing">bool indicating if objects get disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Both branches do the same thing, because shutdown only touches this object's
            // threads, events and IPC reference and there is no separate managed-only cleanup.
            if (disposing)
            {
                // From here objects get disposed.
                // Use this only for local references.
                this.StopMessageMultiplexerCommunication();
            }
            else
            {
                this.StopMessageMultiplexerCommunication();
            }
        }

        /// <summary>
        /// IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize keeps the finalizer from running the shutdown again. A repeated
            // stop would find the threads no longer Running or WaitSleepJoin, and would only set
            // the flag and clear the IPC reference.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~MessageMultiplexer()
        {
            Close();
        }
        #endregion


        /// <summary>
        /// Sets the IPC instance.
        /// </summary>
        public void SetIpcInstance(PmAppIpc instance)
        {
            // Must run after construction and before any send. The receiver threads begin draining
            // the IPC queues once this instance reports IsConnected; passing null keeps them
            // polling.
            this.IpcInstance = instance;
        }

        /// <summary>
        /// Sends message to phone.
        /// </summary>
        /// <param name="message">message to phone</param>
        /// <returns></returns>
        public bool SendMessageToPhone(XmlDocument message)
        {
            bool statusBool;
            // Serializes the document, hands the string to the IPC layer with the unsigned flag
            // and returns SendRequest's result unchanged. It does not wait for a reply, which
            // arrives later through the queue that matches its method.
            string messageMod = XmlConstructorInstance.CreateXml(message);
            Logging.LoggingHandler.Log("MessageMultiplexer:SendMessageToPhone: Sending Message to IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            statusBool = IpcInstance.SendRequest(appId, messageMod, false);
            Logging.LoggingHandler.Log("MessageMultiplexer:SendMessageToPhone: Message Sent to IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            return statusBool;
        }

        /// <summary>
        /// Sends message to phone.
        /// </summary>
        /// <param name="message">message to phone</param>
        /// <returns></returns>
        public bool SendSignedMessageToPhone(XmlDocument message)
        {
            bool statusBool;
            // Identical to SendMessageToPhone except that the last SendRequest argument is true.
            // Its log lines reuse the unsigned method's name.
            string messageMod = XmlConstructorInstance.CreateXml(message);
            Logging.LoggingHandler.Log("MessageMultiplexer:SendMessageToPhone: Sending Message to IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            statusBool = IpcInstance.SendRequest(appId, messageMod, true);
            Logging.LoggingHandler.Log("MessageMultiplexer:SendMessageToPhone: Message Sent to IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            return statusBool;
        }

        /// <summary>
        /// Gets message from phone.
        /// </summary>
        /// <returns> string Phone response.</returns>
        public XmlDocument GetPhonebookResponse(BackgroundWorker worker)
        {
            // Takes exactly one message from the phonebook queue, which collects replies for seven
            // method types. If several phonebook requests are outstanding, replies are returned in
            // arrival order, not matched to a request.
            string rcvMessageBufferString = "";
            XmlDocument parsedMessage;
            Exception dequeueException = null;

            rcvMessageBufferString = "";

            Logging.LoggingHandler.Log("MessageMultiplexer:GetPhonebookResponse: Waiting for response from IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            if (phonebookReceiveMessageBuffer.Count == 0)
            {
                // Reset drops a signal left pending by a message that was already consumed. The
                // second Count check catches a message enqueued between the first check and the
                // Reset, whose signal the Reset has just cleared. Without that check, the method
                // would wait up to 120 s for a message that is already queued.
                phoneBookReceiveMessageBufferIsLoaded.Reset();
                if (phonebookReceiveMessageBuffer.Count == 0)
                {
                    // WaitOne returns false after 120000 ms; the method then returns null without
                    // touching the queue.
                    bool bPhoneTimeoutExceeded = !phoneBookReceiveMessageBufferIsLoaded.WaitOne(120000, false);
                    if (bPhoneTimeoutExceeded)
                    {
                        Logging.LoggingHandler.Log("MessageMultiplexer:GetPhonebookResponse: Timeout occured while waiting for Phone response message.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.WARNING);
                        return null;
                    }
                }
            }
            try
            {
                // An empty queue makes Dequeue throw InvalidOperationException. The exception is
                // only logged, and the empty string goes on to the parser.
                rcvMessageBufferString = this.phonebookReceiveMessageBuffer.Dequeue().ToString();
            }
            catch (Exception e)
            {
                dequeueException = e;
                Logging.LoggingHandler.ExceptionLog(dequeueException);
            }
            // Setting InProgress releases the receiver thread if it is still inside its 1 ms
            // SignalAndWait. Otherwise the signal stays pending, and the receiver's next
            // SignalAndWait for this queue returns at once.
            phoneBookReceiveMessageBufferInProgress.Set();
            Logging.LoggingHandler.Log("MessageMultiplexer:GetPhonebookResponse: Response from IPC arrived", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

            // ParseString runs outside any try block here, so whatever it throws reaches the
            // caller.
            parsedMessage = XmlParserInstance.ParseString(rcvMessageBufferString);

            Logging.LoggingHandler.Log("MessageMultiplexer:GetPhonebookResponse: Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            return parsedMessage;
        }
              
        /// <summary>
        /// Resets the file manager response event.
        /// </summary>
        public void ResetFilemanagerResponse()
        {
            // Clears a pending loaded signal so that the next GetFilemanagerResponse waits for a
            // new message. That getter never resets the event itself, so this call belongs before
            // a file manager request is sent.
            fileManagerReceiveMessageBufferIsLoaded.Reset();
        }


        /// <summary>
        /// Gets message from phone.
        /// </summary>
        /// <returns> string Phone response.</returns>
        public XmlDocument GetFilemanagerResponse(BackgroundWorker worker, TIMEOUT actTimeout)
        {
            // Follows the phonebook getter's pattern but without its own Reset, and inside an
            // outer try. Any failure, including one from ParseString, therefore yields null
            // instead of an exception.
            XmlDocument parsedMessage = null;
            string rcvMessageBufferString = "";
            Exception dequeueException = null;
            Exception tsException = null;
            bool bPhoneTimeoutExceeded = false;
            try
            {
                Logging.LoggingHandler.Log("MessageMultiplexer:GetFilemanagerResponse: Waiting for response from IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                if (fileManagerReceiveMessageBuffer.Count == 0)
                {
                    // A signal left pending from an earlier message would satisfy this wait at
                    // once, which is why ResetFilemanagerResponse is offered separately.
                    bPhoneTimeoutExceeded = !fileManagerReceiveMessageBufferIsLoaded.WaitOne(120000, false);
                    if (bPhoneTimeoutExceeded)
                    {
                        Logging.LoggingHandler.Log("MessageMultiplexer:GetFilemanagerResponse: Timeout occured while waiting for Phone response message.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.WARNING);
                    }
                }
                if (!bPhoneTimeoutExceeded)
                {
                    try
                    {
                        rcvMessageBufferString = fileManagerReceiveMessageBuffer.Dequeue().ToString();
                    }
                    catch (Exception e)
                    {
                        dequeueException = e;
                        Logging.LoggingHandler.ExceptionLog(dequeueException);
                        rcvMessageBufferString = "";
                    }
                    fileManagerReceiveMessageBufferInProgress.Set();
                    Logging.LoggingHandler.Log("MessageMultiplexer:GetFilemanagerResponse: Response from IPC arrived", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                    parsedMessage = XmlParserInstance.ParseString(rcvMessageBufferString);
                }

                Logging.LoggingHandler.Log("MessageMultiplexer:GetFilemanagerResponse: Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            }
            catch (Exception e)
            {
                tsException = e;
                Logging.LoggingHandler.ExceptionLog(tsException);
                parsedMessage = null;
            }
            return parsedMessage;
        }

        /// <summary>
        /// Reset the fileManagerDownUpLoadReceiveMessageBufferIsLoaded and the fileManagerDownUpLoadRequestMessageBufferIsLoaded events.
        /// </summary>
        /// <returns></returns>
        public void ResetFileManagerDownUpLoadResponse()
        {
            // Clears both the final-reply signal and the progress signal.
            // GetFileManagerDownUpLoadResponse resets neither, so this runs before a transfer
            // request is sent.
            fileManagerDownUpLoadReceiveMessageBufferIsLoaded.Reset();
            fileManagerDownUpLoadRequestMessageBufferIsLoaded.Reset();
        }
        /// <summary>
        /// Gets down-upload message from phone.
        /// </summary>
        /// <returns> string Phone response.</returns>
        public XmlDocument GetFileManagerDownUpLoadResponse(BackgroundWorker worker, TIMEOUT actTimeout)
        {
            // Waits in two phases. An optional progress phase drains phone-initiated progress
            // messages and reports them through the worker; then a single wait of up to 120 s
            // takes the readFileSL or writeFileSL reply. Any exception, including one raised while
            // reading a progress message, is logged and turns into a null result.
            bool bPhoneTimeoutExceeded = false;
            XmlDocument parsedMessage = null;
            string rcvMessageBufferString = "";
            Exception dequeueException = null;
            Exception tsException = null;
            // In seconds, and multiplied by 1000 for each WaitOne, which gives 120000 ms per
            // window.
            int timeout = 120;
            try
            {
                Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerDownUpLoadResponse: Waiting for response from IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                
                // Without a worker the progress phase is skipped even for infiniteShowProgress,
                // and progress messages remain in the request queue.
                if (actTimeout == TIMEOUT.infiniteShowProgress && worker != null)
                {
                    bool bGoOn = true;
                    // The loop ends when FollowFileDownUpLoadProgress reads a FINISH or ERROR
                    // state, on shutdown, or after 120 s with no progress message. Each new
                    // message restarts the window. Example: a message every 30 s for ten minutes
                    // keeps the loop going, while 121 s of silence ends it with the timeout flag
                    // set.
                    while (bGoOn && !bShutdown && !bPhoneTimeoutExceeded)
                    {
                        if (fileManagerDownUpLoadRequestMessageBuffer.Count == 0)
                        {
                            // After a timeout the body still finishes its pass: InProgress is set,
                            // the progress call finds nothing and returns true, and only then does
                            // the while condition end the loop.
                            bPhoneTimeoutExceeded = !fileManagerDownUpLoadRequestMessageBufferIsLoaded.WaitOne(timeout * 1000, true);
                        }
                        // Acknowledges the receiver's SignalAndWait before the queue is drained.
                        // It is set even when the wait timed out.
                        fileManagerDownUpLoadRequestMessageBufferInProgress.Set();
                        bGoOn = FollowFileDownUpLoadProgress(worker);
                    }
                }

                // If the final reply has not arrived yet, the method waits one more 120 s window;
                // when this wait runs, its result replaces the flag left by the progress phase.
                if (fileManagerDownUpLoadReceiveMessageBuffer.Count == 0)
                {
                    bPhoneTimeoutExceeded = !fileManagerDownUpLoadReceiveMessageBufferIsLoaded.WaitOne(timeout * 1000, false);
                }
                if (bPhoneTimeoutExceeded)
                {
                    Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerDownUpLoadResponse: Timeout occured while waiting for Phone response message.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.WARNING);
                }
                else
                {
                    try
                    {
                        rcvMessageBufferString = fileManagerDownUpLoadReceiveMessageBuffer.Dequeue().ToString();
                    }
                    catch (Exception e)
                    {
                        dequeueException = e;
                        Logging.LoggingHandler.ExceptionLog(dequeueException);
                        rcvMessageBufferString = "";
                    }
                    fileManagerDownUpLoadReceiveMessageBufferInProgress.Set();
                    Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerDownUpLoadResponse: Response from IPC arrived", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                    parsedMessage = XmlParserInstance.ParseString(rcvMessageBufferString);
                } 
                Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerDownUpLoadResponse: Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            }
            catch (Exception e)
            {
                tsException = e;
                Logging.LoggingHandler.ExceptionLog(tsException);
                parsedMessage = null;
            }
            return parsedMessage;
        }

        /// <summary>
        /// Resets messagebuffer for FileManagerUserSpaceRes.
        /// </summary>
        public void ResetFileManagerUserSpaceResponse()
        {
            // Clears a pending signal before a user space request is sent, because
            // GetFileManagerUserSpaceResponse does not reset it.
            fileManagerUserSpaceReceiveMessageBufferIsLoaded.Reset();
        }

        /// <summary>
        /// Gets response message for FileManagerUserSpaceReq from phone.
        /// </summary>
        /// <returns> string Phone response.</returns>
        public XmlDocument GetFileManagerUserSpaceResponse(BackgroundWorker worker, TIMEOUT actTimeout)
        {
            // Same pattern as GetFilemanagerResponse, reading the queue that only receives
            // getUserDataSpaceInfo replies; any failure yields null.
            XmlDocument parsedMessage = null;
            string rcvMessageBufferString = "";
            Exception dequeueException = null;
            Exception tsException = null;
            bool bPhoneTimeoutExceeded = false;
            try
            {
                Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerUserSpaceResponse: Waiting for response from IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                if (fileManagerUserSpaceReceiveMessageBuffer.Count == 0)
                {
                    bPhoneTimeoutExceeded = !fileManagerUserSpaceReceiveMessageBufferIsLoaded.WaitOne(120000, false);
                    if (bPhoneTimeoutExceeded)
                    {
                        Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerUserSpaceResponse: Timeout occured while waiting for Phone response message.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.WARNING);
                    }
                }
                if (!bPhoneTimeoutExceeded)
                {
                    try
                    {
                        rcvMessageBufferString = fileManagerUserSpaceReceiveMessageBuffer.Dequeue().ToString();
                    }
                    catch (Exception e)
                    {
                        dequeueException = e;
                        Logging.LoggingHandler.ExceptionLog(dequeueException);
                        rcvMessageBufferString = "";
                    }
                    fileManagerUserSpaceReceiveMessageBufferInProgress.Set();
                    Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerUserSpaceResponse: Response from IPC arrived", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                    parsedMessage = XmlParserInstance.ParseString(rcvMessageBufferString);
                }

                Logging.LoggingHandler.Log("MessageMultiplexer:GetFileManagerUserSpaceResponse: Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            }
            catch (Exception e)
            {
                tsException = e;
                Logging.LoggingHandler.ExceptionLog(tsException);
                parsedMessage = null;
            }
            return parsedMessage;
        }


        /// <summary>
        /// Gets message from phone.
        /// </summary>
        /// <returns> string Phone response.</returns>
        public XmlDocument GetFPKResponse(BackgroundWorker worker)
        {
            // Receives readFPKData, writeFPKData and readFPKFunctionList replies. Unlike the
            // phonebook getter, it waits on the loaded event without looking at the queue first,
            // so it returns only when a signal is pending, or null after 120 s.
            XmlDocument parsedMessage = null;
            string rcvMessageBufferString = "";
            Exception dequeueException = null;

            rcvMessageBufferString = "";

            // The auto-reset wait consumes one pending signal. If several replies are enqueued
            // before any wait, only one signal is left pending, because a Set on an already
            // signaled event adds nothing.
            bool bPhoneTimeoutExceeded = !fpkReceiveMessageBufferIsLoaded.WaitOne(120000, false);

            Logging.LoggingHandler.Log("MessageMultiplexer:GetFPKResponse: Waiting for response from IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

            if (bPhoneTimeoutExceeded)
            {
                Logging.LoggingHandler.Log("MessageMultiplexer:GetFPKResponse: Timeout occured while waiting for Phone response message.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.WARNING);
            }
            else
            {
                try
                {
                    rcvMessageBufferString = this.fpkReceiveMessageBuffer.Dequeue().ToString();
                }
                catch (Exception e)
                {
                    dequeueException = e;
                    Logging.LoggingHandler.ExceptionLog(dequeueException);
                }
                fpkReceiveMessageBufferInProgress.Set();

                Logging.LoggingHandler.Log("MessageMultiplexer:GetFPKResponse: Response from IPC arrived", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                // ParseString is outside any try, so its exceptions reach the caller. A failed
                // Dequeue leaves the empty string to be parsed.
                parsedMessage = XmlParserInstance.ParseString(rcvMessageBufferString);
            }

            Logging.LoggingHandler.Log("MessageMultiplexer:GetFPKResponse: Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            return parsedMessage;
        }

        /// <summary>
        /// Gets message from phone.
        /// </summary>
        /// <returns> string Phone response.</returns>
        public XmlDocument GetPhoneSettingsResponse(BackgroundWorker worker)
        {
            // Receives getData, setData and readSkinList replies and uses the same wait-first
            // pattern as GetFPKResponse: there is no queue check, and null is returned after 120 s
            // without a signal.
            XmlDocument parsedMessage = null;
            string rcvMessageBufferString = "";
            Exception dequeueException = null;

            rcvMessageBufferString = "";

            Logging.LoggingHandler.Log("MessageMultiplexer:GetPhoneSettingsResponse: Waiting for response from IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            bool bPhoneTimeoutExceeded = !phoneSettingsReceiveMessageBufferIsLoaded.WaitOne(120000, false);
            if (bPhoneTimeoutExceeded)
            {
                Logging.LoggingHandler.Log("MessageMultiplexer:GetPhoneSettingsResponse: Timeout occured while waiting for Phone response message.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.WARNING);
            }
            else
            {
                try
                {
                    rcvMessageBufferString = this.phoneSettingsReceiveMessageBuffer.Dequeue().ToString();
                }
                catch (Exception e)
                {
                    dequeueException = e;
                    Logging.LoggingHandler.ExceptionLog(dequeueException);
                }
                phoneSettingsReceiveMessageBufferInProgress.Set();

                Logging.LoggingHandler.Log("MessageMultiplexer:GetPhoneSettingsResponse: Response from IPC arrived", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                parsedMessage = XmlParserInstance.ParseString(rcvMessageBufferString);
            }

            Logging.LoggingHandler.Log("MessageMultiplexer:GetPhoneSettingsResponse: Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            return parsedMessage;
        }

        /// <summary>
        /// Gets message from phone.
        /// </summary>
        /// <returns> XmlDocument Phone response.</returns>
        public XmlDocument GetConnectionControllerResponse()
        {
            // Receives getSrvLayerState and registerApplication replies. It uses the phonebook
            // getter's reset-then-recheck sequence, so a reply already queued before the call is
            // returned without waiting.
            XmlDocument parsedMessage = null;
            string rcvMessageBufferString = "";
            Exception dequeueException = null;
            bool bPhoneTimeoutExceeded = false;

            rcvMessageBufferString = "";

            Logging.LoggingHandler.Log("MessageMultiplexer:GetConnectionControllerResponse: Waiting for response from IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            if (connectionControllerResponseMessageBuffer.Count == 0)
            {
                connectionControllerResponseMessageBufferIsLoaded.Reset();
                if (connectionControllerResponseMessageBuffer.Count == 0)
                {
                    bPhoneTimeoutExceeded = !connectionControllerResponseMessageBufferIsLoaded.WaitOne(120000, false);
                    if (bPhoneTimeoutExceeded)
                    {
                        Logging.LoggingHandler.Log("MessageMultiplexer:GetConnectionControllerResponse: Timeout occured while waiting for Phone response message.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.WARNING);
                    }
                }
            }
            if (!bPhoneTimeoutExceeded)
            {
                try
                {
                    rcvMessageBufferString = this.connectionControllerResponseMessageBuffer.Dequeue().ToString();
                }
                catch (Exception e)
                {
                    dequeueException = e;
                    Logging.LoggingHandler.ExceptionLog(dequeueException);
                }
                connectionControllerResponseMessageBufferInProgress.Set();

                Logging.LoggingHandler.Log("MessageMultiplexer:GetConnectionControllerResponse: Response from IPC arrived", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                parsedMessage = XmlParserInstance.ParseString(rcvMessageBufferString);
            }

            Logging.LoggingHandler.Log("MessageMultiplexer:GetConnectionControllerResponse: Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
            return parsedMessage;
        }

        /// <summary>
        /// Gets request message from phone.
        /// </summary>
        /// <returns> string Phone request.</returns>
        public string GetConnectionControllerRequest()
        {
            // Returns the raw XML of the oldest phone-initiated changeSrvLayerState message,
            // without waiting or parsing. Queue.Dequeue throws InvalidOperationException on an
            // empty queue, so a non-zero GetLengthOfConnectionController is its precondition.
            return this.connectionControllerRequestMessageBuffer.Dequeue().ToString();
        }

        /// <summary>
        /// Gets the number of queued connection controller requests.
        /// </summary>
        /// <returns> int number of requests.</returns>
        public int GetLengthOfConnectionController()
        {
            // Reads the count through the synchronized wrapper. Another consumer may still dequeue
            // between this call and GetConnectionControllerRequest.
            return this.connectionControllerRequestMessageBuffer.Count;
        }

        /// <summary>
        /// Processes too large message.
        /// </summary>
        /// <returns> </returns>
        public int SendPbWriteMessageChunked(XmlDocument messageToSplit, ref int numOfPbEntries, System.Collections.Specialized.NameValueCollection collection, int phoneBookNumberOfEntries, int phoneBookMaxNumberOfEntries)
        {
            // Sends a phonebook write whose entries travel as XML text in the first parameter,
            // split into messages of at most 32 entries. It returns -1 when the entries would
            // exceed the phone's capacity. Otherwise it returns the number of SendRequest calls
            // that returned true. An exception stops the sending and returns the count reached so
            // far.
            XmlDocument parameterCompletePbEntries;
            XmlCDataSection cDataEntrySection;
            XmlDocument messageToSendDocument;
            XmlDocument parameterTypePdName;
            XmlNodeList messageToSplitList;
            int phonebookCount;
            int NumberMessageToSend = 0;
            XmlDocument parameterRest;
            string messageToSend;
            XmlNode PbCommandNode, PbCommandNode2, PbDirectionNodeNew2, PbNameNodeNew, PbDirectionNodeNew, parameterNode, parameterNodeNodeOld, parameterRestEntry;
            XmlDocumentFragment parameterNodeNew;
            int i;

            XmlDocument parameterCompletePbEntriesDocument;
            string parameterCompletePbEntriesString;
            XmlNodeList messageToSplitNode;
            XmlNode phonebookNode;
            XmlNode PbNodeMessageRest;
            XmlCDataSection messageRestCDataSection;

            try
            {
                XmlDocument rootDoc;
                string messageToSplitString = "";

                // Check whether there is a picture-filename and convert this to a pictureFilter.
                this.CheckMessageBecauseOfMemoryLimitation(ref messageToSplit, collection);
                // rootDoc is the caller's document, which the picture substitution above may
                // already have rewritten. The rest branch below clears it through this reference.
                rootDoc = messageToSplit;

                //Size old Editor-SizeLimit-Restriction
                int MessageSizeWithouthPb;
                // The number of entries per outgoing message, and also the threshold above which
                // the message is split.
                MessageSizeWithouthPb = 32;

                //Delete Wapper-Doc
                messageToSplitString = messageToSplit.InnerXml.ToString();
                // The caller's XML is reloaded into a separate document, so entries removed during
                // chunking come from a copy. Only the RemoveAll in the rest branch touches the
                // caller's document.
                parameterCompletePbEntriesDocument = new XmlDocument();
                parameterCompletePbEntriesDocument.LoadXml(messageToSplitString);
                //Take Phonebook as string and load it in a new xml-doc
                parameterCompletePbEntriesString = parameterCompletePbEntriesDocument.ChildNodes[0].ChildNodes[0].InnerText;
                parameterCompletePbEntries = new XmlDocument();
                // The phonebook travels as text inside the first child of the root element.
                // Loading that text gives a document whose root holds one child node per entry,
                // and that count drives the chunking.
                parameterCompletePbEntries.LoadXml(parameterCompletePbEntriesString);
                // The chunk loops need the root to be named phonebook. Otherwise phonebookNode is
                // null, the first removal throws, and the catch ends the method.
                phonebookNode = parameterCompletePbEntries.SelectSingleNode("phonebook");

                //Count Pb-Entries
                phonebookCount = parameterCompletePbEntries.ChildNodes[0].ChildNodes.Count;

                //Check if we will reach the maximum number of entries
                if (phonebookCount + phoneBookNumberOfEntries > phoneBookMaxNumberOfEntries && phoneBookMaxNumberOfEntries > 0)
                {
                    // New entries plus the entries already on the phone must not exceed the
                    // maximum; a maximum of zero or less turns the check off. Example: 45 new, 10
                    // present and a maximum of 50 give 55 > 50, so -1 is returned before anything
                    // is sent and numOfPbEntries is left unchanged.
                    Logging.LoggingHandler.Log("MessageMultiplexer: SendPbWriteMessageChunked - full phonebook detected: " + phoneBookNumberOfEntries + "/" + phoneBookMaxNumberOfEntries, LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                    return -1;
                }

                
                // Passed back to the caller through ref, and only after the capacity check has
                // passed.
                numOfPbEntries = phonebookCount;

                messageToSplitNode = parameterCompletePbEntriesDocument.GetElementsByTagName("opera_method");
                String messageToSplitParameterMethod = messageToSplitNode[0].Attributes.GetNamedItem("method").InnerText;
                string messageToSplitParameterType = messageToSplitNode[0].Attributes.GetNamedItem("type").InnerText;

                // An empty opera_method envelope gets the source message's method and type
                // attributes. Every chunk reuses this envelope and strips it back to bare
                // attributes afterwards.
                messageToSendDocument = new XmlDocument();
                messageToSendDocument.LoadXml("<opera_method></opera_method>");
                PbCommandNode = messageToSendDocument.CreateNode(XmlNodeType.Attribute, "method", "");
                PbCommandNode.Value = messageToSplitParameterMethod;
                messageToSendDocument.FirstChild.Attributes.SetNamedItem(PbCommandNode);
                PbCommandNode2 = messageToSendDocument.CreateNode(XmlNodeType.Attribute, "type", "");
                PbCommandNode2.Value = messageToSplitParameterType;
                messageToSendDocument.FirstChild.Attributes.SetNamedItem(PbCommandNode2);

                messageToSplitList = parameterCompletePbEntriesDocument.GetElementsByTagName("parameter");
                // The first parameter's attributes become the template for the entries parameter,
                // and the second parameter is copied whole as the rest parameter. A message with
                // fewer than two parameter elements fails here, and the catch returns 0.
                String PbType = messageToSplitList[0].Attributes.GetNamedItem("type").InnerText;
                String PbName = messageToSplitList[0].Attributes.GetNamedItem("name").InnerText;
                String PbDirection = messageToSplitList[0].Attributes.GetNamedItem("direction").InnerText;

                String PbType2 = messageToSplitList[1].Attributes.GetNamedItem("type").InnerText;
                String PbName2 = messageToSplitList[1].Attributes.GetNamedItem("name").InnerText;
                String PbDirection2 = messageToSplitList[1].Attributes.GetNamedItem("direction").InnerText;

                parameterTypePdName = new XmlDocument();
                parameterTypePdName.LoadXml("<parameter></parameter>");
                PbNameNodeNew = parameterTypePdName.CreateNode(XmlNodeType.Attribute, "type", "");
                PbNameNodeNew.Value = PbType;
                parameterTypePdName.FirstChild.Attributes.SetNamedItem(PbNameNodeNew);
                PbDirectionNodeNew = parameterTypePdName.CreateNode(XmlNodeType.Attribute, "name", "");
                PbDirectionNodeNew.Value = PbName;
                parameterTypePdName.FirstChild.Attributes.SetNamedItem(PbDirectionNodeNew);
                PbDirectionNodeNew = parameterTypePdName.CreateNode(XmlNodeType.Attribute, "direction", "");
                PbDirectionNodeNew.Value = PbDirection;
                parameterTypePdName.FirstChild.Attributes.SetNamedItem(PbDirectionNodeNew);

                // One CDATA section, owned by parameterTypePdName, is refilled for every chunk:
                // entries are appended, a snapshot is sent, and DeleteData empties it again.
                cDataEntrySection = parameterTypePdName.CreateCDataSection("");

                parameterRest = new XmlDocument();
                parameterRest.LoadXml("<parameter></parameter>");
                PbDirectionNodeNew2 = parameterRest.CreateNode(XmlNodeType.Attribute, "type", "");
                PbDirectionNodeNew2.Value = PbType2;
                parameterRest.FirstChild.Attributes.SetNamedItem(PbDirectionNodeNew2);
                PbDirectionNodeNew2 = parameterRest.CreateNode(XmlNodeType.Attribute, "name", "");
                PbDirectionNodeNew2.Value = PbName2;
                parameterRest.FirstChild.Attributes.SetNamedItem(PbDirectionNodeNew2);
                PbDirectionNodeNew2 = parameterRest.CreateNode(XmlNodeType.Attribute, "direction", "");
                PbDirectionNodeNew2.Value = PbDirection2;
                parameterRest.FirstChild.Attributes.SetNamedItem(PbDirectionNodeNew2);

                // The second parameter's full text is wrapped in CDATA and repeated unchanged in
                // every chunk.
                messageRestCDataSection = parameterRest.CreateCDataSection(messageToSplitList[1].InnerText);
                // PbNodeMessageRest is the entries parameter element, not the rest parameter; each
                // chunk attaches the CDATA section to it.
                PbNodeMessageRest = parameterTypePdName.DocumentElement;
                parameterRest.DocumentElement.AppendChild(messageRestCDataSection);
                
                //Check, if there is a need to split message
                if (phonebookCount <= MessageSizeWithouthPb)
                {
                    // With 32 entries or fewer, the reloaded document, picture substitution
                    // included, goes out as one message. The return value is then 1 if the send
                    // succeeded and 0 if it did not.
                    messageToSend = XmlConstructorInstance.CreateXml(parameterCompletePbEntriesDocument);
                    Logging.LoggingHandler.Log("MessageMultiplexer:SendPbWriteMessageChunked: Sending Message to IPC (MsgNum<32, no chunking)", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                    if (IpcInstance.SendRequest(appId, messageToSend, false))
                        NumberMessageToSend++;
                }
                else
                {
                    //How many messages minus the rest?
                    int devidedByN = (int)Math.Floor((double)(phonebookCount / MessageSizeWithouthPb));
                    //The rest
                    int restEntries = phonebookCount % MessageSizeWithouthPb;

                    // The counts of full chunks and leftover entries come from integer division,
                    // which happens before the cast to double, so Math.Floor has nothing left to
                    // round. Example: 70 entries give devidedByN = 2 and restEntries = 6, which
                    // means two 32-entry messages and one 6-entry message; 64 entries give two
                    // messages and no rest.
                    Logging.LoggingHandler.Log("MessageMultiplexer:SendPbWriteMessageChunked: Chunking and Sending Messages with 32 entries to IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                    //Handle MessageSizeWithouthPb entries at a time in the loop and add internal from newstructure to old
                    do
                    {
                        // Each pass removes the first 32 remaining entries from the copy, so the
                        // next pass starts where this one stopped. The do loop always runs once,
                        // and this branch only runs with more than 32 entries.
                        i = 0;
                        cDataEntrySection.AppendData("<phonebook>");
                        while (i < MessageSizeWithouthPb)
                        {
                            parameterNode = phonebookNode.FirstChild;

                            parameterNodeNodeOld = phonebookNode.RemoveChild(parameterNode);

                            // OuterXml keeps each entry's own markup, so the CDATA ends up holding
                            // a complete phonebook element with this chunk's entries.
                            cDataEntrySection.AppendData(parameterNodeNodeOld.OuterXml.ToString());
                            
                            i++;
                        }

                        cDataEntrySection.AppendData("</phonebook>");

                        // AppendChild moves a node that already has a parent, so repeated passes
                        // leave a single CDATA child in the entries parameter.
                        PbNodeMessageRest.AppendChild(cDataEntrySection);

                        parameterNodeNew = messageToSendDocument.CreateDocumentFragment();
                        // Assigning InnerXml copies the template's markup as text, so the outgoing
                        // message holds a snapshot, and the later DeleteData does not change what
                        // was sent.
                        parameterNodeNew.InnerXml = parameterTypePdName.InnerXml;
                        messageToSendDocument.DocumentElement.AppendChild(parameterNodeNew);

                        parameterNodeNew = messageToSendDocument.CreateDocumentFragment();
                        parameterNodeNew.InnerXml = parameterRest.InnerXml;
                        messageToSendDocument.DocumentElement.AppendChild(parameterNodeNew);

                        messageToSend = XmlConstructorInstance.CreateXml(messageToSendDocument);

                        //Try to send
                        if (IpcInstance.SendRequest(appId, messageToSend, false))
                            NumberMessageToSend++;

                        // Emptying the CDATA and removing the two appended parameters restore the
                        // envelope to its method and type attributes, ready for the next chunk.
                        cDataEntrySection.DeleteData(0, cDataEntrySection.Length);

                        messageToSendDocument.DocumentElement.RemoveChild(messageToSendDocument.FirstChild.ChildNodes[0]);
                        messageToSendDocument.DocumentElement.RemoveChild(messageToSendDocument.FirstChild.ChildNodes[0]);

                        // A failed send is not retried; it only lowers the returned count.
                        // Shutdown ends this loop after the current chunk.
                        devidedByN--;

                        //Do as long there are messages
                    } while (devidedByN != 0 && !bShutdown);

                    //Are there in the old documetn any entries left?
                    if (restEntries != 0)
                    {
                        //for the rest entries we are going the same way as above
                        i = 0;
                        // Follows the same steps as a full chunk, with restEntries entries in
                        // place of 32.
                        Logging.LoggingHandler.Log("MessageMultiplexer:SendPbWriteMessageChunked: Sending Rest of Entries to IPC", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                        cDataEntrySection.AppendData("<phonebook>");
                        while (i < restEntries)
                        {
                            parameterRestEntry = phonebookNode.FirstChild;

                            parameterNodeNodeOld = phonebookNode.RemoveChild(parameterRestEntry);

                            cDataEntrySection.AppendData(parameterNodeNodeOld.OuterXml.ToString());

                            i++;
                        }
                        cDataEntrySection.AppendData("</phonebook>");

                        PbNodeMessageRest.AppendChild(cDataEntrySection);

                        parameterNodeNew = messageToSendDocument.CreateDocumentFragment();
                        parameterNodeNew.InnerXml = parameterTypePdName.InnerXml;
                        messageToSendDocument.DocumentElement.AppendChild(parameterNodeNew);

                        parameterNodeNew = messageToSendDocument.CreateDocumentFragment();
                        parameterNodeNew.InnerXml = parameterRest.InnerXml;
                        messageToSendDocument.DocumentElement.AppendChild(parameterNodeNew);

                        messageToSend = XmlConstructorInstance.CreateXml(messageToSendDocument);

                        if (IpcInstance.SendRequest(appId, messageToSend, false))
                            NumberMessageToSend++;

                        //Clear the original message document
                        rootDoc.FirstChild.RemoveAll();

                        // The caller's document is emptied through rootDoc only after a rest
                        // message. When the entry count is an exact multiple of 32, the document
                        // is left as it was.
                        messageToSendDocument.DocumentElement.RemoveChild(messageToSendDocument.FirstChild.ChildNodes[0]);
                        cDataEntrySection.DeleteData(0, cDataEntrySection.Length);

                        Logging.LoggingHandler.Log("MessageMultiplexer:SendPbWriteMessageChunked: All messages sent. Exiting.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                    }
                }
            }
            catch (Exception e)
            {

                // Any failure, such as an XML load error or a missing attribute, ends the sending.
                // Chunks already sent stay sent and are counted in the return value.
                Logging.LoggingHandler.ExceptionLog(e);
            }
            return NumberMessageToSend;
        }

        /// <summary>
        /// Check wether there is a picture-filename in message and convert this to pictureFilter-parameter.
        /// </summary>
        public void CheckMessageBecauseOfMemoryLimitation(ref XmlDocument actMessage, System.Collections.Specialized.NameValueCollection collection)
        {

            // Rewrites Picture values in the phonebook carried as text in the first parameter.
            // Each Picture's file name, with its directory removed, is looked up in collection
            // and, when found, replaced by the first value stored for it. Example: C:\img\a.jpg is
            // looked up as a.jpg; if collection maps a.jpg to x, the Picture becomes x.
            try
            {
                // Get message to search picture-Entry
                int i;
                string strPictureFilename = "";
                XmlNodeList pictureFilter;
                DataCacheFactory.GetDataCacheFactory();
                XmlDocument tmpDoc = new XmlDocument();
                // The first parameter's trimmed text is parsed on its own, so the Entry elements
                // inside it become searchable nodes.
                tmpDoc.LoadXml(actMessage.GetElementsByTagName("parameter")[0].InnerText.Trim());

                pictureFilter = tmpDoc.GetElementsByTagName("Entry");

                for (i = 0; i < pictureFilter.Count; i++)
                {
                    if (pictureFilter[i]["Picture"] == null)
                        continue;
                    // GetFileName strips directory parts, so pictures in different folders that
                    // share a file name use one lookup key.
                    strPictureFilename = System.IO.Path.GetFileName(pictureFilter[i]["Picture"].InnerText);
                    // GetValues returns null for a key that is not present, which leaves that
                    // Picture value unchanged.
                    if (collection.GetValues(strPictureFilename) != null)
                    {
                        // Entries without a Picture element are skipped above.
                        pictureFilter[i]["Picture"].InnerText = collection.GetValues(strPictureFilename)[0];
                    }
                }
                // Writes the reserialized document back only after every entry has been handled.
                // All changes before this go to tmpDoc, so if anything above throws, the catch
                // leaves actMessage unmodified.
                actMessage.GetElementsByTagName("parameter")[0].FirstChild.InnerText = tmpDoc.InnerXml;
            }
            catch (Exception e)
            {
                Logging.LoggingHandler.ExceptionLog(e);
            }

        }


        /// <summary>
        /// Analyzes the phones file progress-message.
        /// </summary>
        /// <returns> </returns>
        public bool FollowFileDownUpLoadProgress(BackgroundWorker e)
        {
            // Returns true when there is nothing to read or the transfer is still running, and
            // false once a FINISH or ERROR state has been read. GetFileManagerDownUpLoadResponse
            // uses false to leave its progress loop.
            if (fileManagerDownUpLoadRequestMessageBuffer.Count > 0)
            {
                string st;
                string dn = null;
                int procentsNow;
                // procentsBefore starts at 0 on every call, so the first percentage read in a call
                // is reported even if it equals the last one reported in an earlier call.
                int procentsBefore = 0;
                string pState;
                string rcvMessageBufferString;
                XmlDocument parameterParsedMessage;
                XmlNodeList parameterListNode = null;
                int myCount;
                string[] passObj;
                bool bFinished = false;
                procentsNow = 0;
                // Drains the queue, including messages enqueued while it runs. After a finishing
                // state, the break leaves any later messages in the queue.
                do
                {
                    if (bFinished)
                        break;
                    rcvMessageBufferString = fileManagerDownUpLoadRequestMessageBuffer.Dequeue().ToString();
                    parameterParsedMessage = new XmlDocument();
                    parameterParsedMessage.LoadXml(rcvMessageBufferString);
                    parameterListNode = parameterParsedMessage.GetElementsByTagName("parameter");
                    Logging.LoggingHandler.Log("MessageMultiplexer::FollowFileDownUpLoadProgress: File Progress Request from phone arrived. Parsing...", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                    for (myCount = 0; myCount < parameterListNode.Count; myCount++)
                    {
                        st = parameterListNode[myCount].Attributes.GetNamedItem("name").InnerText;
                        if (st == "ProgressPercent")
                        {
                            string procents = parameterListNode[myCount].InnerText.Trim();
                            // Only the first three characters are converted, so the value needs at
                            // least three characters that form an integer: 045 gives 45 and 100
                            // gives 100. A shorter or non-numeric value throws, and the calling
                            // getter returns null.
                            if (procents != "")
                                procentsNow = Convert.ToInt32(procents.Substring(0, 3));
                        }
                        else if (st == "ProgressFileName")
                        {
                            dn = parameterListNode[myCount].InnerText.Trim();
                        }
                        else if (st == "ProgressState")
                        {
                            pState = parameterListNode[myCount].InnerText.Trim();
                            // ERROR is handled like FINISH: both set the percentage to 100 and
                            // stop the progress loop. Whether the transfer succeeded has to be
                            // read from the final reply.
                            if (pState == "FINISH" || pState == "ERROR")
                            {
                                bFinished = true;
                                procentsNow = 100;
                            }
                        }
                        else
                        {
                            Logging.LoggingHandler.Log("MessageMultiplexer::FollowFileDownUpLoadProgress: Unknown parameter found.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.ERROR);
                        }
                        // This check runs after every parameter, not once per message, so a report
                        // carries the file name read so far. If ProgressPercent comes before
                        // ProgressFileName, the name is from an earlier message in this call, or
                        // null. Example: 40 before and 45 now reports 45; a later message without
                        // ProgressPercent keeps 45 and reports nothing.
                        if ((procentsNow - procentsBefore) >= 1)
                        {
                            passObj = new string[2] { "GUIActMsgFileTrans", dn };
                            // ReportProgress throws InvalidOperationException unless the worker
                            // has WorkerReportsProgress set. The state object is a two-string
                            // array holding a tag and the file name.
                            e.ReportProgress(procentsNow, passObj);
                        }
                        procentsBefore = procentsNow;
                    }
                } while (fileManagerDownUpLoadRequestMessageBuffer.Count > 0);
                if (bFinished)
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Thread in-loop that handles messages from phone to phonemanager.
        /// </summary>
        /// <returns> string Phone response.</returns>
        private void ReceiverLoopRequest()
        {
            // Runs on its own thread for the object's lifetime, forwarding phone-initiated
            // requests from the IPC layer's shared request queue into this object's queues.
            string tmpMessage = null;
            string messageType;
            XmlNodeList methodNodeList = null;
            messageType = null;
            Exception recvENException = null;

            try
            {
                Logging.LoggingHandler.Log("MessageMultiplexer: ReceiverLoop started!", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                XmlDocument recvParsedMessage = new XmlDocument();
                // Polls every 50 ms until SetIpcInstance has supplied a connected instance, or
                // until shutdown starts.
                while (this.IpcInstance == null || !this.IpcInstance.IsConnected)
                {
                    if (bShutdown)
                        break;
                    Thread.Sleep(50);
                }
                // The loop also ends when the IPC instance reports a disconnect, but only after a
                // wake-up, because the wait below has no timeout. A thread blocked there is ended
                // by the Interrupt in StopMessageMultiplexerCommunication.
                while (this.IpcInstance.IsConnected && !bShutdown)
                {
                    // Waits only when the shared queue is empty, so requests already queued are
                    // handled without a signal. processRequestIsInProgress is then set on every
                    // pass, whether or not a wait happened.
                    if (PmAppIpc.CommonRequestReceiveMessageBuffer.Count == 0)
                        PmAppIpc.requestBufferIsLoaded.WaitOne();
                    PmAppIpc.processRequestIsInProgress.Set();

                    // Drains everything queued before waiting again, so several requests behind
                    // one signal are all handled.
                    while (PmAppIpc.CommonRequestReceiveMessageBuffer.Count > 0)
                    {
                        tmpMessage = PmAppIpc.CommonRequestReceiveMessageBuffer.Dequeue().ToString();
                        if (tmpMessage == null || tmpMessage == string.Empty)
                        {
                            Logging.LoggingHandler.Log("MessageMultiplexer:ReceiverLoop: CommonResponseReceiveMessageBuffer tmpMessage is nullptr or empty string!", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.ERROR);
                            continue;
                        }

                        Logging.LoggingHandler.Log("MessageMultiplexer:ReceiverLoop: CommonRequestReceiveMessageBuffer XML receiced: " + tmpMessage, LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                        // A message that is not well-formed XML throws here. The general catch
                        // logs it and the thread ends, after which no further requests are
                        // forwarded.
                        recvParsedMessage.LoadXml(tmpMessage);

                        methodNodeList = recvParsedMessage.GetElementsByTagName("opera_method");
                        messageType = methodNodeList[0].Attributes.GetNamedItem("method").InnerText;
                        // Only three method values are forwarded: the two file progress methods to
                        // the down/upload progress queue, and changeSrvLayerState to the
                        // connection controller request queue. Anything else is logged and
                        // dropped.
                        if (messageType == "changeFileProgress")
                        {
                            fileManagerDownUpLoadRequestMessageBuffer.Enqueue(tmpMessage);
                            // Signals the consumer and waits at most 1 ms for its InProgress
                            // acknowledgement. The result is ignored, so a slow or absent consumer
                            // never holds up routing.
                            EventWaitHandle.SignalAndWait(fileManagerDownUpLoadRequestMessageBufferIsLoaded, fileManagerDownUpLoadRequestMessageBufferInProgress, 1, true);
                        }
                        else if (messageType == "changeFileState")
                        {
                            fileManagerDownUpLoadRequestMessageBuffer.Enqueue(tmpMessage);
                            EventWaitHandle.SignalAndWait(fileManagerDownUpLoadRequestMessageBufferIsLoaded, fileManagerDownUpLoadRequestMessageBufferInProgress, 1, true);
                        }
                        else if (messageType == "changeSrvLayerState")
                        {
                            connectionControllerRequestMessageBuffer.Enqueue(tmpMessage);
                            EventWaitHandle.SignalAndWait(connectionControllerRequestMessageBufferIsLoaded, connectionControllerRequestMessageBufferInProgress, 1, true);
                        }
                        else
                        {
                            Logging.LoggingHandler.Log("MessageMultiplexer:ReceiverLoop: Unknown XML Request message type! Message dropped...", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.ERROR);
                        }
                        Logging.LoggingHandler.Log("MessageMultiplexer: Message processed.", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                    }
                }
                Logging.LoggingHandler.Log("MessageMultiplexer: ReceiverLoop stopped!", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                // Every exit path sets this event, and StopMessageMultiplexerCommunication waits
                // on it before resorting to Abort.
                this.waitReceiverRequestThreadEvent.Set();
            }
            catch (ThreadInterruptedException)
            {
                // The Interrupt from StopMessageMultiplexerCommunication lands here when the
                // thread is blocked in a wait or a sleep.
                this.waitReceiverRequestThreadEvent.Set();
            }
            catch (Exception e)
            {
                recvENException = e;
                Logging.LoggingHandler.ExceptionLog(recvENException);
                this.waitReceiverRequestThreadEvent.Set();
            }
        }

        /// <summary>
        /// Thread in-loop that handles messages from phone to phonemanager.
        /// </summary>
        /// <returns> string Phone response.</returns>
        private void ReceiverLoopResponse()
        {
            // The counterpart loop for replies to requests sent through this class. On every pass
            // it waits on responseBufferIsLoaded without checking the queue first, so it relies on
            // a pending signal for each batch it drains.
            string tmpMessage = null;
            string messageType;
            XmlNodeList methodNodeList = null;
            messageType = null;
            Exception recvENException = null;

            try
            {
                Logging.LoggingHandler.Log("MessageMultiplexer: ReceiverLoop started!", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);

                XmlDocument recvParsedMessage = new XmlDocument();
                // Uses the same 50 ms polling as the request loop, until a connected IPC instance
                // is set or shutdown starts.
                while (this.IpcInstance == null || !this.IpcInstance.IsConnected)
                {
                    if (bShutdown)
                        break;
                    Thread.Sleep(50);
                }
                while (this.IpcInstance.IsConnected && !bShutdown)
                {
                    PmAppIpc.responseBufferIsLoaded.WaitOne();
                    PmAppIpc.processResponseIsInProgress.Set();

                    // Drains every reply queued behind the signal before waiting again.
                    while (PmAppIpc.CommonResponseReceiveMessageBuffer.Count > 0)
                    {
                        tmpMessage = PmAppIpc.CommonResponseReceiveMessageBuffer.Dequeue().ToString();
                        if (tmpMessage != null && tmpMessage != string.Empty)
                        {
                            Logging.LoggingHandler.Log("MessageMultiplexer:ReceiverLoop: CommonResponseReceiveMessageBuffer XML receiced: " + tmpMessage, LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                            // One XmlDocument is reused; each LoadXml replaces the previous
                            // content, and a load failure ends the thread through the general
                            // catch.
                            recvParsedMessage.LoadXml(tmpMessage);

                            methodNodeList = recvParsedMessage.GetElementsByTagName("opera_method");
                            // Messages without opera_method are routed nowhere. They raise the
                            // fatal-error event only while shutdown has not begun.
                            if (methodNodeList.Count != 0)
                            {
                                // Routes by the method attribute. Seven phonebook and group
                                // methods go to the phonebook queue, and readFileSL and
                                // writeFileSL to the down/upload reply queue. Nine file and
                                // directory methods go to the file manager queue, and
                                // getUserDataSpaceInfo to the user space queue. Three FPK methods
                                // go to the FPK queue, getSrvLayerState and registerApplication to
                                // the connection controller reply queue, and getData, setData and
                                // readSkinList to the phone settings queue.
                                messageType = methodNodeList[0].Attributes.GetNamedItem("method").InnerText;
                                if (messageType == "readPbData")
                                {
                                    phonebookReceiveMessageBuffer.Enqueue(tmpMessage);
                                    // Every branch uses the same enqueue-then-SignalAndWait pair
                                    // as the request loop. A new method type needs a branch that
                                    // targets the queue and event pair its getter reads.
                                    EventWaitHandle.SignalAndWait(phoneBookReceiveMessageBufferIsLoaded, phoneBookReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "writePbData")
                                {
                                    phonebookReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneBookReceiveMessageBufferIsLoaded, phoneBookReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "deletePbData")
                                {
                                    phonebookReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneBookReceiveMessageBufferIsLoaded, phoneBookReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getGroupDimensions")
                                {
                                    phonebookReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneBookReceiveMessageBufferIsLoaded, phoneBookReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getPbDimensions")
                                {
                                    phonebookReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneBookReceiveMessageBufferIsLoaded, phoneBookReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readGroupData")
                                {
                                    phonebookReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneBookReceiveMessageBufferIsLoaded, phoneBookReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "writeGroupData")
                                {
                                    phonebookReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneBookReceiveMessageBufferIsLoaded, phoneBookReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readFileSL")
                                {
                                    fileManagerDownUpLoadReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerDownUpLoadReceiveMessageBufferIsLoaded, fileManagerDownUpLoadReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "writeFileSL")
                                {
                                    fileManagerDownUpLoadReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerDownUpLoadReceiveMessageBufferIsLoaded, fileManagerDownUpLoadReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getFilePathFromType")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "deleteFile")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "moveFile")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "renameFile")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getListOfFilesOfType")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getFileTypeMetadata")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readDirectory")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readDirectoryTree")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readDirectoryInfo")
                                {
                                    fileManagerReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerReceiveMessageBufferIsLoaded, fileManagerReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getUserDataSpaceInfo")
                                {
                                    fileManagerUserSpaceReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fileManagerUserSpaceReceiveMessageBufferIsLoaded, fileManagerUserSpaceReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readFPKData")
                                {
                                    fpkReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fpkReceiveMessageBufferIsLoaded, fpkReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "writeFPKData")
                                {
                                    fpkReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fpkReceiveMessageBufferIsLoaded, fpkReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readFPKFunctionList")
                                {
                                    fpkReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(fpkReceiveMessageBufferIsLoaded, fpkReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getSrvLayerState")
                                {
                                    connectionControllerResponseMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(connectionControllerResponseMessageBufferIsLoaded, connectionControllerResponseMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "registerApplication")
                                {
                                    connectionControllerResponseMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(connectionControllerResponseMessageBufferIsLoaded, connectionControllerResponseMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "getData")
                                {
                                    Logging.LoggingHandler.Log("MessageMultiplexer:ReceiverLoop: Found getSrvLayerState Response Message. Forwarding to FPKQueue...", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                                    phoneSettingsReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneSettingsReceiveMessageBufferIsLoaded, phoneSettingsReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "setData")
                                {
                                    phoneSettingsReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneSettingsReceiveMessageBufferIsLoaded, phoneSettingsReceiveMessageBufferInProgress, 1, true);
                                }
                                else if (messageType == "readSkinList")
                                {
                                    phoneSettingsReceiveMessageBuffer.Enqueue(tmpMessage);
                                    EventWaitHandle.SignalAndWait(phoneSettingsReceiveMessageBufferIsLoaded, phoneSettingsReceiveMessageBufferInProgress, 1, true);
                                }
                                else
                                {
                                    // Dropped replies reach no queue, so a getter waiting for one
                                    // times out after 120 s and returns null.
                                    Logging.LoggingHandler.Log("MessageMultiplexer:ReceiverLoop: Unknown XML Response message type! Message dropped...", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.ERROR);
                                }
                            }
                            else if (bShutdown == false)
                            {
                                // The phone's opera_error_message text, if present, goes into
                                // LastErrorMessage before the event fires, so handlers can read it
                                // through GetLastErrorMessage.
                                XmlNodeList errorMessageList = recvParsedMessage.GetElementsByTagName("opera_error_message");
                                if (errorMessageList.Count != 0)
                                {
                                    this.LastErrorMessage = "Fatal error in communication. Phone reported:\n" + errorMessageList[0].InnerText + "\n\nApplication exiting";
                                }
                                else
                                {
                                    this.LastErrorMessage = "Fatal error in communication. Phone response unknown.\n\nApplication exiting";
                                }
                                DordeRixManagerEventArg eventarg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.MESSAGEMULTIPLEXER_INST, OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                                // Copying the delegate to a local means an unsubscribe on another
                                // thread between the null check and the call cannot cause a null
                                // invocation. Handlers run on this receiver thread, so Windows
                                // Forms code in them must marshal to the UI thread.
                                DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = this.DordeRixManagerEvent;
                                if (handler != null)
                                {
                                    // The argument is passed by ref, but the loop ignores any
                                    // change a handler makes and keeps routing afterwards.
                                    handler(this, ref eventarg);
                                }
                            }
                        }
                        else
                        {
                            Logging.LoggingHandler.Log("MessageMultiplexer:ReceiverLoop: CommonResponseReceiveMessageBuffer tmpMessage is nullptr or empty string!", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.ERROR);
                        }
                    }
                }
                Logging.LoggingHandler.Log("MessageMultiplexer: ReceiverLoop stopped!", LOGCATEGORY.INTERNAL, 0, LOGSEVERITY.DEBUG);
                this.waitReceiverResponseThreadEvent.Set();
            }
            catch (ThreadInterruptedException)
            {
                this.waitReceiverResponseThreadEvent.Set();
            }
            catch (Exception e)
            {
                // Any other exception, such as one from a malformed reply, ends the response
                // thread after logging. Later replies are then no longer routed into this object's
                // queues, and getters time out.
                recvENException = e;
                Logging.LoggingHandler.ExceptionLog(recvENException);
                this.waitReceiverResponseThreadEvent.Set();
            }
        }

        /// <summary>
        /// Gets the last error message.
        /// </summary>
        /// <returns></returns>
        public string GetLastErrorMessage()
        {
            // Prefers the error recorded by the response thread. When none is recorded, it asks
            // the IPC instance, which requires SetIpcInstance to have run and shutdown not to have
            // cleared the reference.
            if (this.LastErrorMessage == string.Empty)
            {
                return IpcInstance.GetLastErrorMessage();
            }
            else
            {
                return this.LastErrorMessage;
            }
        }
        

        /// <summary>
        /// Terminates communication between modules.
        /// </summary>
        /// <returns></returns>
        private void StopMessageMultiplexerCommunication()
        {
            // Set first so that each loop exits normally when it next wakes, instead of waiting
            // again. At the end IpcInstance is cleared, so later sends, and GetLastErrorMessage
            // without a local error, throw NullReferenceException.
            bShutdown = true;

            if (this.receiverThreadResponse != null)
            {
                // Only a thread that is running or blocked is interrupted. A thread that has
                // already ended fails this check, so repeated calls skip it.
                if (this.receiverThreadResponse.ThreadState == ThreadState.Running || this.receiverThreadResponse.ThreadState == ThreadState.WaitSleepJoin)
                {
                    // Interrupt wakes a thread blocked in WaitOne or Sleep with
                    // ThreadInterruptedException; a running thread gets it at its next block. The
                    // thread then has 100 ms to set its stop event before Abort is used.
                    this.receiverThreadResponse.Interrupt();
                    if (!this.waitReceiverResponseThreadEvent.WaitOne(100, false))
                    {
                        this.receiverThreadResponse.Abort();
                    }
                }
            }

            if (this.receiverThreadRequest != null)
            {
                if (this.receiverThreadRequest.ThreadState == ThreadState.Running || this.receiverThreadRequest.ThreadState == ThreadState.WaitSleepJoin)
                {
                    // The same interrupt, 100 ms wait and abort sequence is applied to the request
                    // thread, using its own stop event.
                    this.receiverThreadRequest.Interrupt();
                    if (!this.waitReceiverRequestThreadEvent.WaitOne(100, false))
                    {
                        this.receiverThreadRequest.Abort();
                    }
                }
            }

            //Finalize the IPC instance
            this.IpcInstance = null;
        }
    }
}
