/*
 * Drives UCDEInteroper's companion-app calls against the static CompanionApp model, whose selected
 * printer, installation, opt-in, running state and last activation the tests set or inspect. Each
 * test starts from NewUCDEInteroper, which calls CompanionApp.Reset, so settings from an earlier
 * test do not carry over. Because that state is static, the ExtLib collection runs these classes
 * one at a time. Results come back as booleans, strings or string dictionaries, which the asserts
 * read by AppServiceCommandKey entries or by plain keys.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using CompanionAppStandIn;
using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Model;
using IXVEVO.UCDE.Shared;
using Xunit;
using static IXVEVO.Tests.ExtLib.ExtLibTestKit;

namespace IXVEVO.Tests.ExtLib
{
    /// <summary>Job 1: companion-app services through UCDEInteroper and its app-service interopers.</summary>
    [Collection("ExtLib")]
    public class CompanionServicesTests
    {
        [Fact]
        public async Task GetDestinationFromAppSRV_LaunchesApp_ReturnsPickedPrinterInTicket_ThenTerminates()
        {
            // A new interoper also resets CompanionApp, so the selected printer must be set after
            // this call.
            var ucde = NewUCDEInteroper();
            CompanionApp.SelectedPrinterUUID = Office;
            var env = new XElement("ENV", new XElement("JOB_ID", "job-7"));
            // The ticket starts with an empty printer UUID, and the ENV element carries the job id
            // that should reach the app's activation query.
            var arg = new DiscoveryArgument(new XmlDocumentArgument("PT", Ticket(""), 0), new XmlDocumentArgument("ENV", env, 0), true);

            var result = await ucde.GetDestinationFromAppSRV(arg);

            Assert.True(result.DialogResult);
            Assert.Equal("Office Printer", result.Deviceinfo);
            Assert.True(result.IsSaveCurrentValue);
            Assert.True(result.IsUpdated);
            // The returned ticket must now name the Office printer and count as
            // destination-selected.
            Assert.Equal(Office, PrinterUUIDOf(result.PT));
            Assert.True(UCDEServiceMain.IsDestinationSelected(XElement.Parse(result.PT)));
            Assert.Contains("jobId=job-7", CompanionApp.LastActivation.Query);
            // The call launches the app and also closes it again before returning.
            Assert.False(CompanionApp.IsRunning);
        }

        [Fact]
        public async Task GetDestination_UserCancels_GivesNoDialogResultAndNoTicket()
        {
            var ucde = NewUCDEInteroper();
            // No printer is selected here, and the result then has DialogResult false and a null
            // PT.
            var result = await ucde.GetDestinationFromAppSRV(Ticket(""), new XElement("ENV"), false);
            Assert.False(result.DialogResult);
            Assert.Null(result.PT);
        }

        [Fact]
        public async Task LaunchSmartApp_WithoutEnv_LaunchesTheApp()
        {
            var ucde = NewUCDEInteroper();
            // An empty string means the launch succeeded. The second terminate reports that the
            // app is no longer running.
            Assert.Equal(string.Empty, await ucde.LaunchSmartApp());
            Assert.True(CompanionApp.IsRunning);
            Assert.Equal("[Success] TryTerminateApp", await ucde.TryTerminateApp());
            Assert.Equal("[Failed] TryTerminateApp_NotRunning", await ucde.TryTerminateApp());
        }

        [Theory]
        [InlineData(true, "True")]
        [InlineData(false, "False")]
        public async Task CheckIsAppInstalled_FollowsInstallation(bool installed, string expected)
        {
            var ucde = NewUCDEInteroper();
            // The installed flag comes back as the text "True" or "False".
            CompanionApp.IsInstalled = installed;
            Assert.Equal(expected, await ucde.CheckIsAppInstalled());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task GetUserOptedIn_ReadsTheAppsValue(bool optedIn)
        {
            var ucde = NewUCDEInteroper();
            CompanionApp.UserOptedIn = optedIn;
            Assert.Equal(optedIn, await ucde.GetUserOptedIn());
        }

        [Fact]
        public async Task GetUserOptedIn_AppMissing_IsFalse()
        {
            var ucde = NewUCDEInteroper();
            // With the app missing, the result is false whatever opt-in value the app holds.
            CompanionApp.IsInstalled = false;
            Assert.False(await ucde.GetUserOptedIn());
        }

        [Fact]
        public async Task PrivatePickup_SetThenReadBack_ChangesTheTicket()
        {
            var ucde = NewUCDEInteroper();
            // Setting private pickup on the Home ticket succeeds and returns a changed ticket
            // under the PT key. The same call on the Office ticket fails, and its control setting
            // reads "False".
            Dictionary<string, string> set = await ucde.SetPrivatePickup(Ticket(Home), true);
            Assert.Equal("Success", set["Result"]);
            Assert.Contains("PrivatePickup", set[AppServiceCommandKey.PrivatePickup.PT]);

            var updated = await ucde.GetUpdatedPrivatePickupTicketFromAppSRV(Ticket(Home), Home);
            Assert.True(updated.IsChanged);
            Assert.Contains("PrivatePickup", updated.PT.ToString());

            Assert.Equal("Failed", (await ucde.SetPrivatePickup(Ticket(Office), true))["Result"]);
            var control = await ucde.GetPrivatePickupControlSetting(Ticket(Office));
            Assert.Equal("False", control["Value"]);
        }

        [Fact]
        public async Task Optimization_RequiredUntilSet()
        {
            var ucde = NewUCDEInteroper();
            // Home reports the "Tenant" role and needs optimization until SetOptimize has been
            // called for it.
            var before = await ucde.IsOptimizationRequired(Home);
            Assert.Equal("Tenant", before[AppServiceCommandKey.PrivatePickup.Role]);
            Assert.Equal("True", before[AppServiceCommandKey.PrivatePickup.IsOptimizeRequired]);
            await ucde.SetOptimize(Home);
            Assert.Equal("False", (await ucde.IsOptimizationRequired(Home))[AppServiceCommandKey.PrivatePickup.IsOptimizeRequired]);
        }

        /// <summary>
        /// The command key is a constant, so it can appear in an attribute.
        /// </summary>
        [Theory]
        [InlineData(AppServiceCommandFactory<object>.CMDKEY_GET_DEVICE_TOKEN, true)]
        [InlineData("NoSuchCommand", false)]
        public async Task IsSupportedCommand_AsksTheApp(string command, bool expected)
        {
            Assert.Equal(expected, await NewUCDEInteroper().IsSupportedCommand(command));
        }

        [Fact]
        public void GetRemoteStatus_MapsReasonsToDeliveryCodes()
        {
            var ucde = NewUCDEInteroper();
            // Each failure reason maps to its own code string, and a null reason gives "12".
            Assert.Equal("7", ucde.getRemoteStatus("LoginFailed"));
            Assert.Equal("13", ucde.getRemoteStatus("RequestJobRepositoryFailed"));
            Assert.Equal("14", ucde.getRemoteStatus("SavePrintDataFailed"));
            Assert.Equal("12", ucde.getRemoteStatus(null));
        }
    }
}
