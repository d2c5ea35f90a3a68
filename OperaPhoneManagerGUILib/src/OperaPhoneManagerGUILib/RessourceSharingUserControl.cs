using System.Windows.Forms;
using SolbeTix;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// The resource-sharing panel that the tool bar opens; while it is checked the window stays on top.
    /// </summary>
    public class RessourceSharingUserControl : UserControl
    {
        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixEvent;

        public RessourceSharingUserControl()
        {
            this.Name = "RessourceSharingUserControl";
        }

    }
}
