// Stand-in for the result enum of the outside IPC library IXVEVO.OneDriver.V4.IPC (not available).
namespace IXVEVO.OneDriver.V4.IPC
{
    /// <summary>Result of a call into the print schema model.</summary>
    public enum HP_IPC_RESULT
    {
        HP_IPC_OK,
        HP_IPC_ERROR
    }
}
