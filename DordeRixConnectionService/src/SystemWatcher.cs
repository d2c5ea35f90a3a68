using System;
using System.Runtime.CompilerServices;
using Logging;
using Microsoft.Win32;
using DordeRixConnectionService;

/// <summary>
/// Watches Windows session events for the lifetime of the process. It only logs them, except that a
/// logoff or shutdown is also passed on to PhoneServiceEvent listeners.
/// </summary>
public class SystemWatcher
{
    private string sXmlMsg;

    // Event handler for the PhoneServiceEvent
    private PhoneServiceEventArg.SupremeEventFunction m_phoneServiceEvent;

    /// <summary>
    /// Construktor
    /// </summary>

    public SystemWatcher()
    {
        InitClass();
    }

    public string GetXmlMsg()
    {
        return sXmlMsg;
    }

    /// <summary>
    /// Each subscription sits in its own try block, so a failure to hook one SystemEvents event is
    /// logged and the other two are still attempted. SystemEvents is static, so these subscriptions
    /// keep this instance reachable until they are removed.
    /// </summary>
    private void InitClass()
    {
        //register to the "Microsoft.Win32.SystemEvents" so that this application
        //can handle events.
        try
        {
            // Covers lock, unlock, remote connect and user switch. These are logged only and never
            // raise PhoneServiceEvent.
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SessionSwitchHandler);
        }
        catch (Exception e)
        {
            LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.Continue);
        }
        try
        {
            // SessionEnding is the only one of the three handlers that notifies listeners.
            SystemEvents.SessionEnding += new SessionEndingEventHandler(SessionEndingHandler);
        }
        catch (Exception e)
        {
            LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.Continue);
        }
        try
        {
            SystemEvents.SessionEnded += new SessionEndedEventHandler(SessionEndedHandler);
        }
        catch (Exception e)
        {
            LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.Continue);
        }
    }

    private void LockPhone()
    {
    }

    private void UnLockPhone()
    {
    }

    /// <summary>
    /// This is the event hanlder if the system switches to a differnet user or
    /// unlock/lock the desktop.
    /// </summary>
    private void SessionSwitchHandler(object sender, SessionSwitchEventArgs sessionSwitchEventArgs)
    {
        // Logging is guarded so that an exception from the logger does not escape into the
        // SystemEvents callback.
        try
        {
            LoggingHandler.Log(
                  "System Seesion Switch ("
                + Convert.ToString(sessionSwitchEventArgs.Reason)
                + ")  /SystemWatcher::SessionSwitchHandler()/"
                , LOGCATEGORY.SYSTEM
                , 0
                , LOGSEVERITY.EventEditor
                );
        }
        catch (Exception e)
        {
            LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.Continue);
        }
    }

    /// <summary>
    /// Handler responding to receiving shutdown events from the Windows Operating System.
    /// </summary>
    private void SessionEndingHandler(object sender, SessionEndingEventArgs sessionEndingEventArgs)
    {
        LoggingHandler.Log(
              "System Seesion Ending ("
            + Convert.ToString(sessionEndingEventArgs.Reason)
            + ")  /SystemWatcher::SessionEndingHandler()/"
            , LOGCATEGORY.SYSTEM
            , 0
            , LOGSEVERITY.EventEditor
            );

        PhoneServiceEventArg.SupremeEventFunction tmp = null;
        PhoneServiceEventArg raisedEvent;

        // SessionEndReasons has just the two values tested below, so every session ending is
        // turned into SW_SHUTDOWN.
        SessionEndReasons reason = sessionEndingEventArgs.Reason;

        if (reason == SessionEndReasons.Logoff || reason == SessionEndReasons.SystemShutdown)
        {
            // The event carries no payload text; listeners tell it apart by source SYSTEMWATCHER
            // and reason SW_SHUTDOWN.
            raisedEvent = new PhoneServiceEventArg(
                EVENTSOURCE.SYSTEMWATCHER
                , EVENTREASON.SW_SHUTDOWN
                , string.Empty
            );

            // Do a critical check to determine whether 
            // there are any listeners on the event before raising.
            if ((tmp = m_phoneServiceEvent) != null)
            {
                // The delegate is copied into tmp first, so an unsubscribe on another thread
                // between the null test and the call cannot leave a null to invoke.
                tmp(this, raisedEvent);
            }
        }
    }

    private void SessionEndedHandler(object sender, SessionEndedEventArgs sessionEndedEventArgs)
    {
        LoggingHandler.Log(
              "System Seesion Ended ("
            + Convert.ToString(sessionEndedEventArgs.Reason)
            + ")  /SystemWatcher::SessionEndedHandler()/"
            , LOGCATEGORY.SYSTEM
            , 0
            , LOGSEVERITY.EventEditor
            );
    }

    //----------------------------------------------------------------------------

    /// <summary>
    /// This event is used in order to signal the Parent Form about events that
    /// are occuring in the implementation of the different clow-level client/server
    /// components of the phone service.
    /// </summary>
    public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
    {
        // Synchronized locks on this instance, so concurrent add and remove cannot lose a
        // subscriber while the multicast delegate is rebuilt.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { m_phoneServiceEvent += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { m_phoneServiceEvent -= value; }
    }

    /// <summary>
    /// This event trigger is not usable outside this class, but the component
    /// itself initiates it
    /// </summary>
    protected void raise_PhoneServiceEvent(object value0, PhoneServiceEventArg value1)
    {
        if (m_phoneServiceEvent != null) m_phoneServiceEvent(value0, value1);
    }
}
