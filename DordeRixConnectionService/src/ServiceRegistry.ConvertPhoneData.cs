using System;
using Logging;

public partial class ServiceRegistry
{
    /// <summary>
    /// Takes the phone's service list (the svcDetailsList text) as the registry's new content. The
    /// list holds one "interface,id,channel" entry per line; an entry that does not parse is logged
    /// and left out. A missing list leaves the registry empty.
    /// </summary>
    private void ConvertPhoneData(string sSrvPhoneData)
    {
        this.PhoneSrvReg.Clear();
        if (sSrvPhoneData == null)
            return;
        foreach (string sEntry in sSrvPhoneData.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (sEntry.Trim().Length == 0)
                continue;
            try
            {
                ConvertPhoneSubData(sEntry.Trim());
            }
            catch (FormatException)
            {
                LoggingHandler.Log("Service Reg Invalid Entry (" + sEntry + ")  /ServiceRegistry::ConvertPhoneData()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
            }
        }
    } // End of ConvertPhoneData
}
