namespace MailSynch
{
	/// <summary>
	/// One phone book entry as the mail synchronisation sees it: the phone's columns, the mail
	/// client's EntryID, the phone's UniqueID and the ExternalID (the hash of the mail client's
	/// EntryID that the phone keeps). Address1 and Address2 hold keyword/value pairs
	/// (CommonMailSynch.ADDRESS_KW_...), each ended by CommonMailSynch.ADDRESS_SEPARATOR_CHAR.
	/// </summary>
	public class PhoneBookEntry
	{
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public string Business1 { get; set; }
		public string Business2 { get; set; }
		public string Mobile { get; set; }
		public string Private { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string Company { get; set; }
		public string Position { get; set; }
		public string Email { get; set; }
		public string EntryID { get; set; }
		public string UniqueID { get; set; }
		public string ExternalID { get; set; }
		public string ContactImagePath { get; set; }

		/// <summary>
		/// Pipe-separated dump of the main fields, with UniqueID in brackets, as MailCacheEntry
		/// writes its own.
		/// </summary>
		public override string ToString()
		{
			return this.FirstName + "|" + this.LastName + "|" + "[" + this.UniqueID + "]" + "|" + this.Business1 + "|" + this.Business2 + "|" + this.Mobile + "|" + this.Private + "|" + this.Position + "|" + this.Company + "|" + this.Email;
		}
	}
}
