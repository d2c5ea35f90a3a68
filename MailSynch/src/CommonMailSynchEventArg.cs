using System;

namespace MailSynch
{
	/// <summary>
	/// Event data for image storage. The handler gets it by ref so it can set ImageURL and Success.
	/// </summary>
	public class CommonMailSynchEventArg : EventArgs
	{
		/// <summary>
		/// Event handler which is called by CommonMailSynch when Image for a given mail is available
		/// and returns the image as http url string.
		/// <param name="sender">Object which delivers event</param>
		/// <param name="e">CommonSynchEventArg includes image-url and success-status for transfer of results</param>
		/// </summary>
		public delegate void StoreImage_EventHandler(object sender, ref CommonMailSynchEventArg e);

		private string mImageURL;
		private bool mSuccess;

		/// <summary>
		/// Success starts false, so the handler must set it to report a stored image.
		/// </summary>
		public CommonMailSynchEventArg(string ImageURL)
		{
			this.mImageURL = ImageURL;
			this.mSuccess = false;
		}

		/// <summary>
		/// Leaves ImageURL null and Success false.
		/// </summary>
		public CommonMailSynchEventArg()
		{
		}



		/// <summary>
		/// ImageURL
		/// </summary>
		public virtual string ImageURL
		{
			get
			{
				return mImageURL;
			}
			set
			{
				mImageURL = value;
			}
		}

		/// <summary>
		/// Success
		/// </summary>
		public virtual bool Success
		{
			get
			{
				return mSuccess;
			}
			set
			{
				mSuccess = value;
			}
		}
	}
}
