/*
 * Looks up localized message-box text and displays it. Construction reads a culture name from the
 * current user's registry section and keeps it only if it is at least five characters long and
 * starts with one of twelve listed language prefixes; otherwise it falls back to the thread's UI
 * culture name, then applies the result to the current thread. Each text lookup maps a message key
 * through the static arrMsgBox table to a resource name and resolves that name in the stored
 * culture. The ShowMsgBox methods concatenate or format the results and display them either on the
 * default desktop or over an optional owner control.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
namespace OperaPhoneManagerGUILib
{
    public class LocalizeMsg : IDisposable
    {
        // Methods
        public LocalizeMsg()
        {
            this.ReadCulture();
            // Passing useUserOverride false ignores the user's customized regional settings, and
            // the UI culture is set to the same value so that resource lookups follow it.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(this.sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }
        /// <summary>
        /// Message boxes of the NotOnActiveDeskTop kind are shown over the window of owner.
        /// </summary>
        public LocalizeMsg(Control owner) : this()
        {
            this.owner = owner;
        }
        private void mf()
        {
        }
        /// <summary>
        /// Repeats the constructor's steps, re-reading the registry before applying the culture;
        /// SetCulture applies the stored name without re-reading.
        /// </summary>
        private void InitializeCulture()
        {
            this.ReadCulture();
            Thread.CurrentThread.CurrentCulture = new CultureInfo(this.sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }
        private void ReadCulture()
        {
            string str;
            try
            {
                // A missing value comes back as null and becomes an empty string. A non-string
                // value fails the cast inside the try block and is handled like any other read
                // error.
                object value = OsmRegistry.Registry.getValue("Culture", OsmRegistry.RegistrySection.CurrentUser);
                str = value == null ? "" : (string)value;
            }
            catch (Exception)
            {
                // On any read error the registry value is overwritten with an empty string, so
                // later reads fall back to the thread's UI culture.
                OsmRegistry.Registry.setValue("Culture", "", OsmRegistry.RegistrySection.CurrentUser);
                str = "";
            }
            // Example: "de-DE" passes the length test and its prefix "de-" is listed, so it is
            // kept. "ja-JP" has an unlisted prefix and "de" is too short, so both fall back to the
            // thread's UI culture name.
            if (str.Length >= 5)
            {
                this.sDialogCulture = str;
                 str = str.Substring(0, 3);
                if (
                  !(str.Equals("zh-") || str.Equals("cs-") || str.Equals("nl-") || str.Equals("en-") || str.Equals("fi-") || str.Equals("fr-") || str.Equals("de-") || str.Equals("it-") || str.Equals("pl-") || str.Equals("pt-") || str.Equals("ru-") || str.Equals("es-"))
                 )
                {
                    this.sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
                }
            }
            else
            {
                this.sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
            }
        }
        private void SetCulture()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(this.sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }
        public string GetTextString(string sKeyString)
        {


            int num2;
            Assembly assembly = Assembly.GetExecutingAssembly();
            // A new manager is created on each call; it looks up resources under this base name in
            // the executing assembly, using the UI culture set just below.
            ResourceManager resourceManager = new ResourceManager("OperaPhoneManagerGUILib.LocalizeMsg", assembly);
            // Reapplied on every lookup so that GetString uses this object's culture whatever the
            // calling thread currently has, which also leaves the thread set to that culture
            // afterwards.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(this.sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            // When no row matches, the key text itself is returned unchanged.
            string str = sKeyString;
            int num = 0;
            // Length counts every cell of the two-column table, so halving it gives the row count:
            // 66 cells give 33 rows.
            num2 = LocalizeMsg.arrMsgBox.Length / 2;
            while (num < num2)
            {
                if (sKeyString.Equals(LocalizeMsg.arrMsgBox[num, 0]))
                {
                    // A matching key is replaced by the resource string stored under the row's
                    // second column.
                    str = LocalizeMsg.arrMsgBox[num, 1];
                    str = resourceManager.GetString(str);
                    break;
                }
                num++;
            }
            return str;


        }
        public void ShowMsgBox(string[] arrText)
        {
            int num2;
            string text3 = "";
            int num = 0;
            num2 = arrText.Length - 1;

            while (num <= num2)
            {
                string sText = arrText[num];
                // Texts are appended with no separator, so any spacing between them must come from
                // the texts themselves.
                text3 = text3 + this.GetTextString(sText);
                num++;
            }
            // With a null owner and DefaultDesktopOnly, the box appears on the active desktop and
            // is not parented to any window of this program.
            MessageBox.Show((IWin32Window)null, text3, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        public void ShowMsgBox(string sText, string s1)
        {
            // The translated text is used as a format string whose {0} is replaced by s1; a key
            // with no row uses the key itself as the format.
            MessageBox.Show((IWin32Window)null, string.Format(this.GetTextString(sText), s1), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        public void ShowMsgBox(string sText)
        {
            this.ShowMsgBox(new string[] { sText });
        }
        public void ShowMsgBoxNotOnActiveDeskTop(string[] arrText)
        {

            int num2;
            string text2 = "";
            int num = 0;
            num2 = arrText.Length - 1;
            
            while (num <= num2)
            {
                string sText = arrText[num];
                text2 = text2 + this.GetTextString(sText);
                num++;
            }
            // This overload has no desktop option; it is shown over the constructor's owner, if any.
            MessageBox.Show(this.owner, text2, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }
        public void ShowMsgBoxNotOnActiveDeskTop(string sText, string s1)
        {
            // This overload passes no owner, so unlike the array form the box is not tied to the
            // owner control.
            MessageBox.Show(string.Format(this.GetTextString(sText), s1), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }
        public void ShowMsgBoxNotOnActiveDeskTop(string sText)
        {
            this.ShowMsgBoxNotOnActiveDeskTop(new string[] { sText });
        }
        /// <summary>
        /// Does nothing here; derived classes can override it, and Dispose() calls it with true and
        /// then suppresses finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        // Fields
        private string sDialogCulture;
        /// <summary>
        /// Null when the parameterless constructor is used; in that case the array form of
        /// ShowMsgBoxNotOnActiveDeskTop shows the box without an owner.
        /// </summary>
        private Control owner;

        /// <summary>
        /// Each row pairs a message key, matched exactly by GetTextString, with the resource name
        /// to look up. The table is public and static, so every instance shares it.
        /// </summary>
        public static string[,] arrMsgBox = { { "PCMMsgValError", "MsgBoxListBox.Items" }, { "PCMMsgPBSaveSucc", "MsgBoxListBox.Items1" }, { "PCMMsgPBSaveError", "MsgBoxListBox.Items2" }, { "PCMMsgConnPhoneError", "MsgBoxListBox.Items3" }, { "PCMMsgAuthError", "MsgBoxListBox.Items4" }, { "PCMMsgPhoneFeatureError", "MsgBoxListBox.Items5" }, { "PCMMsgRespTimeOut", "MsgBoxListBox.Items6" }, { "PCMMsgConnPhoneIPCError", "MsgBoxListBox.Items7" }, { "PCMMsgConnSLError", "MsgBoxListBox.Items8" }, { "PCMMsgNoRespCh", "MsgBoxListBox.Items9" }, { "PCMMsgStartSLError", "MsgBoxListBox.Items10" }, { "PCMMsgConnLostApplExit", "MsgBoxListBox.Items11" }, { "PCMMsgSLExitApplExit", "MsgBoxListBox.Items12" }, { "EDFretype", "MsgBoxListBox.Items13" }, { "EDFdontMatch", "MsgBoxListBox.Items14" }, { "alreadyRunning", "MsgBoxListBox.Items15" }, { "BRUnotImplemented", "MsgBoxListBox.Items16" }, { "BRUcrBkpDir", "MsgBoxListBox.Items17" }, { "BRUfileAbsent", "MsgBoxListBox.Items18" }, { "BRUwrongPwd", "MsgBoxListBox.Items19" }, { "BRUchecksumMismatch", "MsgBoxListBox.Items20" }, { "BRUfileFilter", "MsgBoxListBox.Items21" }, { "BRUbrowseTitle", "MsgBoxListBox.Items22" }, { "BRUbrowseFile", "MsgBoxListBox.Items23" }, { "PCMMsgGetDataError", "MsgBoxListBox.Items24" }, { "PCMMsgWorkPointLOw", "MsgBoxListBox.Items25" }, { "PBPhonebookFull", "MsgBoxListBox.Items26" }, { "PBErrorHappened", "MsgBoxListBox.Items27" }, { "PBOutlookFolder", "MsgBoxListBox.Items28" }, { "PBSelectOutlookFolder", "MsgBoxListBox.Items29" }, { "PBSyncTooltipO2P", "MsgBoxListBox.Items30" }, { "PBSyncTooltipP2O", "MsgBoxListBox.Items31" }, { "PBSyncTooltipBW", "MsgBoxListBox.Items32" } };
     
    }
}
