/*
 * Carries one phone-service event's source, reason and text payload as EventArgs, with a delegate
 * type for its handlers; the values come from the three-argument constructor or are set later
 * through the virtual properties.
 */
using System;
using DordeRixConnectionService;

public class PhoneServiceEventArg : EventArgs
{
    private string m_EventData;

    private EVENTSOURCE m_EventSource;

    private EVENTREASON m_EventReason;

    public delegate void SupremeEventFunction(object sender, PhoneServiceEventArg e);

    #region Constructors
    public PhoneServiceEventArg(EVENTSOURCE source, EVENTREASON reason, string data)
    {
        EventSource = source;
        EventReason = reason;
        EventData = data;
    }

    /// <summary>
    /// Leaves EventData null and both enums at their default zero value until the properties are
    /// set.
    /// </summary>
    public PhoneServiceEventArg()
    {
    }
    #endregion
    #region Member Accessors
    public virtual String EventData
    {
        get { return m_EventData; }
        set { m_EventData = value; }
    }

    public virtual EVENTSOURCE EventSource
    {
        get { return m_EventSource; }
        set { m_EventSource = value; }
    }

    public virtual EVENTREASON EventReason
    {
        get { return m_EventReason; }
        set { m_EventReason = value; }
    }
    #endregion
}
