/*
 * Accepts contacts dragged or pasted onto a window as an OLE drop target and hands them to an
 * IDropTargetControl as file paths. OleDragEnter checks whether the data object offers file
 * descriptors or a file list. It stores the chosen effect in lastEffect, which OleDragOver repeats
 * and OleDrop reports and then resets. On a drop, descriptors take priority:
 * GetFileDescriptorArray reads them, and CopyFileContents writes each matching FileContents item
 * into a temporary folder and passes the written paths on. Without descriptors, GetFilename takes
 * the first path of the file list. Register must be called to attach the object to a control's
 * window.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Logging;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// A control that takes contacts dropped or pasted as files (e.g. .msg files of the mail client).
    /// </summary>
    public interface IDropTargetControl
    {
        /// <summary>
        /// Adds the contacts stored in the given files.
        /// </summary>
        void AddContactFiles(string[] fileNames);
    }

    /// <summary>
    /// The OLE IDataObject (fixed COM IID); the method order must match its vtable.
    /// </summary>
    [ComImport]
    [Guid("0000010e-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleDataObject
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value instead of turning failures into
        /// exceptions, so callers compare results with S_OK.
        /// </summary>
        [PreserveSig]
        int GetData([In] ref FORMATETC format, out STGMEDIUM medium);
        [PreserveSig]
        int GetDataHere([In] ref FORMATETC format, ref STGMEDIUM medium);
        [PreserveSig]
        int QueryGetData([In] ref FORMATETC format);
        [PreserveSig]
        int GetCanonicalFormatEtc([In] ref FORMATETC formatIn, out FORMATETC formatOut);
        [PreserveSig]
        int SetData([In] ref FORMATETC formatIn, [In] ref STGMEDIUM medium, [MarshalAs(UnmanagedType.Bool)] bool release);
        [PreserveSig]
        int EnumFormatEtc(DATADIR direction, out IEnumFORMATETC enumFormat);
        [PreserveSig]
        int DAdvise([In] ref FORMATETC format, ADVF advf, IAdviseSink adviseSink, out int connection);
        [PreserveSig]
        int DUnadvise(int connection);
        [PreserveSig]
        int EnumDAdvise(out IEnumSTATDATA enumAdvise);
    }

    /// <summary>
    /// One entry of the "FileGroupDescriptorW" clipboard format (native FILEDESCRIPTORW layout).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FILEDESCRIPTOR
    {
        /// <summary>
        /// The order and types of these fields must match the native FILEDESCRIPTORW, because
        /// GetFileDescriptorArray steps through the native array using Marshal.SizeOf of this
        /// struct as the stride.
        /// </summary>
        public uint dwFlags;
        public Guid clsid;
        public SIZEL sizel;
        public POINTL pointl;
        public uint dwFileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        /// <summary>
        /// With CharSet.Unicode this is an inline buffer of 260 UTF-16 characters, which is 520
        /// bytes and makes the whole struct 592 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;
    }

    /// <summary>
    /// Reads contacts dragged or copied from the mail client (file descriptors and file contents,
    /// or a plain file list) into temporary files and hands them to the target control.
    /// </summary>
    public class FileDropTarget : IOleDropTarget
    {
        private const int S_OK = 0;
        private const int DROPEFFECT_NONE = 0;
        private const int DROPEFFECT_COPY = 1;
        /// <summary>
        /// The standard clipboard format id of a shell file list, which has no registered name to
        /// look up.
        /// </summary>
        private const short CF_HDROP = 15;

        private readonly IDropTargetControl target;
        /// <summary>
        /// The effect chosen in OleDragEnter. OleDragOver and OleDrop use it, and OleDragLeave and
        /// OleDrop reset it.
        /// </summary>
        private int lastEffect = DROPEFFECT_NONE;

        public FileDropTarget(IDropTargetControl target)
        {
            this.target = target;
        }

        /// <summary>
        /// RegisterDragDrop needs OLE to be initialized on the calling thread, which is a
        /// single-threaded apartment in a WinForms UI thread.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int RegisterDragDrop(IntPtr hwnd, IOleDropTarget target);
        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr hMem);
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int DragQueryFile(IntPtr hDrop, int iFile, System.Text.StringBuilder lpszFile, int cch);

        /// <summary>
        /// Makes this object the OLE drop target of the window of control.
        /// </summary>
        public void Register(Control control)
        {
            // Reading Handle creates the window if it does not exist yet. A failing HRESULT, for
            // example when the window is already registered, is thrown as an exception.
            Marshal.ThrowExceptionForHR(RegisterDragDrop(control.Handle, this));
        }

        private static FORMATETC Format(string name, int index, TYMED tymed)
        {
            FORMATETC format = new FORMATETC();
            // GetFormat registers the named format if needed and returns its id. FORMATETC stores
            // the id as a short.
            format.cfFormat = (short)DataFormats.GetFormat(name).Id;
            format.dwAspect = DVASPECT.DVASPECT_CONTENT;
            // -1 asks for the whole data. A value of 0 or more selects the item with that index,
            // which is how CopyFileContents addresses each file.
            format.lindex = index;
            format.tymed = tymed;
            return format;
        }

        /// <summary>
        /// The file descriptors the data object holds, or null when it holds none.
        /// </summary>
        public FILEDESCRIPTOR[] GetFileDescriptorArray(IOleDataObject data)
        {
            if (data == null)
            {
                return null;
            }
            FORMATETC format = Format("FileGroupDescriptorW", -1, TYMED.TYMED_HGLOBAL);
            STGMEDIUM medium;
            if (data.GetData(ref format, out medium) != S_OK)
            {
                return null;
            }
            // Unlocking and releasing happen in finally, so the medium is freed even if reading a
            // descriptor throws.
            IntPtr p = GlobalLock(medium.unionmember);
            try
            {
                // FILEGROUPDESCRIPTORW: a count followed by that many descriptors.
                int count = Marshal.ReadInt32(p);
                FILEDESCRIPTOR[] result = new FILEDESCRIPTOR[count];
                int size = Marshal.SizeOf(typeof(FILEDESCRIPTOR));
                for (int i = 0; i < count; i++)
                {
                    // Entry i starts after the 4-byte count at 4 + i * size. With 592-byte
                    // entries, entry 2 starts at 4 + 2 * 592 = 1188.
                    result[i] = (FILEDESCRIPTOR)Marshal.PtrToStructure(new IntPtr(p.ToInt64() + 4 + i * size), typeof(FILEDESCRIPTOR));
                }
                return result;
            }
            finally
            {
                GlobalUnlock(medium.unionmember);
                // The returned array holds managed copies, so it stays valid after the native
                // memory is released here.
                ReleaseStgMedium(ref medium);
            }
        }

        /// <summary>
        /// Writes the contents of each described file into the temporary folder and hands the
        /// files to the target control. Returns the number of files written.
        /// </summary>
        public int CopyFileContents(IOleDataObject data, FILEDESCRIPTOR[] files)
        {
            // CreateDirectory does nothing when the folder already exists.
            string folder = Path.Combine(Path.GetTempPath(), "DordeRixManager");
            Directory.CreateDirectory(folder);
            ArrayList written = new ArrayList();
            for (int i = 0; i < files.Length; i++)
            {
                // The FileContents item at index i belongs to descriptor i. The source may deliver
                // it as a stream or as global memory, and the code handles both.
                FORMATETC format = Format("FileContents", i, TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL);
                STGMEDIUM medium;
                if (data.GetData(ref format, out medium) != S_OK)
                {
                    // An item the source cannot deliver is skipped, so the return value can be
                    // smaller than files.Length.
                    continue;
                }
                try
                {
                    // Only the last path part of the descriptor name is used, so the file lands
                    // directly in the folder. FileMode.Create overwrites a file of the same name
                    // left by an earlier drop.
                    string fileName = Path.Combine(folder, Path.GetFileName(files[i].cFileName));
                    using (FileStream fs = new FileStream(fileName, FileMode.Create))
                    {
                        if (medium.tymed == TYMED.TYMED_ISTREAM)
                        {
                            IStream stream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                            byte[] buffer = new byte[4096];
                            // IStream.Read reports the byte count through a native int pointer, so
                            // a 4-byte unmanaged cell holds it between calls.
                            IntPtr readPtr = Marshal.AllocHGlobal(4);
                            try
                            {
                                int read;
                                do
                                {
                                    // The loop ends on the first read that returns 0 bytes. For
                                    // 10000 bytes the reads give 4096, 4096, 1808 and then 0.
                                    stream.Read(buffer, buffer.Length, readPtr);
                                    read = Marshal.ReadInt32(readPtr);
                                    fs.Write(buffer, 0, read);
                                }
                                while (read > 0);
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(readPtr);
                            }
                        }
                        else
                        {
                            IntPtr p = GlobalLock(medium.unionmember);
                            // The whole block is copied, in the size that GlobalSize reports for
                            // the handle.
                            byte[] bytes = new byte[(int)GlobalSize(medium.unionmember).ToUInt32()];
                            Marshal.Copy(p, bytes, 0, bytes.Length);
                            GlobalUnlock(medium.unionmember);
                            fs.Write(bytes, 0, bytes.Length);
                        }
                    }
                    // A path is added only after its file stream has closed. An exception while
                    // writing leaves through the finally and stops the loop, and OleDrop catches
                    // it.
                    written.Add(fileName);
                }
                finally
                {
                    ReleaseStgMedium(ref medium);
                }
            }
            // The target is called once with all written files, and not at all when none were
            // written.
            if (written.Count > 0)
            {
                target.AddContactFiles((string[])written.ToArray(typeof(string)));
            }
            return written.Count;
        }

        /// <summary>
        /// The first file of a plain file list (CF_HDROP), or null when the data object holds none.
        /// </summary>
        public string GetFilename(IOleDataObject data)
        {
            if (data == null)
            {
                return null;
            }
            FORMATETC format = new FORMATETC();
            format.cfFormat = CF_HDROP;
            format.dwAspect = DVASPECT.DVASPECT_CONTENT;
            format.lindex = -1;
            format.tymed = TYMED.TYMED_HGLOBAL;
            STGMEDIUM medium;
            if (data.GetData(ref format, out medium) != S_OK)
            {
                return null;
            }
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(260);
                // DragQueryFile copies path 0 into the builder and returns its length in
                // characters, so 0 means there is no file. Any further paths in the list are
                // ignored.
                if (DragQueryFile(medium.unionmember, 0, sb, sb.Capacity) > 0)
                {
                    return sb.ToString();
                }
                return null;
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }

        #region IOleDropTarget

        /// <summary>
        /// The effect is decided once per drag, only from the formats the data object offers. Key
        /// state and position are not considered.
        /// </summary>
        public int OleDragEnter(object pDataObj, int grfKeyState, long pt, ref int pdwEffect)
        {
            IOleDataObject data = pDataObj as IOleDataObject;
            FORMATETC descriptors = Format("FileGroupDescriptorW", -1, TYMED.TYMED_HGLOBAL);
            FORMATETC hdrop = new FORMATETC();
            hdrop.cfFormat = CF_HDROP;
            hdrop.dwAspect = DVASPECT.DVASPECT_CONTENT;
            hdrop.lindex = -1;
            hdrop.tymed = TYMED.TYMED_HGLOBAL;
            // Only contacts as file descriptors or a file list can be dropped; they are copied.
            if (data != null && (data.QueryGetData(ref descriptors) == S_OK || data.QueryGetData(ref hdrop) == S_OK))
            {
                lastEffect = DROPEFFECT_COPY;
            }
            else
            {
                lastEffect = DROPEFFECT_NONE;
            }
            pdwEffect = lastEffect;
            return S_OK;
        }

        public int OleDragOver(int grfKeyState, long pt, ref int pdwEffect)
        {
            // The effect stays the one chosen on entry for the whole drag.
            pdwEffect = lastEffect;
            return S_OK;
        }

        public int OleDragLeave()
        {
            // Resetting keeps the effect from a drag that left from carrying over into the next
            // one.
            lastEffect = DROPEFFECT_NONE;
            return S_OK;
        }

        public int OleDrop(object pDataObj, int grfKeyState, long pt, ref int pdwEffect)
        {
            try
            {
                IOleDataObject data = pDataObj as IOleDataObject;
                // When the data object offers both formats, descriptors and their contents win and
                // the file list is not read.
                FILEDESCRIPTOR[] files = GetFileDescriptorArray(data);
                if (files != null && files.Length > 0)
                {
                    CopyFileContents(data, files);
                }
                else
                {
                    string fileName = GetFilename(data);
                    if (fileName != null)
                    {
                        target.AddContactFiles(new string[] { fileName });
                    }
                }
                // The source is told the effect chosen on entry, even when no file could be
                // written.
                pdwEffect = lastEffect;
            }
            catch (Exception ex)
            {
                // Exceptions are logged instead of being returned to OLE. DROPEFFECT_NONE tells
                // the source that nothing was copied, while the method still returns S_OK.
                LoggingHandler.ExceptionLog(ex);
                pdwEffect = DROPEFFECT_NONE;
            }
            // The reset runs after every drop, whether it succeeded or failed.
            lastEffect = DROPEFFECT_NONE;
            return S_OK;
        }

        #endregion
    }
}
