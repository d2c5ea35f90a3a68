using System;
using System.Runtime.InteropServices;
using DordeRixConnectionService;

#if Logger_Integrated_Into_TrayLauncher
    using DordeRixConnectionService.Utilities;
#endif

    public class TrayAppliactionEventArg : EventArgs
    {
        public Boolean connectionIsReady;
        public MESSAGE_CONN_ERROR connectionErrState;
        public Boolean autoSynchronizationSetup;

        /**
         * connectionIsReady indicate this Message Broker connection is ready.
         * connectionErrState indicates current Message Broker connection state.
         * autoSynchronizationSetup indicates current Auto Synchronization is set.
         */
        public TrayAppliactionEventArg([MarshalAs(UnmanagedType.U1)] Boolean connIsReady, MESSAGE_CONN_ERROR connErrState, [MarshalAs(UnmanagedType.U1)] Boolean autoSyncSetup)
        {
            this.connectionIsReady = connIsReady;
            this.connectionErrState = connErrState;
            this.autoSynchronizationSetup = autoSyncSetup;
        }
    }
