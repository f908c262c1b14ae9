using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.UCDE.Shared;
using Windows.ApplicationModel.AppService;
using CMD = IXVEVO.UCDE.Shared.AppServiceCommandFactory<object>;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Talks to the companion app's in-process app service: installation check, destination
    /// picker, private-pickup ticket, opt-in and termination.
    /// </summary>
    internal class InProcessAppServiceInteroper : AppServiceInteroperBase
    {
        #region - Constructor
        public InProcessAppServiceInteroper() : base(UCDEConstants.InProcessAppServiceName)
        {
        }
        #endregion

        #region - Public method
        /// <summary>
        /// True unless opening the app's service reports the app as not installed.
        /// </summary>
        public async Task<bool> CheckIsAppInstalled()
        {
            using (AppServiceConnection connection = CreateConnection())
            {
                return await connection.OpenAsync() != AppServiceConnectionStatus.AppNotInstalled;
            }
        }

        /// <summary>
        /// Lets the app's picker choose the destination. A failed call or a cancelled picker gives
        /// DialogResult false, with the failure reason (or the app's device info) as Deviceinfo.
        /// </summary>
        public async Task<DestinationDeviceInfoArgument> GetDestination(XElement pt, XElement envInfo, bool isSave)
        {
            Dictionary<string, string> reply = await SendCommandAsync(CMD.CMDKEY_GET_DESTINATION,
                AppServiceCommandKey.Destination.PT, pt,
                AppServiceCommandKey.Destination.EnvInfo, envInfo,
                AppServiceCommandKey.Destination.IsSave, isSave);

            if (!IsSuccess(reply))
            {
                string reason;
                reply.TryGetValue("Reason", out reason);
                return new DestinationDeviceInfoArgument(reason ?? string.Empty, false, isSave, null, false);
            }

            string deviceInfo, ticket;
            reply.TryGetValue(AppServiceCommandKey.Destination.DeviceInfo, out deviceInfo);
            reply.TryGetValue(AppServiceCommandKey.Destination.PT, out ticket);
            return new DestinationDeviceInfoArgument(deviceInfo ?? string.Empty,
                IsTrue(reply, AppServiceCommandKey.Destination.DialogResult),
                IsTrue(reply, AppServiceCommandKey.Destination.IsSave),
                ticket,
                IsTrue(reply, AppServiceCommandKey.Destination.IsUpdated));
        }

        /// <summary>
        /// The ticket with the printer's current private-pickup setting; the unchanged ticket when
        /// the app gives none.
        /// </summary>
        public async Task<PrivatePickupAppServiceResult> GetUpdatedPrivatePickupTicket(XElement inPT, string printerUUID)
        {
            Dictionary<string, string> reply = await SendCommandAsync(CMD.CMDKEY_GET_UPDATED_PRIVATE_PICKUP_TICKET,
                AppServiceCommandKey.PrivatePickup.PT, inPT,
                AppServiceCommandKey.PrivatePickup.PrinterUUID, printerUUID);

            string ticket;
            if (!IsSuccess(reply) || !reply.TryGetValue(AppServiceCommandKey.PrivatePickup.PT, out ticket))
            {
                return new PrivatePickupAppServiceResult(inPT, false);
            }
            return new PrivatePickupAppServiceResult(XElement.Parse(ticket), IsTrue(reply, AppServiceCommandKey.PrivatePickup.IsChanged));
        }

        public Task<Dictionary<string, string>> TryTerminateApp()
        {
            return SendCommandAsync(CMD.CMDKEY_TERMINATE_APP);
        }

        public Task<Dictionary<string, string>> GetUserOptedIn()
        {
            return SendCommandAsync(CMD.CMDKEY_GET_USER_OPTED_IN);
        }
        #endregion
    }
}
