/*
 * Holds key names as constants, one class for property-bag entries and one for device-capability
 * limits, so readers and writers of those entries share the same spelling.
 */
using IXVEVO.RALSATO.V4.PTPCConverterLib.Util;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class UPBKey
    {
        public const string CustomSizeRange = "CustomSizeRange";
        public const string JobDeviceCertificate = "JobDeviceCertificate";
        public const string JobDevicePropertyBag = "JobDevicePropertyBag";
        public const string JobJsonDeviceCaps = "JobJsonDeviceCaps";
        public const string JobProductDefault = "JobProductDefault";
        public const string MarginFromIPP = "MarginFromIPP";
    }
    
    /// <summary>
    /// Names of the printer's height and width limits, given in microns.
    /// </summary>
    public class DevCapsKey
    {
        public const string MaxPrinterHeightInMicrons = "MaxPrinterHeightInMicrons";
        public const string MinPrinterHeightInMicrons = "MinPrinterHeightInMicrons";
        public const string MaxPrinterWidthInMicrons = "MaxPrinterWidthInMicrons";
        public const string MinPrinterWidthInMicrons = "MinPrinterWidthInMicrons";
    }
}
