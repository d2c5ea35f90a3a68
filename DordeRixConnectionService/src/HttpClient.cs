using System;
using System.Net;
using System.Net.NetworkInformation;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Microsoft.Win32;
using DordeRixConnectionService;

public class HttpClient
{
    public delegate void HttpClientDownloadCompleted_EventHandler(object sender, AsyncCompletedEventArgs arg);

    public delegate void HttpClientDownloadProgress_EventHandler(object sender, DownloadProgressChangedEventArgs arg);

    public delegate void HttpClientUploadCompleted_EventHandler(object sender, UploadFileCompletedEventArgs arg);

    public delegate void HttpClientUploadProgress_EventHandler(object sender, UploadProgressChangedEventArgs arg);
    #region Local Data Members

    // Allows instances of this class to make HTTP requests.
    private WebClient webClient;

    // Proxy configuration settings.
    private WebProxy webProxy;
    #endregion

    /// <summary>
    /// Re-raises WebClient events with this instance as sender, so subscribers never see the inner
    /// WebClient.
    /// </summary>
    private void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
    {
        if (DownloadProgressChanged != null)
        {
            DownloadProgressChanged(this, e);
        }
    }

    private void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs asyncCompletedEventArgs)
    {
        if (DownloadFileCompleted != null)
        {
            DownloadFileCompleted(this, asyncCompletedEventArgs);
        }
    }

    private void UploadProgressCallback(object sender, UploadProgressChangedEventArgs uploadProgressChangedEventArgs)
    {
        if (UploadProgressChanged != null)
        {
            UploadProgressChanged(this, uploadProgressChangedEventArgs);
        }
    }

    private void UploadFileCompletedCallback(object sender,
                                             UploadFileCompletedEventArgs uploadFileCompletedEventArgs)
    {
        if (UploadFileCompleted != null)
        {
            UploadFileCompleted(this, uploadFileCompletedEventArgs);
        }
    }
    #region Constructor

    // Default constructor.
    public HttpClient()
    {
        webClient = new WebClient();
        webProxy = new WebProxy();

        // Setup various event handlers for the webClient.
        webClient.DownloadFileCompleted += DownloadFileCompletedCallback;
        webClient.DownloadProgressChanged += DownloadProgressCallback;
        webClient.UploadFileCompleted += UploadFileCompletedCallback;
        webClient.UploadProgressChanged += UploadProgressCallback;

        // Setup the callback for the webClient's certificate verification.
        ServicePointManager.CertificatePolicy = new OperaPhonePolicy();
    }

    #endregion
    #region Public Methods

    public void ProxySetting(ProxyState proxyState, string domainName, string userName, string password, string proxyServerAddress, string[] bypassList)
    {
        NetworkCredential networkCredential = new NetworkCredential();

        // A fresh proxy is built on every call, so settings from an earlier call never carry over;
        // for Off this empty proxy with no address sends requests directly.
        webProxy = new WebProxy();

        networkCredential.Domain = domainName;
        networkCredential.UserName = userName;
        networkCredential.Password = password;

        if (proxyState == ProxyState.System_Settings)
        {
            // The system default proxy is used through IWebProxy, whatever its concrete type.
            // The credentials are set on that shared default object, so they reach every request
            // that uses it.
            IWebProxy systemProxy = WebRequest.DefaultWebProxy;

            systemProxy.Credentials = networkCredential;

            webClient.Proxy = systemProxy;
        }
        else if (proxyState == ProxyState.Off)
        {
            webClient.Proxy = webProxy;
        }
        else if (proxyState == ProxyState.Custom_Settings)
        {
            // Throws if proxyServerAddress is null or not an absolute URI; the earlier proxy on
            // webClient then stays in place.
            webProxy.Address = new Uri(proxyServerAddress);

            // Bypass entries are regular expressions matched against request URIs, not plain host
            // names.
            webProxy.BypassList = bypassList;

            webProxy.Credentials = networkCredential;

            webClient.Proxy = webProxy;
        }
    }
    #endregion
    #region Download

    #region Event Declarations

    public event HttpClientDownloadCompleted_EventHandler DownloadFileCompleted;

    public event HttpClientDownloadProgress_EventHandler DownloadProgressChanged;
    #endregion

    /// <summary>
    /// Starts downloading address into fileName; DownloadProgressChanged and DownloadFileCompleted
    /// report the transfer, userToken comes back in their UserState. False while another transfer
    /// runs.
    /// </summary>
    public bool DownloadFileAsync(Uri address, string fileName, object userToken)
    {
        if (webClient.IsBusy)
        {
            return false;
        }
        webClient.DownloadFileAsync(address, fileName, userToken);
        return true;
    }

    /// <summary>
    /// Cancels the running download or upload; its completed event then reports Cancelled.
    /// </summary>
    public void CancelAsync()
    {
        webClient.CancelAsync();
    }
    #endregion
    #region UpLoad

    public event HttpClientUploadCompleted_EventHandler UploadFileCompleted;

    public event HttpClientUploadProgress_EventHandler UploadProgressChanged;

    /// <summary>
    /// Starts sending fileName to address with the given HTTP method (as a form upload for POST);
    /// UploadProgressChanged and UploadFileCompleted report the transfer. False while another
    /// transfer runs.
    /// </summary>
    public bool UploadFileAsync(Uri address, string method, string fileName, object userToken)
    {
        if (webClient.IsBusy)
        {
            return false;
        }
        webClient.UploadFileAsync(address, method, fileName, userToken);
        return true;
    }
    #endregion
    #region Local Member Accessor Functions
    /// <summary>
    ///  Sets the custom webClient credentials
    /// </summary>
    public void SetAccessCredentials(string address, string domainName, string userName, string password, AuthType authType)
    {
        CredentialCache myCredentialCache = new CredentialCache();

        // The scheme name is taken from the AuthType member name, so members must be spelled
        // exactly as the scheme, such as Basic or NTLM. The credentials apply only to URIs under
        // this address prefix.
        myCredentialCache.Add(new Uri(address), Enum.GetName(typeof(AuthType), authType),
                              new NetworkCredential(userName, password, domainName));

        // This replaces any earlier credentials, so only the last address set is authenticated.
        webClient.Credentials = myCredentialCache;
    }

    public bool IsBusy
    {
        get
        {
            // True while an async transfer runs; WebClient refuses to start another until it
            // finishes.
            return webClient.IsBusy;
        }
    }
    #endregion
}

public class OperaPhonePolicy : ICertificatePolicy
{
    public enum CertificateProblem : uint
    {
        CertUNTRUSTEDCA = 0x800B0112,
        CertWRONG_USAGE = 0x800B0110,
        CertCN_NO_MATCH = 0x800B010F,
        CertREVOCATION_FAILURE = 0x800B010E,
        CertUNTRUSTEDTESTROOT = 0x800B010D,
        CertREVOKED = 0x800B010C,
        CertCHAINING = 0x800B010A,
        CertUNTRUSTEDROOT = 0x800B0109,
        CertMALFORMED = 0x800B0108,
        CertISSUERCHAINING = 0x800B0107,
        CertPURPOSE = 0x800B0106,
        CertCRITICAL = 0x800B0105,
        CertPATHLENCONST = 0x800B0104,
        CertROLE = 0x800B0103,
        CertVALIDITYPERIODNESTING = 0x800B0102,
        CertEXPIRED = 0x800B0101
    }

    // Just check if any certificate errors occurred, if so fail...
    public virtual bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request,
                                              int certificateProblem)
    {
        // Any nonzero problem code, including the listed CertificateProblem values, rejects the
        // certificate; there are no exceptions by error type.
        return (certificateProblem == 0);
    }
}
