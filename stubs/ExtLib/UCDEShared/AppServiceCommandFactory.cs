// Stands in for IXVEVO.UCDE.Shared.AppServiceCommandFactory<T> (shared library of the driver and its companion app, not available here):
// the command names the app services understand.
namespace IXVEVO.UCDE.Shared
{
    public static class AppServiceCommandFactory<T>
    {
        // In-process service
        public const string CMDKEY_GET_DESTINATION = "GetDestination";
        public const string CMDKEY_GET_UPDATED_PRIVATE_PICKUP_TICKET = "GetUpdatedPrivatePickupTicket";
        public const string CMDKEY_TERMINATE_APP = "TerminateApp";
        public const string CMDKEY_GET_USER_OPTED_IN = "GetUserOptedIn";

        // Sidecar service
        public const string CMDKEY_REQUEST_JOB_REPOSITORY = "RequestJobRepository";
        public const string CMDKEY_REQUEST_PRINT_JOB = "RequestPrintJob";
        public const string CMDKEY_SET_PRIVATE_PICKUP = "SetPrivatePickup";
        public const string CMDKEY_IS_SUPPORTED_COMMAND = "IsSupportedCommand";
        public const string CMDKEY_IS_OPTIMIZATION_REQUIRED = "IsOptimizationRequired";
        public const string CMDKEY_GET_PRIVATE_PICKUP_CONTROL_SETTING = "GetPrivatePickupControlSetting";
        public const string CMDKEY_SET_OPTIMIZE = "SetOptimize";
        public const string CMDKEY_RELOAD_DEVICE_CAP = "ReloadDeviceCap";
        public const string CMDKEY_RELOAD_DEVICE_CAP_TASK = "ReloadDeviceCapTask";
        public const string CMDKEY_GET_DEVICE_TOKEN = "GetDeviceToken";
        public const string CMDKEY_GET_REMOTE_PRINTER_STATUS = "GetRemotePrinterStatus";
        public const string CMDKEY_FIND_PRINTER = "FindPrinter";
    }
}
