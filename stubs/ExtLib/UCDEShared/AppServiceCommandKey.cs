// Stands in for IXVEVO.UCDE.Shared.AppServiceCommandKey (shared library of the driver and its companion app, not available here):
// the keys of the value sets sent to and received from the app services.
namespace IXVEVO.UCDE.Shared
{
    public static class AppServiceCommandKey
    {
        public const string Command = "Command";

        public static class Delivery
        {
            public const string PORT = "Port";
            public const string JobID = "JobID";
            public const string JobUniqueID = "JobUniqueID";
            public const string JobName = "JobName";
            public const string JobStatusMonitor = "JobStatusMonitor";
            public const string JobTelemetry = "JobTelemetry";
            public const string Location = "Location";
            public const string PackageFile = "PackageFile";
            /// <summary>"True" keeps the received package; the reply carries it under "Value".</summary>
            public const string SaveCloudJob = "Value";
        }

        public static class PrivatePickup
        {
            public const string PT = "PT";
            public const string Mode = "Mode";
            public const string PrinterUUID = "PrinterUUID";
            public const string IsChanged = "IsChanged";
            public const string Role = "Role";
            public const string IsOptimizeRequired = "IsOptimizeRequired";
        }

        public static class Destination
        {
            public const string PT = "PT";
            public const string EnvInfo = "EnvInfo";
            public const string IsSave = "IsSave";
            public const string DeviceInfo = "DeviceInfo";
            public const string DialogResult = "DialogResult";
            public const string IsUpdated = "IsUpdated";
        }

        public static class Device
        {
            public const string CommandName = "CommandName";
            public const string Scope = "Scope";
            public const string Token = "Token";
        }
    }
}
