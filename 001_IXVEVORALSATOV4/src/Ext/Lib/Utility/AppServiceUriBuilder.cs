using System;
using IXVEVO.UCDE.Shared;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Utility
{
    /// <summary>
    /// Builds the URIs that activate the companion app.
    /// </summary>
    public static class AppServiceUriBuilder
    {
        #region - Public method
        /// <summary>
        /// Starts the app minimised in destination-picker mode for the job (no job when null).
        /// </summary>
        public static Uri GetCMD_LaunchAppWithMinimizedAndDestination(string jobId)
        {
            string uri = UCDEConstants.AppUriScheme + "://launch?mode=minimized&view=destination";
            if (jobId != null)
            {
                uri += "&jobId=" + Uri.EscapeDataString(jobId);
            }
            return new Uri(uri);
        }
        #endregion
    }
}
