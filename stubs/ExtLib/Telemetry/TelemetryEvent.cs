// Stands in for IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent (the product's telemetry event library, not available here):
// the print-result and job-event shapes written by the receiving session / companion app and read by TelemetryInteroper.
// Writer and reader must agree: the remote-print writer's SUCCESS / OSC_COMMON are the reader's NO_ERROR / CLOUD.
using System.Collections.Generic;

namespace IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent
{
    public enum ERROR_RECOVERY_STATUS
    {
        NO_ERROR = 0,
        SUCCESS = NO_ERROR,
        RECOVERED = 1
    }

    public enum CLIENT_STATUS
    {
        SUCCESS = 0,
        FAILED = 1,
        CANCEL = 2
    }

    public enum DELIVERY_TYPE
    {
        CLOUD = 0,
        OSC_COMMON = CLOUD,
        LOCAL = 1
    }

    /// <summary>Delivery failure codes of a remote (cloud) print, as the receiving session writes them.</summary>
    public enum PW_DELIVERY_ERROR_CODE
    {
        LOGIN_FAILED = 7,
        SET_JOB_ATTRIBUTES_FAILED = 8,
        PRINTER_NOT_AVAILABLE = 9,
        READY_TO_SEND_FAILED = 10,
        UPLOADING_FAILED = 11,
        PRINTING_COMPLETED_FAILED = 12,
        REQUEST_JOB_REPOSITORY_FAILED = 13,
        SAVE_PRINT_DATA_FAILED = 14
    }

    public enum ERROR_CODE
    {
        OFFLINE,
        SUPPLIES,
        DOOR_OPEN,
        TRAY_OPEN,
        NO_PAPER,
        GENERAL,
        PW_ERROR_LOGIN_FAILED,
        PW_ERROR_SET_JOB_ATTRIBUTES_FAILED,
        PW_ERROR_PRINTER_NOT_AVAILABLE,
        PW_ERROR_READY_TO_SEND_FAILED,
        PW_ERROR_UPLOAD_FAILED,
        PW_ERROR_PRINTING_COMPLETED_FAILED,
        PW_ERROR_REQUEST_JOB_REPO_FAILED,
        PW_ERROR_SAVE_PRINT_DATA_FAILED
    }

    public class PrintJobResult
    {
        public ERROR_RECOVERY_STATUS errorRecoveryResult;
        public int numOfErrors;
        public CLIENT_STATUS printResult;
        public string printerState;
        public string responseCode;
        public string statusCode;
        public DELIVERY_TYPE deliveryType;
    }

    /// <summary>Names the remote result file: RemotePrintingResult_{jobId}_{port}.json.</summary>
    public class TelemetryInfo
    {
        public string jobId;
        public string port;
    }

    public class JobEvent
    {
        public List<JobPrintFeature> jobPrintFeatures;
    }

    public class JobPrintFeature
    {
        public int printFeatureIndex;
    }
}
