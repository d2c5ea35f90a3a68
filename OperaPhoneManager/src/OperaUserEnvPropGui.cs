/*
 * Holds one language string; setLanguage stores a new value and sets the shared static
 * LanguageChanged to 1 only when it differs from the current one.
 */
using System.Windows.Forms;
using System.Resources;
using PhoneCommunicationManager;
using Logging;
using SolbeTix;
using RemoteMessageBroker;

namespace OperaPhoneManager 
{
    // Property class for exporting user environment
    public class OperaUserEnvPropGui {
     
        private string sLanguage = "";
        /// <summary>
        /// Static, so shared by all instances; nothing here sets it back to 0.
        /// </summary>
        public static int LanguageChanged = 0;

        #region get and set methods
        public string getLanguage() {
            return this.sLanguage;
        }

        public void setLanguage(string str) {
            if (this.sLanguage != str) {
                this.sLanguage = str;
                OperaUserEnvPropGui.LanguageChanged = 1;
            }
        }
        #endregion get and set methods
    }
}
