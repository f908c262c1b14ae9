// Stands in for the companion UWP app (Windows only) that answers the driver extension over the app-service
// connection. It answers each command from the request and its own small data (the printer list and a few
// settings), keeps the launched/terminated state, hands out job repositories under its package folder and
// "prints" received job packages by checking them against the printer list. Commands are looked up by name in
// InProcessCommands / SidecarCommands, so more commands can be added beside the ones here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.UCDE.JobPackaging;
using IXVEVO.UCDE.Shared;
using Newtonsoft.Json;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using CMD = IXVEVO.UCDE.Shared.AppServiceCommandFactory<object>;

namespace CompanionAppStandIn
{
    public static class CompanionApp
    {
        private static readonly XNamespace Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private const string Ns0000 = "http://schemas.hp.com/ptpc/2006/1";

        #region - App data
        public static readonly List<StandInPrinter> Printers = new List<StandInPrinter>();
        public static bool IsInstalled;
        public static bool IsRunning;
        public static Uri LastActivation;
        /// <summary>The printer the user picks in the destination picker; null means the user cancels.</summary>
        public static string SelectedPrinterUUID;
        public static bool UserOptedIn;
        /// <summary>Whether a printed job package is kept (the "Value" of the print reply).</summary>
        public static bool SaveCloudJob;
        public static readonly List<string> PrintedJobs = new List<string>();

        public static readonly Dictionary<string, Func<ValueSet, ValueSet>> InProcessCommands = new Dictionary<string, Func<ValueSet, ValueSet>>
        {
            { CMD.CMDKEY_GET_DESTINATION, GetDestination },
            { CMD.CMDKEY_GET_UPDATED_PRIVATE_PICKUP_TICKET, GetUpdatedPrivatePickupTicket },
            { CMD.CMDKEY_TERMINATE_APP, r => Reply(IsRunning && !(IsRunning = false), "NotRunning") },
            { CMD.CMDKEY_GET_USER_OPTED_IN, r => Reply(true, null, "Value", UserOptedIn) },
        };

        public static readonly Dictionary<string, Func<ValueSet, ValueSet>> SidecarCommands = new Dictionary<string, Func<ValueSet, ValueSet>>
        {
            { CMD.CMDKEY_REQUEST_JOB_REPOSITORY, RequestJobRepository },
            { CMD.CMDKEY_REQUEST_PRINT_JOB, RequestPrintJob },
            { CMD.CMDKEY_SET_PRIVATE_PICKUP, SetPrivatePickup },
            { CMD.CMDKEY_IS_SUPPORTED_COMMAND, r => Reply(true, null, "Value", InProcessCommands.ContainsKey(Text(r, AppServiceCommandKey.Device.CommandName)) || SidecarCommands.ContainsKey(Text(r, AppServiceCommandKey.Device.CommandName))) },
            { CMD.CMDKEY_IS_OPTIMIZATION_REQUIRED, r => WithPrinter(Text(r, AppServiceCommandKey.PrivatePickup.PrinterUUID), p => Reply(true, null, AppServiceCommandKey.PrivatePickup.Role, p.Role, AppServiceCommandKey.PrivatePickup.IsOptimizeRequired, p.OptimizeRequired)) },
            { CMD.CMDKEY_GET_PRIVATE_PICKUP_CONTROL_SETTING, r => WithPrinter(PrinterUUIDOf(r), p => Reply(true, null, "Value", p.PrivatePickupSettable, AppServiceCommandKey.PrivatePickup.Mode, p.PrivatePickup)) },
            { CMD.CMDKEY_SET_OPTIMIZE, r => WithPrinter(Text(r, AppServiceCommandKey.PrivatePickup.PrinterUUID), p => Reply(!(p.OptimizeRequired = false), null)) },
            { CMD.CMDKEY_RELOAD_DEVICE_CAP, r => WithPrinter(PrinterUUIDOf(r), p => Reply(true, null)) },
            { CMD.CMDKEY_RELOAD_DEVICE_CAP_TASK, r => Reply(Printers.Count > 0, "NoPrinter") },
            { CMD.CMDKEY_GET_DEVICE_TOKEN, GetDeviceToken },
            { CMD.CMDKEY_GET_REMOTE_PRINTER_STATUS, r => WithPrinter(Text(r, AppServiceCommandKey.PrivatePickup.PrinterUUID), p => Reply(true, null, "Value", new Newtonsoft.Json.Linq.JObject { ["state"] = p.Status, ["state-reasons"] = new Newtonsoft.Json.Linq.JArray(p.StateReasons.Select(s => new Newtonsoft.Json.Linq.JObject { ["reason"] = s })) }.ToString())) },
            { CMD.CMDKEY_FIND_PRINTER, FindPrinter },
        };

