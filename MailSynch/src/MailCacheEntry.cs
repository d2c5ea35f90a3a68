/*
 * Holds one contact's fields together with normalized "key" copies used for matching against phone
 * book entries. A PhoneBookEntry is first normalized in place by preprocessPhonebookEntry
 * (lowercased, truncated, blanks removed, phone punctuation stripped), then
 * CompareWithPhonebookEntry checks it field by field against the stored keys.
 * UpdateFromPhonbookEntry copies values the other way and splits the address strings on keyword
 * markers. Only the four phone keys are recomputed here, inside the keyCompare helpers; every
 * other key holds whatever a caller assigned, so keys must be set before comparing.
 */
using System;

namespace MailSynch
{
	public class MailCacheEntry
	{
		private string m_EntryId;

		// For Unique comparison
		private string m_UniqueId;

		// entry which is used for addressing
		private string m_AddressSelected;

		// Items of a entry
		private string m_BusinessAddress;
		private string m_BusinessAddressCity;
		private string m_BusinessAddressCountry;
		private string m_BusinessAddressPOBox;
		private string m_BusinessAddressPostalCode;
		private string m_BusinessAddressState;
		private string m_BusinessAddressStreet;
		private string m_Email;
		private string m_Email2;
		private string m_Email3;
		private string m_EmailSelected;
		private string m_Company;
		private string m_MobilePhone;
		private string m_LastName;
		private string m_JobTitle;
		private string m_BusinessPhone;
		private string m_BusinessPhone2;
		private string m_HomePhone;
		private string m_FirstName;

		private string m_ContactImagePath;
		private string m_TempContactImage;
		private ValueType m_LastModificationTime;

		// Those following attr. are calculated
		// For BSearch comparison

		// calculated
		private string m_keyEmail;

		// calculated
		private string m_keyEmail2;

		// calculated
		private string m_keyEmail3;

		// calculated
		private string m_keyEmailSelected;

		// calculated
		private string m_keyCompany;

		// calculated
		private string m_keyMobilePhone;

		// calculated
		private string m_keyLastName;

		// calculated
		private string m_keyJobTitle;

		// calculated
		private string m_keyBusinessPhone;

		// calculated
		private string m_keyBusinessPhone2;

		// calculated
		private string m_keyHomePhone;

		// calculated
		private string m_keyFirstName;

		// calculated
		private string m_keyEntryIdHash;

		/// <summary>
		/// Handed back through the ref argument when MailCache finds this entry by keyEntryIdHash.
		/// </summary>
		public string EntryId
		{
			get
			{
				return m_EntryId;
			}
			set
			{
				m_EntryId = value;
			}
		}

		/// <summary>
		/// MailCache's phone book lookup matches on exact equality of this value, and only when
		/// both sides are non-empty; UpdateFromPhonbookEntry overwrites it with any non-null
		/// e.UniqueID.
		/// </summary>
		public string UniqueId
		{
			get
			{
				return m_UniqueId;
			}
			set
			{
				m_UniqueId = value;
			}
		}

		public string AddressSelected
		{
			get
			{
				return m_AddressSelected;
			}
			set
			{
				m_AddressSelected = value;
			}
		}

		public string BusinessAddress
		{
			get
			{
				return m_BusinessAddress;
			}
			set
			{
				m_BusinessAddress = value;
			}
		}

		public string BusinessAddressCity
		{
			get
			{
				return m_BusinessAddressCity;
			}
			set
			{
				m_BusinessAddressCity = value;
			}
		}

		public string BusinessAddressCountry
		{
			get
			{
				return m_BusinessAddressCountry;
			}
			set
			{
				m_BusinessAddressCountry = value;
			}
		}

		public string BusinessAddressPOBox
		{
			get
			{
				return m_BusinessAddressPOBox;
			}
			set
			{
				m_BusinessAddressPOBox = value;
			}
		}

		public string BusinessAddressPostalCode
		{
			get
			{
				return m_BusinessAddressPostalCode;
			}
			set
			{
				m_BusinessAddressPostalCode = value;
			}
		}

		public string BusinessAddressState
		{
			get
			{
				return m_BusinessAddressState;
			}
			set
			{
				m_BusinessAddressState = value;
			}
		}

