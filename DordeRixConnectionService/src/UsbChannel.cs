/*
 * A CommsChannel whose connect, send, close and reconnect overrides each write a FATAL log entry
 * under SERVICE_GENERAL and return false, so every call on this channel reports failure.
 */
using Logging;

public class UsbChannel : CommsChannel
{
    /// <summary>
    /// The host, port and useUdp arguments go unused, and no connection state is stored between
    /// calls.
    /// </summary>
    override public bool Connect(string host, int port, bool useUdp)
    {
        LoggingHandler.Log("USB connect is not implemented yet!", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.FATAL);
        return false;
    }

    override public bool Send(string message)
    {
        LoggingHandler.Log("USB send is not implemented yet!", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.FATAL);
        return false;
    }

    override public bool Close()
    {
        LoggingHandler.Log("USB close is not implemented yet!", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.FATAL);
        return false;
    }

    override public bool ReConnect()
    {
        LoggingHandler.Log("USB reconnect is not implemented yet!", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.FATAL);
        return false;
    }
}
