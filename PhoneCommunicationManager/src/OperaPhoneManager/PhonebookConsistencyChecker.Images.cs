using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using Logging;

namespace OperaPhoneManager
{
    public partial class PhonebookConsistencyChecker
    {
        /// <summary>
        /// Uploads the images added or changed in the data cache to the phone's picture folder and
        /// fills selection with file name -> phone path for every image of the cache, which the
        /// chunked entry writer puts into the entries' Picture.
        /// </summary>
        /// <returns>1 when all images are on the phone, 0 when the phone is full, -1 on error</returns>
        public unsafe int SendImages(BackgroundWorker worker, DoWorkEventArgs e, NameValueCollection selection, bool bUseNewCmdIfc)
        {
            try
            {
                worker.ReportProgress(0, "GUIActMsgFileTrans");
                string phoneDir = FileLinkManagerInstance.GetPhonePathFromPhoneFileType((int)PhoneCommunicationManager.FileType.PICTURE, bUseNewCmdIfc);
                phoneDir = phoneDir.TrimEnd('/');
                if (phoneDir.Length == 0)
                    return -1;

                PhoneCommunicationManager.DataCacheFactory datacachefactory = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory();
                foreach (PhoneCommunicationManager.PhoneDataCache.ImagesTableRow image in datacachefactory.GetImagesTable().Rows)
                {
                    if (image.RowState != DataRowState.Deleted && image.SourceFile != string.Empty)
                    {
                        string name = GetFileName(image.SourceFile);
                        selection.Add(name, phoneDir + "/" + name);
                    }
                }

                // The phone side of an image is its copy in the local file cache, so new files are
                // copied there before the upload.
                int freeSpaceBytes = 0;
                foreach (DataTable changes in new DataTable[] { datacachefactory.GetAddedToImagesTable(), datacachefactory.GetModifiedToImagesTable() })
                {
                    if (changes == null)
                        continue;
                    foreach (DataRow image in changes.Rows)
                    {
                        string sourceFile = image["SourceFile"].ToString();
                        if (sourceFile == string.Empty)
                            continue;
                        string fileName = GetFileName(sourceFile);
                        string cacheFile = PhoneCommunicationManager.FileLinkManager.GetLocalFile(phoneDir + "/" + fileName);
                        if (Path.GetFullPath(cacheFile) != Path.GetFullPath(sourceFile))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                            File.Copy(sourceFile, cacheFile, true);
                        }
                        int ret = UploadFile(&freeSpaceBytes, worker, cacheFile, fileName, phoneDir);
                        if (ret != 1)
                            return ret;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOGANDSWALLOW);
                return -1;
            }
        }

        /// <summary>
        /// The file name of a cached image path, which may hold either kind of separator.
        /// </summary>
        private static string GetFileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
        }
    }
}
