using System;
using System.Linq;
using IXVEVO.OneDriver.UIOLib;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Interoper
{
    /// <summary>
    /// Reads a local printer's status from the device at its IP address through the UIO library
    /// and turns the device's printer state and state reasons into a DeviceStatus and a message.
    /// </summary>
    public class UIOLibInteroper
    {
        #region - public method

        /// <summary>
        /// Offline when no printer answers at the address. Otherwise the worst state reason
        /// decides: an error reason (or a stopped printer) gives Error, a "-warning" reason
        /// Warning, an idle or processing printer Normal; the message is then that reason. Any
        /// other state gives Unknown.
        /// </summary>
        public Tuple<DeviceStatus, string> GetStatus(string ipAddress)
        {
            UIODevice device = new UIODevice(ipAddress);
            if (!device.Connect())
            {
                return Tuple.Create(DeviceStatus.Offline, "DESC_ERROR_OFFLINE");
            }

            string state = device.PrinterState;
            string[] reasons = device.PrinterStateReasons.Where(r => r != "none" && !r.EndsWith("-report")).ToArray();
            string error = reasons.FirstOrDefault(r => !r.EndsWith("-warning"));
            string warning = reasons.FirstOrDefault(r => r.EndsWith("-warning"));

            if (error != null || state == "stopped")
            {
                return Tuple.Create(DeviceStatus.Error, error ?? state);
            }
            if (warning != null)
            {
                return Tuple.Create(DeviceStatus.Warning, warning);
            }
            if (state == "idle" || state == "processing")
            {
                return Tuple.Create(DeviceStatus.Normal, "DESC_STATUS_READYTOPRINT");
            }
            return Tuple.Create(DeviceStatus.Unknown, "DESC_UNKNOWN");
        }

        #endregion
    }
}
