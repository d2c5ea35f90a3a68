using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Logging;
using DordeRixConnectionService;

/// <summary>
/// A connection to the phone that carries the opera messages. The base connects nowhere; the
/// channels derived from it (TCP, USB) do the work.
/// </summary>
public class CommsChannel
{
    public virtual bool Connect(string host, int port, bool useUdp)
    {
        return false;
    }

    public virtual bool Send(string message)
    {
        return false;
    }

    public virtual bool Close()
    {
        return false;
    }

    public virtual bool ReConnect()
    {
        return false;
    }
}

/// <summary>
/// The phone connection over TCP. Framing: each message on the stream is the UTF-8 text of one
/// opera message (&lt;opera_message size="NNNNNN" ...&gt; or &lt;opera_error_message size="NNNNNN"&gt;)
/// whose size attribute gives the byte length of the whole message; messages follow each other
/// without separators. The reader takes the start of a message up to its size value, then reads
/// the rest. Each message read is raised as COMM_MESSAGE_ARRIVED with the text as data; a stream
/// that breaks raises COMM_ERROR_CONNECTION_LOST, one that does not follow the framing
/// COMM_ERROR_CONNECTION_BAD.
/// </summary>
public class TcpChannel : CommsChannel
{
    // The size attribute has to stand within this many bytes of the message start.
    private const int MaxStartLength = 256;
    private const string SizeAttribute = " size=\"";

    private TcpClient client;
    private NetworkStream stream;
    private string host;
    private int port;
    private readonly object sendLock = new object();

    public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent;

    override public bool Connect(string host, int port, bool useUdp)
    {
        if (useUdp)
        {
            LoggingHandler.Log("TCP channel: UDP is not supported", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.ERROR);
            return false;
        }
        Close();
        this.host = host;
        this.port = port;
        try
        {
            TcpClient newClient = new TcpClient();
            newClient.NoDelay = true;
            newClient.Connect(host, port);
            client = newClient;
            stream = newClient.GetStream();
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Name = "TcpChannel reader";
            reader.Start(stream);
            LoggingHandler.Log("TCP channel connected to " + host + ":" + port, LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.Information);
            return true;
        }
        catch (Exception e)
        {
            LoggingHandler.Log("TCP channel cannot connect to " + host + ":" + port + " (" + e.Message + ")", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.WARNING);
            return false;
        }
    }

    override public bool Send(string message)
    {
        NetworkStream current = stream;
        if (current == null)
        {
            return false;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(message);
        try
        {
            lock (sendLock)
            {
                current.Write(bytes, 0, bytes.Length);
            }
            LoggingHandler.Log("TCP send: " + message, LOGCATEGORY.From_ServiceLayer_To_Phone_TCP, 0, LOGSEVERITY.DEBUG);
            return true;
        }
        catch (Exception e)
        {
            LoggingHandler.Log("TCP send failed (" + e.Message + ")", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.WARNING);
            return false;
        }
    }

    override public bool Close()
    {
        TcpClient current = client;
        // Cleared first, so the reader knows the stream was closed on purpose.
        client = null;
        stream = null;
        if (current == null)
        {
            return false;
        }
        current.Close();
        return true;
    }

    override public bool ReConnect()
    {
        return host != null && Connect(host, port, false);
    }

    private void ReadLoop(object state)
    {
        NetworkStream source = (NetworkStream)state;
        byte[] chunk = new byte[8192];
        byte[] pending = new byte[0];
        EVENTREASON end = EVENTREASON.COMM_ERROR_CONNECTION_LOST;
        try
        {
            int read;
            while ((read = source.Read(chunk, 0, chunk.Length)) > 0)
            {
                byte[] joined = new byte[pending.Length + read];
                Buffer.BlockCopy(pending, 0, joined, 0, pending.Length);
                Buffer.BlockCopy(chunk, 0, joined, pending.Length, read);
                pending = joined;
                int size;
                while ((size = MessageSize(pending)) > 0 && pending.Length >= size)
                {
                    string message = Encoding.UTF8.GetString(pending, 0, size);
                    byte[] rest = new byte[pending.Length - size];
                    Buffer.BlockCopy(pending, size, rest, 0, rest.Length);
                    pending = rest;
                    LoggingHandler.Log("TCP receive: " + message, LOGCATEGORY.From_Phone_To_ServiceLayer_TCP, 0, LOGSEVERITY.DEBUG);
                    PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.COMM, EVENTREASON.COMM_MESSAGE_ARRIVED, message));
                }
                if (size < 0)
                {
                    LoggingHandler.Log("TCP channel: data without a sized opera message", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.ERROR);
                    end = EVENTREASON.COMM_ERROR_CONNECTION_BAD;
                    break;
                }
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        if (stream == source)
        {
            Close();
            PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.COMM, end, ""));
        }
    }

    /// <summary>
    /// Byte length of the message at the start of the buffer, read from its size attribute; 0 while
    /// the start is not complete yet, -1 when the buffer does not start with a sized message.
    /// </summary>
    private static int MessageSize(byte[] buffer)
    {
        if (buffer.Length == 0)
        {
            return 0;
        }
        string start = Encoding.ASCII.GetString(buffer, 0, Math.Min(buffer.Length, MaxStartLength));
        int begin = start.IndexOf(SizeAttribute, StringComparison.Ordinal);
        int end = begin < 0 ? -1 : start.IndexOf('"', begin + SizeAttribute.Length);
        int tagEnd = start.IndexOf('>');
        if (start[0] != '<' || (tagEnd >= 0 && (end < 0 || tagEnd < end)))
        {
            return -1;
        }
        if (end < 0)
        {
            return buffer.Length >= MaxStartLength ? -1 : 0;
        }
        int size;
        string digits = start.Substring(begin + SizeAttribute.Length, end - begin - SizeAttribute.Length);
        if (!int.TryParse(digits, out size) || size <= end)
        {
            return -1;
        }
        return size;
    }
}
