namespace IXVEVO.RALSATO.V4.Ext.Lib.Model
{
    /// <summary>
    /// Cloud when the ticket's job destination is PushToClient, else Local.
    /// </summary>
    public enum ConnectionType
    {
        Local,
        Cloud
    }
}
