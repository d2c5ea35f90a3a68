using System.Windows.Forms;
using SolbeTix;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// The manage-recordings panel that the tool bar opens.
    /// </summary>
    public class ManageRecordingsUserControl : UserControl
    {
        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixEvent;

        public ManageRecordingsUserControl()
        {
            this.Name = "ManageRecordingsUserControl";
        }

    }
}
