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
