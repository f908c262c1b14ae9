namespace IXVEVO.RALSATO.V4.Ext.Lib.Model
{
    /// <summary>
    /// Raised by PTModel when an offline local printer was found again under a new address.
    /// </summary>
    public delegate void IPAddressChangedHandler(string newIp);
}
