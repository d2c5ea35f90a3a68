using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using Logging;
using DordeRixConnectionService;

/// <summary>
/// The service's access to the phone: the messages over the TCP channel (received messages wait in
/// a buffer until the dispatcher takes them) and the file transfer over HTTP. Arrivals, the loss of
/// the connection and the course of a transfer are raised as PhoneServiceEvent.
/// </summary>
public class CommsChannelHandler
{
    private TcpChannel tcpChannel;
    private HttpClient httpClient;
    private readonly Queue<string> incomingMessages = new Queue<string>();
    private string phoneHost;
    private int phoneHttpPort;

    public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent;

    public CommsChannelHandler()
    {
        tcpChannel = new TcpChannel();
        tcpChannel.PhoneServiceEvent += TcpChannelEvent;
        httpClient = new HttpClient();
        httpClient.DownloadProgressChanged += (sender, e) => RaiseTransfer(EVENTREASON.COMM_DOWNLOAD_PROGRESS_CHANGED, e.UserState, e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage, null);
        httpClient.DownloadFileCompleted += (sender, e) => RaiseTransfer(EVENTREASON.COMM_DOWNLOAD_COMPLETED, e.UserState, 0, 0, 100, e);
        httpClient.UploadProgressChanged += (sender, e) => RaiseTransfer(EVENTREASON.COMM_UPLOAD_PROGRESS_CHANGED, e.UserState, e.BytesSent, e.TotalBytesToSend, e.ProgressPercentage, null);
        httpClient.UploadFileCompleted += (sender, e) => RaiseTransfer(EVENTREASON.COMM_UPLOAD_COMPLETED, e.UserState, 0, 0, 100, e);
    }

    /// <summary>
    /// Connects to the phone's message port; file transfers go to its HTTP port on the same host.
    /// </summary>
    public bool Connect(string host, int port, int httpPort)
    {
        phoneHost = host;
        phoneHttpPort = httpPort;
        lock (incomingMessages)
        {
            incomingMessages.Clear();
        }
        return tcpChannel.Connect(host, port, false);
    }

    public void Close()
    {
        tcpChannel.Close();
    }

    public void PutMessage(string sMessage)
    {
        if (!tcpChannel.Send(sMessage))
        {
            LoggingHandler.Log("CommsChannelHandler: message not sent, the phone is not connected", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.WARNING);
        }
    }

    /// <summary>
    /// The oldest received message, or an empty string when none waits.
    /// </summary>
    public string GetMessage()
    {
        lock (incomingMessages)
        {
            return incomingMessages.Count > 0 ? incomingMessages.Dequeue() : string.Empty;
        }
    }

    public int GetSizeOfIncomingMessageBuffer()
    {
        lock (incomingMessages)
        {
            return incomingMessages.Count;
        }
    }

    public bool FileTransferIsInProgress
    {
        get { return httpClient.IsBusy; }
    }

    public void CancelFileTransfer()
    {
        httpClient.CancelAsync();
    }

    public void ProxySetting(ProxyState proxyState, string domainName, string userName, string password, string proxyServerAddress, string[] bypassList)
    {
        httpClient.ProxySetting(proxyState, domainName, userName, password, proxyServerAddress, bypassList);
    }

