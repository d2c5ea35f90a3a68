/*
 * Fills lookup tables that tie user controls to help topic names and opens the HTML help for a
 * chosen topic. initializeTranslation sets the parallel arrays inherited from OsmHelp, and display
 * takes a topic from those tables and starts Internet Explorer on the local help files under
 * helppath. Failures while locating or launching help are only logged, so a missing help viewer
 * never interrupts the application.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;

namespace OperaPhoneManager
{
    class OsmHelpHtml : OsmHelp
    {
        /// <summary>
        /// Array sizes tie the tables together: row i of both topic tables belongs to
        /// componentList[i], and column j of componentTopicAssignments belongs to
        /// subComponentList[j], so adding a control means growing and indexing all of them
        /// consistently.
        /// </summary>
        public override void initializeTranslation()
        {
            // Entries joined with '|' are chains of control names rather than a single name.
            this.componentList = new String[7];
            this.componentList[0] = "phoneBookUserControlObj";
            this.componentList[1] = "backupRestoreUserControlObj";
            this.componentList[2] = "fpksUserControlObj";
            this.componentList[3] = "screensaverTransferUserControlObj";
            this.componentList[4] = "ringtoneTransferUserControlObj";
            this.componentList[5] = "toolStripTop";
            this.componentList[6] = "OperaForm|controlHostPanel|tabControl1";

            // Entries beginning with '!' hold several '!'-separated parts, a control path followed
            // by topic names or page file names, instead of one topic.
            this.componentMainTopicAssignments = new String[7];
            this.componentMainTopicAssignments[0] = "Telefonbuch-Editor";
            this.componentMainTopicAssignments[1] = "Sichern";
            this.componentMainTopicAssignments[2] = "Tastenkonfiguration";
            this.componentMainTopicAssignments[3] = "Bildschirmschoner";
            this.componentMainTopicAssignments[4] = "Klingelton";
            this.componentMainTopicAssignments[5] = "!toolStripTop!c022.html!Sichern!Tastenkonfiguration!Bildschirmschoner!Klingelton!c0237.html";
            this.componentMainTopicAssignments[6] = "!toolStripTop!c022.html!Sichern!Tastenkonfiguration!Bildschirmschoner!Klingelton!c0237.html";

            // Only indices 0 to 13 are assigned, so slot 14 stays null; indices 10 to 13 repeat
            // the same two names for the screensaver and ringtone rows.
            this.subComponentList = new String[15];
            this.subComponentList[0] = "tabPagePhonebookEditor";
            this.subComponentList[1] = "tabPagePhonebookEditor|dataGridViewDatas";
            this.subComponentList[2] = "controlHostPanel|phoneBookUserControlObj|tabControl";
            this.subComponentList[3] = "dataGridViewGroups";
            this.subComponentList[4] = "dataGridViewImages";
            this.subComponentList[5] = "backupFileNameComboBox";
            this.subComponentList[6] = "restoreFileNameComboBox";
            this.subComponentList[7] = "OperaForm|controlHostPanel|tabControl1";
            this.subComponentList[8] = "dataGridViewFPK";
            this.subComponentList[9] = "splitContainerFPKRoot|BasisPanel";
            this.subComponentList[10] = "listViewFileTransfer";
            this.subComponentList[11] = "previewUserControl1";
            this.subComponentList[12] = "listViewFileTransfer";
            this.subComponentList[13] = "previewUserControl1";


            // Cells not assigned below stay null, for example [0, 5] or [5, any], so a lookup has
            // to tolerate missing pairings.
            this.componentTopicAssignments = new String[7, 15];
            this.componentTopicAssignments[0, 0] = "Telefonbuch-Editor";
            this.componentTopicAssignments[0, 1] = "Telefonbuch-Editor";
            this.componentTopicAssignments[0, 2] = "!controlHostPanel|phoneBookUserControlObj|tabControl!Telefonbuch-Editor!Bilder!Gruppen";
            this.componentTopicAssignments[0, 3] = "Gruppen";
            this.componentTopicAssignments[0, 4] = "Bilder";
            
            this.componentTopicAssignments[1, 5] = "Sichern_Datenstand";
            this.componentTopicAssignments[1, 6] = "Wiederherstellen";
            this.componentTopicAssignments[1, 7] = "Sichern";
            // Row 6 pairs with the tab-control path in componentList[6] and reuses the backup
            // topics of row 1, except that cell 7 carries a '!' list.
            this.componentTopicAssignments[6, 5] = "Sichern_Datenstand";
            this.componentTopicAssignments[6, 6] = "Wiederherstellen";
            this.componentTopicAssignments[6, 7] = "!OperaForm|controlHostPanel|tabControl1!Sichern_Datenstand!Wiederherstellen";
            this.componentTopicAssignments[2, 8] = "Tastenkonfiguration";

            this.componentTopicAssignments[2, 9] = "Tastenkonfiguration";
            this.componentTopicAssignments[2, 9] = "!splitContainerFPKRoot|BasisPanel!Tastenkonfiguration!c0221.html!c0221.html";

            this.componentTopicAssignments[3, 10] = "Bildschirmschoner";
            this.componentTopicAssignments[3, 11] = "Bildschirmschoner";
            this.componentTopicAssignments[4, 10] = "Klingelton";
            this.componentTopicAssignments[4, 11] = "Klingelton";

            return;
        }

        /// <summary>
        /// Returns without doing anything when index.htm is absent, so a missing help folder fails
        /// silently.
        /// </summary>
        public override void display(String actTopic, Control parent)
        {
            try
            {
                String call = "";

                if (System.IO.File.Exists(helppath + @"\index.htm"))
                {
                    // An empty topic or "c02.html" opens the start page directly; anything else
                    // goes through index.htm with the topic as a query parameter. A null actTopic
                    // takes the first branch and ends with an empty topic value.
                    if (!(actTopic == "") && !(actTopic == "c02.html"))
                    {
                        call = "file://localhost/" + helppath + @"\index.htm?single=true&context=osm_help&topic=" + actTopic;
                    }
                    else
                    {
                        call = helppath + @"\c02.html";
                    }
                    // "-nomerge" is passed ahead of the target so the help opens in its own
                    // browser session.
                    System.Diagnostics.Process.Start("IEXPLORE.EXE", "-nomerge " + call);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including a browser that cannot be started, is logged under the
                // debug policy and swallowed.
                Logging.LoggingHandler.ExceptionLog(ex, Logging.EXCEPTIONPOLICY._debug);
            }

        }
    }
}
