/*
 * Maps the focused control of the main window to an HTML help page name. getFocusedItem builds a
 * '|'-joined path of control names down to the focused control, and getMainComponent finds the
 * first componentList entry contained in that path. getTopic then looks the path up in
 * subComponentList and componentTopicAssignments, falls back to componentMainTopicAssignments, and
 * resolves entries starting with '!' by the selected toolbar item or tab. A derived class fills
 * the four tables in initializeTranslation, which the base constructor calls, and supplies display
 * to show the page. Failed lookups end at c02.html.
 */
using System;
using System.Linq;
using Logging;

namespace OperaPhoneManager
{
    abstract class OsmHelp
    {
        protected string helppath;
        /// <summary>
        /// The tables are dynamic and read through Array.GetValue: componentList and
        /// subComponentList are one-dimensional string arrays, componentTopicAssignments is indexed
        /// [main component, sub-component], and componentMainTopicAssignments is indexed by main
        /// component.
        /// </summary>
        protected dynamic componentList;
        protected dynamic subComponentList;
        protected dynamic componentTopicAssignments;
        protected dynamic componentMainTopicAssignments;

        abstract public void initializeTranslation();
        abstract public void display(string actTopic, System.Windows.Forms.Control parent);
        public OsmHelp()
        {
            // This runs before any derived constructor body, so the override sees the object
            // before fields set in the derived constructor are assigned and must not depend on
            // them.
            initializeTranslation();
        }

        /// <summary>
        /// The name path of the focused control below parent, from parent down, joined by '|'
        /// (e.g. "OperaForm|controlHostPanel|phoneBookUserControlObj|tabControl"); level counts
        /// the depth of parent.
        /// </summary>
        public string getFocusedItem(System.Windows.Forms.Control parent, int level)
        {
            foreach (System.Windows.Forms.Control child in parent.Controls)
            {
                // ContainsFocus is true for the focused control and each of its ancestors, so at
                // most one chain is followed; the first such child in Controls order wins.
                if (child.ContainsFocus)
                {
                    return parent.Name + "|" + getFocusedItem(child, level + 1);
                }
            }
            // Reached for the focused control itself, or for a parent whose children hold no
            // focus, so the path ends with this name.
            return parent.Name;
        }

