using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Xml;
using Logging;
using OperaPhoneManager;

namespace PhoneCommunicationManager
{
    /// <summary>
    /// Phone file types the layer asks for; the numbers are those of TYPE_INFO.PHONE_FILE_TYPE.
    /// </summary>
    public enum FileType : int
    {
        PICTURE = 3,
        RINGTONE = 11,
    }

    /// <summary>
    /// Links the phone's files to a local file cache that mirrors the phone's folders under
    /// getRootDirectory(): a phone file /data/images/a.jpg is cached as root/data/images/a.jpg.
    /// Transfers and listings go through the service layer's file commands. The command
    /// interface flag of the callers is accepted; both interfaces take the same commands here.
    /// </summary>
    public class FileLinkManager
    {
        /// <summary>
        /// Size of the phone's user data space in bytes.
        /// </summary>
        public struct PhoneSpaceInfo
        {
            public long TotalBytes;
            public long UsedBytes;
        }

        private MessageMultiplexer MessageMultiplexerInstance;

        public void SetMessageMultiplexerInstance(MessageMultiplexer mmInstance)
        {
            MessageMultiplexerInstance = mmInstance;
        }

        /// <summary>
        /// The local file cache folder; created when missing.
        /// </summary>
        public static string getRootDirectory()
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DordeRixManager");
            Directory.CreateDirectory(root);
            return root;
        }

        public ArrayList getImageList(bool bUseNewCmdIfc)
        {
            return GetListOfFilesOfType((int)FileType.PICTURE);
        }

        public ArrayList getRingtoneList(bool bUseNewCmdIfc)
        {
            return GetListOfFilesOfType((int)FileType.RINGTONE);
        }

        /// <summary>
        /// The phone's files of any TYPE_INFO.PHONE_FILE_TYPE (the file transfer panels).
        /// </summary>
        public ArrayList getFileList(int phoneFileType, bool bUseNewCmdIfc)
        {
            return GetListOfFilesOfType(phoneFileType);
        }

        /// <summary>
        /// The phone folder for a file type (getFilePathFromType).
        /// </summary>
        /// <returns>the folder, or "" when the phone names none</returns>
        public string GetPhonePathFromPhoneFileType(int phoneFileType, bool bUseNewCmdIfc)
        {
            XmlDocument response = SendFileCommand("getFilePathFromType",
                "<parameter type=\"int\" name=\"FileType\" direction=\"IN\"><![CDATA[" + phoneFileType + "]]></parameter>");
            XmlNode path = GetParameter(response, "FilePath");
            return path == null ? "" : path.InnerText.Trim();
        }

        /// <summary>
        /// Downloads a phone file into the local cache (readFileSL).
        /// </summary>
        /// <returns>the local file, or "" when the transfer failed</returns>
        public string getFile(BackgroundWorker worker, string phoneFile)
        {
            string localFile = GetLocalFile(phoneFile);
            Directory.CreateDirectory(Path.GetDirectoryName(localFile));
            return TransferFile("readFileSL", worker, phoneFile, localFile) ? localFile : "";
        }

        /// <summary>
        /// Uploads the cached copy of a phone file to the phone (writeFileSL).
        /// </summary>
        public bool sendFile(BackgroundWorker worker, string phoneFile)
        {
            return TransferFile("writeFileSL", worker, phoneFile, GetLocalFile(phoneFile));
        }

        public bool DeleteFile(string phoneFile)
        {
            XmlDocument response = SendFileCommand("deleteFile",
                "<parameter type=\"xml\" name=\"FileSelection\" direction=\"IN\"><![CDATA[" + GetFileInfo(phoneFile) + "]]></parameter>");
            return IsSuccess(response);
        }

        /// <summary>
        /// The phone's user data space (getUserDataSpaceInfo); zero sizes when the phone does not
        /// answer.
        /// </summary>
        public PhoneSpaceInfo getPhoneUserDataSpace()
        {
            PhoneSpaceInfo spaceInfo = new PhoneSpaceInfo();
            XmlDocument request = new XmlDocument();
            request.LoadXml("<opera_method method=\"getUserDataSpaceInfo\" type=\"request\" />");
            MessageMultiplexerInstance.ResetFileManagerUserSpaceResponse();
            if (!MessageMultiplexerInstance.SendMessageToPhone(request))
            {
                return spaceInfo;
            }
            XmlDocument response = MessageMultiplexerInstance.GetFileManagerUserSpaceResponse(null, MessageMultiplexer.TIMEOUT.timeout120s);
            XmlNode spaceNode = GetParameter(response, "spaceinfo");
            if (IsSuccess(response) && spaceNode != null)
            {
                XmlDocument space = new XmlDocument();
                space.LoadXml(spaceNode.InnerText.Trim());
                spaceInfo.TotalBytes = Convert.ToInt64(space.SelectSingleNode("//totalbytes").InnerText);
                spaceInfo.UsedBytes = Convert.ToInt64(space.SelectSingleNode("//usedbytes").InnerText);
            }
            return spaceInfo;
        }

        public long getFreeUserDataSpace()
        {
            PhoneSpaceInfo spaceInfo = getPhoneUserDataSpace();
            return Math.Max(0, spaceInfo.TotalBytes - spaceInfo.UsedBytes);
        }

