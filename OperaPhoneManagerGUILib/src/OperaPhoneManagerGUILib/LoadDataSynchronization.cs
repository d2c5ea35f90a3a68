/*
 * Enforces a fixed loading order for eight kinds of phone data using process-wide static flags. A
 * loader asks its Is...Allowed method before it starts and reports completion through the matching
 * Set...Ready method. Each Allowed check requires the flags of every earlier kind in the chain:
 * phonebook, FPK, ringtone, music, screensaver, phone setting, backup restore, then resource
 * sharing. Phonebook loading is never blocked. IsLoadAllDataFinished turns true only when all
 * eight flags are set.
 */
namespace OperaPhoneManagerGUILib
{
    public class LoadDataSynchronization
    {
        private static bool bLoadPhonebookDataReady = false;
        private static bool bLoadFPKDataReady = false;
        /// <summary>
        /// This flag and the next two start true, unlike the first two. The later gates and
        /// IsLoadAllDataFinished therefore do not wait on these kinds unless a caller first sets
        /// them false.
        /// </summary>
        private static bool bLoadPhoneSettingDataReady = true;
        private static bool bLoadBackupRestoreDataReady = true;
        private static bool bLoadResourceSharingDataReady = true;
        /// <summary>
        /// The three media transfer flags start false, so they hold back phone setting, backup
        /// restore, resource sharing and IsLoadAllDataFinished until their Set methods report true.
        /// </summary>
        private static bool bLoadScreensaverTransDataReady = false;
        private static bool bLoadMusicTransDataReady = false;
        private static bool bLoadRingtoneTransDataReady = false;
        /// <summary>
        /// The constructor is protected, so outside code cannot create the class; every member is
        /// static and is used through the type itself.
        /// </summary>
        protected LoadDataSynchronization()
        {
        }


        // Methods
        public static bool IsLoadAllDataFinished()
        {
            // Requires all eight flags. If the three flags that start true are left alone, only
            // the five false-initialised flags need to be set for this to return true.
            if (bLoadPhonebookDataReady == true && bLoadFPKDataReady == true && bLoadScreensaverTransDataReady == true && bLoadMusicTransDataReady == true && bLoadRingtoneTransDataReady == true && bLoadPhoneSettingDataReady == true && bLoadBackupRestoreDataReady == true && bLoadResourceSharingDataReady == true)
            {
                return true;
            }
            return false;
        }
        public static bool IsLoadPhonebookDataAllowed()
        {
            return true;
        }
        public static void SetLoadPhonebookDataReady(bool bReadyState)
        {
            // Passing false withdraws readiness, which closes every later gate again, since each
            // of them checks this flag.
            bLoadPhonebookDataReady = bReadyState;
        }
        public static bool IsLoadFPKDataAllowed()
        {
            return (bLoadPhonebookDataReady == true);
        }
        public static void SetLoadFPKDataReady(bool bReadyState)
        {
            bLoadFPKDataReady = bReadyState;
        }
        public static bool IsLoadPhoneSettingDataAllowed()
        {
            if (((bLoadPhonebookDataReady == true) && (bLoadFPKDataReady == true)) && ((bLoadRingtoneTransDataReady == true) && (bLoadMusicTransDataReady == true)) && (bLoadScreensaverTransDataReady == true))
            {
                return true;
            }
            return false;
        }
        public static void SetLoadPhoneSettingDataReady(bool bReadyState)
        {
            bLoadPhoneSettingDataReady = bReadyState;
        }
        public static bool IsLoadBackupRestoreDataAllowed()
        {
            if ((((bLoadPhonebookDataReady == true) && (bLoadFPKDataReady == true)) && ((bLoadRingtoneTransDataReady == true) && (bLoadMusicTransDataReady == true))) && ((bLoadScreensaverTransDataReady == true) && (bLoadPhoneSettingDataReady == true)))
            {
                return true;
            }
            return false;
        }
        public static void SetLoadBackupRestoreDataReady(bool bReadyState)
        {
            bLoadBackupRestoreDataReady = bReadyState;
        }
        public static bool IsLoadResourceSharingDataAllowed()
        {
            if ((((bLoadPhonebookDataReady == true) && (bLoadFPKDataReady == true)) && ((bLoadRingtoneTransDataReady == true) && (bLoadMusicTransDataReady == true))) && (((bLoadScreensaverTransDataReady == true) && (bLoadPhoneSettingDataReady == true)) && (bLoadBackupRestoreDataReady == true)))
            {
                return true;
            }
            return false;
        }
        public static void SetLoadResourceSharingDataReady(bool bReadyState)
        {
            bLoadResourceSharingDataReady = bReadyState;
        }
        public static bool IsLoadScreensaverTransDataAllowed()
        {
            if (((bLoadPhonebookDataReady == true) && (bLoadFPKDataReady == true)) && ((bLoadRingtoneTransDataReady == true) && (bLoadMusicTransDataReady == true)))
            {
                return true;
            }
            return false;
        }
        public static void SetLoadScreensaverTransDataReady(bool bReadyState)
        {
            bLoadScreensaverTransDataReady = bReadyState;
        }
        public static bool IsLoadMusicTransDataAllowed()
        {
            // Example: with phonebook and FPK ready but ringtone still false, this returns false.
            // After SetLoadRingtoneTransDataReady(true) it returns true, while the screensaver
            // gate still waits on the music flag.
            if (((bLoadPhonebookDataReady == true) && (bLoadFPKDataReady == true)) && (bLoadRingtoneTransDataReady == true))
            {
                return true;
            }
            return false;
        }
        public static void SetLoadMusicTransDataReady(bool bReadyState)
        {
            bLoadMusicTransDataReady = bReadyState;
        }
        public static bool IsLoadRingtoneTransDataAllowed()
        {
            if ((bLoadPhonebookDataReady == true) && (bLoadFPKDataReady == true))
            {
                return true;
            }
            return false;
        }
        public static void SetLoadRingtoneTransDataReady(bool bReadyState)
        {
            bLoadRingtoneTransDataReady = bReadyState;
        }


    }
}
