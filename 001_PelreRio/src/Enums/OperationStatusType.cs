/*
 * Operation outcomes: Success at 0, then three failure kinds at 1 to 3.
 */
namespace PelreRio.Enums
{
    public enum OperationStatusType
    {
        Success,
        Fail,
        NetworkFail,
        SystemFail
    }
}
