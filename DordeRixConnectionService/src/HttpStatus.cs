/// <summary>
/// Outcome of an HTTP file transfer. The HTTP error codes the file handler tells apart keep their
/// HTTP numbers; transfers that end without an HTTP answer get negative values. 0 (a field not set
/// yet) is a valid value too.
/// </summary>
public enum HttpStatus
{
    UnknownError = -1,
    Cancelled = -2,
    RequestCanceled = -3,
    NotFound = 404,
    InsufficientStorage = 507
}

/// <summary>
/// Authentication schemes for HttpClient.SetAccessCredentials; each member name is the scheme name
/// handed to the credential cache.
/// </summary>
public enum AuthType
{
    Basic,
    Digest,
    NTLM,
    Negotiate
}
