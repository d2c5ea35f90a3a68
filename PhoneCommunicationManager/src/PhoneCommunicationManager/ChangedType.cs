/*
 * Four change kinds numbered 0 to 3; a default-initialized value is Added, not Undefined.
 */
namespace PhoneCommunicationManager
{
    internal enum ChangedType : int
    {
        Added,
        Deleted,
        Modified,
        Undefined
    }
}
