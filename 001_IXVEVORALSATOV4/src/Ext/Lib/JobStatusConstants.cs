/*
 * Groups the enums used for job status: printer states, IPP printer-state codes, a bit-flag set of
 * IPP status conditions and job status response codes.
 */
using System;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    // Constants used in JobStatus XML.
    public static class JobStatusConstants
    {
        // The current state of the printer.
        public enum JobStatusPrinterState
        {
            /// <summary>
            /// These use the same numbers as IPP_PRINTER_STATE, so a value can be cast from one
            /// enum to the other without translation.
            /// </summary>
            Idle = 3,
            Processing = 4,
            Stopped = 5
        }

        // IPP printer-state values (RFC 8011).
        public enum IPP_PRINTER_STATE
        {
            IDLE = 3,
            PROCESSING = 4,
            STOPPED = 5
        }

        // Translation of ipp status code.
        [Flags]
        public enum IppStatusCodeFlagBit
        {
            /// <summary>
            /// Each member below is a distinct single bit, so several conditions combine with
            /// bitwise OR and are tested with HasFlag. A value of none (0) means no condition is
            /// set.
            /// </summary>
            none = 0x00000000,
            overduePreventMaint = 0x00000002,
            inputTrayEmpty = 0x00000004,
            outputFull = 0x00000008,
            outputNearFull = 0x00000010,
            markerSupplyMissing = 0x00000020,
            outputTrayMissing = 0x00000040,
            inputTrayMissing = 0x00000080,
            serviceRequested = 0x00000100,
            offline = 0x00000200,
            jammed = 0x00000400,
            doorOpen = 0x00000800,
            noToner = 0x00001000,
            lowToner = 0x00002000,
            noPaper = 0x00004000,
            lowPaper = 0x00008000
                        
        };

        public enum JobStatusResponse
        { 
            /// <summary>
            /// DeviceOK is zero, so an unset JobStatusResponse field reads as DeviceOK.
            /// </summary>
            DeviceOK = 0,
            DeviceUnreachable = 1,
            DeviceError = 2,
            DriverError = 3,
            IppClientError = 4,
            CertWarning = 5
        }
    }
}
