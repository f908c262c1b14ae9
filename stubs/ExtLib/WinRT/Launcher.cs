// Stands in for Windows.System.Launcher (WinRT, Windows only): hands the activation URI to the companion-app
// stand-in (CompanionAppStandIn.CompanionApp), which starts when the URI carries its scheme.
namespace Windows.System
{
    public static class Launcher
    {
        public static global::System.Threading.Tasks.Task<bool> LaunchUriAsync(global::System.Uri uri)
        {
            return global::System.Threading.Tasks.Task.FromResult(CompanionAppStandIn.CompanionApp.Activate(uri));
        }
    }
}
