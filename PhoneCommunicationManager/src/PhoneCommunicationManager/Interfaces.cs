/*
 * Holds the event data and the action contract for background work. OperaPhoneCommMgrEventArgs
 * carries a tag string, and its stream subclass adds a Stream. AActionEx implements IAction with
 * abstract Load and Save, which take a BackgroundWorker and its DoWorkEventArgs.
 * PhoneBookMaintananceAction returns a fixed 0 from both.
 */
using System;
using System.IO;
using SolbeTix;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PhoneCommunicationManager
{
	public class OperaPhoneCommMgrEventArgs : EventArgs
	{
	    /// <summary>
	    /// Starts empty, but the constructor stores the passed tag as is, so a null tag leaves Tag
	    /// null.
	    /// </summary>
	    private string _tag = "";
	    public string Tag
        {
			get { return _tag; }
			set { _tag = value; }
		}

	    public OperaPhoneCommMgrEventArgs(string tag)
        {
	        _tag = tag;
	    }
	}

	public class OperaPhoneCommMgrStreamEventArgs : OperaPhoneCommMgrEventArgs
	{
	    private Stream _stream = null;

	    public Stream StreamObject
        {
			get { return _stream; }
			set { _stream = value; }
		}

	    public OperaPhoneCommMgrStreamEventArgs(string tag, Stream stream) : base(tag)
        {
	        _stream = stream;
	    }
	}

    public abstract class AActionEx<TEventArgs> : IAction where TEventArgs : OperaPhoneCommMgrEventArgs
    {
        public abstract int Load(BackgroundWorker worker, DoWorkEventArgs e);

        public abstract int Save(BackgroundWorker worker, DoWorkEventArgs e);

        #region Events

        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;

        #endregion
    }

    public class PhoneBookMaintananceAction<TEventArgs> : AActionEx<TEventArgs> where TEventArgs : OperaPhoneCommMgrEventArgs
    {
        public override int Load(BackgroundWorker worker, DoWorkEventArgs e)
        {
            return 0;
        }

        public override int Save(BackgroundWorker worker, DoWorkEventArgs e)
        {
            return 0;
        }

        /// <summary>
        /// Because of new, this event hides the base one. Handlers added through a
        /// PhoneBookMaintananceAction reference land here, and handlers added through an AActionEx
        /// reference land on the base event.
        /// </summary>
        public new event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;
    }
}
