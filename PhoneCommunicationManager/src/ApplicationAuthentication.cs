/*
 * Provides a parameterless check whose boolean result crosses interop as one byte.
 */
using System.Runtime.InteropServices;

public class ApplicationAuthentication
{
    public ApplicationAuthentication() {}

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Authenticate()
    {
        return true;
    }
}
