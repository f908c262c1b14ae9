namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.Model
{
    /// <summary>
    /// The kind of a block the driver hands over on the command line.
    /// </summary>
    public enum DialogArgumentType
    {
        InJobData,
        InTicket,
        OutTicket,
        OutResult,
        InCapability
    }
}
