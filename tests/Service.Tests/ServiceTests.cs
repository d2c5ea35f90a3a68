/*
 * Runs the service executable, and optionally the phone stub, as separate mono processes, each
 * kept apart by its own user name, home folder with Mono registry settings, and free ports. A
 * window-side message broker is published on this process's IPC channel and registered with the
 * service through registerApplication. Tests send requests through a proxy to the service's
 * broker. Requests and responses the service pushes back arrive as broker events and are queued in
 * two blocking collections, which the tests drain in order with Next. Dispose kills the processes
 * and deletes the run's folder and the leftover IPC socket.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using RemoteMessageBroker;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// One run of DordeRixConnectionService.exe (and, when asked, the phone stand-in) with a user
    /// name, home and ports of its own, and a window end on this process's IPC channel that
    /// registers with it as the window's layer does.
    /// </summary>
    public sealed class ServiceRun : IDisposable
    {
        /// <summary>
        /// Incremented atomically for each run, so runs in one test process get distinct user
        /// names, folders and object URIs.
        /// </summary>
        private static int count;
        /// <summary>
        /// One port name per test process; all runs share it and are told apart by the object URI
        /// registered under it.
        /// </summary>
        private static readonly string WindowPort = "DordeRixManager_" + Process.GetCurrentProcess().Id + "_servicetests";
        public readonly string Folder;
        public readonly Process Service;
        private readonly Process phone;
        private CMessageBroker serviceBroker;
        /// <summary>
        /// Filled on remoting threads by the window broker's events; the test thread waits on them
        /// with a timeout through Next.
        /// </summary>
        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Responses = new BlockingCollection<string>();
        /// <summary>
        /// Locked by the output handler and by readers, because stub output lines arrive on another
        /// thread.
        /// </summary>
        public readonly StringWriter PhoneOutput = new StringWriter();

        /// <summary>
        /// Registers the server and client channels only once per process, before any run uses
        /// them.
        /// </summary>
        static ServiceRun()
        {
            Hashtable props = new Hashtable();
            props["name"] = "window";
            props["portName"] = WindowPort;
            ChannelServices.RegisterChannel(new IpcServerChannel(props, new BinaryServerFormatterSinkProvider()), false);
            ChannelServices.RegisterChannel(new IpcClientChannel("windowclient", new BinaryClientFormatterSinkProvider()), false);
        }

        public ServiceRun(bool withPhone)
        {
            // For example, in process 4242 the third run gets user "svctest4242x3", folder
            // svctest4242x3 under the temp path, and later the object URI DordeRixManager3.ipc.
            int n = Interlocked.Increment(ref count);
            string user = "svctest" + Process.GetCurrentProcess().Id + "x" + n;
            Folder = Path.Combine(Path.GetTempPath(), user);
            // Both ports are released again before the stub binds them; the service learns them
            // only from the settings written below.
            int port = FreePort(), httpPort = FreePort();
            // The service reads its settings from the Mono registry of its home.
            string settings = Path.Combine(Folder, "home", ".mono", "registry", "CurrentUser", "software", "dorderix", "osm_communication");
            Directory.CreateDirectory(settings);
            // Points the service at loopback on the run's ports; without the stub nothing listens
            // there, which the STARTING_ERROR test relies on.
            File.WriteAllText(Path.Combine(settings, "values.xml"), "<values><value name=\"PhoneAddress\" type=\"string\">127.0.0.1</value>"
                + "<value name=\"PhonePort\" type=\"int\">" + port + "</value><value name=\"PhoneHttpPort\" type=\"int\">" + httpPort + "</value></values>");

            if (withPhone)
            {
                phone = Start("PhoneStub.exe", "--port " + port + " --http-port " + httpPort + " --data \"" + Path.Combine(Folder, "phone") + "\"", null);
                phone.OutputDataReceived += (sender, e) => { lock (PhoneOutput) PhoneOutput.WriteLine(e.Data); };
                phone.BeginOutputReadLine();
                // Gives the stub time to open its ports before the service tries to connect.
                Thread.Sleep(1000);
            }
            // USER and HOME make the service read this run's registry; the service's IPC port name
            // is built from the user, as the proxy address below shows.
            Service = Start("DordeRixConnectionService.exe", "", p =>
            {
                p.EnvironmentVariables["USER"] = user;
                p.EnvironmentVariables["HOME"] = Path.Combine(Folder, "home");
                p.EnvironmentVariables["MONO_IOMAP"] = "all";
            });
            // Drains the redirected output so the service is not blocked by a full pipe.
            Service.BeginOutputReadLine();

            try
            {
                // A constructor that throws hands nothing to the caller's using block, so the run
                // cleans up its own processes here.
                Register(n);
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        private void Register(int n)
        {
            CMessageBroker window = new CMessageBroker();
            string objectUri = "DordeRixManager" + n + ".ipc";
            RemotingServices.Marshal(window, objectUri);
            window.RequestArrived += (sender, e) => Requests.Add(e.EventData);
            window.ResponseArrived += (sender, e) => Responses.Add(e.EventData);
            // Proxy to the service's broker; the port name carries the folder name, which equals
            // the user name given to the service.
            serviceBroker = (CMessageBroker)Activator.GetObject(typeof(CMessageBroker), "ipc://DordeRixServiceLayer_" + Path.GetFileName(Folder) + "/DordeRixServiceLayer.ipc");

            // The service may not have opened its channel yet: attempts 0 to 39 sleep 250 ms and
            // retry, and the exception from attempt 40 propagates, giving about 10 s in all.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Send("<opera_method method=\"registerApplication\" type=\"request\"><parameter type=\"xml\" name=\"AppReg\" direction=\"IN\"><![CDATA["
                        + "<application register=\"reg\" name=\"application\" channelurl=\"ipc://" + WindowPort + "/" + objectUri + "\" />]]></parameter></opera_method>");
                    break;
                }
                catch (RemotingException) when (attempt < 40)
                {
                    Thread.Sleep(250);
                }
            }
            // Takes the registration reply off the queue so that each test's first Next returns
            // the reply to its own request.
            Assert.Contains("SUCCESS", Next(Responses));
        }

        public void Send(string request)
        {
            serviceBroker.SendRequest(1, request, false);
        }

        public static string Next(BlockingCollection<string> messages)
        {
            string message;
            // Fails the test after 30 s with no message instead of blocking forever.
            Assert.True(messages.TryTake(out message, 30000), "no message within 30 s");
            return message;
        }

        /// <summary>Waits for the changeSrvLayerState request with the given state.</summary>
        public void WaitForState(string state)
        {
            // Discards every request without the wanted state in its CDATA, including other
            // states; each wait may take up to 30 s before failing.
            while (!Next(Requests).Contains("<![CDATA[" + state + "]]>"))
            {
            }
        }

        private static Process Start(string exe, string arguments, Action<ProcessStartInfo> setup)
        {
            // Runs the executable through mono from the test binary directory; the arguments are
            // appended unquoted.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Lets the caller change the start info, such as environment variables, before the
            // process starts.
            setup?.Invoke(info);
            return Process.Start(info);
        }

        private static int FreePort()
        {
            // Port 0 makes the system choose a free loopback port, which is read back and
            // released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The phone process is null when the run was started without the stub, hence the null
            // check.
            foreach (Process p in new[] { Service, phone })
            {
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit(5000);
                }
            }
            try
            {
                // An IOException during cleanup is swallowed so that it does not hide the test's
                // own result.
                Directory.Delete(Folder, true);
                // the IPC socket the service leaves behind when killed
                File.Delete(Path.Combine(Path.GetTempPath(), "DordeRixServiceLayer_" + Path.GetFileName(Folder)));
            }
            catch (IOException)
            {
            }
        }
    }

    public class ServiceTests
    {
        [Fact]
        public void WindowRequestReachesThePhoneAndItsReplyComesBack()
        {
            using (ServiceRun run = new ServiceRun(true))
            {
                // Each test first waits until the service reports RUNNING before it sends
                // anything.
                run.WaitForState("RUNNING");
                // Asks for up to 32 phone book entries starting at number 0.
                run.Send("<opera_method method=\"readPbData\" type=\"request\"><parameter type=\"xml\" name=\"Selection\" direction=\"IN\"><![CDATA["
                    + "<selection><sel id=\"\" number=\"0\" amount=\"32\" /></selection>]]></parameter></opera_method>");

                string reply = ServiceRun.Next(run.Responses);
                Assert.Contains("method=\"readPbData\" type=\"response\"", reply);
                Assert.Contains("<![CDATA[SUCCESS]]>", reply);
                Assert.Contains("<phonebook>", reply);
                // The phone answers only a request whose header names a channel and interface it has.
                lock (run.PhoneOutput)
                    Assert.Contains("IfcDirectory: answered", run.PhoneOutput.ToString());
            }
        }

        [Fact]
        public void RequestForAnUnknownInterfaceIsAnsweredWithAnErrorMessage()
        {
            using (ServiceRun run = new ServiceRun(true))
            {
                run.WaitForState("RUNNING");
                // A method with no interface behind it gets an error message in place of a
                // response.
                run.Send("<opera_method method=\"formatPhone\" type=\"request\"></opera_method>");

                Assert.StartsWith("<opera_error_message>", ServiceRun.Next(run.Responses));
            }
        }

        [Fact]
        public void FileWrittenToThePhoneComesBackOverHttp()
        {
            using (ServiceRun run = new ServiceRun(true))
            {
                run.WaitForState("RUNNING");
                string pc = Path.Combine(run.Folder, "pc");
                Directory.CreateDirectory(pc);
                byte[] tone = new byte[5000];
                // A fixed seed makes the 5000 bytes the same on every run.
                new Random(12).NextBytes(tone);
                File.WriteAllBytes(Path.Combine(pc, "tone.wav"), tone);

                // Copies pc/tone.wav to the phone, then reads the same phone file back into
                // pc/back.wav, so equal bytes show the round trip kept the content.
                run.Send(FileRequest("writeFileSL", "tempdirectory=\"" + pc + "\" tempname=\"tone.wav\""));
                Assert.Contains("<![CDATA[SUCCESS]]>", ServiceRun.Next(run.Responses));
                run.Send(FileRequest("readFileSL", "tempdirectory=\"" + pc + "\" tempname=\"back.wav\""));
                Assert.Contains("<![CDATA[SUCCESS]]>", ServiceRun.Next(run.Responses));

                Assert.Equal(tone, File.ReadAllBytes(Path.Combine(pc, "back.wav")));
            }
        }

        private static string FileRequest(string method, string pcFile)
        {
            // The phone-side path is fixed; the PC-side attributes are appended as given.
            return "<opera_method method=\"" + method + "\" type=\"request\"><parameter type=\"xml\" name=\"FileSLLink\" direction=\"IN\"><![CDATA["
                + "<filelinkinfo directory=\"/data/ringtones\" name=\"tone.wav\" " + pcFile + " />]]></parameter></opera_method>";
        }

        [Fact]
        public void DialRequestTravelsAsCstaAndItsAnswerComesBackAsWriteCstaData()
        {
            using (ServiceRun run = new ServiceRun(true))
            {
                run.WaitForState("RUNNING");
                // A CSTA MakeCall from device 3001 to 0891234, wrapped in a writeCSTAData request.
                run.Send("<opera_method method=\"writeCSTAData\" type=\"request\"><parameter type=\"xml\" name=\"CSTAData\" direction=\"IN\"><![CDATA["
                    + "<MakeCall xmlns:csta=\"http://www.ecma-international.org/standards/ecma-323/csta/ed3\"><callingDevice>3001</callingDevice>"
                    + "<calledDirectoryNumber>0891234</calledDirectoryNumber></MakeCall>]]></parameter></opera_method>");

                string reply = ServiceRun.Next(run.Responses);
                Assert.Contains("method=\"writeCSTAData\" type=\"response\"", reply);
                Assert.Contains("MakeCallResponse", reply);
            }
        }

        [Fact]
        public void ExitRequestEndsTheServiceAndIsAnnounced()
        {
            using (ServiceRun run = new ServiceRun(true))
            {
                run.WaitForState("RUNNING");
                // EXIT is first acknowledged with SUCCESS, then announced to the window as a state
                // request, and then the process must end within 10 s.
                run.Send("<opera_method method=\"changeSrvLayerState\" type=\"request\"><parameter type=\"string\" name=\"SrvState\" direction=\"IN\"><![CDATA[EXIT]]></parameter></opera_method>");

                Assert.Contains("<![CDATA[SUCCESS]]>", ServiceRun.Next(run.Responses));
                run.WaitForState("EXIT");
                Assert.True(run.Service.WaitForExit(10000));
            }
        }

        [Fact]
        public void PhoneNotReachableIsReportedAsStartingError()
        {
            using (ServiceRun run = new ServiceRun(false))
            {
                // With no stub listening on the configured ports, the service announces
                // STARTING_ERROR.
                run.WaitForState("STARTING_ERROR");
            }
        }
    }
}
