/*
 * Starts the processes the layer tests run against and then starts the static service layer, once
 * per test class. It picks two free loopback ports and writes them into the OSM_COMMUNICATION
 * settings before either process starts, so the phone stub, the connection service and the layer
 * all use the same ports. The phone stub gets a freshly seeded data folder. The fixture waits for
 * its port to accept connections, then waits for the service to print " running". Only then does
 * it start the layer. A failed start is kept in Started and not thrown. Dispose undoes the steps
 * in reverse order and puts back the settings that were there before.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using OsmRegistry;
using PhoneCommunicationManager;
using Xunit;

// The layer is static (StartupSL): one start for all tests, run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the phone stand-in with a phone book and an image, the service it connects to (by the
/// OSM_COMMUNICATION settings), and then the window's service layer as the window does.
/// </summary>
public class LayerFixture : IDisposable
{
    public const string ImagePhonePath = "/data/images/face.png";
    public static readonly byte[] ImageBytes = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4, 5, 6, 7, 8 };

    /// <summary>
    /// These are the settings the fixture overwrites. oldSettings keeps the earlier value of each
    /// one at the same index, and a null there means the setting was absent.
    /// </summary>
    private static readonly string[] Settings = { "PhoneAddress", "PhonePort", "PhoneHttpPort" };
    private readonly object[] oldSettings = new object[Settings.Length];
    /// <summary>
    /// A new GUID per fixture means each run seeds and deletes its own folder.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "layertest_" + Guid.NewGuid().ToString("N"));
    private Process phone;
    private Process service;

    /// <summary>
    /// The constructor never throws on a failed layer start, so LayerTests checks this flag and
    /// reports the layer's error message.
    /// </summary>
    public bool Started { get; private set; }

    /// <summary>The stand-in's data folder.</summary>
    public string PhoneFolder { get { return folder; } }

    public LayerFixture()
    {
        string root = RepositoryRoot();
        WritePhone();
        // Both ports are chosen before the settings are written, because the stub's command line
        // and the layer's settings must agree.
        int port = FreePort(), httpPort = FreePort();
        // The earlier values must be read before the three setValue calls below replace them.
        for (int i = 0; i < Settings.Length; i++)
            oldSettings[i] = Registry.getValue(Settings[i], RegistrySection.OSM_COMMUNICATION);
        Registry.setValue("PhoneAddress", "127.0.0.1", RegistrySection.OSM_COMMUNICATION);
        Registry.setValue("PhonePort", port.ToString(), RegistrySection.OSM_COMMUNICATION);
        Registry.setValue("PhoneHttpPort", httpPort.ToString(), RegistrySection.OSM_COMMUNICATION);

        phone = StartMono(Path.Combine(root, "stubs", "Phone"), "PhoneStub.exe",
            "--port " + port + " --http-port " + httpPort + " --data \"" + folder + "\"", null);
        // The service is started only after the stub accepts connections.
        WaitForPort(port);
        using (ManualResetEvent running = new ManualResetEvent(false))
        {
            service = StartMono(Path.Combine(root, "DordeRixConnectionService"), "DordeRixConnectionService.exe", "", running);
            // The result of WaitOne is ignored, so after 30 seconds startup continues whether or
            // not the line was seen.
            running.WaitOne(30000);
        }
        Started = StartupSL.StartServiceLayer();
    }

    public void Dispose()
    {
        // The layer is shut down first, while the service it talks to still runs. The processes
        // are then stopped in the reverse of their start order.
        StartupSL.Shutdown();
        Stop(service);
        Stop(phone);
        using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\DordeRix\\" + RegistrySection.OSM_COMMUNICATION))
        {
            for (int i = 0; i < Settings.Length; i++)
            {
                // Passing false to DeleteValue means a value that is already missing raises no
                // error.
                if (oldSettings[i] == null)
                    key.DeleteValue(Settings[i], false);
                else
                    key.SetValue(Settings[i], oldSettings[i]);
            }
        }
        // An IOException while deleting the folder is swallowed, so it can be left behind.
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    /// <summary>The phone's stored state (phone.xml of the stand-in).</summary>
    public string PhoneState()
    {
        return File.ReadAllText(Path.Combine(folder, "data", "phone.xml"));
    }

    private void WritePhone()
    {
        Directory.CreateDirectory(Path.Combine(folder, "data"));
        Directory.CreateDirectory(Path.Combine(folder, "files", "images"));
        // The phone book has three entries with ids 1 to 3. LayerTests relies on Jones/Carol/3005
        // and on a count of three.
        File.WriteAllText(Path.Combine(folder, "data", "phone.xml"),
            "<phone><phonebook nextId=\"4\">" + Entry("1", "Miller", "Anna", "3002") + Entry("2", "Smith", "Bob", "3003")
            + Entry("3", "Jones", "Carol", "3005") + "</phonebook></phone>");
        File.WriteAllBytes(Path.Combine(folder, "files", "images", "face.png"), ImageBytes);
    }

    private static string Entry(string id, string surname, string firstname, string office)
    {
        return "<Entry><UniqueID>" + id + "</UniqueID><Surname>" + surname + "</Surname><Firstname>" + firstname + "</Firstname><Office>" + office
            + "</Office><Office2/><Mobile/><Private/><Email/><Group>0</Group><DefaultNumber>B1</DefaultNumber><Company/><Address/><Address2/>"
            + "<JobFunction/><VoiceDial>false</VoiceDial><Picture/><ExternalID/></Entry>";
    }

    /// <summary>
    /// Runs the first file named exe found anywhere under the project's bin folder, whatever the
    /// build configuration, through mono from that file's own folder. It throws if there is no such
    /// build. Standard output and error lines go to a temp log per executable, and the log is
    /// emptied on each start. When running is given, it is set by the first line containing "
    /// running".
    /// </summary>
    internal static Process StartMono(string projectFolder, string exe, string arguments, ManualResetEvent running)
    {
        string path = Directory.GetFiles(Path.Combine(projectFolder, "bin"), exe, SearchOption.AllDirectories)[0];
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + path + "\" " + arguments);
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        start.WorkingDirectory = Path.GetDirectoryName(path);
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process process = Process.Start(start);
        string log = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(exe) + "_layertest.log");
        File.WriteAllText(log, "");
        DataReceivedEventHandler output = delegate (object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of that stream.
            if (e.Data == null)
                return;
            // The output and error handlers can fire on two threads at once, so appends to the
            // shared log are serialized.
            lock (log)
                File.AppendAllText(log, e.Data + Environment.NewLine);
            if (running != null && e.Data.Contains(" running"))
                running.Set();
        };
        process.OutputDataReceived += output;
        process.ErrorDataReceived += output;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    internal static void Stop(Process process)
    {
        // A process that was never started is skipped. An InvalidOperationException from Kill or
        // WaitForExit is ignored.
        if (process == null)
            return;
        try
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
        }
        catch (InvalidOperationException)
        {
        }
    }

    internal static int FreePort()
    {
        // Binding port 0 lets the operating system choose a free port. Stopping the listener
        // releases it so the stub can bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    internal static void WaitForPort(int port)
    {
        // Tries at most 100 times with 100 ms between tries, about ten seconds in all. It returns
        // without error on the first successful connect or when the tries run out.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return;
                }
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
    }

    internal static string RepositoryRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // TrimEnd is needed because the base directory ends with a separator:
        // GetDirectoryName("/r/bin/") gives "/r/bin", which does not move up, whereas trimming
        // first gives "/r".
        while (!File.Exists(Path.Combine(dir, "OperaPhoneManager.sln")))
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        return dir;
    }
}
