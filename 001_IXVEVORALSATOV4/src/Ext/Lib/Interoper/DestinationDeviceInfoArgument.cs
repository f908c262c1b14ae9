/*
 * Packs the result of a print dialog exchange into read-only event data. The constructor logs four
 * of the five values, rejects null device info and requires the print ticket string only when the
 * dialog result is true.
 */
namespace IXVEVO.RALSATO.V4.Ext.Lib.Interoper
{
    using IXVEVO.OneDriver.Log4NetLogger;
    using System;

    /// <summary>
    /// A class specific to having required Values to give back to Print dialog participent and the come
    /// back to UCDE Library
    /// </summary>
    public class DestinationDeviceInfoArgument : EventArgs
    {
        public readonly string Deviceinfo;

        public readonly bool DialogResult;

        public readonly bool IsSaveCurrentValue;

        public readonly string PT;

        public readonly bool IsUpdated;

        private Logger _Log = Logger.GetGeneralLogger();

        public DestinationDeviceInfoArgument(string deviceinfo, bool dialogResult, bool isSaveCurrentValue, string pT, bool isUpdated)
        {
            _Log.D("DestinationDeviceInfoArgument() {0} {1} {2} {3}", deviceinfo, dialogResult, isSaveCurrentValue, pT);
            this.Deviceinfo = deviceinfo ?? throw new ArgumentNullException(nameof(deviceinfo));
            this.DialogResult = dialogResult;
            this.IsSaveCurrentValue = isSaveCurrentValue;
            this.IsUpdated = isUpdated;

            // When the dialog result is false, any pT passed in is ignored and PT stays null.
            if (this.DialogResult)
            {
                this.PT = pT ?? throw new ArgumentNullException(nameof(pT));
            }
        }
    }
}