        /// <summary>
        /// The name of the phone's default ringtone (OCMS item default-ringtone); "" when unknown.
        /// </summary>
        public string getDefaultRingtone()
        {
            string ringtone = StartupSL._ConnectionControllerInstance.RequestOcms("default-ringtone", "PCMMsgGetDataError");
            return ringtone ?? "";
        }

        /// <summary>
        /// Lists the phone's files of one type as phone paths (getListOfFilesOfType).
        /// </summary>
        /// <returns>paths like /data/images/a.jpg, or null when the phone gives no list</returns>
        private ArrayList GetListOfFilesOfType(int phoneFileType)
        {
            XmlDocument response = SendFileCommand("getListOfFilesOfType",
                "<parameter type=\"int\" name=\"FileType\" direction=\"IN\"><![CDATA[" + phoneFileType + "]]></parameter>");
            XmlNode fileList = GetParameter(response, "FileList");
            if (!IsSuccess(response) || fileList == null)
            {
                return null;
            }
            ArrayList files = new ArrayList();
            XmlDocument list = new XmlDocument();
            list.LoadXml("<list>" + fileList.InnerText.Trim() + "</list>");
            foreach (XmlNode file in list.GetElementsByTagName("fileinfo"))
            {
                string directory = file.Attributes.GetNamedItem("directory").Value.TrimEnd('/');
                files.Add(directory + "/" + file.Attributes.GetNamedItem("name").Value);
            }
            return files;
        }

        /// <summary>
        /// Sends a file manager request and waits for its reply; null on no reply.
        /// </summary>
        private XmlDocument SendFileCommand(string method, string parameters)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml("<opera_method method=\"" + method + "\" type=\"request\">" + parameters + "</opera_method>");
            MessageMultiplexerInstance.ResetFilemanagerResponse();
            if (!MessageMultiplexerInstance.SendMessageToPhone(request))
            {
                return null;
            }
            return MessageMultiplexerInstance.GetFilemanagerResponse(null, MessageMultiplexer.TIMEOUT.timeout120s);
        }

        /// <summary>
        /// Runs one file transfer through the service layer and waits for its end; with a worker
        /// the transfer progress is reported to it.
        /// </summary>
        private bool TransferFile(string method, BackgroundWorker worker, string phoneFile, string localFile)
        {
            LoggingHandler.Log("FileLinkManager::TransferFile: " + method + " " + phoneFile, LOGCATEGORY.NETWORK_COM, 0, LOGSEVERITY.NORMAL_VALUE);
            string link = "<filelinkinfo directory=\"" + SecurityElement.Escape(GetPhoneDirectory(phoneFile)) +
                "\" name=\"" + SecurityElement.Escape(GetPhoneName(phoneFile)) +
                "\" tempdirectory=\"" + SecurityElement.Escape(Path.GetDirectoryName(localFile)) +
                "\" tempname=\"" + SecurityElement.Escape(Path.GetFileName(localFile)) + "\" />";
            XmlDocument request = new XmlDocument();
            request.LoadXml("<opera_method method=\"" + method + "\" type=\"request\"><parameter type=\"xml\" name=\"FileSLLink\" direction=\"IN\"><![CDATA[" + link + "]]></parameter></opera_method>");
            MessageMultiplexerInstance.ResetFileManagerDownUpLoadResponse();
            if (!MessageMultiplexerInstance.SendMessageToPhone(request))
            {
                return false;
            }
            MessageMultiplexer.TIMEOUT timeout = worker == null ? MessageMultiplexer.TIMEOUT.timeout120s : MessageMultiplexer.TIMEOUT.infiniteShowProgress;
            return IsSuccess(MessageMultiplexerInstance.GetFileManagerDownUpLoadResponse(worker, timeout));
        }

        /// <summary>
        /// The cache file that mirrors a phone file.
        /// </summary>
        internal static string GetLocalFile(string phoneFile)
        {
            string relative = phoneFile.Replace('\\', '/').TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(getRootDirectory(), relative);
        }

        private static string GetPhoneDirectory(string phoneFile)
        {
            string path = phoneFile.Replace('\\', '/');
            int slash = path.LastIndexOf('/');
            return slash <= 0 ? "/" : path.Substring(0, slash);
        }

        private static string GetPhoneName(string phoneFile)
        {
            string path = phoneFile.Replace('\\', '/');
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        private static string GetFileInfo(string phoneFile)
        {
            return "<fileinfo directory=\"" + SecurityElement.Escape(GetPhoneDirectory(phoneFile)) +
                "\" name=\"" + SecurityElement.Escape(GetPhoneName(phoneFile)) + "\" />";
        }

        private static XmlNode GetParameter(XmlDocument response, string name)
        {
            if (response == null)
            {
                return null;
            }
            foreach (XmlNode parameter in response.GetElementsByTagName("parameter"))
            {
                XmlNode nameNode = parameter.Attributes.GetNamedItem("name");
                if (nameNode != null && nameNode.InnerText == name)
                {
                    return parameter;
                }
            }
            return null;
        }

        private static bool IsSuccess(XmlDocument response)
        {
            XmlNode acknowledge = GetParameter(response, "Acknowledge");
            return acknowledge != null && acknowledge.InnerText.Trim() == "SUCCESS";
        }
    }
}