    /// <summary>
    /// Fetches the phone file sPhoneFile through the transfer page, authorised by the token, into
    /// sPcFile. False when the transfer cannot start.
    /// </summary>
    public bool FileDownload(string sPage, string sPhoneFile, string sPcFile, string sToken, bool bUseHttps)
    {
        try
        {
            return httpClient.DownloadFileAsync(TransferUri(sPage, sPhoneFile, sToken, null, bUseHttps), LocalPath(sPcFile), sPhoneFile);
        }
        catch (Exception e)
        {
            LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.LOG_ONLY);
            return false;
        }
    }

    /// <summary>
    /// Sends sPcFile to the phone through the transfer page, stored there as sPhoneFile; a data type
    /// (User, Admin, Unknown) goes with it when given. False when the transfer cannot start.
    /// </summary>
    public bool FileUpload(string sPage, string sPhoneFile, string sPcFile, string sToken, string sDataType, bool bUseHttps)
    {
        try
        {
            return httpClient.UploadFileAsync(TransferUri(sPage, sPhoneFile, sToken, sDataType, bUseHttps), "POST", LocalPath(sPcFile), sPhoneFile);
        }
        catch (Exception e)
        {
            LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.LOG_ONLY);
            return false;
        }
    }

    private Uri TransferUri(string sPage, string sPhoneFile, string sToken, string sDataType, bool bUseHttps)
    {
        string uri = (bUseHttps ? "https" : "http") + "://" + phoneHost + ":" + phoneHttpPort + "/" + sPage
                   + "?token=" + Uri.EscapeDataString(sToken) + "&file=" + Uri.EscapeDataString(sPhoneFile);
        if (sDataType != null)
        {
            uri += "&datatype=" + Uri.EscapeDataString(sDataType);
        }
        return new Uri(uri);
    }

    // The file handler writes PC paths with backslashes.
    private static string LocalPath(string sPcFile)
    {
        return sPcFile.Replace('\\', Path.DirectorySeparatorChar);
    }

    private void TcpChannelEvent(object sender, PhoneServiceEventArg e)
    {
        if (e.EventReason == EVENTREASON.COMM_MESSAGE_ARRIVED)
        {
            lock (incomingMessages)
            {
                incomingMessages.Enqueue(e.EventData);
            }
            PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.COMM, EVENTREASON.COMM_MESSAGE_ARRIVED, ""));
        }
        else
        {
            PhoneServiceEvent?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Raises a transfer event; a completed transfer that failed or was cancelled becomes
    /// COMM_ERROR_DOWNLOAD or COMM_ERROR_UPLOAD with its status.
    /// </summary>
    private void RaiseTransfer(EVENTREASON reason, object phoneFile, long bytes, long totalBytes, int percentage, AsyncCompletedEventArgs completed)
    {
        FileTransferEventArg arg = new FileTransferEventArg(reason, Convert.ToString(phoneFile));
        arg.BytesTransferred = (int)bytes;
        arg.TotalBytes = (int)totalBytes;
        arg.Percentage = percentage;
        if (completed != null && (completed.Cancelled || completed.Error != null))
        {
            arg.EventReason = reason == EVENTREASON.COMM_DOWNLOAD_COMPLETED ? EVENTREASON.COMM_ERROR_DOWNLOAD : EVENTREASON.COMM_ERROR_UPLOAD;
            arg.Status = HttpStatus.UnknownError;
            WebException webException = completed.Error as WebException;
            if (completed.Cancelled)
            {
                arg.Status = HttpStatus.Cancelled;
            }
            else if (webException != null && webException.Status == WebExceptionStatus.RequestCanceled)
            {
                arg.Status = HttpStatus.RequestCanceled;
            }
            else if (webException != null && webException.Response is HttpWebResponse)
            {
                arg.Status = (HttpStatus)(int)((HttpWebResponse)webException.Response).StatusCode;
            }
            arg.Error = completed.Cancelled ? "Cancelled" : completed.Error.Message;
        }
        PhoneServiceEvent?.Invoke(this, arg);
    }
}

/// <summary>
/// The course of an HTTP transfer: EventData holds the phone file, the fields how far it got and,
/// after a failure, the HTTP status and the error text.
/// </summary>
public class FileTransferEventArg : PhoneServiceEventArg
{
    public int BytesTransferred;
    public int TotalBytes;
    public int Percentage;
    public HttpStatus Status;
    public string Error = "";

    public FileTransferEventArg(EVENTREASON reason, string phoneFile)
        : base(EVENTSOURCE.HTTP, reason, phoneFile)
    {
    }
}
