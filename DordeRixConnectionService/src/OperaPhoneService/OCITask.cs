#region Using Directives

using Logging;
using System.Runtime.CompilerServices;

#endregion

namespace OperaPhoneService
{
    #region Participant Classes

    /// <summary>
    /// Base for the sending half of a service area pair. Each concrete subclass forwards both calls
    /// unchanged to m_messageDispatcher, so that field must be set before either method is used, or
    /// a NullReferenceException follows.
    /// </summary>
    public abstract class Invoker
    {
        /// <summary>
        /// Shared with the matching Proxy of the same service area when the pair is built through
        /// the I*Service constructor that takes a dispatcher.
        /// </summary>
        protected MessageDispatcher m_messageDispatcher;

        public abstract void PutMessage(string Message);

        public abstract string GetMessage();

        public Invoker()
        {
        }
    }

    /// <summary>
    /// Base for the receiving half of a service area pair. It has the same forwarding rule as
    /// Invoker: m_messageDispatcher must be set before PutMessage or GetMessage is called.
    /// </summary>
    public abstract class Proxy
    {
        /// <summary>
        /// Normally the same dispatcher instance as the paired Invoker holds, so a message put by
        /// one side can be read by the other.
        /// </summary>
        protected MessageDispatcher m_messageDispatcher;

        public abstract void PutMessage(string Message);

        public abstract string GetMessage();

        public Proxy()
        {
        }
    }

    /// <summary>
    /// Directory service sender. It holds no state of its own; all traffic goes through the shared
    /// dispatcher.
    /// </summary>
    public class InvokerDirService: Invoker
    {
        public InvokerDirService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        public InvokerDirService()
        {
        }

        #region Method Implementations


        public override void PutMessage(string Message) 
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }


