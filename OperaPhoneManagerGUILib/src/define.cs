using System.Runtime.InteropServices;

#pragma warning disable 1591

/// <summary>
/// Field order and int width must match the native POINTL, since the layout is sequential and
/// marshalled by position.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct POINTL
{
	public int x;
	public int y;
}

[StructLayout(LayoutKind.Sequential)]
public struct SIZEL
{
	public int cx;
	public int cy;
}

/// <summary>
/// The choices of the phone book's synchronise split button; the value is kept under
/// "Last synchronize" in the registry, so the numbers must stay as they are.
/// </summary>
public enum DROPDOWNMENU_SYNCHRONIZE
{
	UNDEFINED = 0,
	SYNCH_PHONE = 1,
	SYNCH_OUTLOOK = 2,
	SYNCH_BOTH = 3
}
