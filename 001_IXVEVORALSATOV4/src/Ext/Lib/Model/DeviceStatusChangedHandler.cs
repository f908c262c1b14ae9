namespace IXVEVO.RALSATO.V4.Ext.Lib.Model
{
    /// <summary>
    /// Raised by PTModel with each new printer status; args is null when no status could be read.
    /// </summary>
    public delegate void DeviceStatusChangedHandler(DeviceStatusArgs args);
}
