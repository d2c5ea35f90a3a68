/*
 * Five table kinds, numbered 0 to 4 in declaration order.
 */
namespace PhoneCommunicationManager
{
    enum FPKTableTypes : int
    {
        FPK_UserConfig_Standard,
        FPKFunctions,
        FPKSubFunctions,
        FPKParameters,
        FPKParameterSelList
    }
}
