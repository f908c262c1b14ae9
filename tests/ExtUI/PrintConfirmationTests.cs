/*
 * Exercises the print confirmation model and view model without their windows. Ticket builds an
 * XElement print ticket. Model builds a PTModel by reflection: it allocates it without running a
 * constructor, fills private fields, then calls its private Parse. AddPrinter resets CompanionApp
 * and adds one printer, which the model, UIOLibInteroper and the view model then read. The tests
 * cover the static ticket readers and writers, the values Parse fills, remote and local status
 * reports, and what the view model shows after a status refresh.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;
using CompanionAppStandIn;
using IXVEVO.OneDriver.Log4NetLogger;
using IXVEVO.OneDriver.MUILib;
using IXVEVO.RALSATO.V4.Ext.Lib;
using IXVEVO.RALSATO.V4.Ext.Lib.Interoper;
using IXVEVO.RALSATO.V4.Ext.Lib.Model;
using IXVEVO.RALSATO.V4.Ext.Lib.ViewModel;
using IXVEVO.Tests.ExtLib;
using Xunit;

namespace IXVEVO.Tests.ExtUI
{
    /// <summary>
    /// The print confirmation dialog's model and view model (the windows are WPF and only read):
    /// ticket readers, remote and local printer status through the companion-app and device
    /// stand-ins, and what the view model shows.
    /// </summary>
    [Collection("ExtLib")]
    public class PrintConfirmationTests
    {
        private const string Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        /// <summary>
        /// The URI bound to the ns0000 prefix that every name attribute in these tickets uses.
        /// </summary>
        private const string Ns0000 = "http://schemas.hp.com/ptpc/2006/1";
        /// <summary>
        /// One interoper for the whole class, shared by every model Model builds.
        /// </summary>
        private static readonly UCDEInteroper _UCDEInteroper = ExtLibTestKit.NewUCDEInteroper();

        /// <summary>
        /// A ticket with a JobDestination option, UCDEProperties ("P:Name=Value") and
        /// ParameterInits ("I:Name=Value").
        /// </summary>
        private static XElement Ticket(string destination, params string[] items)
        {
            XNamespace psf = Psf;
            var ucde = new XElement(psf + "Property", new XAttribute("name", "ns0000:UCDEProperties"));
            var pt = new XElement(psf + "PrintTicket", new XAttribute(XNamespace.Xmlns + "psf", Psf), new XAttribute(XNamespace.Xmlns + "ns0000", Ns0000),
                new XElement(psf + "Feature", new XAttribute("name", "ns0000:JobDestination"), new XElement(psf + "Option", new XAttribute("name", "ns0000:" + destination))),
                ucde);
            foreach (string item in items)
            {
                // Substring(2) drops the "P:" or "I:" tag, and the split stops at the first '='.
                // "P:DestName=Office" gives name DestName and value Office, while
                // "P:PrinterDisplayName=" gives an empty value.
                string[] parts = item.Substring(2).Split(new[] { '=' }, 2);
                // Items tagged 'P' go under UCDEProperties. Every other item becomes a
                // ParameterInit directly under the PrintTicket root.
                var node = new XElement(psf + (item[0] == 'P' ? "Property" : "ParameterInit"), new XAttribute("name", "ns0000:" + parts[0]), new XElement(psf + "Value", parts[1]));
                (item[0] == 'P' ? ucde : pt).Add(node);
            }
            return pt;
        }

        /// <summary>
        /// PTModel as its constructor builds it, with the UCDEInteroper the Ext.Lib tests make
        /// (its own constructor's TelemetryInteroper queries WMI, which Mono lacks).
        /// </summary>
        private static PTModel Model(XElement pt, string uuid)
        {
            // GetUninitializedObject runs no constructor, so every field stays at its default
            // until set below.
            var model = (PTModel)FormatterServices.GetUninitializedObject(typeof(PTModel));
            foreach (var field in new[] { Tuple.Create("_PTXml", (object)pt), Tuple.Create("_UUID", (object)uuid), Tuple.Create("_Log", (object)Logger.GetGeneralLogger()) })
            {
                // Fields are looked up by name. If a name is not found, GetField returns null and
                // this line throws.
                typeof(PTModel).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, field.Item2);
            }
            typeof(PTModel).GetField("_UCDEInteroper", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, _UCDEInteroper);
            // Parse runs last, after all four fields are set. It takes no arguments, hence the
            // null.
            typeof(PTModel).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(model, null);
            return model;
        }

        private static StandInPrinter AddPrinter(string status, string ip, params string[] reasons)
        {
            // Every call makes a new UUID and the name "Test " plus the status. The app is reset
            // before this printer is added.
            var printer = new StandInPrinter { Name = "Test " + status, UUID = Guid.NewGuid().ToString(), IPAddress = ip, Status = status, StateReasons = reasons.ToList() };
            CompanionApp.Reset();
            CompanionApp.Printers.Add(printer);
            return printer;
        }

        /// <summary>
        /// "True" reads as true throughout. "bogus" reads as false for the first two readers, but
        /// GetShowPrintingTo throws FormatException. The null row omits all three properties, and
        /// they read as false.
        /// </summary>
        [Theory]
        [InlineData("True", true, true)]
        [InlineData("false", false, false)]
        [InlineData("bogus", false, null)]
        [InlineData(null, false, false)]
        public void TicketFlags_ReadAsTheDialogDecidesWhetherToShow(string value, bool newEnv, bool? showPrintingTo)
        {
            // Without a value the ticket carries none of the three properties; otherwise all three
            // get the same value.
            XElement pt = value == null ? Ticket("PushToClient") : Ticket("PushToClient", "P:NewEnvDestAutoset=" + value, "P:ShowPrintingTo=" + value, "P:AskDestConfirmAlways=" + value);

            Assert.Equal(newEnv, PTModel.GetNewEnvDestAutoSet(pt));
            Assert.Equal(newEnv, PTModel.ParseAskDestConfirmAlways(pt));
            if (showPrintingTo == null)
            {
                Assert.Throws<FormatException>(() => PTModel.GetShowPrintingTo(pt));
            }
            else
            {
                Assert.Equal(showPrintingTo, PTModel.GetShowPrintingTo(pt));
            }
        }

        [Fact]
        public void SetAskDestConfirmAlways_RewritesAnExistingValueOnly()
        {
            // An existing "false" is rewritten to true, and reading it back shows the change.
            XElement pt = Ticket("PushToClient", "P:AskDestConfirmAlways=false");
            PTModel.SetAskDestConfirmAlways(pt, true);
            Assert.True(PTModel.ParseAskDestConfirmAlways(pt));

            // If the property is missing, the setter adds nothing; the serialized ticket is
            // compared before and after.
            XElement without = Ticket("PushToClient");
            string before = without.ToString();
            PTModel.SetAskDestConfirmAlways(without, true);
            Assert.Equal(before, without.ToString());
        }

        [Fact]
        public void Model_ReadsThePrinterCardFromTheTicket()
        {
            // The lower-case "pushtoclient" still counts as Cloud. The empty PrinterDisplayName
            // lets DestName "Office" become the display name. A missing image path comes out as
            // null, "TRUE" reads as settable, and "no" reads as not enabled.
            var model = Model(Ticket("pushtoclient", "P:PrinterDisplayName=", "P:DestName=Office", "P:Account_Type=smb", "P:Organization=Org",
                "P:Printer_Location=Floor 2", "P:DeviceImagePath=/no/such/file.png", "I:JobLocalNW_Device_IPAddress=127.0.0.7",
                "I:JobCloudDeliveryType=privatepickup", "I:JobPrivatePickupSettable=TRUE", "I:JobPrivatePickupEnabledInDashboard=no"), "uuid");

            Assert.Equal(ConnectionType.Cloud, model.ConnectionType);
            Assert.Equal("Office", model.DisplayName);
            Assert.Equal(OrganizationTypeEnum.SMB, model.OrganizationType);
            Assert.Equal("Org", model.OrganizationName);
            Assert.Equal("Floor 2", model.LocationText);
            Assert.Null(model.DeviceImagePath);
            Assert.Equal("127.0.0.7", model.IPAddress);
            Assert.True(model.PrivatePickupToggleChecked);
            Assert.True(model.IsPrivatePickupSettable);
            Assert.False(model.IsJobPrivatePickupEnabledInDashboard);

            // LocalNW_Device gives Local, and an unknown account type gives Unknown. An empty
            // settable value gives null, and the local printer is reported unavailable.
            var local = Model(Ticket("LocalNW_Device", "P:Account_Type=other", "I:JobPrivatePickupSettable="), "uuid");
            Assert.Equal(ConnectionType.Local, local.ConnectionType);
            Assert.Equal(OrganizationTypeEnum.Unknown, local.OrganizationType);
            Assert.Null(local.IsPrivatePickupSettable);
            Assert.False(local.IsLocalPrinterAvailable);
        }

        /// <summary>
        /// The printOnTheGoEnabled reason is the only warning reason with its own message,
        /// FMT_PA_UNAVAILABLE. Error shares the offline message. An unknown status, or a UUID the
        /// app does not hold, gives RemoteUnknown.
        /// </summary>
        [Theory]
        [InlineData("Ready", null, DeviceStatusEx.RemoteNormal, "DESC_STATUS_READYTOPRINT")]
        [InlineData("Offline", null, DeviceStatusEx.RemoteOffline, "DESC_ERROR_OFFLINE")]
        [InlineData("Warning", "printOnTheGoEnabled", DeviceStatusEx.RemoteWarning, "FMT_PA_UNAVAILABLE")]
        [InlineData("Warning", "tonerLow", DeviceStatusEx.RemoteWarning, "DESC_UNKNOWN")]
        [InlineData("Error", null, DeviceStatusEx.RemoteError, "DESC_ERROR_OFFLINE")]
        [InlineData("Sleeping", null, DeviceStatusEx.RemoteUnknown, "DESC_UNKNOWN")]
        [InlineData(null, null, DeviceStatusEx.RemoteUnknown, "DESC_UNKNOWN")]
        public async Task RefreshRemoteStatus_ReportsTheAppsStatus(string status, string reason, DeviceStatusEx expected, string message)
        {
            // A null status adds no printer, so the ticket names a UUID the app does not know.
            string uuid = status == null ? "not-in-the-app" : AddPrinter(status, string.Empty, reason == null ? new string[0] : new[] { reason }).UUID;
            var model = Model(Ticket("PushToClient", "P:JobPrinterUUID=" + uuid), uuid);
            var received = new TaskCompletionSource<DeviceStatusArgs>();
            // TrySetResult keeps the first report and ignores any later ones.
            model.OnDeviceStatusChanged += args => received.TrySetResult(args);

            model.RefreshRemoteStatus();

            // WhenAny with a ten-second delay fails the test instead of hanging if no status event
            // comes.
            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
            DeviceStatusArgs result = await received.Task;
            Assert.Equal(expected, result.Status);
            Assert.Equal(message, result.Message);
        }

        /// <summary>
        /// An error reason makes the status Error even when the printer says Ready, and that reason
        /// becomes the message. An Error status with no reasons gives the message "stopped".
        /// </summary>
        [Theory]
        [InlineData("Ready", new string[0], DeviceStatus.Normal, "DESC_STATUS_READYTOPRINT")]
        [InlineData("Warning", new[] { "media-low-warning" }, DeviceStatus.Warning, "media-low-warning")]
        [InlineData("Ready", new[] { "media-low-report", "media-jam-error" }, DeviceStatus.Error, "media-jam-error")]
        [InlineData("Error", new string[0], DeviceStatus.Error, "stopped")]
        [InlineData("Offline", new string[0], DeviceStatus.Offline, "DESC_ERROR_OFFLINE")]
        public void UIOLibInteroper_ReadsTheDeviceStatus(string status, string[] reasons, DeviceStatus expected, string message)
        {
            string ip = "127.0.1.1";
            AddPrinter(status, ip, reasons);

            // The device is found by the same address AddPrinter registered.
            Tuple<DeviceStatus, string> result = new UIOLibInteroper().GetStatus(ip);

            Assert.Equal(expected, result.Item1);
            Assert.Equal(message, result.Item2);
        }

        [Fact]
        public async Task ViewModel_ShowsALocalPrinterFoundAgainUnderANewAddress()
        {
            // The strings are loaded so that the status text resolves to "Ready to print".
            MUIInteroper.Instance.InitializeMUIHelper();
            StandInPrinter printer = AddPrinter("Ready", "127.0.2.2");
            XElement pt = Ticket("PushToClient", "P:JobPrinterUUID=" + printer.UUID, "P:DestName=Moved", "I:JobLocalNW_Device_IPAddress=127.0.2.1",
                "I:JobPrivatePickupEnabledInDashboard=true", "I:JobPrivatePickupSettable=false");
            var model = Model(pt, printer.UUID);
            var viewModel = new PrintConfirmationViewModel();
            var statusShown = new TaskCompletionSource<bool>();
            // The task completes when IsStatusPending turns false, that is, once a status has been
            // shown.
            viewModel.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(viewModel.IsStatusPending) && !viewModel.IsStatusPending) statusShown.TrySetResult(true); };

            viewModel.SetModel(model);
            // Straight after SetModel the status is still pending.
            Assert.True(viewModel.IsStatusPending);
            Assert.Same(statusShown.Task, await Task.WhenAny(statusShown.Task, Task.Delay(10000)));
            // Monitoring is stopped before the assertions, so no later update changes the values
            // being checked.
            viewModel.StopMonitoringStatus();

            // The new address appears both in the view model and in the model's updated ticket.
            Assert.Equal("127.0.2.2", viewModel.IPAddress);
            Assert.Equal("127.0.2.2", PTModel.ParseIPAddress(model.UpdatedPTXml));
            Assert.Equal("Ready to print", viewModel.StatusText);
            Assert.EndsWith("StatusNormal.png", viewModel.StatusImage);
            // Enabled in the dashboard makes private pickup visible, while "false" for settable
            // keeps it disabled.
            Assert.True(viewModel.IsPrivatePickupVisible);
            Assert.False(viewModel.IsPrivatePickupEnabled);
            Assert.Equal("Moved", viewModel.DisplayName);
            Assert.EndsWith("DeviceDefault.png", viewModel.DeviceImage);
        }

        [Fact]
        public void Strings_TheScreensAskForAreInTheLibrary()
        {
            MUIInteroper.Instance.InitializeMUIHelper();
            string[] keys = { "YES", "NO", "FMT_SPD_DIALOG", "HP_SMART_PRINTING", "DESC_STATUS_READYTOPRINT", "DESC_ERROR_OFFLINE", "DESC_UNKNOWN",
                "FMT_PA_UNAVAILABLE", "TITLE_OPTIMIZE_CONSENT", "DESC_OPTIMIZE_CONSENT_OWNER", "DESC_OPTIMIZE_CONSENT_TENANT", "DESC_PRIVATE_PICKUP", "DESC_PRIVATE_PICKUP_HINT" };

            // A key whose lookup gives back the key itself counts as missing from the library.
            Assert.DoesNotContain(keys, key => MUIHelper.Instance.GetString(key) == key);
            // FMT_SPD_DIALOG must keep a {0} slot for the value it is formatted with.
            Assert.Contains("{0}", MUIHelper.Instance.GetString("FMT_SPD_DIALOG"));
        }
    }
}