        static CompanionApp()
        {
            Reset();
        }

        /// <summary>Back to a freshly installed app with its two sample printers.</summary>
        public static void Reset()
        {
            Printers.Clear();
            Printers.Add(new StandInPrinter { Name = "Office Printer", UUID = "0d5e1a0c-1f6b-4c55-9a0e-4a4f4b8a1001", IPAddress = "192.0.2.10", Location = "Floor 2", Organization = "Sample Office", AccountType = "SMB" });
            Printers.Add(new StandInPrinter { Name = "Home Printer", UUID = "0d5e1a0c-1f6b-4c55-9a0e-4a4f4b8a1002", Location = "Home", Role = "Tenant", PrivatePickupSettable = true, OptimizeRequired = true });
            IsInstalled = true;
            IsRunning = false;
            LastActivation = null;
            SelectedPrinterUUID = null;
            UserOptedIn = false;
            SaveCloudJob = false;
            PrintedJobs.Clear();
        }

        /// <summary>The app's folder under %LOCALAPPDATA%\Packages.</summary>
        public static string PackageFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Packages", UCDEConstants.HPSmartPackageFamillyName); }
        }
        #endregion

        #region - Entry points used by the WinRT stand-ins
        public static bool Activate(Uri uri)
        {
            if (!IsInstalled || uri == null || uri.Scheme != UCDEConstants.AppUriScheme)
            {
                return false;
            }
            IsRunning = true;
            LastActivation = uri;
            return true;
        }

        public static AppServiceConnectionStatus Open(string packageFamilyName, string appServiceName)
        {
            if (!IsInstalled || packageFamilyName != UCDEConstants.HPSmartPackageFamillyName)
            {
                return AppServiceConnectionStatus.AppNotInstalled;
            }
            return Commands(appServiceName) == null ? AppServiceConnectionStatus.AppServiceUnavailable : AppServiceConnectionStatus.Success;
        }

        public static ValueSet Handle(string appServiceName, ValueSet request)
        {
            Func<ValueSet, ValueSet> handler;
            if (!Commands(appServiceName).TryGetValue(Text(request, AppServiceCommandKey.Command) ?? string.Empty, out handler))
            {
                return Reply(false, "UnsupportedCommand");
            }
            try
            {
                lock (Printers)
                {
                    return handler(request);
                }
            }
            catch (Exception e)
            {
                return Reply(false, e.Message);
            }
        }
        #endregion

        #region - Commands
        private static ValueSet GetDestination(ValueSet request)
        {
            if (!IsRunning || LastActivation == null || !LastActivation.Query.Contains("destination"))
            {
                return Reply(false, "AppNotLaunched");
            }
            XElement pt = XElement.Parse(Text(request, AppServiceCommandKey.Destination.PT));
            StandInPrinter printer = Printers.FirstOrDefault(p => p.UUID == SelectedPrinterUUID);
            if (printer == null)
            {
                return Reply(true, null, AppServiceCommandKey.Destination.DialogResult, false, AppServiceCommandKey.Destination.DeviceInfo, string.Empty);
            }
            bool isUpdated = GetPrinterUUID(pt) != printer.UUID;
            SetProperty(pt, "JobPrinterUUID", printer.UUID);
            SetProperty(pt, "DestName", printer.Name);
            SetProperty(pt, "Printer_Location", printer.Location);
            SetProperty(pt, "Organization", printer.Organization);
            SetProperty(pt, "Account_Type", printer.AccountType);
            SetOption(pt, "JobDestination", string.IsNullOrEmpty(printer.IPAddress) ? "PushToClient" : "LocalNW_Device");
            SetParameterInit(pt, "JobLocalNW_Device_IPAddress", printer.IPAddress);
            return Reply(true, null,
                AppServiceCommandKey.Destination.DialogResult, true,
                AppServiceCommandKey.Destination.DeviceInfo, printer.Name,
                AppServiceCommandKey.Destination.PT, pt.ToString(),
                AppServiceCommandKey.Destination.IsSave, Text(request, AppServiceCommandKey.Destination.IsSave),
                AppServiceCommandKey.Destination.IsUpdated, isUpdated);
        }