		public string BusinessAddressStreet
		{
			get
			{
				return m_BusinessAddressStreet;
			}
			set
			{
				m_BusinessAddressStreet = value;
			}
		}

		public string Email
		{
			get
			{
				return m_Email;
			}
			set
			{
				m_Email = value;
			}
		}

		public string Email2
		{
			get
			{
				return m_Email2;
			}
			set
			{
				m_Email2 = value;
			}
		}

		public string Email3
		{
			get
			{
				return m_Email3;
			}
			set
			{
				m_Email3 = value;
			}
		}

		public string EmailSelected
		{
			get
			{
				return m_EmailSelected;
			}
			set
			{
				m_EmailSelected = value;
			}
		}

		public string Company
		{
			get
			{
				return m_Company;
			}
			set
			{
				m_Company = value;
			}
		}

		public string MobilePhone
		{
			get
			{
				return m_MobilePhone;
			}
			set
			{
				m_MobilePhone = value;
			}
		}

		public string LastName
		{
			get
			{
				return m_LastName;
			}
			set
			{
				m_LastName = value;
			}
		}

		public string JobTitle
		{
			get
			{
				return m_JobTitle;
			}
			set
			{
				m_JobTitle = value;
			}
		}

		public string BusinessPhone
		{
			get
			{
				return m_BusinessPhone;
			}
			set
			{
				m_BusinessPhone = value;
			}
		}

		public string BusinessPhone2
		{
			get
			{
				return m_BusinessPhone2;
			}
			set
			{
				m_BusinessPhone2 = value;
			}
		}

		public string HomePhone
		{
			get
			{
				return m_HomePhone;
			}
			set
			{
				m_HomePhone = value;
			}
		}

		public string FirstName
		{
			get
			{
				return m_FirstName;
			}
			set
			{
				m_FirstName = value;
			}
		}

		public string ContactImagePath
		{
			get
			{
				return m_ContactImagePath;
			}
			set
			{
				m_ContactImagePath = value;
			}
		}

		public string TempContactImage
		{
			get
			{
				return m_TempContactImage;
			}
			set
			{
				m_TempContactImage = value;
			}
		}

		/// <summary>
		/// Typed as ValueType, so it stores any boxed value type and is null until assigned.
		/// </summary>
		public ValueType LastModificationTime
		{
			get
			{
				return m_LastModificationTime;
			}
			set
			{
				m_LastModificationTime = value;
			}
		}






		/// <summary>
		/// These key setters do no normalizing, so values assigned here must already be in
		/// preprocessKey form (lowercase, no blanks or tabs) or CompareWithPhonebookEntry will
		/// report a difference for text that only differs in case or spacing.
		/// </summary>
		public string keyEmail
		{
			get
			{
				return m_keyEmail;
			}
			set
			{
				m_keyEmail = value;
			}
		}

		public string keyEmail2
		{
			get
			{
				return m_keyEmail2;
			}
			set
			{
				m_keyEmail2 = value;
			}
		}

		public string keyEmail3
		{
			get
			{
				return m_keyEmail3;
			}
			set
			{
				m_keyEmail3 = value;
			}
		}

		public string keyEmailSelected
		{
			get
			{
				return m_keyEmailSelected;
			}
			set
			{
				m_keyEmailSelected = value;
			}
		}

		public string keyCompany
		{
			get
			{
				return m_keyCompany;
			}
			set
			{
				m_keyCompany = value;
			}
		}

		public string keyMobilePhone
		{
			get
			{
				return m_keyMobilePhone;
			}
			set
			{
				m_keyMobilePhone = value;
			}
		}

		public string keyLastName
		{
			get
			{
				return m_keyLastName;
			}
			set
			{
				m_keyLastName = value;
			}
		}

		public string keyJobTitle
		{
			get
			{
				return m_keyJobTitle;
			}
			set
			{
				m_keyJobTitle = value;
			}
		}

		public string keyBusinessPhone
		{
			get
			{
				return m_keyBusinessPhone;
			}
			set
			{
				m_keyBusinessPhone = value;
			}
		}

		public string keyBusinessPhone2
		{
			get
			{
				return m_keyBusinessPhone2;
			}
			set
			{
				m_keyBusinessPhone2 = value;
			}
		}

		public string keyHomePhone
		{
			get
			{
				return m_keyHomePhone;
			}
			set
			{
				m_keyHomePhone = value;
			}
		}

