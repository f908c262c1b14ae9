namespace IXVEVO.RALSATO.V4.Ext.Lib.Model
{
    /// <summary>
    /// Printer status as the confirmation dialog shows it, for a local (polled) or remote (asked
    /// through the companion app) printer.
    /// </summary>
    public enum DeviceStatusEx
    {
        Unchecked,
        LocalNormal,
        LocalWarning,
        LocalError,
        LocalOffline,
        LocalUnknown,
        RemoteNormal,
        RemoteWarning,
        RemoteError,
        RemoteOffline,
        RemoteUnknown
    }
}
