/*
 * Each method sends one command through SendCommandAsync to the sidecar service. It either returns
 * the raw reply dictionary or reduces it with IsSuccess and IsTrue to a bool, a string or a parsed
 * ticket. Every call opens its own connection, so calls are independent and may be made in any
 * order. XElement and bool arguments travel as their ToString text, so a ticket is sent as its XML
 * and a flag as "True" or "False".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.UCDE.Shared;
using CMD = IXVEVO.UCDE.Shared.AppServiceCommandFactory<object>;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Talks to the companion app's sidecar (out-of-process) app service: job delivery, private
    /// pickup, optimisation, device capabilities and device tokens.
    /// </summary>
    internal class UCDEAppServiceInteroper : AppServiceInteroperBase
    {
        #region - Constructor
        public UCDEAppServiceInteroper() : base(UCDEConstants.SidecarAppServiceName)
        {
        }
        #endregion

        #region - Public method
        /// <summary>
        /// The raw reply is returned, so the caller must check "Result" itself. A failed connection
        /// shows up as "Failed" with a "Reason", not as an exception.
        /// </summary>
        public Task<Dictionary<string, string>> RequestJobRepository(string jobName, string jobStatusMonitor)
        {
            return SendCommandAsync(CMD.CMDKEY_REQUEST_JOB_REPOSITORY,
                AppServiceCommandKey.Delivery.JobName, jobName,
                AppServiceCommandKey.Delivery.JobStatusMonitor, jobStatusMonitor);
        }

        /// <summary>
        /// All four strings are sent as given, and a null one becomes a null entry in the request.
        /// </summary>
        public Task<Dictionary<string, string>> RequestPrintJob(string jobID, string jobUniqueId, string hpjpkgFilePath, string jobStatusMonitor)
        {
            return SendCommandAsync(CMD.CMDKEY_REQUEST_PRINT_JOB,
                AppServiceCommandKey.Delivery.JobID, jobID,
                AppServiceCommandKey.Delivery.JobUniqueID, jobUniqueId,
                AppServiceCommandKey.Delivery.PackageFile, hpjpkgFilePath,
                AppServiceCommandKey.Delivery.JobStatusMonitor, jobStatusMonitor);
        }

        /// <summary>
        /// The mode arrives at the app as the text "True" or "False".
        /// </summary>
        public Task<Dictionary<string, string>> RequestSetPrivatePickup(XElement pt, bool mode)
        {
            return SendCommandAsync(CMD.CMDKEY_SET_PRIVATE_PICKUP,
                AppServiceCommandKey.PrivatePickup.PT, pt,
                AppServiceCommandKey.PrivatePickup.Mode, mode);
        }

        /// <summary>
        /// Both the call and the flag must succeed. A failed connection, a non-"Success" result, or
        /// a "Value" that does not parse as true each give false.
        /// </summary>
        public async Task<bool> IsSupportedCommand(string commandName)
        {
            Dictionary<string, string> reply = await SendCommandAsync(CMD.CMDKEY_IS_SUPPORTED_COMMAND, AppServiceCommandKey.Device.CommandName, commandName);
            return IsSuccess(reply) && IsTrue(reply, "Value");
        }

        /// <summary>
        /// The reply is returned unchanged, and the caller decides how to read it.
        /// </summary>
        public Task<Dictionary<string, string>> IsOptimizationRequired(string uuid)
        {
            return SendCommandAsync(CMD.CMDKEY_IS_OPTIMIZATION_REQUIRED, AppServiceCommandKey.PrivatePickup.PrinterUUID, uuid);
        }

        public Task<Dictionary<string, string>> GetPrivatePickupControlSetting(XElement pt)
        {
            return SendCommandAsync(CMD.CMDKEY_GET_PRIVATE_PICKUP_CONTROL_SETTING, AppServiceCommandKey.PrivatePickup.PT, pt);
        }

        /// <summary>
        /// The reply is discarded. The Task completes once the app has answered, but a failure is
        /// only visible in the log.
        /// </summary>
        public Task SetOptimize(string uuid)
        {
            return SendCommandAsync(CMD.CMDKEY_SET_OPTIMIZE, AppServiceCommandKey.PrivatePickup.PrinterUUID, uuid);
        }

        public async Task<bool> ReloadDeviceCap(XElement pt)
        {
            // This is true only when the reply's "Result" is exactly "Success".
            return IsSuccess(await SendCommandAsync(CMD.CMDKEY_RELOAD_DEVICE_CAP, AppServiceCommandKey.PrivatePickup.PT, pt));
        }

        public async Task<bool> ReloadDeviceCapTask()
        {
            // This is the same check as ReloadDeviceCap, but no ticket is sent.
            return IsSuccess(await SendCommandAsync(CMD.CMDKEY_RELOAD_DEVICE_CAP_TASK));
        }

        /// <summary>
        /// The app's token for the scope and printer; empty when it gives none.
        /// </summary>
        public async Task<string> RequestDeviceToken(string scope, string printerUUID)
        {
            Dictionary<string, string> reply = await SendCommandAsync(CMD.CMDKEY_GET_DEVICE_TOKEN,
                AppServiceCommandKey.Device.Scope, scope,
                AppServiceCommandKey.PrivatePickup.PrinterUUID, printerUUID);
            string token;
            // The ternary covers the whole condition, so a failed call, a missing token key or a
            // null token value all give an empty string, never null.
            return IsSuccess(reply) && reply.TryGetValue(AppServiceCommandKey.Device.Token, out token) ? token ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// The app's status JSON for a remote printer ("state", "state-reasons"); throws when it
        /// gives none.
        /// </summary>
        public async Task<string> RequestRemotePrinterStatus(string uuid)
        {
            Dictionary<string, string> reply = await SendCommandAsync(CMD.CMDKEY_GET_REMOTE_PRINTER_STATUS, AppServiceCommandKey.PrivatePickup.PrinterUUID, uuid);
            // A failed connection or delivery fills only "Result" and "Reason", so this indexer
            // then throws KeyNotFoundException instead of returning a status.
            return reply["Value"];
        }

        /// <summary>
        /// Asks the app to find the ticket's printer on the local network: the ticket with its
        /// current address, and whether it was found.
        /// </summary>
        public async Task<Tuple<XElement, bool>> RequestFindPrinter(XElement pt)
        {
            Dictionary<string, string> reply = await SendCommandAsync(CMD.CMDKEY_FIND_PRINTER, AppServiceCommandKey.PrivatePickup.PT, pt);
            string updatedPT;
            // A failed call or a missing ticket gives (null, false), so callers must check Item1
            // for null. A returned ticket that is not well-formed XML makes XElement.Parse throw.
            return IsSuccess(reply) && reply.TryGetValue(AppServiceCommandKey.PrivatePickup.PT, out updatedPT)
                ? Tuple.Create(XElement.Parse(updatedPT), IsTrue(reply, "Value"))
                : Tuple.Create<XElement, bool>(null, false);
        }
        #endregion
    }
}
