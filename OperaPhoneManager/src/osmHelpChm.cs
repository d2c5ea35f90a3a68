/*
 * Provides the HTML help back end for OsmHelp: it fills the lookup tables with the control names
 * of the main window and the page names they map to, and opens the help page beside the program
 * with Help.ShowHelp. The tables are built by the base constructor before this constructor sets
 * helppath, so only display depends on the path.
 */
using System;
using System.IO;
using Logging;

namespace OperaPhoneManager
{
    class OsmHelpChm : OsmHelp
    {
        /// <summary>
        /// The help file ships in the help folder beside the program.
        /// </summary>
        public OsmHelpChm()
        {
            // Resolves to BaseDirectory\help\OperaPhoneManager.html; display shows nothing when
            // this file is absent.
            helppath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help"), "OperaPhoneManager.html");
        }

        public override void initializeTranslation()
        {
            // init components
            componentList = System.Array.CreateInstance(typeof(String), 7);
            // The position of each name is the main component id returned by getMainComponent: it
            // indexes componentMainTopicAssignments and the first dimension of
            // componentTopicAssignments.
            componentList.SetValue("phoneBookUserControlObj", 0);
            componentList.SetValue("backupRestoreUserControlObj", 1);
            componentList.SetValue("fpksUserControlObj", 2);
            componentList.SetValue("screensaverTransferUserControlObj", 3);
            componentList.SetValue("ringtoneTransferUserControlObj", 4);
            componentList.SetValue("toolStripTop", 5);
            componentList.SetValue("OperaForm|controlHostPanel|tabControl1", 6);
            
            // init main component topics
            componentMainTopicAssignments = System.Array.CreateInstance(typeof(String), 7);
            componentMainTopicAssignments.SetValue("c022.html", 0);
            componentMainTopicAssignments.SetValue("c0216.html", 1);
            componentMainTopicAssignments.SetValue("c0219.html", 2);
            componentMainTopicAssignments.SetValue("c0223.html", 3);
            componentMainTopicAssignments.SetValue("c0229.html", 4);
            // Entries 5 and 6 hold the toolbar list, so getTopic picks the page from the selected
            // toolbar item, in the order PhoneBook, BackupRestore, FPKS, ScreensaverTransfer,
            // RingtoneTransfer, PhoneSettings.
            componentMainTopicAssignments.SetValue(
                "!toolStripTop!c022.html!" +
                "c0216.html!c0219.html!c0223.html!c0229.html!c0237.html", 5);
            componentMainTopicAssignments.SetValue(
                "!toolStripTop!c022.html!" +
                "c0216.html!c0219.html!c0223.html!c0229.html!c0237.html", 6);

            // init subcomponents
            subComponentList = System.Array.CreateInstance(typeof(String), 15);
            // Slot 14 is never set and stays null, which stops the sub-component search in
            // getTopic; earlier names are tried in index order, so the first contained name wins.
            subComponentList.SetValue("tabPagePhonebookEditor", 0);
            subComponentList.SetValue("tabPagePhonebookEditor|dataGridViewDatas", 1);
            subComponentList.SetValue(
                "controlHostPanel|phoneBookUserControlObj|tabControl", 2);
            subComponentList.SetValue("dataGridViewGroups", 4);
            subComponentList.SetValue("dataGridViewImages", 3);
            subComponentList.SetValue("backupFileNameComboBox", 5);
            subComponentList.SetValue("restoreFileNameComboBox", 6);
            subComponentList.SetValue("OperaForm|controlHostPanel|tabControl1", 7);
            subComponentList.SetValue("dataGridViewFPK", 8);
            subComponentList.SetValue("splitContainerFPKRoot|BasisPanel", 9);
            subComponentList.SetValue("listViewFileTransfer", 10);
            subComponentList.SetValue("previewUserControl1", 11);
            subComponentList.SetValue("listViewFileTransfer", 12);
            subComponentList.SetValue("previewUserControl1", 13);

            // The row is the main component id and the column the sub-component index; cells left
            // unset hold null.
            componentTopicAssignments = System.Array.CreateInstance(typeof(String), 7, 15);
            componentTopicAssignments.SetValue("c023.html", 0, 0);
            componentTopicAssignments.SetValue("c023.html", 0, 1);
            componentTopicAssignments.SetValue(
                "!controlHostPanel|phoneBookUserControlObj|tabControl" +
                "!c023.html!c0214.html!c0215.html", 0, 2);
            componentTopicAssignments.SetValue("c0215.html", 0, 3);
            componentTopicAssignments.SetValue("c0214.html", 0, 4);
            componentTopicAssignments.SetValue("c0217.html", 1, 5);
            componentTopicAssignments.SetValue("c0218.html", 1, 6);
            componentTopicAssignments.SetValue("c0216.html", 1, 7);
            componentTopicAssignments.SetValue("c0217.html", 6, 5);
            componentTopicAssignments.SetValue("c0218.html", 6, 6);
            // Row 6 column 7 resolves by the backup/restore tab: tab 0 gives c0217.html, tab 1
            // gives c0218.html.
            componentTopicAssignments.SetValue("!OperaForm|controlHostPanel" +
                "|tabControl1!c0217.html!c0218.html", 6, 7);
            componentTopicAssignments.SetValue("c0219.html", 2, 8);
            componentTopicAssignments.SetValue("c0219.html", 2, 9);
            // This call replaces the plain c0219.html set just above for the same cell, so the FPK
            // panel resolves by fpkTab: 0 gives c0219.html, while 1 and 2 give c0221.html.
            componentTopicAssignments.SetValue(
                "!splitContainerFPKRoot|BasisPanel" +
                "!c0219.html!c0221.html!c0221.html", 2, 9);
            componentTopicAssignments.SetValue("c0223.html", 3, 10);
            componentTopicAssignments.SetValue("c0223.html", 3, 11);
            componentTopicAssignments.SetValue("c0229.html", 4, 10);
            componentTopicAssignments.SetValue("c0229.html", 4, 11);
            
        }

        /// <summary>
        /// An empty topic opens the main page; otherwise the topic file in the same folder is
        /// opened when it exists, with the main page as fallback. Errors from the viewer are
        /// logged, not thrown.
        /// </summary>
        public override void display(string actTopic, System.Windows.Forms.Control parent)
        {
            try
            {
                if (File.Exists(helppath))
                {
                    if (actTopic == "")
                    {
                        System.Windows.Forms.Help.ShowHelp(parent, helppath);
                    }
                    else
                    {
                        // The help is HTML: a topic is a page of its own beside the main page (a
                        // topic passed on would reach the viewer in the CHM form "file::/topic").
                        string page = Path.Combine(Path.GetDirectoryName(helppath), actTopic);
                        System.Windows.Forms.Help.ShowHelp(parent, File.Exists(page) ? page : helppath);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LoggingHandler.ExceptionLog(ex);
            }
        }
    }
}