        private static ValueSet GetUpdatedPrivatePickupTicket(ValueSet request)
        {
            return WithPrinter(Text(request, AppServiceCommandKey.PrivatePickup.PrinterUUID), p =>
            {
                XElement pt = XElement.Parse(Text(request, AppServiceCommandKey.PrivatePickup.PT));
                bool changed = SetParameterInit(pt, "JobCloudDeliveryType", p.PrivatePickup ? "PrivatePickup" : "PrintAnywhere");
                return Reply(true, null, AppServiceCommandKey.PrivatePickup.PT, pt.ToString(), AppServiceCommandKey.PrivatePickup.IsChanged, changed);
            });
        }

        private static ValueSet SetPrivatePickup(ValueSet request)
        {
            return WithPrinter(PrinterUUIDOf(request), p =>
            {
                if (!p.PrivatePickupSettable)
                {
                    return Reply(false, "PrivatePickupNotSettable");
                }
                p.PrivatePickup = bool.Parse(Text(request, AppServiceCommandKey.PrivatePickup.Mode));
                XElement pt = XElement.Parse(Text(request, AppServiceCommandKey.PrivatePickup.PT));
                SetParameterInit(pt, "JobCloudDeliveryType", p.PrivatePickup ? "PrivatePickup" : "PrintAnywhere");
                return Reply(true, null, AppServiceCommandKey.PrivatePickup.PT, pt.ToString());
            });
        }

        private static ValueSet RequestJobRepository(ValueSet request)
        {
            if (string.IsNullOrEmpty(Text(request, AppServiceCommandKey.Delivery.JobName)))
            {
                return Reply(false, "RequestJobRepositoryFailed");
            }
            string jobUniqueId = Guid.NewGuid().ToString("N");
            string location = Path.Combine(PackageFolder, "LocalState", "PrintBox", jobUniqueId);
            Directory.CreateDirectory(location);
            return Reply(true, null, AppServiceCommandKey.Delivery.Location, location, AppServiceCommandKey.Delivery.JobID, jobUniqueId);
        }

        /// <summary>Prints the package when its ticket names a printer of the list that is not offline.</summary>
        private static ValueSet RequestPrintJob(ValueSet request)
        {
            var package = JsonConvert.DeserializeObject<DeliveryJsonProperties>(File.ReadAllText(Text(request, AppServiceCommandKey.Delivery.PackageFile)));
            XElement pt = XElement.Load(Path.Combine(package.SourcePath, package.DefaultPrintTicketFile));
            StandInPrinter printer = Printers.FirstOrDefault(p => p.UUID == GetPrinterUUID(pt));
            if (printer == null || printer.Status == "Offline")
            {
                return Reply(false, "PrinterNotAvailable");
            }
            PrintedJobs.Add(Text(request, AppServiceCommandKey.Delivery.JobUniqueID));
            return Reply(true, null, AppServiceCommandKey.Delivery.SaveCloudJob, SaveCloudJob);
        }

        /// <summary>Finds the ticket's printer on the local network: its current address when it is reachable there.</summary>
        private static ValueSet FindPrinter(ValueSet request)
        {
            return WithPrinter(PrinterUUIDOf(request), p =>
            {
                bool found = !string.IsNullOrEmpty(p.IPAddress) && p.Status != "Offline";
                XElement pt = XElement.Parse(Text(request, AppServiceCommandKey.PrivatePickup.PT));
                if (found)
                {
                    SetParameterInit(pt, "JobLocalNW_Device_IPAddress", p.IPAddress);
                }
                return Reply(true, null, "Value", found, AppServiceCommandKey.PrivatePickup.PT, pt.ToString());
            });
        }

        private static ValueSet GetDeviceToken(ValueSet request)
        {
            if (string.IsNullOrEmpty(Text(request, AppServiceCommandKey.Device.Scope)))
            {
                return Reply(false, "NoScope");
            }
            return WithPrinter(Text(request, AppServiceCommandKey.PrivatePickup.PrinterUUID), p =>
                Reply(true, null, AppServiceCommandKey.Device.Token, p.DeviceToken = p.DeviceToken ?? Convert.ToBase64String(Guid.NewGuid().ToByteArray())));
        }
        #endregion

