/*
 * Declares two enums whose members start at 1, so the zero default matches no named member.
 */
namespace MailSynch
{
    public enum KEY_STATE
    {
        KEY_NOTREL = 1,
        KEY_RELEQU,
        KEY_RELNEQ
    };

    public enum COMPARISON_RESULT
    {
        EQUID_NEKEY = 1,
        EQUID_EQKEY,
        EQKEY_NOUID,
        NEUID_EQKEY,
        NOT_FOUND,
        NEW_IN_OUTLOOK
    };
}
