/*
 * Event data for a chosen destination device: it holds the device description, the dialog outcome
 * and save/update flags, and logs the inputs when built. The device string must never be null, and
 * PT is required only when the dialog result is true.
 */
using IXVEVO.OneDriver.Log4NetLogger;
using System;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class DestinationDeviceInfoArgument : EventArgs
    {
        public readonly string Deviceinfo;
        public readonly bool DialogResult;
        public readonly bool IsSaveCurrentValue;
        public readonly string PT;
        public readonly bool IsUpdated;

        #region WinPrint - Has capability check
        /// <summary>
        /// Unlike the readonly fields, these can be set after construction.
        /// </summary>
        public string strJsonDevCaps { get; set; }
        public string strProductCaps { get; set; }
        #endregion

        private Logger _Log = Logger.GetGeneralLogger();

        public DestinationDeviceInfoArgument(string deviceinfo, bool dialogResult, bool isSaveCurrentValue, string pT, bool isUpdated)
        {
            // Logging runs before validation, so null arguments are logged before the throw.
            _Log.D("DestinationDeviceInfoArgument() {0} {1} {2} {3}", deviceinfo,dialogResult,isSaveCurrentValue,pT);
            Deviceinfo = deviceinfo ?? throw new ArgumentNullException(nameof(deviceinfo));

            DialogResult = dialogResult;
            IsSaveCurrentValue = isSaveCurrentValue;
            IsUpdated = isUpdated;

            // When DialogResult is false, pT is ignored and PT stays null even if a value was
            // given.
            if (DialogResult)
            {
                PT = pT ?? throw new ArgumentNullException(nameof(pT));
            }
        }
    }
}
