namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Constants of the device status that the companion app reports for a local printer.
    /// </summary>
    public static class DeviceStatusConstants
    {
        /// <summary>
        /// The response code of the printer's embedded web server (HTTP status), as written to
        /// PrintJobResult.responseCode.
        /// </summary>
        public enum EwsResponseCode
        {
            Success = 200,
            LoginReq = 401
        }
    }
}
