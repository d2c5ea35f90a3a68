/*
 * Declares a COM interface with the OLE drop-target identity, so a managed object can receive
 * drag-enter, drag-over, drag-leave and drop calls from OLE drag and drop.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Guid("00000122-0000-0000-C000-000000000046")]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IOleDropTarget
{
    /// <summary>
    /// PreserveSig returns each HRESULT as an int instead of throwing; pt packs both screen
    /// coordinates into one 64-bit value, and pdwEffect brings allowed effects in and carries the
    /// chosen effect out.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    int OleDragEnter(
                    [In, MarshalAs(UnmanagedType.Interface)] object pDataObj,
                    [In, MarshalAs(UnmanagedType.U4)] int grfKeyState,
                    [In, MarshalAs(UnmanagedType.U8)] long pt,
                    [In, Out] ref int pdwEffect);

    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    int OleDragOver(
		[In, MarshalAs(UnmanagedType.U4)] int grfKeyState, 
		[In, MarshalAs(UnmanagedType.U8)] long pt, 
		[In, Out] ref int pdwEffect);

    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    int OleDragLeave();

    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    int OleDrop(
		[In, MarshalAs(UnmanagedType.Interface)] object pDataObj, 
		[In, MarshalAs(UnmanagedType.U4)] int grfKeyState, 
		[In, MarshalAs(UnmanagedType.U8)] long pt, 
		[In, Out] ref int pdwEffect);
}
