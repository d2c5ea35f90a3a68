/*
 * Loads and saves FPKS data for a connected phone through the FPKSConsistencyChecker held by
 * StartupSL. Load checks the connection first and then hands the worker and its DoWorkEventArgs to
 * DownloadFPKS. When no phone is connected, or anything throws, it asks the worker to cancel and
 * raises DordeRixManagerEvent with the reason to exit without saving changes. Save sends the
 * modified keys back and makes no connection check of its own.
 */
#region Using Directives

using System;

using System.ComponentModel;

using Logging;
using Common;

#endregion


namespace PhoneCommunicationManager
{
    public class FreeProgKeyActionSL : FreeProgKeyAction< OperaPhoneCommMgrStreamEventArgs >
    {
        #region Constructor/Destructor

        public FreeProgKeyActionSL()
            : base()
        {
        }
        #endregion

        #region Start/Stop
        public override int Load(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                if (StartupSL._ConnectionControllerInstance.IsConnectedToPhone() == true)
                {
                    FPKSConsistencyChecker fPKSConsistencyChecker = StartupSL._FPKSConsistencyChecker;

                    // RequestDone is cleared before DownloadFPKS runs on this worker, so it starts
                    // out false for this download.
                    Module1.RequestDone = false;
                    StartupSL._FPKSConsistencyChecker.DownloadFPKS(worker, e);
                }
                else
                {
                    // CancelAsync only sets the worker's CancellationPending flag; it does not
                    // stop work already in progress.
                    worker.CancelAsync();
                    SolbeTix.DordeRixManagerEventArg osmEventArgs = new SolbeTix.DordeRixManagerEventArg(SolbeTix.OSM_EVENTSOURCE.FREEPROGRKEYACTIONSL, SolbeTix.OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                    raise_DordeRixManagerEvent(this, ref osmEventArgs);
                }
            }
            catch (Exception exc)
            {
                // Errors from the connection check or from DownloadFPKS are logged with a user
                // notification and then handled like a missing connection.
                Logging.LoggingHandler.ExceptionLog(exc, Logging.EXCEPTIONPOLICY.NOTIFY_USER);
                worker.CancelAsync();

                SolbeTix.DordeRixManagerEventArg osmEventArgs = new SolbeTix.DordeRixManagerEventArg(SolbeTix.OSM_EVENTSOURCE.FREEPROGRKEYACTIONSL, SolbeTix.OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler oe = DordeRixManagerEvent;
                if (oe != null)
                {
                    oe(this, ref osmEventArgs);
                }

            }
            // Every path returns 0, so callers learn of a failure only through the cancellation
            // request and the event.
            return 0;
        }
        public override int Save(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // There is no connection check or catch here, so exceptions from
            // SendModifiedFPKSToPhone reach the caller.
            StartupSL._FPKSConsistencyChecker.SendModifiedFPKSToPhone(worker, e);
            return 0;
        }
        #endregion

        #region Event Functions

        #region Member Fields

        /// <summary>
        /// This event hides the base class's event of the same name, so handlers attached through a
        /// FreeProgKeyAction reference are not invoked by this class.
        /// </summary>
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