        #region - Helpers
        private static Dictionary<string, Func<ValueSet, ValueSet>> Commands(string appServiceName)
        {
            return appServiceName == UCDEConstants.InProcessAppServiceName ? InProcessCommands
                : appServiceName == UCDEConstants.SidecarAppServiceName ? SidecarCommands : null;
        }

        private static ValueSet WithPrinter(string uuid, Func<StandInPrinter, ValueSet> action)
        {
            StandInPrinter printer = Printers.FirstOrDefault(p => p.UUID == uuid);
            return printer == null ? Reply(false, "PrinterNotAvailable") : action(printer);
        }

        /// <summary>A reply with "Result" (and "Reason" on failure) plus name/value pairs as text.</summary>
        public static ValueSet Reply(bool success, string reason, params object[] pairs)
        {
            var reply = new ValueSet { { "Result", success ? "Success" : "Failed" } };
            if (!success)
            {
                reply["Reason"] = reason;
            }
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                reply[(string)pairs[i]] = pairs[i + 1]?.ToString();
            }
            return reply;
        }

        public static string Text(ValueSet request, string key)
        {
            object value;
            return request != null && request.TryGetValue(key, out value) ? value?.ToString() : null;
        }

        private static string PrinterUUIDOf(ValueSet request)
        {
            return GetPrinterUUID(XElement.Parse(Text(request, AppServiceCommandKey.PrivatePickup.PT)));
        }

        public static string GetPrinterUUID(XElement pt)
        {
            return UCDEProperties(pt, false)?.Elements(Psf + "Property").FirstOrDefault(e => (string)e.Attribute("name") == "ns0000:JobPrinterUUID")?.Element(Psf + "Value")?.Value;
        }

        private static XElement UCDEProperties(XElement pt, bool create)
        {
            XElement node = pt.Elements(Psf + "Property").FirstOrDefault(e => (string)e.Attribute("name") == "ns0000:UCDEProperties");
            if (node == null && create)
            {
                pt.Add(node = new XElement(Psf + "Property", new XAttribute("name", "ns0000:UCDEProperties")));
            }
            return node;
        }

        private static void SetProperty(XElement pt, string name, string value)
        {
            SetValue(UCDEProperties(pt, true), "Property", name, value);
        }

        /// <summary>Sets a ParameterInit value; true when the value changed.</summary>
        public static bool SetParameterInit(XElement pt, string name, string value)
        {
            return SetValue(pt, "ParameterInit", name, value);
        }

        private static bool SetValue(XElement parent, string kind, string name, string value)
        {
            XElement node = parent.Elements(Psf + kind).FirstOrDefault(e => (string)e.Attribute("name") == "ns0000:" + name);
            if (node == null)
            {
                EnsurePrefixes(parent);
                parent.Add(node = new XElement(Psf + kind, new XAttribute("name", "ns0000:" + name)));
            }
            string old = node.Element(Psf + "Value")?.Value;
            node.SetElementValue(Psf + "Value", value ?? string.Empty);
            node.Element(Psf + "Value").SetAttributeValue(Xsi + "type", "xsd:string");
            return old != (value ?? string.Empty);
        }

        private static void SetOption(XElement pt, string feature, string option)
        {
            XElement node = pt.Elements(Psf + "Feature").FirstOrDefault(e => (string)e.Attribute("name") == "ns0000:" + feature);
            if (node == null)
            {
                EnsurePrefixes(pt);
                pt.Add(node = new XElement(Psf + "Feature", new XAttribute("name", "ns0000:" + feature)));
            }
            node.SetElementValue(Psf + "Option", string.Empty);
            node.Element(Psf + "Option").SetAttributeValue("name", "ns0000:" + option);
        }

        private static void EnsurePrefixes(XElement node)
        {
            XElement root = node.AncestorsAndSelf().Last();
            if (root.GetPrefixOfNamespace(Ns0000) == null)
            {
                root.SetAttributeValue(XNamespace.Xmlns + "ns0000", Ns0000);
            }
            if (root.GetPrefixOfNamespace(Xsi) == null)
            {
                root.SetAttributeValue(XNamespace.Xmlns + "xsi", Xsi.NamespaceName);
            }
            if (root.GetPrefixOfNamespace("http://www.w3.org/2001/XMLSchema") == null)
            {
                root.SetAttributeValue(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema");
            }
        }
        #endregion
    }
}
