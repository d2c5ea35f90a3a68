/*
 * Loads the phone book from a connected phone and sends it back, through the phone book
 * consistency checker held by StartupSL. Load checks the connection, then runs StartRequest before
 * GetPhonebook on the same worker and DoWorkEventArgs. Without a connection, or on any exception,
 * it asks the worker to cancel and raises DordeRixManagerEvent asking the application to exit
 * without saving changes. The bUseMobilityCmdIfc flag is passed unchanged to both GetPhonebook and
 * SendPhonebook.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using System.ComponentModel;

#endregion


namespace PhoneCommunicationManager
{
    public class PhoneBookMaintananceActionSL : PhoneBookMaintananceAction< OperaPhoneCommMgrStreamEventArgs >
    {
        #region Constructor/Destructor

        /// <summary>
        /// The Constructor of PhoneBookMaintananceActionSL
        /// </summary>
        public PhoneBookMaintananceActionSL()
        {
            // False is also the field's default. Callers can set the public field between
            // construction and Load or Save to change the flag the checker receives.
            bUseMobilityCmdIfc = false;
        }
        #endregion

        #region Start/Stop
        public override int Load(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                if (StartupSL._ConnectionControllerInstance.IsConnectedToPhone())
                {
                    StartupSL._PhonebookConsistencyChecker.StartRequest(worker, e);
                    StartupSL._PhonebookConsistencyChecker.GetPhonebook(worker, e, bUseMobilityCmdIfc);
                }
                else
                {
                    // CancelAsync only sets CancellationPending; the event's handlers decide what
                    // the application does next.
                    worker.CancelAsync();
                    SolbeTix.DordeRixManagerEventArg osmEventArgs = new SolbeTix.DordeRixManagerEventArg(SolbeTix.OSM_EVENTSOURCE.PHONEBOOKMAINTENANCEACTIONSL, SolbeTix.OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                    raise_DordeRixManagerEvent(this, ref osmEventArgs);
                }
            }
            catch (Exception exc)
            {
                // Exceptions from the connection check, StartRequest or GetPhonebook are logged
                // with a user notification and then handled like a missing connection.
                Logging.LoggingHandler.ExceptionLog(exc, Logging.EXCEPTIONPOLICY.NOTIFY_USER);
                worker.CancelAsync();

                SolbeTix.DordeRixManagerEventArg osmEventArgs = new SolbeTix.DordeRixManagerEventArg(SolbeTix.OSM_EVENTSOURCE.PHONEBOOKMAINTENANCEACTIONSL, SolbeTix.OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                // The event is raised directly here rather than through
                // raise_DordeRixManagerEvent, which does the same thing.
                SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler oe = DordeRixManagerEvent;
                if (oe != null)
                {
                    oe(this, ref osmEventArgs);
                }

            }
            return 0;
        }
        public override int Save(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Save neither checks the connection nor catches exceptions, so anything thrown by
            // SendPhonebook reaches the caller.
            StartupSL._PhonebookConsistencyChecker.SendPhonebook(worker, e, bUseMobilityCmdIfc);
            return 0;
        }
        #endregion

        #region Event Functions

        #region Member Fields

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
        public bool bUseMobilityCmdIfc;

        #endregion
    }
}
