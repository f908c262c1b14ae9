// Stands in for Windows.ApplicationModel.AppService.AppServiceConnection and its status/response types (WinRT, Windows only):
// a connection to an app service of the companion-app stand-in (CompanionAppStandIn.CompanionApp) in this process.
using Windows.Foundation.Collections;

namespace Windows.ApplicationModel.AppService
{
    public enum AppServiceConnectionStatus
    {
        Success,
        AppNotInstalled,
        AppUnavailable,
        AppServiceUnavailable,
        Unknown
    }

    public enum AppServiceResponseStatus
    {
        Success,
        Failure,
        ResourceLimitsExceeded,
        Unknown
    }

    public sealed class AppServiceResponse
    {
        public AppServiceResponse(AppServiceResponseStatus status, ValueSet message)
        {
            Status = status;
            Message = message;
        }

        public AppServiceResponseStatus Status { get; }
        public ValueSet Message { get; }
    }

    public sealed class AppServiceConnection : global::System.IDisposable
    {
        private bool _IsOpen;

        public string AppServiceName { get; set; }
        public string PackageFamilyName { get; set; }

        public global::System.Threading.Tasks.Task<AppServiceConnectionStatus> OpenAsync()
        {
            AppServiceConnectionStatus status = CompanionAppStandIn.CompanionApp.Open(PackageFamilyName, AppServiceName);
            _IsOpen = status == AppServiceConnectionStatus.Success;
            return global::System.Threading.Tasks.Task.FromResult(status);
        }

        public global::System.Threading.Tasks.Task<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            if (!_IsOpen)
            {
                throw new global::System.InvalidOperationException("The connection is not open.");
            }
            return global::System.Threading.Tasks.Task.Run(() =>
            {
                ValueSet reply = CompanionAppStandIn.CompanionApp.Handle(AppServiceName, message);
                return new AppServiceResponse(reply == null ? AppServiceResponseStatus.Failure : AppServiceResponseStatus.Success, reply ?? new ValueSet());
            });
        }

        /// <summary>
        /// Only clears the open flag, so a later SendMessageAsync throws, unlike WinRT, whose
        /// Dispose closes the connection to the app service.
        /// </summary>
        public void Dispose()
        {
            _IsOpen = false;
        }
    }
}
