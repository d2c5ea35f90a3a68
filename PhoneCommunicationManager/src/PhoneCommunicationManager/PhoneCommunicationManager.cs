/*
 * Declares two delegate types: one that takes nothing and returns a string, and a generic event
 * handler.
 */
using System.Media;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using SolbeTix;
using Logging;
using System.Security.Cryptography;
namespace PhoneCommunicationManager
{
    public delegate string FunctionPointer();
    #region PhoneCommunicationManager
    /// <summary>
    /// TEventArgs must be OperaPhoneCommMgrEventArgs or derive from it; the handler gets only the
    /// arguments and returns nothing.
    /// </summary>
    public delegate void OperaGuiActionEventHandler<TEventArgs>(TEventArgs e) where TEventArgs : OperaPhoneCommMgrEventArgs;
    #endregion
}
