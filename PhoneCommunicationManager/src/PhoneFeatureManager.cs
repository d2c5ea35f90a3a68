using System;
using System.IO;
using System.Security.AccessControl;
using OsmRegistry;
using Logging;

//#########################################################################################
//
// This Manager hold all Phone Specific Features wich is phone type dependend
//
//#########################################################################################

    public partial class PhoneFeatureManager
    {
        private String swType;
        private String hwType;
        private String swVer;
        private String dn;
        private int hwNumber;

        // feature enablement
        private Boolean enableFPKs;
        private Boolean enableCans;
        private Boolean enableUDM_S1;
        private Boolean enableMobilityNF;

        // constructor
        public PhoneFeatureManager()
        {
            String empty = "";
            swType = empty;
            hwType = empty;
            swVer = empty;
            dn = empty;
            hwNumber = 0;

            enableFPKs = true;
            enableCans = true;
            enableUDM_S1 = false;
            enableMobilityNF = false;
        }

        // get/set handling
        public String phoneSwType
        {
            get
            {
                return swType;
            }
            set
            {
                swType = value;
            }
        }
        public String phoneSwVersion
        {
            get
            {
                return swVer;
            }
            set
            {
                swVer = value;

                // A null value is stored here before the registry comparison; the cache sweep runs
                // only when the stored version is missing or differs, so setting the same version
                // again keeps the cached files.
                String regEntry = null;

                // retrieve registry setting
                Object obj = OsmRegistry.Registry.getValue("PhoneSwVersion", RegistrySection.OSM_COMMUNICATION);
                if (obj != null)
                {
                    regEntry = obj.ToString();
                }

                // check registry for existing setting or if it's a new value
                if ((regEntry == null) || (regEntry != swVer))
                {
                    OsmRegistry.Registry.setValue("PhoneSwVersion", swVer, RegistrySection.OSM_COMMUNICATION);
                    sweepFileCache();
                }
            }
        }
        public String phoneHwType
        {
            get
            {
                return hwType;
            }
            set
            {
                try
                {
                    // The raw reported name is kept in hwType, so the isXxxSupported checks still
                    // see "DordeRix 20E" or "Desk Phone IP 35"; only the local copy used for
                    // hwNumber is remapped.
                    hwType = value;

                    // For desk phones it is possible that the hardware type is reported as "DordeRix 20E".
                    if (value.Equals("DordeRix 20E") || value.Equals("Desk Phone IP 35"))
                    {
                        value = "DordeRix 20";
                    }
                    else if (value.Equals("Desk Phone IP 55"))
                    {
                        value = "DordeRix 60";
                    }

                    // Only names of the form "DordeRix N" update hwNumber, e.g. "DordeRix 60"
                    // gives 60; any other name leaves the previous number in place. A non-numeric
                    // second word throws and is logged without changing hwNumber.
                    String[] tmp = value.Split(' ');
                    if (tmp.Length > 1) // for DordeRix XY
                    {
                        if (tmp[0].Equals("DordeRix"))
                        {
                            hwNumber = Convert.ToInt32(tmp[1]);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.NOTIFY_ONLY);
                }
            }
        }

        public int getWorkPoint()
        {
            // Integer division groups models by twenties: 15 and 20 give 0 or 1, 40 gives 2, 60
            // and 80 give 3 or 4. Before any DordeRix type is set, hwNumber is 0, so the work
            // point is 0.
            int workPoint = hwNumber / 20;
            return workPoint;
        }

        /// <summary>
        /// True for hwNumber below 60, e.g. 40 / 20 = 2 is low while 60 / 20 = 3 is not.
        /// </summary>
        public Boolean isWorkPointLo()
        {
            int workPoint = hwNumber / 20;
            if (workPoint < 3)
            {
                return true;
            }
            return false;
        }

        //#################################################################################

        public Boolean isFPKSupported()
        {
            // These checks compare the unmapped type string, so each reported alias has to be
            // listed explicitly.
            if (hwType == "DordeRix 20" || hwType == "DordeRix 20E" || hwType == "Desk Phone IP 35")
            {
                return false;
            }
            return true;
        }

        public Boolean isExtender1Supported()
        {
            if (hwType == "DordeRix 20" || hwType == "DordeRix 20E" || hwType == "Desk Phone IP 35")
            {
                return false;
            }
            return true;
        }

        public Boolean isExtender2Supported()
        {
            if (hwType == "DordeRix 15" || hwType == "DordeRix 20" || hwType == "DordeRix 20E" || hwType == "Desk Phone IP 35")
            {
                return false;
            }
            return true;
        }

        // feature enable / disable
        public Boolean isFPKEnabled
        {
            get
            {
                return this.enableFPKs;
            }
            set
            {
                this.enableFPKs = value;
            }
        }

        public Boolean isCanonicumEnabled
        {
            get
            {
                return this.enableCans;
            }
            set
            {
                this.enableCans = value;
            }
        }

        public Boolean isUserDataManagementS1Enabled
        {
            get
            {
                return this.enableUDM_S1;
            }
            set
            {
                this.enableUDM_S1 = value;
            }
        }

        public Boolean isMobilityNewFileHandlingEnsabled
        {
            get
            {
                return this.enableMobilityNF;
            }
            set
            {
                this.enableMobilityNF = value;
            }
        }

        /// <summary>
        /// Property used to obtain/set the phone directory number
        /// </summary>
        public String DN
        {
            get
            {
                return this.dn;
            }
            set
            {
                // The variable holds a double-quote character, not an empty string; a value
                // wrapped in quotes such as "\"1234\"" is stored as 1234. A null value throws on
                // Length.
                String empty = "\"";
                this.dn = value;

                if (value.Length >= 2 && value.Substring(0, 1).Equals(empty) && dn.Substring(dn.Length - 1, 1).Equals(empty))
                {
                    dn = dn.Substring(1, dn.Length - 2);
                }

                String regEntry = null;

                // retrieve registry setting
                Object obj = OsmRegistry.Registry.getValue("PhoneDirectoryNumber", RegistrySection.OSM_COMMUNICATION);
                if (obj != null)
                {
                    regEntry = obj.ToString();
                }

                // check registry for existing setting or if it's a new value
                if ((regEntry == null) || (regEntry != dn))
                {
                    OsmRegistry.Registry.setValue("PhoneDirectoryNumber", this.dn, RegistrySection.OSM_COMMUNICATION);
                    sweepFileCache();
                }

            }
        }

        // Version of HFA protocol and SW revision Vxxx Rxx.x.x.x
        // Parameter: 
        // String sSWCurrentVersion -> SW Revision
        // int iVersion ->
        // int iRelease ->
        // int iFixRelease ->
        // int iHotFixRelease -> 
        // Return value: true SW Revision is higher or equal
        //               false SW Revision is not higher or eqaul
        public bool IsSWVersionHigherOrEqual(String sSWCurrentVersion, int iVersion, int iRelease, int iFixRelease, int iHotFixRelease)
        {
            // Any string that does not split into exactly four parts leaves every current
            // component at 0, so the result is true only if all four requested components are 0 or
            // below.
            bool bResultHigherOrEqual = false;
            //Remove numbers Bild xyz
            int buildIndex = sSWCurrentVersion.IndexOf("   ");
            if (buildIndex >= 0)
            {
                sSWCurrentVersion = sSWCurrentVersion.Remove(buildIndex);
            }
            sSWCurrentVersion = sSWCurrentVersion.Replace("V", ""); //Remove Letter V
            sSWCurrentVersion = sSWCurrentVersion.Replace("R", "."); //Replace R with .
            //Remove blanks
            sSWCurrentVersion = sSWCurrentVersion.Replace(" ", "");

            String[] tmp = sSWCurrentVersion.Split('.');
            int iVersionInt = 0;
            int iRelease_1 = 0;
            int iFixRelease_1 = 0;
            int iHotFixRelease_1 = 0;

            if (tmp.Length == 4) // ArrayIndexOutOfBoundsException
            {
                iVersionInt = Convert.ToInt32(tmp[0]);
                iRelease_1 = Convert.ToInt32(tmp[1]);
                iFixRelease_1 = Convert.ToInt32(tmp[2]);
                iHotFixRelease_1 = Convert.ToInt32(tmp[3]);
            }

            // Components are compared in order of significance; a later component counts only when
            // all earlier ones are equal, and only the last one accepts equality.
            if (iVersionInt > iVersion)
            {
                bResultHigherOrEqual = true;
            }
            else if (iVersionInt == iVersion)
            {
                if (iRelease_1 > iRelease)
                {
                    bResultHigherOrEqual = true;
                }
                else if (iRelease_1 == iRelease)
                {
                    if (iFixRelease_1 > iFixRelease)
                    {
                        bResultHigherOrEqual = true;
                    }
                    else if (iFixRelease_1 == iFixRelease)
                    {
                        if (iHotFixRelease_1 >= iHotFixRelease)
                        {
                            bResultHigherOrEqual = true;
                        }
                    }
                }
            }
            return bResultHigherOrEqual;
        }

        //! Empties the local file cache: its files were fetched from the phone known before.
        private void sweepFileCache()
        {
            delTree(PhoneCommunicationManager.FileLinkManager.getRootDirectory());
        }

        //! Method to recursively delete all elements of the target directory,
        // including subordinate directories.
        public static void delTree(String path)
        {
            try
            {

                if (Directory.Exists(path))
                {
                    String[] arrFile = Directory.GetFiles(path);
                    // Reading and writing back the same access control lists leaves permissions as
                    // they were; where the platform has no access control lists (Mono) this step
                    // is skipped.
                    try
                    {
                    DirectorySecurity dirSec = Directory.GetAccessControl(path);
                    Directory.SetAccessControl(path, dirSec);
                    FileSecurity ifs = File.GetAccessControl(path);
                    File.SetAccessControl(path, ifs);
                    }
                    catch (PlatformNotSupportedException)
                    { }

                    // remove all files in the directory
                    for (int iFile = 0; iFile < arrFile.Length; iFile++)
                    {
                        try
                        {
                            // Files that cannot be deleted for an IO reason are skipped so the
                            // remaining files and subfolders are still processed; other exceptions
                            // end this level and are logged.
                            File.Delete(arrFile[iFile]);
                        }
                        catch (IOException)
                        { }
                    }
                    // remove subordinate directories
                    String[] arrDir = Directory.GetDirectories(path);
                    for (int iDir = 0; iDir < arrDir.Length; iDir++)
                    {
                        // Each subfolder is handled by its own call, which logs its own failures,
                        // so one failing branch does not stop its siblings.
                        delTree(arrDir[iDir]);
                    }
                    // remove the directory itself
                    // (when arrDir.Length and arrFile.Length are zero)
                    try
                    {
                        // Fails with IOException and is ignored when anything was left behind,
                        // leaving the folder in place without error.
                        Directory.Delete(path);
                    }
                    catch (IOException)
                    { }
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.NOTIFY_ONLY);
            }
        }
    }
