/*
 * Three xUnit tests cover shared infrastructure: logging into a folder taken from a registry
 * setting, reading registry values back from their sections, and the message broker's queues of
 * requests and responses. The logging test points the LoggingDirectory setting at a new temporary
 * folder and puts the old value back in finally, using an empty string when there was none, so
 * later tests see the setting unchanged.
 */
using System;
using System.IO;
using Logging;
using OsmRegistry;
using RemoteMessageBroker;
using Xunit;

public class BaseTests
{
    [Fact]
    public void LoggedMessageReachesTheLogFolderOfTheSetting()
    {
        string dir = Path.Combine(Path.GetTempPath(), "logtest_" + Guid.NewGuid().ToString("N"));
        object old = Registry.getValue("LoggingDirectory", RegistrySection.DORDERIX);
        Registry.setValue("LoggingDirectory", dir, RegistrySection.DORDERIX);
        try
        {
            string marker = "marker " + Guid.NewGuid();
            LoggingHandler.Log(marker, LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            LoggingHandler.ExceptionLog(new InvalidOperationException("boom " + marker), EXCEPTIONPOLICY.LOG_ONLY);
            // Only the first .log file in the folder is read, so the test needs the log line and
            // the logged exception in that same file; if no file was written, the index throws.
            string text = File.ReadAllText(Directory.GetFiles(dir, "*.log")[0]);
            Assert.Contains(marker, text);
            Assert.Contains("boom " + marker, text);
        }
        finally
        {
            Registry.setValue("LoggingDirectory", old ?? "", RegistrySection.DORDERIX);
        }
    }

    [Fact]
    public void RegistryValueIsReadBackAndAMissingOneIsNull()
    {
        // A fresh GUID in the name makes sure no such value exists yet, so the null check that
        // follows has meaning.
        string name = "test_" + Guid.NewGuid().ToString("N");
        Assert.Null(Registry.getValue(name, RegistrySection.PhoneBookMaintenance));
        Registry.setDwordValue(name, 2, RegistrySection.PhoneBookMaintenance);
        Assert.Equal(2, (int)Registry.getValue(name, RegistrySection.PhoneBookMaintenance));
        // The same name is used again in another section, and it reads back as a string.
        Registry.setValue(name, "de-DE", RegistrySection.PHONE_LINK);
        Assert.Equal("de-DE", Registry.getValue(name, RegistrySection.PHONE_LINK));
    }

    [Fact]
    public void RequestPutIntoTheBrokerComesOutOfGetRequestInOrder()
    {
        CMessageBroker broker = new CMessageBroker();
        string arrived = null;
        broker.RequestArrived += (s, e) => arrived = e.EventData;
        Assert.Equal(1, broker.SendRequest(7, "<a/>", false));
        Assert.Equal("<a/>", arrived);
        Assert.Equal(1, broker.SendRequest(7, new byte[] { 1, 2 }, true));
        SRequest first = broker.GetRequest();
        Assert.Equal("<a/>", first.Data);
        Assert.Equal(7, first.AppId);
        Assert.Equal(new byte[] { 1, 2 }, broker.GetRequest().SignedData);
        // Once both queued requests have been taken, the test expects a further GetRequest to
        // return an object with RqId 0 rather than null.
        Assert.Equal(0, broker.GetRequest().RqId);
        broker.SendResponse(3, "<r/>");
        Assert.Equal("<r/>", broker.GetResponse().Data);
    }
}
