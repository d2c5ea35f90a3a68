// Stand-in for the phone (a device these machines don't have): the transport half.
// It listens on 127.0.0.1 only, takes the service layer's TCP connection and speaks its framing:
// each message is the UTF-8 text of one <opera_message size="NNNNNN" dest_chan=".."
// unique_req_id=".." protocol=".." interface=".."><data>...</data></opera_message> whose size
// attribute is the byte length of the whole message (an <opera_error_message size=".."> likewise).
// Replies carry the request's unique_req_id, channel, protocol and interface. It keeps the phone's
// service registry (getSvcDetailsList, registerService on /opera/serviceregistry), answers the file
// requests and serves the HTTP file transfer (FileStore), and hands every other request to
// PhoneData; what nobody knows is answered with an opera_error_message.
//
//   mono PhoneStub.exe [--port N] [--http-port N] [--data DIR] [--capacity BYTES]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace PhoneStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 65532, httpPort = 65533;
            long capacity = 16L * 1024 * 1024;
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".phonestub");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--http-port": httpPort = int.Parse(args[i + 1]); break;
                    case "--data": folder = args[i + 1]; break;
                    case "--capacity": capacity = long.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: PhoneStub.exe [--port N] [--http-port N] [--data DIR] [--capacity BYTES]");
                        return 2;
                }
            }
            Phone phone = new Phone(folder, capacity);
            phone.Run(port, httpPort);
            return 0;
        }
    }

    /// <summary>
    /// The phone: its message port, its service registry and the routing of requests.
    /// </summary>
    public class Phone
    {
        const string RegistryChannel = "/opera/serviceregistry";

        readonly PhoneData data;
        readonly FileStore files;
        readonly object sync = new object();
        // The phone's services: interface, id, channel. Services the service layer registers are added.
        readonly List<string[]> registry = new List<string[]>();
        int nextServiceId;

        public Phone(string folder, long capacity)
        {
            data = new PhoneData(Path.Combine(folder, "data"));
            files = new FileStore(Path.Combine(folder, "files"), capacity);
            string[] own = { "ServiceRegistry", RegistryChannel, "IfcDirectory", "/opera/directory", "IfcFile", "/opera/file",
                "IfcOMC", "/opera/omc", "IfcOMC2", "/opera/omc2", "IfcComms", "/opera/comms", "IfcCommExtd", "/opera/cce",
                "IfcPhysic", "/opera/physic", "IfcRemoteKeyB", "/opera/remotekeyboard", "IfcWeb", "/opera/web", "IfcCSTA", "/opera/csta" };
            for (int i = 0; i < own.Length; i += 2)
                registry.Add(new[] { own[i], (++nextServiceId).ToString(), own[i + 1] });
        }

        public void Run(int port, int httpPort)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            files.StartHttp(httpPort);
            Console.WriteLine("Phone stand-in listening on 127.0.0.1:" + port + " (HTTP " + httpPort + ")");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(Serve);
                thread.IsBackground = true;
                thread.Start(client);
            }
        }

        void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            Console.WriteLine("Service layer connected from " + client.Client.RemoteEndPoint);
            NetworkStream stream = client.GetStream();
            try
            {
                string message;
                while ((message = ReadMessage(stream)) != null)
                {
                    string reply;
                    lock (sync)
                        reply = Answer(message);
                    if (reply != null)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(reply);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (InvalidDataException e)
            {
                Console.WriteLine("Connection dropped: " + e.Message);
            }
            client.Close();
            Console.WriteLine("Service layer disconnected");
        }

        /// <summary>
        /// Reads one message: the start up to the size value, then the rest. Null at the end of the stream.
        /// </summary>
        static string ReadMessage(Stream stream)
        {
            List<byte> start = new List<byte>();
            int size = -1;
            while (size < 0)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    if (start.Count == 0)
                        return null;
                    throw new IOException("stream ended inside a message");
                }
                start.Add((byte)b);
                string text = Encoding.ASCII.GetString(start.ToArray());
                int at = text.IndexOf(" size=\"", StringComparison.Ordinal);
                if (text[0] != '<' || start.Count > 256 || (at < 0 && text.IndexOf('>') >= 0))
                    throw new InvalidDataException("not a sized opera message");
                if (at >= 0 && text.EndsWith("\"") && text.Length > at + 7)
                {
                    if (!int.TryParse(text.Substring(at + 7, text.Length - at - 8), out size) || size < start.Count)
                        throw new InvalidDataException("bad size attribute");
                }
            }
            byte[] message = new byte[size];
            start.CopyTo(message);
            int read = start.Count;
            while (read < size)
            {
                int n = stream.Read(message, read, size - read);
                if (n <= 0)
                    throw new IOException("stream ended inside a message");
                read += n;
            }
            return Encoding.UTF8.GetString(message);
        }

        /// <summary>The reply to one message, or null when it needs none.</summary>
        string Answer(string message)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(message);
            }
            catch (XmlException)
            {
                return ErrorMessage("Message is not XML", "");
            }
            XmlElement root = doc.DocumentElement;
            if (root.Name == "opera_error_message")
            {
                Console.WriteLine("Service layer reported an error: " + root.InnerText);
                return null;
            }
            string id = root.GetAttribute("unique_req_id");
            string channel = root.GetAttribute("dest_chan");
            string protocol = root.GetAttribute("protocol");
            string ifc = root.GetAttribute("interface");
            XmlElement body = root["data"];
            if (root.Name != "opera_message" || body == null)
                return ErrorMessage("Not an opera_message", id);
            if (ChannelOf(ifc) != channel)
                return ErrorMessage("Unknown interface " + ifc + " on channel " + channel, id);

            string reply;
            if (protocol == "CSTA_XML")
            {
                // A CSTA document travels bare (in CDATA); so does its answer.
                reply = data.Handle(body.InnerText);
                if (reply != null)
                    reply = "<![CDATA[" + reply.Replace("]]>", "]]]]><![CDATA[>") + "]]>";
            }
            else
            {
                XmlElement method = body["opera_method"];
                string name = method == null ? "" : method.GetAttribute("method");
                if (method == null)
                    reply = null;
                else if (channel == RegistryChannel)
                    reply = RegistryRequest(name, method);
                else
                    reply = files.Handle(name, method) ?? data.Handle(method.OuterXml);
                if (reply == null)
                    return ErrorMessage("Unknown method " + name, id);
            }
            if (reply == null)
                return ErrorMessage("Request not understood", id);
            Console.WriteLine("Request " + id + " " + ifc + ": answered");
            return Envelope("opera_message", " dest_chan=\"" + Esc(channel) + "\" unique_req_id=\"" + Esc(id) + "\" protocol=\""
                + Esc(protocol) + "\" interface=\"" + Esc(ifc) + "\"", "<data>" + reply + "</data>");
        }

        string ChannelOf(string ifc)
        {
            foreach (string[] service in registry)
                if (service[0] == ifc)
                    return service[2];
            return null;
        }

        string RegistryRequest(string name, XmlElement method)
        {
            if (name == "getSvcDetailsList")
            {
                StringBuilder list = new StringBuilder();
                foreach (string[] service in registry)
                    list.Append(service[0]).Append(',').Append(service[1]).Append(',').Append(service[2]).Append('\n');
                return FileStore.Reply(name, "SUCCESS", FileStore.P("string", "svcDetailsList", list.ToString()));
            }
            if (name == "registerService")
            {
                string ifc = FileStore.Param(method, "ifc"), channel = FileStore.Param(method, "chanName");
                if (string.IsNullOrEmpty(ifc) || string.IsNullOrEmpty(channel))
                    return FileStore.Reply(name, "ERROR_General");
                registry.RemoveAll(s => s[0] == ifc.Trim());
                registry.Add(new[] { ifc.Trim(), (++nextServiceId).ToString(), channel.Trim() });
                Console.WriteLine("Registered " + ifc + " on " + channel);
                return FileStore.Reply(name, "SUCCESS");
            }
            return null;
        }

        static string ErrorMessage(string text, string id)
        {
            Console.WriteLine("Error answer: " + text);
            return Envelope("opera_error_message", id.Length > 0 ? " unique_req_id=\"" + Esc(id) + "\"" : "", Esc(text));
        }

        /// <summary>
        /// A message with its size attribute: the byte length of the whole text, at least six digits.
        /// </summary>
        static string Envelope(string element, string attributes, string content)
        {
            int digits = 6;
            while (true)
            {
                string text = "<" + element + " size=\"" + new string('0', digits) + "\"" + attributes + ">" + content + "</" + element + ">";
                int size = Encoding.UTF8.GetByteCount(text);
                string value = size.ToString().PadLeft(digits, '0');
                if (value.Length == digits)
                    return "<" + element + " size=\"" + value + "\"" + attributes + ">" + content + "</" + element + ">";
                digits = value.Length;
            }
        }

        static string Esc(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
