/*
 * Implements the CommonMailSynch contract with fixed results: opening and closing do nothing,
 * cache loads, cache saves and the contact count report 0, category, id and contact writes report
 * true, and every lookup, mapping or iteration call returns null. Only ClearMailCache does real
 * work, passing the call to the inherited mMailCache.
 */
namespace MailSynch
{
    public class LotusSynch : CommonMailSynch
    {
        public override void OpenAccess()
        {
        }

        public override void CloseAccess()
        { }

        public override int LoadMailCache(System.ComponentModel.BackgroundWorker worker)
        {
            return 0;
        }

        public override int LoadMapiExCache(string folderName)
        {
            return 0;
        }

        public override int SaveMailCache(System.ComponentModel.BackgroundWorker worker, bool doAppend)
        {
            return 0;
        }

        public override void ClearMailCache()
        {
            // Works only if the base class has already set mMailCache.
            mMailCache.ClearMailCache();
        }

        public override int GetContactCount()
        {
            return 0;
        }

        public override bool SetPBECategory(string EntryId)
        {
            return true;
        }

        public override bool SetPBEUniqueIdByEntryId(string EntryId, string UniqueID)
        {
            return true;
        }

        /// <summary>
        /// pbe is taken by ref but never reassigned, so the caller's reference stays the same.
        /// </summary>
        public override bool AddNewContact(ref PhoneBookEntry pbe)
        {
            return true;
        }

        public override bool UpdadeContact(string UniqueId, PhoneBookEntry pbe, string ExternalID, MailCacheEntry oce)
        {
            return true;
        }

        public override PhoneBookEntry FindContactByUID(string UniqueId)
        {
            return null;
        }

        public override PhoneBookEntry MappingOCEToPBE(MailCacheEntry mceContact)
        {
            return null;
        }

        public override PhoneBookEntry MappingContactToPBEFromFile(string fileName)
        {
            return null;
        }

        public override string SaveAsPBE(PhoneBookEntry pbe)
        {
            return null;
        }

        /// <summary>
        /// Because both this method and GetNextContact return null, a walk that stops on null
        /// yields no contacts.
        /// </summary>
        public override PhoneBookEntry GetFirstContact()
        {
            return null;
        }

        public override PhoneBookEntry GetNextContact()
        {
            return null;
        }
    }
}
