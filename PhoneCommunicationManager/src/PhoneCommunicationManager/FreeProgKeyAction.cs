#region Using Directives


using System.ComponentModel;

using Logging;
using Common;

#endregion

namespace PhoneCommunicationManager
{
    /// <summary>
    /// The base for free programmable key actions. Load and Save do nothing and return 0, so
    /// subclasses supply the transfer to and from the phone.
    /// </summary>
    public class FreeProgKeyAction<TEventArgs> : AActionEx<TEventArgs> where TEventArgs : OperaPhoneCommMgrEventArgs
    {
        #region Constructor/Destructor
        #endregion

        #region Start/Stop
        public override int Load(BackgroundWorker worker, DoWorkEventArgs e)
        {
            return 0;
        }
        public override int Save(BackgroundWorker worker, DoWorkEventArgs e)
        {
            return 0;
        }
        #endregion

        #region Event Functions

        #region Member Fields

        // Member(s)
        public event SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;

        #endregion

        #region Member Methods

        /// <summary>
        /// Event get fired when the dorderix manager has a event for the application.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="osmEventArgs_">The dorderix manager event args.</param>
        protected void raise_DordeRixManagerEvent(object sender, ref SolbeTix.DordeRixManagerEventArg osmEventArgs_)
        {
            // The handler is copied to a local so that a concurrent unsubscribe cannot null it
            // between the check and the call.
            SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = DordeRixManagerEvent;
            if (handler != null)
            {
                handler(sender, ref osmEventArgs_);
            }
        }

        #endregion

        #endregion
    }
}
