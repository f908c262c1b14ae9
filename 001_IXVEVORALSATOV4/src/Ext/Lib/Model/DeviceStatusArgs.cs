using System;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Model
{
    /// <summary>
    /// One printer status: its kind and the message to show, a MUI string key or the device's
    /// own text.
    /// </summary>
    public class DeviceStatusArgs : EventArgs
    {
        #region - Constructor

        public DeviceStatusArgs(DeviceStatusEx status, string message)
        {
            Status = status;
            Message = message;
        }

        #endregion

        #region - public Property

        public DeviceStatusEx Status { get; private set; }

        public string Message { get; private set; }

        #endregion
    }
}