        #endregion
    }

    /// <summary>
    /// File service sender. It forwards straight to the dispatcher with no buffering or checks of
    /// its own.
    /// </summary>
    public class InvokerFileService : Invoker
    {
        public InvokerFileService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations


        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// OCM service sender. It forwards straight to the dispatcher.
    /// </summary>
    public class InvokerOCMService : Invoker
    {
        public InvokerOCMService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// Comms service sender. It forwards straight to the dispatcher.
    /// </summary>
    public class InvokerCommsService : Invoker
    {
        public InvokerCommsService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// CommExtd service sender. It forwards straight to the dispatcher.
    /// </summary>
    public class InvokerCommExtdService : Invoker
    {
        public InvokerCommExtdService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// Physic service sender. It forwards straight to the dispatcher.
    /// </summary>
    public class InvokerPhysicService : Invoker
    {
        public InvokerPhysicService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// RemoteKeyB service sender. It forwards straight to the dispatcher.
    /// </summary>
    public class InvokerRemoteKeyBService : Invoker
    {
        public InvokerRemoteKeyBService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }


        #endregion
    }

    /// <summary>
    /// Web service sender. It forwards straight to the dispatcher.
    /// </summary>
    public class InvokerWebService : Invoker
    {
        public InvokerWebService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// CSTA service sender. It forwards straight to the dispatcher.
    /// </summary>
    public class InvokerCSTAService : Invoker
    {
        public InvokerCSTAService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }
        #endregion
    }




    /// <summary>
    /// Directory service receiver, the counterpart of InvokerDirService on the same dispatcher.
    /// </summary>
    public class ProxyDirService : Proxy
    {
        public ProxyDirService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        public ProxyDirService()
        {
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// File service receiver, the counterpart of InvokerFileService.
    /// </summary>
    public class ProxyFileService : Proxy
    {
        public ProxyFileService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// OCM service receiver, the counterpart of InvokerOCMService.
    /// </summary>
    public class ProxyOCMService : Proxy
    {
        public ProxyOCMService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// Comms service receiver, the counterpart of InvokerCommsService.
    /// </summary>
    public class ProxyCommsService : Proxy
    {
        public ProxyCommsService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// CommExtd service receiver, the counterpart of InvokerCommExtdService.
    /// </summary>
    public class ProxyCommExtdService : Proxy
    {
        public ProxyCommExtdService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// Physic service receiver, the counterpart of InvokerPhysicService.
    /// </summary>
    public class ProxyPhysicService : Proxy
    {
        public ProxyPhysicService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// RemoteKeyB service receiver, the counterpart of InvokerRemoteKeyBService.
    /// </summary>
    public class ProxyRemoteKeyBService : Proxy
    {
        public ProxyRemoteKeyBService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }


        #endregion
    }

    /// <summary>
    /// Web service receiver, the counterpart of InvokerWebService.
    /// </summary>
    public class ProxyWebService : Proxy
    {
        public ProxyWebService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }

        #endregion
    }

    /// <summary>
    /// CSTA service receiver, the counterpart of InvokerCSTAService.
    /// </summary>
    public class ProxyCSTAService : Proxy
    {
        public ProxyCSTAService(ref MessageDispatcher messageDisp)
        {
            m_messageDispatcher = messageDisp;
        }

        #region Method Implementations

        public override void PutMessage(string Message)
        {
            m_messageDispatcher.PutMessage(Message);
        }

        public override string GetMessage()
        {
            return m_messageDispatcher.GetMessage();
        }
        #endregion
    }
    #endregion



    /// <summary>
    /// Groups the sender and receiver of the directory service area and exposes a PhoneServiceEvent
    /// for the parent form.
    /// </summary>
    public class IDirService
    {
        public InvokerDirService m_InvokerDirService;
        public ProxyDirService m_ProxyDirService;

        #region Method Implementations

        /// <summary>
        /// Both halves are given the same dispatcher, which is what pairs them. Passing different
        /// dispatchers to separate instances gives pairs that cannot see each other's messages.
        /// </summary>
        public IDirService(ref MessageDispatcher messageDisp)
        {
            m_InvokerDirService = new InvokerDirService(ref messageDisp);
            m_ProxyDirService = new ProxyDirService(ref messageDisp);
        }

        /// <summary>
        /// Unlike the other service groups, this overload still creates both halves. Their
        /// dispatcher comes only from what those constructors set.
        /// </summary>
        public IDirService()
        {
            m_InvokerDirService = new InvokerDirService();
            m_ProxyDirService = new ProxyDirService();
        }

        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance, so concurrent subscribers cannot overwrite each
            // other.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the file service area.
    /// </summary>
    public class IFileService
    {
        public InvokerFileService m_InvokerFileService;
        public ProxyFileService m_ProxyFileService;

        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher, so a message put through one side is visible to the
        /// other.
        /// </summary>
        public IFileService(ref MessageDispatcher messageDisp)
        {
            m_InvokerFileService = new InvokerFileService(ref messageDisp);
            m_ProxyFileService = new ProxyFileService(ref messageDisp);
        }

        /// <summary>
        /// Leaves both halves null. Callers must assign them before use.
        /// </summary>
        public IFileService()
        {
        }
        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the OCM service area.
    /// </summary>
    public class IOCMService
    {
        public InvokerOCMService m_InvokerOCMService;
        public ProxyOCMService m_ProxyOCMService;

        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher.
        /// </summary>
        public IOCMService(ref MessageDispatcher messageDisp)
        {
            m_InvokerOCMService = new InvokerOCMService(ref messageDisp);
            m_ProxyOCMService = new ProxyOCMService(ref messageDisp);
        }

        /// <summary>
        /// Leaves both halves null until assigned by the caller.
        /// </summary>
        public IOCMService()
        {
        }
        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the comms service area.
    /// </summary>
    public class ICommsService
    {
        public InvokerCommsService m_InvokerCommsService;
        public ProxyCommsService m_ProxyCommsService;

        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher.
        /// </summary>
        public ICommsService(ref MessageDispatcher messageDisp)
        {
            m_InvokerCommsService = new InvokerCommsService(ref messageDisp);
            m_ProxyCommsService = new ProxyCommsService(ref messageDisp);
        }

        /// <summary>
        /// Leaves both halves null until assigned by the caller.
        /// </summary>
        public ICommsService()
        {
        }
        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the CommExtd service area.
    /// </summary>
    public class ICommExtdService
    {
        public InvokerCommExtdService m_InvokerCommExtdService;
        public ProxyCommExtdService m_ProxyCommExtdService;

        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher.
        /// </summary>
        public ICommExtdService(ref MessageDispatcher messageDisp)
        {
            m_InvokerCommExtdService = new InvokerCommExtdService(ref messageDisp);
            m_ProxyCommExtdService = new ProxyCommExtdService(ref messageDisp);
        }

        /// <summary>
        /// Leaves both halves null until assigned by the caller.
        /// </summary>
        public ICommExtdService()
        {
        }
        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the Physic service area.
    /// </summary>
    public class IPhysicService
    {
        public InvokerPhysicService m_InvokerPhysicService;
        public ProxyPhysicService m_ProxyPhysicService;

        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher.
        /// </summary>
        public IPhysicService(ref MessageDispatcher messageDisp)
        {
            m_InvokerPhysicService = new InvokerPhysicService(ref messageDisp);
            m_ProxyPhysicService = new ProxyPhysicService(ref messageDisp);
        }


        /// <summary>
        /// Leaves both halves null until assigned by the caller.
        /// </summary>
        public IPhysicService()
        {
        }

        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the RemoteKeyB service area.
    /// </summary>
    public class IRemoteKeyBService
    {
        public InvokerRemoteKeyBService m_InvokerRemoteKeyBService;
        public ProxyRemoteKeyBService m_ProxyRemoteKeyBService;

        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher.
        /// </summary>
        public IRemoteKeyBService(ref MessageDispatcher messageDisp)
        {
            m_InvokerRemoteKeyBService = new InvokerRemoteKeyBService(ref messageDisp);
            m_ProxyRemoteKeyBService = new ProxyRemoteKeyBService(ref messageDisp);
        }


        /// <summary>
        /// Leaves both halves null until assigned by the caller.
        /// </summary>
        public IRemoteKeyBService()
        {
        }

        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the web service area.
    /// </summary>
    public class IWebService
    {
        public InvokerWebService m_InvokerWebService;
        public ProxyWebService m_ProxyWebService;

        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher.
        /// </summary>
        public IWebService(ref MessageDispatcher messageDisp)
        {
            m_InvokerWebService = new InvokerWebService(ref messageDisp);
            m_ProxyWebService = new ProxyWebService(ref messageDisp);
        }


        /// <summary>
        /// Leaves both halves null until assigned by the caller.
        /// </summary>
        public IWebService()
        {
        }

        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }

    /// <summary>
    /// Groups the sender and receiver of the CSTA service area.
    /// </summary>
    public class ICSTAService
    {
        public InvokerCSTAService m_InvokerCSTAService;
        public ProxyCSTAService m_ProxyCSTAService;




        #region Method Implementations

        /// <summary>
        /// Both halves share one dispatcher.
        /// </summary>
        public ICSTAService(ref MessageDispatcher messageDisp)
        {
            m_InvokerCSTAService = new InvokerCSTAService(ref messageDisp);
            m_ProxyCSTAService = new ProxyCSTAService(ref messageDisp);
        }

        /// <summary>
        /// Leaves both halves null until assigned by the caller.
        /// </summary>
        public ICSTAService()
        {
        }
        #endregion

        // Event handler for the PhoneServiceEvent
        private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

        /// <summary>
        /// This event is used in order to signal the Parent Form about events that
        /// are occuring in the implementation of the different clow-level client/server
        /// components of the phone service.
        /// </summary>
        public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
        {
            // Synchronized locks on this instance while the delegate list is changed.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { m_phoneServiceEvent += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { m_phoneServiceEvent -= value; }
        }

        /// <summary>
        /// This event trigger is not usable outside this class, but the component
        /// itself initiates it
        /// </summary>
        ///
        protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
        {
            if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
        }

    }




    /// <summary>
    /// Carries the state of one file transfer. The fields are public and mutable, so whoever holds
    /// the instance can update progress in place.
    /// </summary>
    public class PARAMS_FILEHANDLING
    {
        /// <summary>
        /// Query string for the web service: Its combined format is as follows:
        /// 
        ///   DIR/FILENAME
        /// </summary>
        public string FileName = null;

        /// <summary>
        /// Stays null while no error has been recorded.
        /// </summary>
        public string ErrorDescription = null;
        /// <summary>
        /// Zero means no HTTP status has been set yet, since zero is not a valid HTTP status code.
        /// </summary>
        public HttpStatus ErrorCode = 0;

        /// <summary>
        /// Size of the latest chunk, as opposed to the running total below.
        /// </summary>
        public int BytesReceived = 0;
        /// <summary>
        /// Running count across all chunks of this transfer.
        /// </summary>
        public int TotalReceivedBytes = 0;
        /// <summary>
        /// Whole-number progress, expected to lie between 0 and 100. For example, 512 of 2048 bytes
        /// gives 25.
        /// </summary>
        public int Percentage = 0;
    }
}
