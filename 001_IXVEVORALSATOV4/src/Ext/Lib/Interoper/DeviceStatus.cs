namespace IXVEVO.RALSATO.V4.Ext.Lib.Interoper
{
    /// <summary>
    /// Status of a local printer as UIOLibInteroper reads it from the device.
    /// </summary>
    public enum DeviceStatus
    {
        Normal,
        Warning,
        Error,
        Offline,
        Unknown
    }
}