		public string keyFirstName
		{
			get
			{
				return m_keyFirstName;
			}
			set
			{
				m_keyFirstName = value;
			}
		}

		/// <summary>
		/// MailCache.FindEntryInMailCache(string, ...) selects the first entry whose hash equals
		/// the given string exactly; nothing in this class computes it.
		/// </summary>
		public string keyEntryIdHash
		{
			get
			{
				return m_keyEntryIdHash;
			}
			set
			{
				m_keyEntryIdHash = value;
			}
		}





		public bool CompareWithPhonebookEntry(PhoneBookEntry e)
		{
			//  Comparison of a phone book entry with a mail cache entry by key
			//  Returns true if the MailCachEntry and the PhoneBookEntry are semiequal, returns
			//  false otherwise
			//  description in detail:
			//  - if an attribute is equal, the method continues
			//  - if an attribute is not equal, the methods returns false = diff
			//  - if both attributes are empty, then this attribute will be skipped
			//  - if one or both keys are empty but the corresponding attribute is NOT empty, the method
			//    continues, respectively, if all keys are empty and the corresponding attributes are NOT empty
			//    the method returns semiequyality, means a semi-update of the phoneboookentry should be done.

			KEY_STATE key_company, key_mobile, key_lastname, key_firstname, key_position;
			KEY_STATE key_business1, key_business2, key_private;
			KEY_STATE key_email;

			// Starting every field at KEY_NOTREL means a field skipped below counts as compatible
			// in the final check.
			key_email = KEY_STATE.KEY_NOTREL;
			key_company = KEY_STATE.KEY_NOTREL;
			key_mobile = KEY_STATE.KEY_NOTREL;
			key_lastname = KEY_STATE.KEY_NOTREL;
			key_firstname = KEY_STATE.KEY_NOTREL;
			key_position = KEY_STATE.KEY_NOTREL;
			key_business1 = KEY_STATE.KEY_NOTREL;
			key_business2 = KEY_STATE.KEY_NOTREL;
			key_private = KEY_STATE.KEY_NOTREL;
			

			// Only the empty string marks a side as absent. preprocessPhonebookEntry turns null
			// phone book values into empty strings, but a key that was never assigned stays null,
			// passes this guard and compares as different. Example: e.Company "acme" with
			// keyCompany "acme" gives KEY_RELEQU; with keyCompany "" the field stays KEY_NOTREL.
			if (e.Company != string.Empty && this.keyCompany != string.Empty)
			{
				key_company = e.Company == this.keyCompany ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}

			if (e.Mobile != string.Empty && this.keyMobilePhone != string.Empty)
			{
				key_mobile = e.Mobile == this.keyMobilePhone ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}

			if (e.LastName != string.Empty && this.keyLastName != string.Empty)
			{
				key_lastname = e.LastName == this.keyLastName ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}

			if (e.FirstName != string.Empty && this.keyFirstName != string.Empty)
			{
				key_firstname = e.FirstName == this.keyFirstName ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}

			if (e.Position != string.Empty && this.keyJobTitle != string.Empty)
			{
				key_position = e.Position == this.keyJobTitle ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}

			if (e.Business1 != string.Empty && this.keyBusinessPhone != string.Empty)
			{
				key_business1 = e.Business1 == this.keyBusinessPhone ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}

			if (e.Business2 != string.Empty && this.keyBusinessPhone2 != string.Empty)
			{
				key_business2 = e.Business2 == this.keyBusinessPhone2 ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}

			if (e.Private != string.Empty && this.keyHomePhone != string.Empty)
			{
				key_private = e.Private == this.keyHomePhone ?
					KEY_STATE.KEY_RELEQU :
					KEY_STATE.KEY_RELNEQ;
			}


			// Only the first non-empty key in the order keyEmailSelected, keyEmail, keyEmail2,
			// keyEmail3 is compared. Example: keyEmailSelected "a@x", keyEmail "b@y" and e.Email
			// "b@y" gives KEY_RELNEQ, because keyEmail is never reached.
			if (e.Email != string.Empty)
			{
				if (this.keyEmailSelected != string.Empty)
				{
					key_email = e.Email == this.keyEmailSelected
						? KEY_STATE.KEY_RELEQU
						: KEY_STATE.KEY_RELNEQ;
				}
				else if (this.keyEmail != string.Empty)
				{
					key_email = e.Email == this.keyEmail
						? KEY_STATE.KEY_RELEQU
						: KEY_STATE.KEY_RELNEQ;
				}
				else if (this.keyEmail2 != string.Empty)
				{
					key_email = e.Email == this.keyEmail2
						? KEY_STATE.KEY_RELEQU
						: KEY_STATE.KEY_RELNEQ;
				}
				else if (this.keyEmail3 != string.Empty)
				{
					key_email = e.Email == this.keyEmail3
						? KEY_STATE.KEY_RELEQU
						: KEY_STATE.KEY_RELNEQ;
				}
			}


			// Any field that was compared and differs (KEY_RELNEQ) makes the whole result false.
			if (
				(key_company == KEY_STATE.KEY_RELEQU || key_company == KEY_STATE.KEY_NOTREL) &&
				(key_mobile == KEY_STATE.KEY_RELEQU || key_mobile == KEY_STATE.KEY_NOTREL) &&
				(key_lastname == KEY_STATE.KEY_RELEQU || key_lastname == KEY_STATE.KEY_NOTREL) &&
				(key_firstname == KEY_STATE.KEY_RELEQU || key_firstname == KEY_STATE.KEY_NOTREL) &&
				(key_position == KEY_STATE.KEY_RELEQU || key_position == KEY_STATE.KEY_NOTREL) &&
				(key_business1 == KEY_STATE.KEY_RELEQU || key_business1 == KEY_STATE.KEY_NOTREL) &&
				(key_business2 == KEY_STATE.KEY_RELEQU || key_business2 == KEY_STATE.KEY_NOTREL) &&
				(key_private == KEY_STATE.KEY_RELEQU || key_private == KEY_STATE.KEY_NOTREL) &&
				(key_email==KEY_STATE.KEY_RELEQU || key_email == KEY_STATE.KEY_NOTREL)
				)
			{
				// True also when nothing was comparable at all, since every field then remains
				// KEY_NOTREL.
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Copies non-null phone book values onto this entry and returns false for a null argument
		/// or any exception. Fields assigned before an exception keep their new values.
		/// </summary>
		public bool UpdateFromPhonbookEntry(PhoneBookEntry e)
		{
			try
			{
				int pos, end;
				if (e != null)
				{
					if (this != null)
					{
						if (e.LastName != null)
						{
							this.LastName = e.LastName;
						}
						if (e.FirstName != null)
						{
							this.FirstName = e.FirstName;
						}
						// A phone is overwritten only when its normalized form differs, so a
						// change in formatting alone keeps the stored spelling. Example: stored
						// "+1 (555) 123" and incoming "1555123" both normalize to "1555123", the
						// helper returns 0 and BusinessPhone is kept. An empty incoming number
						// also returns 0 and never clears the stored one.
						if (e.Business1 != null && keyCompareBusiness1(e.Business1) != 0)
						{
							this.BusinessPhone = e.Business1;
						}
						if (e.Business2 != null && keyCompareBusiness2(e.Business2) != 0)
						{
							this.BusinessPhone2 = e.Business2;
						}
						if (e.Mobile != null && keyCompareMobile(e.Mobile) != 0)
						{
							this.MobilePhone = e.Mobile;
						}
						if (e.Private != null && keyComparePrivate(e.Private) != 0)
						{
							// The key fields just refreshed by the helpers hold the normalized old
							// phone values, not the values assigned here.
							this.HomePhone = e.Private;
						}

						// If Address1 ends with the separator, the street runs from just after the
						// street keyword to the first separator at or after the keyword. Otherwise
						// it runs to the end of the string, even across separators in between.
						// Example: keyword + "Main 1" + separator yields "Main 1".
						if (e.Address1 != null)
						{
							//BusinessAddressStreet section
							pos = e.Address1.IndexOf(CommonMailSynch.ADDRESS_KW_STREET);
							if (pos >= 0)
							{
								//Last attribute without separator
								if (e.Address1.EndsWith(Convert.ToString(CommonMailSynch.ADDRESS_SEPARATOR_CHAR)))
								{
									end = e.Address1.IndexOf(CommonMailSynch.ADDRESS_SEPARATOR_CHAR, pos);
								}
								else
								{
									end = e.Address1.Length;
								}

								// end is -1 only when IndexOf finds no separator; in that case the
								// street is left unchanged.
								if (end >= 0 && (end - pos) >= 0) //invalid- fallback to the attr. not empty
								{
									pos = CommonMailSynch.ADDRESS_KW_STREET.Length + pos;
									this.BusinessAddressStreet = e.Address1.Substring(pos, end - pos);
								}
							}
						}

						// Address2 carries both the postal code and the city, and each is located
						// by its own keyword.
						if (e.Address2 != null)
						{
							//BusinessAddressPostalCode section
							pos = e.Address2.IndexOf(CommonMailSynch.ADDRESS_KW_ZIP);
							if (pos >= 0)
							{
								// Unlike street and city, the postal code always needs a separator
								// after it, so a code at the very end of Address2 with no trailing
								// separator is not copied.
								end = e.Address2.IndexOf(CommonMailSynch.ADDRESS_SEPARATOR_CHAR, pos);

								if (end >= 0 && (end - pos) >= 0) //invalid- fallback to the attr. not empty
								{
									pos = CommonMailSynch.ADDRESS_KW_ZIP.Length + pos;
									this.BusinessAddressPostalCode = e.Address2.Substring(pos, end - pos);
								}
							}

							//BusinessAddressCity section
							pos = e.Address2.IndexOf(CommonMailSynch.ADDRESS_KW_CITY);
							// City uses the same end rule as the street: the first separator if
							// Address2 ends with one, else the end of the string.
							if (pos >= 0)
							{
								//Last attribute without separator
								if (e.Address2.EndsWith(Convert.ToString(CommonMailSynch.ADDRESS_SEPARATOR_CHAR)))
								{
									end = e.Address2.IndexOf(CommonMailSynch.ADDRESS_SEPARATOR_CHAR, pos);
								}
								else
								{
									end = e.Address2.Length;
								}

								if (end >= 0 && (end - pos) >= 0) //invalid- fallback to the attr. not empty
								{
									pos = CommonMailSynch.ADDRESS_KW_CITY.Length + pos;
									this.BusinessAddressCity = e.Address2.Substring(pos, end - pos);
								}
							}
						}

						// These fields are copied whenever non-null, so an empty string overwrites
						// a stored value. The email goes only to Email; Email2, Email3,
						// EmailSelected and their keys are left alone.
						if (e.Company != null)
						{
							this.Company = e.Company;
						}
						if (e.Position != null)
						{
							this.JobTitle = e.Position;
						}
						if (e.Email != null)
						{
							this.Email = e.Email;
						}
						if (e.UniqueID != null)
						{
							this.UniqueId = e.UniqueID;
						}
						if (e.ContactImagePath != null)
						{
							this.ContactImagePath = e.ContactImagePath;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			catch (Exception )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Modifies the passed object in place and returns the same reference, so the caller's
		/// entry is normalized afterwards. Running it twice gives the same result, because each
		/// step leaves text that the next run does not change. Limits are 35 characters for email,
		/// 40 for company, 30 for names and position, and 50 for phones.
		/// </summary>
		public static PhoneBookEntry preprocessPhonebookEntry(PhoneBookEntry inputPbe)
		{
			//truncate eventually input if to long
			//and bring it to a caseinsensitive,no blanks and no tabs key form

			inputPbe.Email = preprocessKey(inputPbe.Email, 35);

			inputPbe.Company = preprocessKey(inputPbe.Company, 40);

			inputPbe.FirstName = preprocessKey(inputPbe.FirstName, 30);

			inputPbe.LastName = preprocessKey(inputPbe.LastName, 30);

			inputPbe.Position = preprocessKey(inputPbe.Position, 30);

			inputPbe.Business1 = removeSpecialCharsInKey(preprocessKey(inputPbe.Business1, 50));
			inputPbe.Business2 = removeSpecialCharsInKey(preprocessKey(inputPbe.Business2, 50));
			inputPbe.Private = removeSpecialCharsInKey(preprocessKey(inputPbe.Private, 50));
			inputPbe.Mobile = removeSpecialCharsInKey(preprocessKey(inputPbe.Mobile, 50));

			return inputPbe;

		}

		/// <summary>
		/// Null or empty input gives string.Empty. The limit is applied before blanks are removed,
		/// so blanks count toward it: "ab cd" with t = 3 becomes "ab " and then "ab". A string of
		/// exactly t characters is unchanged by Substring.
		/// </summary>
		public static string preprocessKey(string e, int t)
		{
			//Trunkieren
			if (e == null || e == string.Empty)
			{
				return string.Empty;
			}

			if (e.Length >= t)
			{
				e = e.Substring(0, t);
			}

			//Key ist lower
			e = e.Replace(" ", "");
			e = e.Replace("\t", "");

			// ToLowerInvariant gives the same keys regardless of the current culture.
			return e.ToLowerInvariant(); //Umwandlung in lower case nach dem Trunkieren
		}

		/// <summary>
		/// Expects a non-null string; every caller here passes preprocessKey output, which is never
		/// null. Example: "+49(0)30-12" becomes "4903012"; dots and slashes are kept.
		/// </summary>
		public static string removeSpecialCharsInKey(string e)
		{
			e = e.Replace("-", "");
			e = e.Replace("+", "");
			e = e.Replace("(", "");
			e = e.Replace(")", "");
			e = e.Replace("[", "");
			e = e.Replace("]", "");
			e = e.Replace("{", "");
			e = e.Replace("}", "");

			return e;
		}

		/// <summary>
		/// Returns 0 when the normalized numbers are equal or the incoming one normalizes to empty,
		/// and 1 otherwise. It first recomputes keyBusinessPhone from the stored BusinessPhone, so
		/// the comparison uses the key of the current stored value.
		/// </summary>
		private int keyCompareBusiness1(string pbno)
		{
			string s;
			this.keyBusinessPhone = removeSpecialCharsInKey(preprocessKey(this.BusinessPhone, 50));
			s = preprocessKey(pbno, 50);
			s = removeSpecialCharsInKey(s);
			if (s == string.Empty)
			{
				return 0;
			}
			else
			{
				return this.keyBusinessPhone == s ? 0 : 1;
			}
		}

		/// <summary>
		/// Same scheme as keyCompareBusiness1, applied to BusinessPhone2 and keyBusinessPhone2.
		/// </summary>
		private int keyCompareBusiness2(string pbno)
		{
			string s;
			this.keyBusinessPhone2 = removeSpecialCharsInKey(preprocessKey(this.BusinessPhone2, 50));
			s = preprocessKey(pbno, 50);
			s = removeSpecialCharsInKey(s);
			if (s == string.Empty)
			{
				return 0;
			}
			else
			{
				return this.keyBusinessPhone2 == s ? 0 : 1;
			}
		}

		/// <summary>
		/// Same scheme as keyCompareBusiness1, applied to HomePhone and keyHomePhone.
		/// </summary>
		private int keyComparePrivate(string pbno)
		{
			string s;
			this.keyHomePhone = removeSpecialCharsInKey(preprocessKey(this.HomePhone, 50));
			s = preprocessKey(pbno, 50);
			s = removeSpecialCharsInKey(s);
			if (s == string.Empty)
			{
				return 0;
			}
			else
			{
				return this.keyHomePhone == s ? 0 : 1;
			}
		}

		/// <summary>
		/// Same scheme as keyCompareBusiness1, applied to MobilePhone and keyMobilePhone.
		/// </summary>
		private int keyCompareMobile(string pbno)
		{
			string s;
			this.keyMobilePhone = removeSpecialCharsInKey(preprocessKey(this.MobilePhone, 50));
			s = preprocessKey(pbno, 50);
			s = removeSpecialCharsInKey(s);
			if (s == string.Empty)
			{
				return 0;
			}
			else
			{
				return this.keyMobilePhone == s ? 0 : 1;
			}
		}

		public override string ToString()
		{
			// Joins the fields with pipes and puts UniqueId in brackets; null fields become empty
			// segments, because string concatenation treats null as empty.
			return this.FirstName + "|" + this.LastName + "|" + "[" + this.UniqueId + "]" + "|" + this.BusinessPhone + "|" + this.BusinessPhone2 + "|" + this.MobilePhone + "|" + this.HomePhone + "|" + this.JobTitle + "|" + this.Company + "|" + this.Email + "|" + this.Email2 + "|" + this.Email3 + "|" + this.EmailSelected;
		}
	}
}