        /// <summary>
        /// Returns the index of the first componentList name that occurs anywhere inside
        /// selectedComponent, or -1 for an empty string or no match; e.g.
        /// "OperaForm|controlHostPanel|phoneBookUserControlObj|tabControl" contains
        /// "phoneBookUserControlObj" and yields its index. A null argument throws at Contains, is
        /// logged, and also yields -1.
        /// </summary>
        public int getMainComponent(string selectedComponent)
        {
            int ret = -1;
            int i;
            string item;
            try
            {
                if (selectedComponent == "")
                {
                    ret = -1;
                }
                else
                {
                    for (i = 0; i < componentList.Length; i++)
                    {
                        item = (String)(componentList.GetValue(i));
                        if (selectedComponent.Contains(item))
                        {
                            ret = i;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LoggingHandler.ExceptionLog(ex);
            }
            return (ret);
        }

        /// <summary>
        /// Resolves the help page for a focused-control path: the first subComponentList name
        /// contained in selectedComponent picks column i of row mainComponentId, and a null list
        /// entry ends the search with an empty topic, which then falls back to the main component's
        /// own entry.
        /// </summary>
        public string getTopic(string selectedComponent, int mainComponentId,
            string selectedGuiItem, int backupRestoreTab,
            int phonebookTab, int fpkTab)
        {
            string ret;
            string[] words;
            string topic;
            string item;
            int i;
            object obj;

            topic = null;
            ret = null;
            try
            {
                if (selectedComponent == "")
                {
                    // With no focused path at all, the start page c02.html is returned.
                    ret = "c02.html";
                }
                else
                {
                    for (i = 0; i < subComponentList.Length; i++)
                    {
                        item = (String)(subComponentList.GetValue(i));
                        // A null entry marks the end of the filled list; names after it are not
                        // searched.
                        if (item == null)
                        {
                            //nix gefunden
                            topic = "";
                            break;
                        }
                        else
                        {
                            if (selectedComponent.Contains(item))
                            {
                                // With mainComponentId -1 this GetValue call throws, and the catch
                                // returns c02.html.
                                topic = (String)(componentTopicAssignments.GetValue(mainComponentId, i));
                                break;
                            }
                        }
                    }
                    // subcomponent topic nicht gefunden, dann versuchen main comp topic zu holen
                    if ((topic == "") && (mainComponentId != (-1)))
                    {
                        obj = componentMainTopicAssignments.GetValue(mainComponentId);
                        if (obj != null)
                        {
                            topic = Convert.ToString(obj);
                        }
                        else
                        {
                            topic = "";
                        }
                    }
                
                    // process special return string for toolstrip, topstrip, tabControls
                    if (!string.IsNullOrEmpty(topic) && (topic.Substring(0, 1) == "!"))
                    {
                        // !toolStripTop!c022.html!c0216.html!c0219.html!c0223.html!c0229.html!c0237.html
                        char[] delimiterChars = { '!' };
                        // A leading '!' leaves words[0] empty, so words[1] holds the key and the
                        // pages start at words[2]. Example:
                        // "!controlHostPanel|phoneBookUserControlObj|tabControl!c023.html!c0214.html!c0215.html"
                        // splits into 5 parts, and phonebookTab 1 returns words[3], c0214.html.
                        words = topic.Split(delimiterChars);

                        item = words[1].ToString();
                        if (item == "toolStripTop")
                        {
                            // For the toolbar the page is chosen by selectedGuiItem, one position
                            // per item from words[2] for PhoneBook to words[7] for PhoneSettings;
                            // a shorter list or another item gives c02.html. Example:
                            // "!toolStripTop!c022.html!c0216.html!c0219.html!c0223.html!c0229.html!c0237.html"
                            // has 8 parts, so FPKS (i > 4) returns words[4], c0219.html.
                            i = words.Length;
                            if (selectedGuiItem == "PhoneBook")
                            {
                                if (i > 2)
                                {
                                    ret = words[2];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (selectedGuiItem == "BackupRestore")
                            {
                                if (i > 3)
                                {
                                    ret = words[3];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (selectedGuiItem == "FPKS")
                            {
                                if (i > 4)
                                {
                                    ret = words[4];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (selectedGuiItem == "ScreensaverTransfer")
                            {
                                if (i > 5)
                                {
                                    ret = words[5];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (selectedGuiItem == "RingtoneTransfer")
                            {
                                if (i > 6)
                                {
                                    ret = words[6];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (selectedGuiItem == "PhoneSettings")
                            {
                                if (i > 7)
                                {
                                    ret = words[7];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else
                            {
                                ret = "c02.html";
                            }
                        }
                        else if (item == "OperaForm|controlHostPanel|tabControl1")
                        {
                            // The tab-control keys map a tab index to the page at words[tab + 2].
                            i = words.Length;
                            if (backupRestoreTab == 0)
                            {
                                if (i > 1)
                                {
                                    ret = words[2];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (backupRestoreTab == 1)
                            {
                                if (i > 2)
                                {
                                    ret = words[3];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                        }
                        else if (item == "controlHostPanel|phoneBookUserControlObj|tabControl")
                        {
                            i = words.Length;
                            if (phonebookTab == 0)
                            {
                                if (i > 1)
                                {
                                    ret = words[2];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (phonebookTab == 1) 
                            {
                                if (i > 2)
                                {
                                    ret = words[3];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (phonebookTab == 2)
                            {
                                if (i > 3)
                                {
                                    ret = words[4];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                        }
                        else if (item == "splitContainerFPKRoot|BasisPanel")
                        {
                            i = words.Length;
                            if (fpkTab == 0)
                            {
                                if (i > 1)
                                {
                                    ret = words[2];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (fpkTab == 1)
                            {
                                if (i > 2)
                                {
                                    ret = words[3];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                            else if (fpkTab == 2)
                            {
                                if (i > 3)
                                {
                                    ret = words[4];
                                }
                                else
                                {
                                    ret = "c02.html";
                                }
                            }
                        }
                    }
                    // ret is still null when no '!' entry was resolved, so the plain topic itself
                    // is the page, or c02.html when it is empty.
                    if (ret == null)
                    {
                        //Standardseite anzeigen
                        if (topic == "")
                        {
                            ret = "c02.html";
                        }
                        else
                        {
                            ret = topic;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure during the lookup is logged and answered with the default page
                // instead of null.
                LoggingHandler.ExceptionLog(ex);
                return ("c02.html");
            }
            return(ret);
        }

    }
}
