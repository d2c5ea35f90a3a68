/*
 * Declares enums for AES key size, preview layout and preview object format, each member given an
 * explicit number; nothing here holds logic.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace OperaPhoneManagerGUILib
{
    public enum ENCRYPTIONMETHOD
    {
        /// <summary>
        /// Each value is the key size in bytes: 256 / 8 = 32, 128 / 8 = 16.
        /// </summary>
        AES_256Bit = 32,
        AES_128Bit = 16
    }

    public enum PREVIEW_LAYOUT
    {
        ORIGINAL = 0,
        FILL = 1,
        FITTOWIDTH = 2,
        FITANDKEEPRATIO = 3,
        CENTER = 4
    }

    public enum PREVIEW_OBJECT_FORMAT
    {
        UNDEFINED = 0,
        PICTURE = 1,
        MUSIC = 2,
        TEXT = 3
    }
}
