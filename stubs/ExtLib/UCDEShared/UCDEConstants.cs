// Stands in for IXVEVO.UCDE.Shared.UCDEConstants (the shared library of the driver and its companion app, not available here):
// names both sides agree on. Values are this stand-in's own.
namespace IXVEVO.UCDE.Shared
{
    public static class UCDEConstants
    {
        /// <summary>Package family of the companion app; also its folder under %LOCALAPPDATA%\Packages.</summary>
        public const string HPSmartPackageFamillyName = "CompanionApp.StandIn_0standin0";
        public const string RALSATODriverName = "Quavilor Smart Universal Printing";
        public const string DriverName = "Quavilor Smart Printing";

        /// <summary>Protocol the companion app is activated with.</summary>
        public const string AppUriScheme = "companionapp-standin";
        /// <summary>App service hosted in the app's own process (destination picker and app state).</summary>
        public const string InProcessAppServiceName = "InProcessAppService";
        /// <summary>Out-of-process app service (job delivery, private pickup, device data).</summary>
        public const string SidecarAppServiceName = "SidecarAppService";

        public enum authTypes
        {
            Basic,
            XapiKey
        }
    }
}
