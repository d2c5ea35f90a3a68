#pragma warning disable 1591

/// <summary>
/// FOR INTERNAL USE ONLY
/// </summary>
public struct TYPE_INFO
{
    /// <summary>File type allowed for phone.</summary>
    public enum PHONE_FILE_TYPE : int
    {
        /// <summary>
        /// Numbers are fixed explicitly, so members may be reordered here without changing their
        /// values.
        /// </summary>
        VR_PATTERN = 18,        /**<  Pattern of voice recognition in internal format. */
        VR_AUDIO = 17,          /**<  Audio wav file of voice recognition. */
        PHD = 16,               /**<  Archive file containing binaries or other df. */
        JAD = 15,               /**<  Descriptor of java MIDlet. */
        JAR = 14,               /**<  MIDlet or java library. */
        HELP_TEXT = 13,         /**<  HTML format help text. */
        HPT_DONGLE = 12,        /**<  Dongle loader for G7 Standard. */
        RINGER = 11,            /**<  Ringer (monophonic / polyphonic) */
        TRACE_FILE = 10,        /**<  G7 Basic/Advanced trace file in G7 internal format. */
        SCREENSAVER = 9,        /**<  Bitmap of screenssaver. */
        PHONE_CONFIG_DATA = 8,  /**<  G7 Basic/Advanced configuration data dump. */
        TONE = 7,               /**<  G7 Basic/Advanced tone distribution file. */
        LDAP_PROFILE = 6,       /**<  LDAP profile file including queries. */
        JAVA_MIDLET = 5,        /**< G7 Advanced Java applet.*/
        LOGO = 4,               /**<  Bitmap file of logo. */
        PICTURE_CLIP = 3,       /**<  Picture associated with phone book entry. */
        HOLD_MUSIC = 2,         /**<  Hold music wav file. */
        SOFTWARE_BIND = 1,      /**<  Software binary file. */
        /// <summary>
        /// Both 0 and -1 mean an undefined type; checks for an unknown type must cover both values.
        /// </summary>
        UNKNOWN_FILE_TYPE = 0,  /**<  Undefined file type. */
        UNKNOWN = -1,           /**<  Undefined file type. */
    }
}
