/*
 * Picks the UI language from the LocalMachine registry value Culture, applies it to the current
 * thread, and looks up translated strings in the LocalizePCM resources of this assembly. The
 * constructor reads the value once and stores it. GetTranslationText applies that stored culture
 * to the calling thread again before every lookup, so lookups follow the value read at
 * construction even if the thread culture was changed since.
 */
using Common;
using System;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

namespace PhoneCommunicationManager
{
    public class LocalizePCM : IDisposable
    {
        /// <summary>
        /// Culture name applied to threads. ReadCulture always assigns it, either from the registry
        /// or from the thread's current UI culture.
        /// </summary>
        private string sDialogCulture;

        #region Public methods

        public LocalizePCM()
        {
            ReadCulture();
            // Both CurrentCulture and CurrentUICulture are set, so number and date formats follow
            // the dialog language as well as resource lookups do.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }

        #endregion

        #region RetrieveCulture
        private void InitializeCulture()
        {
            // read the sDialogCulture from the registry
            ReadCulture();

            // Set the Culture
            Thread.CurrentThread.CurrentCulture = new CultureInfo(sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }

        private void ReadCulture()
        {
            string sCulture = null;

            // Read the Culture from the registry
            try
            {
                // A missing value becomes an empty string. Any exception, including a stored value
                // that is not a string, lands in the catch, which writes an empty Culture value
                // back to the registry.
                sCulture = (string)OsmRegistry.Registry.getValue("Culture", OsmRegistry.RegistrySection.LocalMachine) ?? "";
            }
            catch (Exception)
            {
                // key not found - so set the default value to an empty string
                OsmRegistry.Registry.setValue("Culture", "", OsmRegistry.RegistrySection.LocalMachine);
                sCulture = "";
            }

            // Check if string is valid
            if (sCulture.Length >= 5)
            {
                // read the translation sDialogCulture from the registry
                sDialogCulture = sCulture;

                // verify the sDialogCulture
                sCulture = sCulture.Substring(0, 3);

                // Only the first three characters are checked. "de-DE" passes on its "de-" prefix
                // and is used whole, while "sv-SE", or any value shorter than five characters such
                // as "de", falls back to the current UI culture name.
                if (!sCulture.Equals("zh-") &&
                    !sCulture.Equals("cs-") &&
                    !sCulture.Equals("nl-") &&
                    !sCulture.Equals("en-") &&
                    !sCulture.Equals("fi-") &&
                    !sCulture.Equals("fr-") &&
                    !sCulture.Equals("de-") &&
                    !sCulture.Equals("it-") &&
                    !sCulture.Equals("pl-") &&
                    !sCulture.Equals("pt-") &&
                    !sCulture.Equals("ru-") &&
                    !sCulture.Equals("es-"))
                {
                    sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
                }
            }
            else
            {
                sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
            }
        }


        /// <summary>
        /// Sets the culture.
        /// </summary>
        private void SetCulture()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }

        #endregion

        #region GetTranslationText
        /// <summary>
        /// Gets the string for the sKeyString.
        /// </summary>
        /// <param name="sKeyString">The sKeyString.</param>
        /// <returns>string</returns>
        public string GetTranslationText(string sKeyString)
        {
            try
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                // A new ResourceManager is created on each call. GetString returns null, not an
                // empty string, when the key is not found.
                ResourceManager resMgr = new ResourceManager("PhoneCommunicationManager.LocalizePCM", assem);
                // The culture is set again here because thread culture is per thread and GetString
                // reads CurrentUICulture.
                SetCulture();
                return resMgr.GetString(sKeyString);
            }
            catch (Exception e)
            {
                Logging.LoggingHandler.ExceptionLog(e, Logging.EXCEPTIONPOLICY.NOTIFY_USER);
                // An empty string comes back only when an exception was thrown and logged.
                return "";
            }
        } 
        #endregion
        #region IDisposable Members
        /// <summary>
        /// The class holds no resources, so disposing does nothing beyond suppressing finalization.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
