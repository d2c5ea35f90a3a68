using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Flags shared by the consistency checkers and their callers, and small helpers for the layer.
/// </summary>
public static class Module1
{
    /// <summary>
    /// False while a programmable-key request is running.
    /// </summary>
    public static bool RequestDone = true;
    /// <summary>
    /// Cleared by the programmable-key checker when a reply was not successful.
    /// </summary>
    public static bool RequestOk = true;
    /// <summary>
    /// Cleared by the phone settings checker when a reply was not successful.
    /// </summary>
    public static bool PhoneSettingsRequestOk = true;

    /// <summary>
    /// Error correction before a second conversion try: drops the characters XML 1.0 does not
    /// allow, which make the transform fail.
    /// </summary>
    public static void RemoveInvalidXmlChars(ref string doc)
    {
        if (doc == null)
        {
            return;
        }
        StringBuilder cleaned = new StringBuilder(doc.Length);
        foreach (char c in doc)
        {
            if (c == '\t' || c == '\n' || c == '\r' || (c >= ' ' && c <= '\uFFFD'))
            {
                cleaned.Append(c);
            }
        }
        doc = cleaned.ToString();
    }

    [DllImport("ole32.dll", EntryPoint = "OleGetClipboard")]
    private static extern int NativeOleGetClipboard([MarshalAs(UnmanagedType.IUnknown)] out object dataObject);

    /// <summary>
    /// Gets the OLE clipboard's data object as the COM interface the caller declares.
    /// </summary>
    /// <returns>the HRESULT of OleGetClipboard</returns>
    public static int OleGetClipboard<T>(ref T dataObject) where T : class
    {
        object clipboard;
        int result = NativeOleGetClipboard(out clipboard);
        dataObject = clipboard as T;
        return result;
    }
}
