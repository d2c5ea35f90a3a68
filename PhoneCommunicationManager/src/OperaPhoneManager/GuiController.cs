/*
 * Switches between panels, each tied to a toolbar button and found by a string tag, so that one
 * panel is visible at a time, and enables or disables those buttons as a group. Callers fill the
 * public _Items dictionary, and every method looks up or walks it. Status bar calls pass straight
 * through to a static IStatusDisplayer, which each new GuiController overwrites. The file also
 * holds OSM_EVENTREASON, a list of event reasons numbered by position.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Windows.Forms;

using PhoneCommunicationManager;
using PhoneCommunicationManager.AdapterUnified;
using Registry = OsmRegistry.Registry;
using SolbeTix;

using RemoteMessageBroker;



using Logging;


// DataCache Enums
using PhoneCommunicationManager;

using PhoneClientWorkingEntry;

using Logging;


namespace OperaPhoneManager
{
    /// <summary>
    /// GuiController uses the panel and button of each item without null checks, so neither may be
    /// null.
    /// </summary>
    public class GuiControllerItem
    {
        public ToolStripButton _Button;
        public UserControl _Panel;
        public string _Tag;

        public GuiControllerItem(string tag, System.Windows.Forms.UserControl panel, ToolStripButton button)
        {
            _Button = button;
            _Panel = panel;
            _Tag = tag;
        }
    }


    public class GuiController : IStatusDisplayer
    {
        /// <summary>
        /// Because this field is static, the most recently constructed GuiController decides where
        /// status text from every instance goes.
        /// </summary>
        public static IStatusDisplayer _StatusDisplayer;
        public Dictionary<string, GuiControllerItem> _Items;


        public GuiController(IStatusDisplayer statusDisplayer)
        {
            _StatusDisplayer = statusDisplayer;
            _Items = new Dictionary<string, GuiControllerItem>();
        }


        public void SetGuiViaTag(string tag)
        {
			// Hiding every panel first leaves exactly one visible; an unknown tag throws
			// KeyNotFoundException only after all panels are already hidden.
			SetNotVisibleAllPanels();
        	_Items[tag]._Panel.Visible = true;
        	// Mono leaves the focus in a panel it hides (keys and F1 went there): it goes to the one shown.
        	_Items[tag]._Panel.Focus();
        }

        /// <summary>
        /// Returns the panel's Visible property, which WinForms reports as false while a parent
        /// control is hidden, even if the panel itself was set visible.
        /// </summary>
        public bool isGuiVisible(string tag)
        {
        	if(_Items[tag] != null)
        	{
        		return _Items[tag]._Panel.Visible;
        	}
        	
        	return false;
        }
        

        public void SetNotVisibleAllPanels()
        {
            foreach (GuiControllerItem item in _Items.Values)
            {
                item._Panel.Visible = false;
            }
        }

        public void DisableAllButtonsWithoutRessourceSharing()
        {
            foreach (GuiControllerItem item in _Items.Values)
            {
                // The test uses the item's own _Tag field, not the dictionary key, so the two must
                // agree for the RessourceSharing button to stay enabled.
                if (item._Tag != "RessourceSharing")
                {
                    item._Button.Enabled = false;
                }
            }
        }

        public void EnableAllButtons()
        {
            foreach (GuiControllerItem item in _Items.Values)
            {
                // Turns on every button, RessourceSharing included, undoing the method above.
                item._Button.Enabled = true;
            }
        }

        public virtual void SetStatusBarStateText(string text)
        {
            // Each status method forwards its argument unchanged to the shared displayer and
            // throws if that displayer is null.
            _StatusDisplayer.SetStatusBarStateText(text);
        }

        public virtual void SetStatusBarStateText(string[] arrText)
        {
            _StatusDisplayer.SetStatusBarStateText(arrText);
        }

      
        public virtual void SetStatusBarActionText(string text)
        {
            _StatusDisplayer.SetStatusBarActionText(text);
        }

        public virtual void SetStatusBarProgress(int percent)
        {
            _StatusDisplayer.SetStatusBarProgress(percent);
        }
    }
}






#pragma warning disable 1591

namespace SolbeTix
{
    /// <summary>
    /// Only UNDEFINED has an explicit value and the rest count up from it, so
    /// EXIT_APPLICATION_WITH_SAVE_CHANGES is 1 and UPDATE_STARTED is 3; inserting or reordering
    /// members renumbers every member after the change.
    /// </summary>
    public enum OSM_EVENTREASON
    {
        UNDEFINED = 0,
        EXIT_APPLICATION_WITH_SAVE_CHANGES,
        EXIT_APPLICATION_WITHOUT_SAVE_CHANGES,
        UPDATE_STARTED,
        UPDATE_COMPLETED,
        UPDATE_COMPLETED_EXIT,
        FPKFILLDATA_STARTED,
        FPKFILLDATA_COMPLETED,
        FTUCFILLDATA_STARTED,
        FTUCFILLDATA_COMPLETED,
        SYNC_STARTED,
        SYNC_COMPLETED,
        RESTORE_FROM_FILE_STARTED,
        RESTORE_FROM_FILE_COMPLETED,
        RESTORE_FROM_FILE_COMPLETED_WITHOUT_FPKS,
        RESTORE_FROM_FILE_ERROR,
        PHONEBOOKFILLDATA_STARTED,
        PHONEBOOKFILLDATA_COMPLETED,
        CSVIMPORT_STARTED,
        CSVIMPORT_COMPLETED,
        CSVEXPORT_STARTED,
        CSVEXPORT_COMPLETED,
        BACKUP_TO_FILE_STARTED,
        BACKUP_TO_FILE_COMPLETED,
        FILE_UPLOAD_STARTED_SCR,
        FILE_UPLOAD_COMPLETED_SCR,
        FILE_UPLOAD_STARTED_MUSIC,
        FILE_UPLOAD_COMPLETED_MUSIC,
        FILE_UPLOAD_STARTED_RINGTONES,
        FILE_UPLOAD_COMPLETED_RINGTONES,
        FILE_DELETE_STARTED_SCR,
        FILE_DELETE_COMPLETED_SCR,
        FILE_DELETE_STARTED_MUSIC,
        FILE_DELETE_COMPLETED_MUSIC,
        FILE_DELETE_STARTED_RINGTONES,
        FILE_DELETE_COMPLETED_RINGTONES,
        USERSPACE_UPDATE_DATA,
        AUTO_SYNC_COMPLETED,
        AUTO_SYNC_FAILED,
        EXIT,
        PI_DISCONNECT_PHONE,
        DoneLastOwnAction,
        OutlookSyncPBMUserControlFilled,
        GetPhoneBookMaintenanceData,
        PhoneBookDataCacheHasChanged
    }
}
