/*
 * Builds a view model of a print destination from a Print Schema ticket and reports device status
 * to subscribers. The constructor reads the ticket once through XPath readers, most of which
 * swallow errors, so missing properties give false, null, empty or Unknown instead of exceptions.
 * Remote status is fetched on each RefreshRemoteStatus call, and local status is polled on a
 * background task between StartMonitoringLocalStatus and StopMonitoringStatus. When the local
 * printer reads offline, the model looks the printer up again and, on success, switches to the new
 * address, keeps the returned ticket and raises OnIPAddressChanged.
 */
namespace IXVEVO.RALSATO.V4.Ext.Lib.Model
{
    using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
    using IXVEVO.RALSATO.V4.Ext.Lib.Interoper;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public class PTModel
    {
        /// <summary>
        /// Kept by reference and read only in the constructor and during offline rediscovery, so
        /// the parsed properties do not follow later edits to the ticket.
        /// </summary>
        readonly XElement _PTXml;
        readonly string _UUID;
        /// <summary>
        /// Written on the caller's thread and read by the polling loop; setting it to false ends
        /// the loop after its current pass.
        /// </summary>
        bool _KeepStatusMonitoring;
        /// <summary>
        /// Internal and created with the instance, so code in the same assembly can replace it
        /// before any status call.
        /// </summary>
        internal UCDEInteroper _UCDEInteroper = new UCDEInteroper();
        OneDriver.Log4NetLogger.Logger _Log = OneDriver.Log4NetLogger.Logger.GetGeneralLogger();
        public PTModel(XElement ptXml, string uuid)
        {
            // The uuid is checked before the ticket, so a call with both arguments bad reports the
            // uuid.
            if (string.IsNullOrEmpty(uuid))
            {
                throw new ArgumentException("'uuid' cannot be null or empty.", nameof(uuid));
            }

            this._PTXml = ptXml ?? throw new ArgumentNullException(nameof(ptXml));

            this._UUID = uuid;

            // Stays null until an offline rediscovery returns a new ticket.
            UpdatedPTXml = null;

            // Must run after _PTXml is assigned, because every reader works on that field.
            Parse();
        }

        /// <summary>
        /// Raised by both refresh paths; during local polling it fires from a background task, and
        /// its argument can be null.
        /// </summary>
        public event DeviceStatusChangedHandler OnDeviceStatusChanged;
        public event IPAddressChangedHandler OnIPAddressChanged;

        #region PROPERTIES

        public bool AlwaysDisplayChecked { get; private set; }

        public ConnectionType ConnectionType { get; private set; }

        public string DeviceImagePath { get; private set; }

        public string DisplayName { get; private set; }

        public string IPAddress { get; private set; }

        /// <summary>
        /// Null means the ticket has no value, which is distinct from false.
        /// </summary>
        public bool? IsJobPrivatePickupEnabledInDashboard { get; private set; }

        public bool IsLocalPrinterAvailable
        {
            get
            {
                // Reflects the current address, which can change after rediscovery; the null that
                // ParseIPAddress returns for a missing node also counts as unavailable.
                return !string.IsNullOrEmpty(IPAddress);
            }
        } 

        public bool? IsPrivatePickupSettable { get; private set; }

        public string LocationText { get; private set; }

        public string OrganizationName { get; private set; }

        public OrganizationTypeEnum OrganizationType { get; private set; }

        public bool PrivatePickupToggleChecked { get; private set; }

        public XElement UpdatedPTXml { get; private set; }

        #endregion

        #region STATIC METHODS

        /// <summary>
        /// Any failure, including a missing node or text that bool.Parse rejects, is swallowed and
        /// gives false; "True" or "true" gives true.
        /// </summary>
        public static bool GetNewEnvDestAutoSet(XElement ptXml)
        {
            bool result = false;
            try
            {
                result = bool.Parse(ptXml.XPathSelectElement(@"//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:NewEnvDestAutoset']/psf:Value", PrintSchemaNamespaceManager.Instance).Value.ToString());
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Unlike the other readers it has no catch: a missing node gives false, but a value such
        /// as "yes" makes bool.Parse throw FormatException to the caller.
        /// </summary>
        public static bool GetShowPrintingTo(XElement ptXml)
        {
            bool result = false;
            XElement value = ptXml.XPathSelectElement(@"//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:ShowPrintingTo']/psf:Value", PrintSchemaNamespaceManager.Instance);
            if (value != null)
            {
                result = bool.Parse(value.Value.ToString());
            }
            return result;
        }

        public static bool ParseAskDestConfirmAlways(XElement ptXml)
        {
            bool isAlwaysConfirm = false;
            try
            {
                XElement isAlwaysConfirmXmlNode = ptXml.XPathSelectElement(
                    "//psf:Property[@name='ns0000:UCDEProperties']/" +
                    "psf:Property[@name='ns0000:AskDestConfirmAlways']/psf:Value", PrintSchemaNamespaceManager.Instance);
                // Short-circuiting keeps bool.Parse away from a missing node; a present but
                // unparsable value throws, and the catch leaves false.
                isAlwaysConfirm = isAlwaysConfirmXmlNode != null && bool.Parse(isAlwaysConfirmXmlNode.Value.ToString());
            }
            catch
            { }
            return isAlwaysConfirm;
        }

        /// <summary>
        /// Overwrites only an existing value node, with "True" or "False"; an absent node leaves
        /// the ticket unchanged, and AlwaysDisplayChecked is not refreshed.
        /// </summary>
        public static void SetAskDestConfirmAlways(XElement ptXml, bool isAlwaysConfirm)
        {
            try
            {
                XElement isAlwaysConfirmXmlElement = ptXml.XPathSelectElement(
                    "//psf:Property[@name='ns0000:UCDEProperties']/" +
                    "psf:Property[@name='ns0000:AskDestConfirmAlways']/psf:Value", PrintSchemaNamespaceManager.Instance);
                if (isAlwaysConfirmXmlElement != null)
                {
                    isAlwaysConfirmXmlElement.Value = isAlwaysConfirm.ToString(); 
                }
            }
            catch
            { }
        }

        #endregion

        /// <summary>
        /// Because the method is async void, callers cannot await it; the result arrives only
        /// through OnDeviceStatusChanged.
        /// </summary>
        public async void RefreshRemoteStatus()
        {
            DeviceStatusArgs eventArgs = null;
            // The constructor already rejects an empty uuid, so every instance takes this branch.
            if (!string.IsNullOrEmpty(_UUID))
            {
                // If the service lacks the remote-status command, the device is reported ready
                // without being asked.
                if (await _UCDEInteroper.IsSupportedCommand(IXVEVO.UCDE.Shared.AppServiceCommandFactory<object>.CMDKEY_GET_REMOTE_PRINTER_STATUS) == false)
                {
                    eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteNormal, "DESC_STATUS_READYTOPRINT");
                    _Log.D("Remote Device Status : Not Supported Command.");
                    if (OnDeviceStatusChanged != null)
                    {
                        OnDeviceStatusChanged(eventArgs);
                    }
                    return;
                }

                try
                {
                    string jsonString = await _UCDEInteroper.GetRemotePrinterStatus(_UUID);
                    JObject json = JObject.Parse(jsonString);

                    // A reply without "state" throws here, and the catch below reports
                    // RemoteUnknown.
                    string state = json["state"].ToString();
                    JToken stateReasons = json["state-reasons"];


                    if (state.Equals("Ready", StringComparison.InvariantCultureIgnoreCase))
                    {
                        eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteNormal, "DESC_STATUS_READYTOPRINT");
                    }
                    else if (state.Equals("OffLine", StringComparison.InvariantCultureIgnoreCase))
                    {
                        eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteOffline, "DESC_ERROR_OFFLINE");
                    }
                    else if (state.Equals("Warning", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A Warning whose state-reasons include printOnTheGoEnabled gets its own
                        // message key; any other warning falls back to DESC_UNKNOWN.
                        if (IsStatusReasonAvailable(stateReasons, "printOnTheGoEnabled") == true)
                        {
                            eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteWarning, "FMT_PA_UNAVAILABLE");
                        }
                        else
                        {
                            eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteWarning, "DESC_UNKNOWN");
                        }
                    }
                    else if (state.Equals("Error", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Error reuses the offline description key but keeps the RemoteError
                        // status.
                        eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteError, "DESC_ERROR_OFFLINE");
                    }
                    else
                    {
                        eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteUnknown, "DESC_UNKNOWN");
                    }
                    _Log.D("Remote Device Status : " + jsonString);
                }
                catch (Exception e)
                {
                    eventArgs = new DeviceStatusArgs(DeviceStatusEx.RemoteUnknown, "DESC_UNKNOWN");
                    _Log.D("Exception caught while GetRemotePrinterStatus", e);
                }
            }            

            if (OnDeviceStatusChanged != null)
            {
                OnDeviceStatusChanged(eventArgs);
            }
        }

        public void StartMonitoringLocalStatus()
        {
            this._KeepStatusMonitoring = true;
            // The body runs at least once and then waits 3000 ms before checking the flag, so a
            // stop takes effect only after the current query and delay. Exceptions are logged on
            // each pass, so one failure does not end polling.
            Task.Run(async () =>
            {
                do
                {
                    try
                    {
                        await RefreshLocalStatus();
                    }
                    catch(Exception ex)
                    {
                        _Log.E(ex.Message);
                    }

                    await Task.Delay(3000);
                } while (this._KeepStatusMonitoring);
            });
        }

        public void StopMonitoringStatus()
        {
            this._KeepStatusMonitoring = false;
        }

        /// <summary>
        /// Each reader reads the ticket on its own, so their order does not matter;
        /// ParsePrivatePickup sets three properties itself instead of returning a value.
        /// </summary>
        private void Parse()
        {
            this.ConnectionType = this.ParseConnectionType(this._PTXml);
            this.OrganizationType = this.ParseOrganizationImage(this._PTXml);
            this.OrganizationName = this.ParseOrganizationName(this._PTXml);
            this.DisplayName = this.ParseDisplayName(this._PTXml);
            this.IPAddress = ParseIPAddress(this._PTXml);
            this.DeviceImagePath = this.ParseDeviceImage(this._PTXml);
            this.LocationText = this.ParseLocation(this._PTXml);
            this.ParsePrivatePickup(this._PTXml);
            this.AlwaysDisplayChecked = ParseAskDestConfirmAlways(this._PTXml);
        }

        private ConnectionType ParseConnectionType(XElement ptXml)
        {
            ConnectionType result = ConnectionType.Local;
            try
            {
                // Only the first option under JobDestination is examined.
                XElement jobPushOption = ptXml.XPathSelectElement("//psf:Feature[@name='ns0000:JobDestination']/psf:Option", PrintSchemaNamespaceManager.Instance);
                // The comparison is ordinal and ignores case; an option without a name attribute
                // throws, and the catch keeps Local.
                if (jobPushOption != null && !string.IsNullOrEmpty(jobPushOption.Attribute("name").Value.ToString()) && string.Compare(jobPushOption.Attribute("name").Value.ToString(), "ns0000:PushToClient", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result = ConnectionType.Cloud;
                }
            }
            catch{}
            
            return result;
        }

        private string ParseDeviceImage(XElement ptXml)
        {
            string deviceImage = null;
            try
            {
                XElement deviceImageElement = ptXml.XPathSelectElement("//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:DeviceImagePath']/psf:Value", PrintSchemaNamespaceManager.Instance);
                string imagePath = deviceImageElement?.Value?.ToString();
                if (!string.IsNullOrEmpty(imagePath))
                {
                    // The path is kept only if the file exists at parse time; otherwise the
                    // property stays null.
                    if (new FileInfo(imagePath).Exists)
                    {
                        deviceImage = imagePath;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.D("PrintConfirmation DeviceImagePath Access Error : {0}", ex.Message);
            }

            return deviceImage;
        }

        private string ParseDisplayName(XElement ptXml)
        {
            string displayName = string.Empty;
            try
            {
                XElement displayNameNode = ptXml.XPathSelectElement("//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:PrinterDisplayName']/psf:Value", PrintSchemaNamespaceManager.Instance);
                // Falls back to DestName when PrinterDisplayName is missing or empty.
                if (displayNameNode == null || string.IsNullOrEmpty(displayNameNode.Value.ToString()))
                {
                    displayNameNode = ptXml.XPathSelectElement("//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:DestName']/psf:Value", PrintSchemaNamespaceManager.Instance);
                }
                // If neither node exists, the result is null, not the initial empty string.
                displayName = displayNameNode?.Value?.ToString();
            }
            catch {}
            return displayName;
        }

        /// <summary>
        /// Public and static because rediscovery also applies it to the returned ticket; a missing
        /// ParameterInit gives null.
        /// </summary>
        public static string ParseIPAddress(XElement ptXml)
        {
            string ipAddres = string.Empty;
            try
            {
                ipAddres = ptXml.XPathSelectElement("//psf:ParameterInit[@name='ns0000:JobLocalNW_Device_IPAddress']/psf:Value", PrintSchemaNamespaceManager.Instance)?.Value?.ToString();
            }
            catch{}
            return ipAddres;
        }

        private string ParseLocation(XElement ptXml)
        {
            string location = string.Empty;
            try
            {
                location = ptXml.XPathSelectElement("//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:Printer_Location']/psf:Value", PrintSchemaNamespaceManager.Instance)?.Value?.ToString();
            }
            catch{}
            return location;
        }

        private OrganizationTypeEnum ParseOrganizationImage(XElement ptXml)
        {
            OrganizationTypeEnum result = OrganizationTypeEnum.Unknown;
            try
            {
                XElement organizationTypeNode = ptXml.XPathSelectElement("//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:Account_Type']/psf:Value", PrintSchemaNamespaceManager.Instance);
                if (organizationTypeNode != null)
                {
                    string orgType = organizationTypeNode.Value.ToString();
                    // The comparison is ordinal and ignores case, so "smb" maps to SMB; any other
                    // text, like a missing node, yields Unknown.
                    if (string.Compare(orgType, "SMB", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result = OrganizationTypeEnum.SMB;
                    }
                    else if (string.Compare(orgType, "Personal", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result = OrganizationTypeEnum.Personal;
                    }
                    else
                    {
                        result = OrganizationTypeEnum.Unknown;
                    }
                }
            }
            catch{}
            return result;
        }

        private string ParseOrganizationName(XElement ptXml)
        {
            string organizationName = string.Empty;
            try
            {
                organizationName = ptXml.XPathSelectElement("//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:Organization']/psf:Value", PrintSchemaNamespaceManager.Instance)?.Value;
            }
            catch {}
            return organizationName;
        }

        /// <summary>
        /// Each of the two capability flags has three states: null when its value is missing or
        /// empty, otherwise true only for "True" in any case.
        /// </summary>
        private void ParsePrivatePickup(XElement ptXml)
        {
            XElement pickupSelectedCopySetting = ptXml.XPathSelectElement("//psf:ParameterInit[@name='ns0000:JobCloudDeliveryType']/psf:Value", PrintSchemaNamespaceManager.Instance);
            XElement privatePickUpSettable = ptXml.XPathSelectElement("//psf:ParameterInit[@name='ns0000:JobPrivatePickupSettable']/psf:Value", PrintSchemaNamespaceManager.Instance);
            XElement privatePickUpEnabledInDashboard = ptXml.XPathSelectElement("//psf:ParameterInit[@name='ns0000:JobPrivatePickupEnabledInDashboard']/psf:Value", PrintSchemaNamespaceManager.Instance);

            if (string.IsNullOrEmpty(privatePickUpSettable?.Value?.ToString()))
            {
                IsPrivatePickupSettable = null;
            }
            else
            {
                // Upper-casing both sides turns "true" into "TRUE", so "True" or "true" gives
                // true, while "1" or "yes" gives false.
                IsPrivatePickupSettable = string.Compare(privatePickUpSettable?.Value?.ToString().ToUpperInvariant(), bool.TrueString.ToUpperInvariant()) == 0 ? true : false;
            }

            if (string.IsNullOrEmpty(privatePickUpEnabledInDashboard?.Value?.ToString()))
            {
                IsJobPrivatePickupEnabledInDashboard = null;
            }
            else
            {
                IsJobPrivatePickupEnabledInDashboard = string.Compare(privatePickUpEnabledInDashboard?.Value?.ToString().ToUpperInvariant(), bool.TrueString.ToUpperInvariant()) == 0 ? true : false;
            }

            if (string.IsNullOrEmpty(pickupSelectedCopySetting?.Value?.ToString()))
            {
                this.PrivatePickupToggleChecked = false;
            }
            else
            {
                // The toggle is checked only when the delivery type reads "PrivatePickup" in any
                // case; a missing or different value leaves it unchecked.
                this.PrivatePickupToggleChecked = string.Compare(pickupSelectedCopySetting.Value.ToString(), "PrivatePickup", StringComparison.OrdinalIgnoreCase) == 0 ? true : false;
            }
        }

        private async Task RefreshLocalStatus()
        {
            DeviceStatusArgs eventArgs = null;

            // With no address, no query is made and subscribers are still called with null
            // arguments; the same happens when the query throws.
            if (!string.IsNullOrEmpty(this.IPAddress))
            {
                try
                {
                    var statusValue = new UIOLibInteroper().GetStatus(this.IPAddress);
                    var status = GetLocalDeviceStatus(statusValue.Item1);

                    // Only an offline reading triggers rediscovery; the status is then recomputed
                    // from whichever tuple comes back, the original or the new one.
                    if (status == DeviceStatusEx.LocalOffline)
                    {
                        statusValue = await FindPrinterByUUIDAndGetStatus(statusValue);
                        status = GetLocalDeviceStatus(statusValue.Item1);
                    }

                    eventArgs = new DeviceStatusArgs(status, statusValue.Item2);
                    _Log.D($"Local Device Status : {statusValue.Item1}, Message : {statusValue.Item2}");
                }
                catch(Exception ex)
                {
                    _Log.E(ex.Message);
                }
            }

            if (this.OnDeviceStatusChanged != null)
            {
                this.OnDeviceStatusChanged(eventArgs);
            }
        }

        /// <summary>
        /// Expects an array of objects, each of which may hold "reason"; for example,
        /// [{"reason":"printOnTheGoEnabled"}] matches, ignoring case. A null token or a non-object
        /// entry makes ToObject throw, and the catch returns false.
        /// </summary>
        private bool IsStatusReasonAvailable(JToken statusReason, string reasonName)
        {
            bool result = false;
            try
            {
                foreach (JObject item in statusReason.ToObject<List<JObject>>())
                {
                    JToken reason;
                    if (item.TryGetValue("reason", out reason))
                    {
                        string reasonText = reason?.ToString();
                        if (reasonText.Equals(reasonName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            catch {}
            return result;
        }
        private async Task<Tuple<Interoper.DeviceStatus, string>> FindPrinterByUUIDAndGetStatus(Tuple<Interoper.DeviceStatus, string> statusValue)
        {
            try
            {
                var printerInfo = await _UCDEInteroper.FindPrinter(this._PTXml);
                // Nothing changes unless a ticket comes back and the second item is true.
                if (printerInfo != null && printerInfo.Item1 != null && printerInfo.Item2 == true)
                {
                    var newIP = ParseIPAddress(printerInfo.Item1);
                    // The new status is read before IPAddress and UpdatedPTXml are set, so if
                    // GetStatus throws, the model stays on the old address and the original tuple
                    // is returned.
                    statusValue = new UIOLibInteroper().GetStatus(newIP);
                    this.IPAddress = newIP;
                    this.UpdatedPTXml = printerInfo.Item1;
                    OnIPAddressChanged?.Invoke(newIP);
                }
            }
            catch (Exception ex)
            {
                _Log.E(ex.Message);
            }

            return statusValue;
        }

        /// <summary>
        /// Maps each local status one-to-one; any value not listed stays Unchecked.
        /// </summary>
        private DeviceStatusEx GetLocalDeviceStatus(Interoper.DeviceStatus status)
        {
            DeviceStatusEx statusEx = DeviceStatusEx.Unchecked;
            switch (status)
            {
                case Interoper.DeviceStatus.Normal:
                    statusEx = DeviceStatusEx.LocalNormal;
                    break;
                case Interoper.DeviceStatus.Warning:
                    statusEx = DeviceStatusEx.LocalWarning;
                    break;
                case Interoper.DeviceStatus.Error:
                    statusEx = DeviceStatusEx.LocalError;
                    break;
                case Interoper.DeviceStatus.Offline:
                    statusEx = DeviceStatusEx.LocalOffline;
                    break;
                case Interoper.DeviceStatus.Unknown:
                    statusEx = DeviceStatusEx.LocalUnknown;
                    break;
            }

            return statusEx;
        }
    }
}
