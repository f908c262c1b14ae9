/*
 * Builds one telemetry event for each print job from the print ticket XML, the spooler environment
 * element and JSON job data, then uploads it and, when a registry flag allows, writes copies to
 * disk. SaveJobEventData loads the ticket, and IsRQueue sends the job to either the POG builder or
 * the RALSATO builder. Each builder reads ticket values through the XPath helpers, fills a
 * TelemetryFactory (job JSON first, then the originator, then job fields) and passes the
 * REMOTE_JOB_EVENT JSON to UploadTelemetryData, which tries an x-apikey credential and then a
 * basic one. The static fields are shared across calls: each builder sets _DriverName before
 * GetDriverVersion reads it, and only the constructor fills _SysUUID.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using IXVEVO.UCDE.Shared;
using IXVEVO.OneDriver.Log4NetLogger;
using System.Collections.Generic;
using IXVEVO.OneDriver.Telemetry.Lib;
using TelemetryEvent = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent;
using SEC.Utility;
using Windows.Security.ExchangeActiveSyncProvisioning;
using System.Text.RegularExpressions;
using System.Printing;
using Microsoft.Win32;
using System.Management;
using Hp.CdmTelemetry;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class TelemetryInteroper
    {
        /// <summary>
        /// Shared by every static method; all progress and failure messages in this class go
        /// through this logger.
        /// </summary>
        private static Logger _Log = Logger.GetGeneralLogger();
        /// <summary>
        /// Filled only by the constructor through a WMI query. InitOriginator copies it into every
        /// event, so it stays empty until some instance of this class has been constructed.
        /// </summary>
        private static string _SysUUID = string.Empty;
        /// <summary>
        /// Written by both builders from GetDriverName before InitOriginator or GetDriverVersion
        /// run. GetDriverVersion uses it as the last segment of the registry key path, so calling
        /// GetDriverVersion first would look up the driver under the previous job's name, or under
        /// an empty name.
        /// </summary>
        private static string _DriverName = string.Empty;

        /// <summary>
        /// Prefixes and namespace URIs registered with an XmlNamespaceManager in each XPath helper,
        /// so that the psf: and xsi: names in the queries resolve against the ticket.
        /// </summary>
        private const string PT_PSF_PREFIX = "psf";
        private const string PT_PSF_FEATURE = "Feature";
        private const string PT_XSI_NS = "http://www.w3.org/2001/XMLSchema-instance";
        private const string PT_XS_NS = "http://www.w3.org/2001/XMLSchema";
        private const string PT_PSF_PARAMETER_INIT = "ParameterInit";
        private const string PT_PSF_PROPERTY = "Property";
        private const string PT_XSI_PREFIX = "xsi";
        private const string PT_PSF_VALUE = "Value";
        private const string PT_XSI_TYPE = "type";
        private const string PT_PSF_OPTION = "Option";
        private const string PT_PSF_NS = @"http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        
        /// <summary>
        /// Ticket names are matched as literal attribute values, prefix included, so a ticket that
        /// binds the same feature under another prefix is not found.
        /// </summary>
        private const string DOCUMENT_APP_DEPLOYED_ID = "ns0000:DocumentappDeployedID";
        private const string DOCUMENT_APP_DEPLOYED_UUID = "ns0000:DocumentappDeployedUUID";
        private const string DOCUMENT_APP_STACK_TYPE = "ns0000:DocumentappStackType";
        /// <summary>
        /// Known stack types: GetTelemetryCredential maps each one to a service name, and both
        /// builders use Prod when the ticket gives none.
        /// </summary>
        private const string DOCUMENT_APP_STACK_TYPE_PROD = "Prod";
        private const string DOCUMENT_APP_STACK_TYPE_STAGE = "Stage";
        private const string DOCUMENT_APP_STACK_TYPE_PIE = "Pie";
        private const string JOB_CLOUD_DELIVERY_TYPE = "ns0000:JobCloudDeliveryType";
        private const string JOB_CLOUD_PRINTER_UUID = "ns0000:JobCloudPrinterUUID";
        private const string JOB_DEVICE_LANGUAGE = "psk:JobDeviceLanguage";
        private const string JOB_R_QUEUE_PORT_NAME = "ns0000:JobRQueuePortName";
        private const string JOB_CLOUD_DESTNAME = "ns0000:DestName";
        private const string JOB_DESTINATION = "ns0000:JobDestination";
        private const string JOB_DESTINATION_DEVICE = "ns0000:Device";
        private const string JOB_DESTINATION_PDF = "ns0000:PDF";
        private const string JOB_DESTINATION_LOCAL_NW_DEVICE = "ns0000:LocalNW_Device";
        private const string JOB_DESTINATION_PUSH_TO_CLIENT = "ns0000:PushToClient";
        private const string DOCUMENT_EVENT_JOB_REPO_PATH = "ns0000:DocumentEventJobRepoPath";
        private const string OPT_IN = "ns0000:OptIn";
        private const string JOB_TELEMETRY_USER_OPTION = "ns0000:JobTelemetryUserOption";
        /// <summary>
        /// Values of JobCloudDeliveryType. GetJobDestination and GetJobDestinationDeliveryResult
        /// match CloudPull, PrintAnywhere and PrivatePickup; CloudPush has no case in either
        /// switch.
        /// </summary>
        private const string JOB_CLOUD_DELIVERY_PULL = "CloudPull";
        private const string JOB_CLOUD_DELIVERY_PUSH = "CloudPush";
        private const string JOB_CLOUD_DELIVERY_PUSH_PRINTANYWHERE = "PrintAnywhere";
        private const string JOB_CLOUD_DELIVERY_PUSH_PRIVATEPICKUP = "PrivatePickup";
        private const string JOB_PROD_TYPE = "prodType";
        private const string JOB_DESTINATION_TYPE = "DESTINATIONTYPE";
        private const string JOB_PRINTER_UUID = "ns0000:JobPrinterUUID";
        private const string JOB_PRODUCT_NUMBER = "ns0000:JobProductNumber";
        private const string JOB_PRIVATE_PICKUP = "PRIVATEPICKUP";
        private const string JOB_ASK_DEST_CONFIRM_ALWAYS = "ns0000:AskDestConfirmAlways";
        private const string JOB_SHOW_PRINTING_TO = "ns0000:ShowPrintingTo";
        private const string VALUE_TRUE = "True";
        private const string VALUE_FALSE = "False";
        /// <summary>
        /// Feature names and value types for the extra product features that the POG builder
        /// appends after the job's own print features.
        /// </summary>
        private const string PRINT_FEATURE_VALUE_TYPE_STRING = "string";
        private const string PRINT_FEATURE_VALUE_TYPE_INTEGER = "integer";
        private const string PRINT_FEATURE_NAME_JOB_PRINTER_UUID = "JobPrinterUUID";
        private const string PRINT_FEATURE_NAME_JOB_PRODUCT_NUMBER = "JobProductNumber";
        private const string PRINT_FEATURE_NAME_MODEL_NAME = "ModelName";
        private const string JOB_MDL = "ns0000:JobMDL";
        private const string JOB_DELIVERY_PROTOCOL = "ns0000:JobLocalNW_Device_Protocols_Supported";
        private const string PRINT_FEATURE_NAME_JOB_DELIVERY_PROTOCOL = "DeliveryProtocol";
        private const string REMOTE_DELIVERY_TYPE = "ns0000:RemoteDeliveryType";

        #region Upload data
        // From GetTelemetryCredential()
        private const string TelemetryServiceConfigFile = "HpCdmTelemetryServiceConfig.json";
        /// <summary>
        /// JSON key read from the optional service config file, and the service names it is
        /// compared against after being lowercased.
        /// </summary>
        private const string telemetryServiceJsonName = "telemetryService";
        private const string pieServerJsonName = "pie";
        private const string stagingServerJsonName = "staging";
        private const string productionServerJsonName = "production";
        /// <summary>
        /// Credential type names, used only in log messages that report which credential was last
        /// used.
        /// </summary>
        private const string credentialBasicTypeName = "basic";
        private const string credentialXapiKeyTypeName = "x-apikey";
        /// <summary>
        /// The only place _SysUUID is set, so the WMI query runs again each time an instance is
        /// created.
        /// </summary>
        public TelemetryInteroper()
        {
            _SysUUID = GetSysUUID();
        }

        /// <summary>
        /// Save job data of telemetry to specific folder in local disk
        /// </summary>
        /// <param name="ticket">Contains job information provides by Spooler</param>
        /// <param name="env">XML content of Environment hold by spooler</param>
        /// <returns>The operation status, success = telemetry data is sent to ND web service, failed = telemetry data is not able to send to ND web service.</returns>
        public static async System.Threading.Tasks.Task<string> SaveJobEventData(System.Xml.Linq.XElement ticket, System.Xml.Linq.XElement env, string json, string jsonPrintResult)
        {
            // Stays at the failure text unless the chosen builder returns true. Any exception
            // thrown while building, parsing or writing is logged in the catch and also leaves
            // this text.
            var resultMsg = "[Failed] DoTelemetric";
            try
            {
                _Log.I("[TelemetryInteroper] SaveJobEventData() has been started");
                
                // The builders query the ticket with XPath, so the LINQ element is copied into an
                // XmlDocument through its reader.
                System.Xml.XmlDocument ptXML = new System.Xml.XmlDocument();
                ptXML.Load(ticket.CreateReader());
                // The ticket decides which payload is built: the POG payload for R queues, the
                // RALSATO payload otherwise. A missing or unparsable flag counts as not an R queue.
                if (IsRQueue(ptXML))
                {
                    if (ProcessTelemetryForPOG(ptXML, env, json, jsonPrintResult))
                    {
                        resultMsg = "[Success] DoTelemetric";
                    }
                }
                else
                {
                    if (ProcessTelemetryForRALSATO(ptXML, env, json))
                    {
                        resultMsg = "[Success] DoTelemetric";
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.E("[Exception] SaveJobEventData -> " + ex.Message);
            }
            finally
            {
                _Log.I("[TelemetryInteroper] SaveJobEventData() has been finished");
            }

            return resultMsg;
        }

        /// <summary>
        /// Builds and uploads the RALSATO event. It needs the user opt-in option, the deployed ID
        /// and the deployed UUID, and it returns true only if the upload succeeds. Writing the
        /// debug copies does not affect the result.
        /// </summary>
        private static bool ProcessTelemetryForRALSATO(System.Xml.XmlDocument pt, System.Xml.Linq.XElement env, string json)
        {
            string appStackType = DOCUMENT_APP_STACK_TYPE_PROD;
            string telemetryUserOption;
            // The return values of the ticket readers are ignored here; each out value is null
            // when its element is missing, and the condition below tests the values directly.
            GetOptionNameAttribute(pt, JOB_TELEMETRY_USER_OPTION, out telemetryUserOption);
            string appDeployedIDValueType, appDeployedID;
            GetParameterInitValue(pt, DOCUMENT_APP_DEPLOYED_ID, out appDeployedIDValueType, out appDeployedID);
            string appDeployedUUIDValueType, appDeployedUUID;
            GetParameterInitValue(pt, DOCUMENT_APP_DEPLOYED_UUID, out appDeployedUUIDValueType, out appDeployedUUID);
            string appStackTypeValueType, ticketAppStackType;
            GetParameterInitValue(pt, DOCUMENT_APP_STACK_TYPE, out appStackTypeValueType, out ticketAppStackType);
            // The ticket's stack type wins over the Prod default. Any value is accepted, and
            // values outside Prod, Stage and Pie later map to the production service in
            // GetTelemetryCredential.
            if (!String.IsNullOrEmpty(ticketAppStackType))
            {
                appStackType = ticketAppStackType;
            }
            // The option name must equal the full prefixed value ns0000:OptIn; any other option,
            // or no option at all, ends in the else branch and no upload.
            if (!String.IsNullOrEmpty(telemetryUserOption) && (telemetryUserOption == OPT_IN) && !String.IsNullOrEmpty(appDeployedID) && !String.IsNullOrEmpty(appDeployedUUID) && !String.IsNullOrEmpty(appStackType))
            {
                _Log.I("[TelemetryInteroper] appStackType : " + appStackType);

                // Must run before GetDriverVersion, because the version lookup reads _DriverName.
                _DriverName = GetDriverName(env, UCDEConstants.RALSATODriverName);
                TelemetryFactory tf = new TelemetryFactory();
                // Telemetry Service initialization
                tf.InitUpdatefromJsonData(TelemetryConstants.EventCategory.JOB, json, true);
                InitOriginator(tf, UCDEConstants.RALSATODriverName, appDeployedID, appDeployedUUID);
                tf.Set((int)TelemetryConstants.EventProperty.SchemaVersion, "1.0.0");
                tf.Set((int)TelemetryConstants.EventProperty.UDID, @"UPD_Queue");
                tf.Set((int)TelemetryConstants.EventProperty.DriverName, _DriverName);
                string DriverVersion = GetDriverVersion();
                tf.Set((int)TelemetryConstants.EventProperty.DriverVersion, DriverVersion);

                // Adds the originator fields filled by InitOriginator to the OriginatorDetail
                // array. It is called after them so the entry carries those values.
                tf.AppendArray((int)TelemetryConstants.EventProperty.OriginatorDetail);

                //ValidateJSONSchema
                System.Collections.Generic.IList<string> messages;
                // This JOB-category JSON is used only for logging and for the schema messages. The
                // text that is uploaded and saved is the REMOTE_JOB_EVENT form built below.
                string tmJson = tf.GetTelemetryDataAsJsonString(TelemetryConstants.EventCategory.JOB, out messages);

                _Log.I("<<< Result : \n" + tmJson);

                foreach (var msg in messages)
                {
                    _Log.I("json schema invalid, {0}", msg);
                }
                //Export Telemetry data to remote repository
                string TelemetryDataJson = tf.GetTelemetryDataAsJsonString(TelemetryConstants.EventCategory.REMOTE_JOB_EVENT);
                string repoPathType, repoPath;
                // Copies are written only when the showlog flag is on and the ticket has a
                // repository path with both a value type and text. GetParameterInitValue returns
                // false when either is missing.
                if (ReadShowLogRegistry() && GetParameterInitValue(pt, DOCUMENT_EVENT_JOB_REPO_PATH, out repoPathType, out repoPath))
                {
                    _Log.I("[TelemetryInteroper] showlog = true");
                    _Log.I("[TelemetryInteroper] Start to save Telemetry data in Telemetry repository");
                    
                    // Set  file data (json) path
                    string curTimeStr = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
                    string targetDataFile = Path.Combine(repoPath, String.Format("job.data.{0}.json",curTimeStr));
                    string jsonSourceStr = Path.Combine(repoPath, String.Format("jdoe.job.data.{0}.json", curTimeStr));

                    //Check document Path is exist and create folder if not.
                    if (!Directory.Exists(repoPath))
                    {
                        Directory.CreateDirectory(repoPath);
                    }
                    //Write data to json file
                    File.WriteAllText(targetDataFile, TelemetryDataJson);
                    File.WriteAllText(jsonSourceStr, json);
                }
                else
                {
                    _Log.I("[TelemetryInteroper] showlog = false");
                }
                //Send data to http Server
                if (TelemetryInteroper.UploadTelemetryData(TelemetryDataJson, appStackType))
                {
                    _Log.I("[TelemetryInteroper][Success] Upload Telemetry data");
                    return true;
                }
                else
                {
                    _Log.E("[TelemetryInteroper][Failed] Upload Telemetry data");
                }
            }
            else
            {
                _Log.I("[TelemetryInteroper] Stop uploading Telemetry data");
                if (telemetryUserOption != OPT_IN)
                    _Log.I("[TelemetryInteroper] OptIn is false");
                if (String.IsNullOrEmpty(appDeployedID))
                    _Log.I("[TelemetryInteroper] appDeployedID is null");
                if (String.IsNullOrEmpty(appDeployedUUID))
                    _Log.I("[TelemetryInteroper] appDeployedUUID is null");
                if (String.IsNullOrEmpty(appStackType))
                    _Log.I("[TelemetryInteroper] appStackType is null");
            }
            return false;
        }

        /// <summary>
        /// Builds and uploads the POG event. Its gate checks more ticket values than the RALSATO
        /// builder does, and it adds the delivery outcome, up to ten device errors, destination
        /// types and printer IDs. The print result starts as a cloud success with no errors and is
        /// replaced only for the two destinations handled below.
        /// </summary>
        private static bool ProcessTelemetryForPOG(System.Xml.XmlDocument pt, System.Xml.Linq.XElement env, string json, string jsonPrintResult)
        {
            bool retValue = false;
            string appStackType = DOCUMENT_APP_STACK_TYPE_PROD;
            string jobCloudDeliveryType = string.Empty;
            string UcdeAppPath = string.Empty;
            TelemetryEvent.PrintJobResult printJobResult = new TelemetryEvent.PrintJobResult { errorRecoveryResult = TelemetryEvent.ERROR_RECOVERY_STATUS.NO_ERROR, numOfErrors = 0, printResult = TelemetryEvent.CLIENT_STATUS.SUCCESS, printerState = "", responseCode = "", statusCode="", deliveryType = TelemetryEvent.DELIVERY_TYPE.CLOUD };

            string repoPathType;
            // The repository path is read without checking its value type; it serves both as the
            // folder holding the remote result file and as the folder for debug copies.
            GetParameterInitValue(pt, DOCUMENT_EVENT_JOB_REPO_PATH, out repoPathType, out UcdeAppPath);
            string telemetryUserOption;
            GetOptionNameAttribute(pt, JOB_TELEMETRY_USER_OPTION, out telemetryUserOption);
            string appDeployedIDValueType, appDeployedID;
            GetParameterInitValue(pt, DOCUMENT_APP_DEPLOYED_ID, out appDeployedIDValueType, out appDeployedID);
            string appDeployedUUIDValueType, appDeployedUUID;
            GetParameterInitValue(pt, DOCUMENT_APP_DEPLOYED_UUID, out appDeployedUUIDValueType, out appDeployedUUID);
            string appStackTypeValueType, ticketAppStackType;
            GetParameterInitValue(pt, DOCUMENT_APP_STACK_TYPE, out appStackTypeValueType, out ticketAppStackType);
            string jobDeviceLanguage;
            GetOptionNameAttribute(pt, JOB_DEVICE_LANGUAGE, out jobDeviceLanguage);
            string cloudDestNameValueType, cloudDestName;
            GetPropertyValue(pt, JOB_CLOUD_DESTNAME, out cloudDestNameValueType, out cloudDestName);
            string jobDestination;
            GetOptionNameAttribute(pt, JOB_DESTINATION, out jobDestination);
            string askDestConfirmAlwaysValueType, askDestConfirmAlways;
            GetPropertyValue(pt, JOB_ASK_DEST_CONFIRM_ALWAYS, out askDestConfirmAlwaysValueType, out askDestConfirmAlways);
            string showPrintingToValueType, showPrintingTo;
            GetPropertyValue(pt, JOB_SHOW_PRINTING_TO, out showPrintingToValueType, out showPrintingTo);

            string jobPrinterUUIDValueType, JobPrinterUUID;
            GetPropertyValue(pt, JOB_PRINTER_UUID, out jobPrinterUUIDValueType, out JobPrinterUUID);

            string jobProductNumberValueType, JobProductNumber;
            GetPropertyValue(pt, JOB_PRODUCT_NUMBER, out jobProductNumberValueType, out JobProductNumber);

            string jobMDLValueType, JobMDL;
            GetPropertyValue(pt, JOB_MDL, out jobMDLValueType, out JobMDL);

            string jobDeliveryProtocolValueType, JobDeliveryProtocol;
            GetParameterInitValue(pt, JOB_DELIVERY_PROTOCOL, out jobDeliveryProtocolValueType, out JobDeliveryProtocol);

            string remoteDeliveryTypeValueType, RmoteDeliveryProtocol;
            GetPropertyValue(pt, REMOTE_DELIVERY_TYPE, out remoteDeliveryTypeValueType, out RmoteDeliveryProtocol);

            // For PushToClient jobs the outcome comes from a result file written elsewhere.
            // jsonPrintResult supplies only the job ID and port that name that file.
            if (!String.IsNullOrEmpty(jobDestination) && (jobDestination.CompareTo(JOB_DESTINATION_PUSH_TO_CLIENT) == 0))
            { 
                try
                {
                    // Read the printResult from UWP and combine the printResult with Telemetry Data required by PW.
                    TelemetryEvent.TelemetryInfo t = JsonConvert.DeserializeObject<TelemetryEvent.TelemetryInfo>(jsonPrintResult);

                    var resultFilename = string.Format("RemotePrintingResult_{0}_{1}.json", t.jobId, t.port);
                    // The job ID and port come from outside this method, so a name holding a
                    // directory separator is rejected before it is joined to UcdeAppPath. The
                    // exception lands in the catch below and the default result is kept.
                    if (resultFilename.IndexOf(Path.DirectorySeparatorChar) >= 0 || resultFilename.IndexOf(Path.AltDirectorySeparatorChar) >= 0)
                    {
                        throw new InvalidDataException("Invalid remote printing result file name: " + resultFilename);
                    }
                    var resultJsonFile = UcdeAppPath + "\\" + resultFilename;
                    _Log.I("[TelemetryInteroper] wait for mutex.");
                    // Blocks on a wait keyed by the file name until the result file can be read.
                    // The file is deleted after reading, so each result is consumed once.
                    TelemetryRemoteWaitMutex.Wait(resultFilename);
                    _Log.I("[TelemetryInteroper] mutex is set.");
                    printJobResult = JsonConvert.DeserializeObject<TelemetryEvent.PrintJobResult>(File.ReadAllText(resultJsonFile));

                    File.Delete(resultJsonFile);
                }
                catch(Exception fbe)
                {
                    _Log.E("[TelemetryInteroper][Failed] load remote result json file: " + fbe.Message);
                }
            }

            // The cloud delivery type is read only for PushToClient; for other destinations it
            // stays empty and the destination mappers ignore it.
            if (!String.IsNullOrEmpty(jobDestination) && (jobDestination.CompareTo(JOB_DESTINATION_PUSH_TO_CLIENT) == 0))
            {
                string jobCloudDeliveryTypeValueType;
                GetParameterInitValue(pt, JOB_CLOUD_DELIVERY_TYPE, out jobCloudDeliveryTypeValueType, out jobCloudDeliveryType);
            }
            if (!String.IsNullOrEmpty(ticketAppStackType))
            {
                appStackType = ticketAppStackType;
            }
            // All ten values must be present. A ticket without a destination, device language,
            // cloud destination name or either confirmation property is not uploaded, although the
            // else branch only logs reasons for the first four checks.
            if (!String.IsNullOrEmpty(telemetryUserOption) && (telemetryUserOption == OPT_IN) &&
                !String.IsNullOrEmpty(appDeployedID) && !String.IsNullOrEmpty(appDeployedUUID) && !String.IsNullOrEmpty(appStackType) &&
                !String.IsNullOrEmpty(cloudDestName) && !String.IsNullOrEmpty(jobDeviceLanguage) && !String.IsNullOrEmpty(jobDestination) &&
                !String.IsNullOrEmpty(askDestConfirmAlways) && !String.IsNullOrEmpty(showPrintingTo))
            {
                _Log.I("[TelemetryInteroper] appStackType : " + appStackType);
                _DriverName = GetDriverName(env, UCDEConstants.DriverName);

                TelemetryFactory tf = new TelemetryFactory();

                // For LocalNW_Device jobs jsonPrintResult is the print result itself, not a
                // pointer to a file. A deserialize failure here is not caught in this method and
                // ends in SaveJobEventData's catch.
                if (!String.IsNullOrEmpty(jobDestination) && (jobDestination.CompareTo(JOB_DESTINATION_LOCAL_NW_DEVICE) == 0))
                {
                    // Read the printResult from UWP and combine the printResult with Telemetry Data required by PW.
                    printJobResult = JsonConvert.DeserializeObject<TelemetryEvent.PrintJobResult>(jsonPrintResult);
                }

                var jobEvent = JsonConvert.DeserializeObject<TelemetryEvent.JobEvent>(json);
                // The appended product features continue numbering after the last print feature in
                // the job JSON. Last throws on an empty list, which SaveJobEventData reports as a
                // failure.
                var callbackFeatures = (jobEvent.jobPrintFeatures).Last();
                int printFeatureIndex = callbackFeatures.printFeatureIndex;

                // Seeded from the job JSON before any field is set. The third argument is false
                // here and true on the RALSATO path.
                tf.InitUpdatefromJsonData(TelemetryConstants.EventCategory.JOB, json, false);

                InitOriginator(tf, UCDEConstants.DriverName, appDeployedID, appDeployedUUID);

                // Offsets are fixed: with a last feature index of 20, the product number gets 21,
                // the model name 22 and the delivery protocol 23, even when an earlier feature is
                // skipped because its value is empty.
                if (!String.IsNullOrEmpty(JobProductNumber))
                {
                    var productNumberDic = new Dictionary<int, object>();
                    productNumberDic.Add((int)TelemetryConstants.EventProperty.FeatureIndex, (printFeatureIndex+1));
                    productNumberDic.Add((int)TelemetryConstants.EventProperty.FeatureName, PRINT_FEATURE_NAME_JOB_PRODUCT_NUMBER);
                    productNumberDic.Add((int)TelemetryConstants.EventProperty.FeatureValueType, PRINT_FEATURE_VALUE_TYPE_STRING);
                    productNumberDic.Add((int)TelemetryConstants.EventProperty.FeatureValue, JobProductNumber);
                    tf.Append((int)TelemetryConstants.EventProperty.ProductFeature, productNumberDic);
                }
                if (!String.IsNullOrEmpty(JobMDL))
                {
                    var mdlCodeDic = new Dictionary<int, object>();
                    mdlCodeDic.Add((int)TelemetryConstants.EventProperty.FeatureIndex, (printFeatureIndex + 2));
                    mdlCodeDic.Add((int)TelemetryConstants.EventProperty.FeatureName, PRINT_FEATURE_NAME_MODEL_NAME);
                    mdlCodeDic.Add((int)TelemetryConstants.EventProperty.FeatureValueType, PRINT_FEATURE_VALUE_TYPE_STRING);
                    mdlCodeDic.Add((int)TelemetryConstants.EventProperty.FeatureValue, JobMDL);
                    tf.Append((int)TelemetryConstants.EventProperty.ProductFeature, mdlCodeDic);
                }
                // jobDestination is always non-empty here because of the gate above, so the
                // delivery protocol feature is always appended. For LocalNW_Device or PushToClient
                // with an empty protocol, the entry has no FeatureValue key at all.
                if (!String.IsNullOrEmpty(jobDestination))
                {
                    var deliveryProtocolDic = new Dictionary<int, object>();
                    deliveryProtocolDic.Add((int)TelemetryConstants.EventProperty.FeatureIndex, (printFeatureIndex + 3));
                    deliveryProtocolDic.Add((int)TelemetryConstants.EventProperty.FeatureName, PRINT_FEATURE_NAME_JOB_DELIVERY_PROTOCOL);
                    deliveryProtocolDic.Add((int)TelemetryConstants.EventProperty.FeatureValueType, PRINT_FEATURE_VALUE_TYPE_STRING);
                    if (jobDestination.CompareTo(JOB_DESTINATION_LOCAL_NW_DEVICE) == 0)
                    {
                        if (!String.IsNullOrEmpty(JobDeliveryProtocol))
                            deliveryProtocolDic.Add((int)TelemetryConstants.EventProperty.FeatureValue, JobDeliveryProtocol);
                    }
                    else if (jobDestination.CompareTo(JOB_DESTINATION_PUSH_TO_CLIENT) == 0)
                    {
                        if (!String.IsNullOrEmpty(RmoteDeliveryProtocol))
                            deliveryProtocolDic.Add((int)TelemetryConstants.EventProperty.FeatureValue, RmoteDeliveryProtocol);
                    }
                    else if (!String.IsNullOrEmpty(JobDeliveryProtocol))
                    {
                        deliveryProtocolDic.Add((int)TelemetryConstants.EventProperty.FeatureValue, JobDeliveryProtocol);
                    }
                    else
                    {
                        deliveryProtocolDic.Add((int)TelemetryConstants.EventProperty.FeatureValue, "None");
                    }
                    tf.Append((int)TelemetryConstants.EventProperty.ProductFeature, deliveryProtocolDic);
                }
                tf.Set((int)TelemetryConstants.EventProperty.SchemaVersion, "1.1.0");
                tf.Set((int)TelemetryConstants.EventProperty.UDID, @"POG_Queue");
                tf.Set((int)TelemetryConstants.EventProperty.DriverName, _DriverName);
                string DriverVersion = GetDriverVersion();
                tf.Set((int)TelemetryConstants.EventProperty.DriverVersion, DriverVersion);

                // The user is counted as having confirmed when either ticket property is exactly
                // True.
                tf.Set((int)TelemetryConstants.EventProperty.UserConfirmation, GetConfirmValue(askDestConfirmAlways, showPrintingTo));
                tf.Set((int)TelemetryConstants.EventProperty.DestinationDelieveryType, GetJobDestinationDeliveryResult(jobDestination, jobCloudDeliveryType));
                // With the default result, a success with no recovered error, this yields success.
                tf.Set((int)TelemetryConstants.EventProperty.DeliveryStatus, GetDeliveryResult(printJobResult.printResult, printJobResult.errorRecoveryResult));

                // A single error is read from plain fields; more than one arrive as
                // comma-separated lists in the same three fields, matched by position.
                if (printJobResult.numOfErrors > 0)
                {
                    int deviceStateInt = 0;
                    int responseCodeInt = 0;
                    int statusCodeInt = 0;
                    if (printJobResult.numOfErrors == 1)
                    {
                        var deviceErrorDic = new Dictionary<int, object>();
                        // An empty field counts as 0. A non-numeric one makes Int32.Parse throw,
                        // and SaveJobEventData reports the job as failed.
                        deviceStateInt = !string.IsNullOrEmpty(printJobResult.printerState) ? Int32.Parse(printJobResult.printerState) : 0;
                        responseCodeInt = !string.IsNullOrEmpty(printJobResult.responseCode) ? Int32.Parse(printJobResult.responseCode) : 0;
                        statusCodeInt = !string.IsNullOrEmpty(printJobResult.statusCode) ? Int32.Parse(printJobResult.statusCode) : 0;

                        // getErrorStateMessage can return an empty dictionary, for example for a
                        // stopped printer with no matching flag or for an unlisted cloud code.
                        // Such an error is left out of the event.
                        var devErrorPair = getErrorStateMessage(printJobResult.deliveryType, responseCodeInt, deviceStateInt, statusCodeInt);
                        if (devErrorPair.Count > 0)
                        {
                            deviceErrorDic.Add((int)TelemetryConstants.EventProperty.DeviceErrorIndex, 0);
                            deviceErrorDic.Add((int)TelemetryConstants.EventProperty.DeviceErrorCode, devErrorPair.ElementAt(0).Key);
                            deviceErrorDic.Add((int)TelemetryConstants.EventProperty.DeviceErrorType, devErrorPair.ElementAt(0).Value);

                            tf.AppendArray((int)TelemetryConstants.EventProperty.DeviceErrors, deviceErrorDic);
                        }
                    }
                    else if (printJobResult.numOfErrors > 1)
                    {
                        // Each list needs at least numOfErrors entries. A shorter list throws
                        // IndexOutOfRangeException, which SaveJobEventData catches and reports as
                        // a failure.
                        var deviceStateAry = printJobResult.printerState.Split(',');
                        var responseCodeAry = printJobResult.responseCode.Split(',');
                        var statusCodeAry = printJobResult.statusCode.Split(',');
                        int iterIndex = 0;
                        int deviceErrorIndex = 0;

                        // Only the last ten errors are kept. With 13 errors, deviceErrorIndex is
                        // 3, i runs from 3 to 12 and the stored indices run from 0 to 9.
                        if (printJobResult.numOfErrors > 10)
                        {
                            deviceErrorIndex = printJobResult.numOfErrors - 10;
                            iterIndex = deviceErrorIndex;
                        }

                        for (int i = iterIndex; i < printJobResult.numOfErrors; i++)
                        {
                            var deviceErrorDic = new Dictionary<int, object>();
                            deviceStateInt = !string.IsNullOrEmpty(deviceStateAry[i]) ? Int32.Parse(deviceStateAry[i]) : 0;
                            responseCodeInt = !string.IsNullOrEmpty(responseCodeAry[i]) ? Int32.Parse(responseCodeAry[i]) : 0;
                            statusCodeInt = !string.IsNullOrEmpty(statusCodeAry[i]) ? Int32.Parse(statusCodeAry[i]) : 0;

                            var devErrorPair = getErrorStateMessage(printJobResult.deliveryType, responseCodeInt, deviceStateInt, statusCodeInt);
                            // Errors that getErrorStateMessage cannot classify are skipped without
                            // renumbering, so the stored indices can have gaps.
                            if (devErrorPair.Count == 0) continue;

                            deviceErrorDic.Add((int)TelemetryConstants.EventProperty.DeviceErrorIndex, i - deviceErrorIndex);
                            deviceErrorDic.Add((int)TelemetryConstants.EventProperty.DeviceErrorCode, devErrorPair.ElementAt(0).Key);
                            deviceErrorDic.Add((int)TelemetryConstants.EventProperty.DeviceErrorType, devErrorPair.ElementAt(0).Value);

                            tf.AppendArray((int)TelemetryConstants.EventProperty.DeviceErrors, deviceErrorDic);
                        }
                    }
                }

                // The same destination value is written to two properties, and the device language
                // to two more, so each one appears under both event fields.
                tf.Set((int)TelemetryConstants.EventProperty.DestinationType, GetJobDestination(jobDestination, jobCloudDeliveryType));
                tf.Set((int)TelemetryConstants.EventProperty.OSLanguage, GetJobDeviceLanguage(jobDeviceLanguage));
                // The printer ID property wins; without one, the cloud destination name, which the
                // gate guarantees is non-empty, is used for both printer ID fields.
                if (!String.IsNullOrEmpty(JobPrinterUUID))
                {
                    tf.Set((int)TelemetryConstants.EventProperty.CdmPrinterId, JobPrinterUUID);
                    tf.Set((int)TelemetryConstants.EventProperty.JobPrinterId, JobPrinterUUID);
                }
                else
                {
                    tf.Set((int)TelemetryConstants.EventProperty.CdmPrinterId, cloudDestName);
                    tf.Set((int)TelemetryConstants.EventProperty.JobPrinterId, cloudDestName);
                }
                tf.Set((int)TelemetryConstants.EventProperty.DocDestinationType, GetJobDestination(jobDestination, jobCloudDeliveryType));
                tf.Set((int)TelemetryConstants.EventProperty.DocDevice, GetJobDeviceLanguage(jobDeviceLanguage));
                tf.AppendArray((int)TelemetryConstants.EventProperty.OriginatorDetail);

                //ValidateJSONSchema
                System.Collections.Generic.IList<string> messages;
                string tmJson = tf.GetTelemetryDataAsJsonString(TelemetryConstants.EventCategory.JOB, out messages);

                _Log.I("<<< Result : \n" + tmJson);

                foreach (var msg in messages)
                {
                    _Log.I("json schema invalid, {0}", msg);
                }
                //Export Telemetry data to remote repository

                string TelemetryDataJson = tf.GetTelemetryDataAsJsonString(TelemetryConstants.EventCategory.REMOTE_JOB_EVENT);
                // Holds the same string as the unfiltered JSON, so the filtered copy on disk and
                // the uploaded text match the full event.
                string TelemetryDataJsonFiltered = TelemetryDataJson;                

                // As on the other path, copies are written only when the registry flag is on and
                // the ticket has a repository path.
                if (ReadShowLogRegistry() && !string.IsNullOrEmpty(UcdeAppPath))
                {
                    _Log.I("[TelemetryInteroper] showlog = true");

                    _Log.I("[TelemetryInteroper] Start to save Telemetry data in Telemetry repository");

                    string curTimeStr = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
                    // Set  file data (json) path
                    string targetDataFile = Path.Combine(UcdeAppPath, String.Format("job.data.{0}.json", curTimeStr));
                    string targetDataFileFiltered = Path.Combine(UcdeAppPath, String.Format("job.data.{0}.filtered.json", curTimeStr));
                    string jsonSourceStr = Path.Combine(UcdeAppPath, String.Format("jdoe.job.data.{0}.json", curTimeStr));

                    //Check document Path is exist and create folder if not.

                    if (!Directory.Exists(UcdeAppPath))
                    { Directory.CreateDirectory(UcdeAppPath); }
                    //Write data to json file
                    File.WriteAllText(targetDataFile, TelemetryDataJson);
                    if (!string.IsNullOrEmpty(TelemetryDataJsonFiltered))
                    { File.WriteAllText(targetDataFileFiltered, TelemetryDataJsonFiltered); }
                    File.WriteAllText(jsonSourceStr, json);
                }
                else
                {
                    _Log.I("[TelemetryInteroper] showlog = false");
                }
                //Send data to http Server

                if (!string.IsNullOrEmpty(TelemetryDataJsonFiltered))
                {
                    if (TelemetryInteroper.UploadTelemetryData(TelemetryDataJsonFiltered, appStackType))
                    {
                        _Log.I("[TelemetryInteroper][Success] Upload filtered telemetry data");
                        retValue = true;
                    }
                    else
                    {
                        _Log.E("[TelemetryInteroper][Failed] Upload filtered telemetry data");
                    }
                }
                else
                {
                    _Log.E("[TelemetryInteroper][Failed] Upload Telemetry data");
                }
            }
            else
            {
                _Log.I("[TelemetryInteroper] Stop uploading Telemetry data");
                if (telemetryUserOption != OPT_IN)
                    _Log.I("[TelemetryInteroper] OptIn is false");
                if (String.IsNullOrEmpty(appDeployedID))
                    _Log.I("[TelemetryInteroper] appDeployedID is null");
                if (String.IsNullOrEmpty(appDeployedUUID))
                    _Log.I("[TelemetryInteroper] appDeployedUUID is null");
                if (String.IsNullOrEmpty(appStackType))
                    _Log.I("[TelemetryInteroper] appStackType is null");
            }
            return retValue;
        }

        /// <summary>
        /// Case-sensitive match against True: "true" from a ticket counts as false. A null argument
        /// is treated like any other non-matching value.
        /// </summary>
        public static bool GetConfirmValue(string ptAskDestConfirmAlways, string ptShowPrintingTo)
        {
            bool confirmValue = true;
            if (ptAskDestConfirmAlways == VALUE_TRUE || ptShowPrintingTo == VALUE_TRUE)
            {
                confirmValue = true;
            }
            else
            {
                confirmValue = false;
            }
            return confirmValue;
        }

        /// <summary>
        /// Maps the ticket destination to the destination type field. Every destination except a
        /// recognised PushToClient delivery type gives localPush; for example PushToClient with
        /// CloudPull gives cloudPull, while PushToClient with CloudPush or no type gives localPush.
        /// </summary>
        public static string GetJobDestination(string ptDestination, string ptjobCloudDeliverType)
        {
            string jobDestination = "localPush";
            // A null destination matches no case and falls to default, so the result is localPush.
            switch (ptDestination)
            {
                case JOB_DESTINATION_LOCAL_NW_DEVICE:
                    {
                        jobDestination = "localPush";
                    }
                    break;
                case JOB_DESTINATION_PUSH_TO_CLIENT:
                    {
                        if (!string.IsNullOrEmpty(ptjobCloudDeliverType))
                        {
                            switch (ptjobCloudDeliverType)
                            {
                                case JOB_CLOUD_DELIVERY_PULL:
                                    {
                                        jobDestination = "cloudPull";
                                    }
                                    break;
                                case JOB_CLOUD_DELIVERY_PUSH_PRINTANYWHERE:
                                    {
                                        jobDestination = "printAnywhere";
                                    }
                                    break;
                                case JOB_CLOUD_DELIVERY_PUSH_PRIVATEPICKUP:
                                    {
                                        jobDestination = "privatePickup";
                                    }
                                    break;
                            }
                        }
                    }
                    break;
                case JOB_DESTINATION_PDF:
                case JOB_DESTINATION_DEVICE:
                default:
                    {
                        // do nothing.
                    }
                    break;
            }
            return jobDestination;
        }

        /// <summary>
        /// Same mapping as GetJobDestination except that PDF and Device give systemDefault instead
        /// of localPush. Unknown destinations, including null, still give localPush.
        /// </summary>
        public static string GetJobDestinationDeliveryResult(string ptDestination, string ptjobCloudDeliverType)
        {
            
            string jobDestination = "localPush";
            switch (ptDestination)
            {
                case JOB_DESTINATION_PDF:
                case JOB_DESTINATION_DEVICE:
                    {
                        jobDestination = "systemDefault";
                    }
                    break;
                case JOB_DESTINATION_LOCAL_NW_DEVICE:
                    {
                        jobDestination = "localPush";
                    }
                    break;
                case JOB_DESTINATION_PUSH_TO_CLIENT:
                    {
                        if (!string.IsNullOrEmpty(ptjobCloudDeliverType))
                        {
                            switch (ptjobCloudDeliverType)
                            {
                                case JOB_CLOUD_DELIVERY_PULL:
                                    {
                                        jobDestination = "cloudPull";
                                    }
                                    break;
                                case JOB_CLOUD_DELIVERY_PUSH_PRINTANYWHERE:
                                    {
                                        jobDestination = "printAnywhere";
                                    }
                                    break;
                                case JOB_CLOUD_DELIVERY_PUSH_PRIVATEPICKUP:
                                    {
                                        jobDestination = "privatePickup";
                                    }
                                    break;
                            }
                        }
                    }
                    break;
                default:
                    {
                        // do nothing.
                    }
                    break;
            }
            
            return jobDestination;
        }

        /// <summary>
        /// For example, SUCCESS with a recovered error gives successWithErrorRecovery, and FAILED
        /// gives fail whatever the recovery status. A status value with no case keeps success.
        /// </summary>
        public static string GetDeliveryResult(TelemetryEvent.CLIENT_STATUS clientStatus, TelemetryEvent.ERROR_RECOVERY_STATUS errorStatus)
        {
            string deliveryResult = "success";
            switch (clientStatus)
            {
                case TelemetryEvent.CLIENT_STATUS.SUCCESS:
                    {
                        if (errorStatus == TelemetryEvent.ERROR_RECOVERY_STATUS.NO_ERROR)
                        {
                            deliveryResult = "success";
                        }
                        else
                        {
                            deliveryResult = "successWithErrorRecovery";
                        }
                    }
                    break;
                case TelemetryEvent.CLIENT_STATUS.CANCEL:
                    {
                        deliveryResult = "failAndJobCanceled";
                    }
                    break;
                case TelemetryEvent.CLIENT_STATUS.FAILED:
                    {
                        deliveryResult = "fail";
                    }
                    break;
            }
            return deliveryResult;
        }

        /// <summary>
        /// Returns the text after the first colon, for example psk:PCL6 gives PCL6. A value without
        /// a colon throws IndexOutOfRangeException and a null value throws NullReferenceException;
        /// the POG gate ensures it is non-empty, but not that it holds a colon.
        /// </summary>
        public static string GetJobDeviceLanguage(string ptjobLanguage)
        {
            var cArray = ptjobLanguage.Split(':');
            return cArray[1];
        }

        /// <summary>
        /// Fills the originator fields for one event. Each call creates a new event GUID and
        /// advances the driver's registry sequence counter once. Any exception is logged and
        /// swallowed, so the caller goes on with whatever fields were set before the failure.
        /// </summary>
        public static void InitOriginator(TelemetryFactory telemetryFactory, string DriverName, string appDeployedID, string appDeployedUUID)
        {
            try
            {
                string eventIdStr = Guid.NewGuid().ToString();
                // Uses _DriverName through GetDriverVersion, so the caller must set _DriverName
                // first. An empty version converts to an empty string.
                string driverVersionStr = ConvertDriverVersion(GetDriverVersion());
                EasClientDeviceInformation deviceInfo = new EasClientDeviceInformation();
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.SchemaUrl, "https://schemaregistry.example/cdm/id/sw/originatorDetail.schema.json");
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.SchemaCategory, "1.0.12");
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.SystemUUID, _SysUUID);
                // The system SKU is preferred for the model name. Otherwise the product name is
                // used, prefixed by the manufacturer and a slash when there is one, for example
                // Maker/Model. With neither, no model name is set.
                if (!string.IsNullOrEmpty(deviceInfo.SystemSku))
                {
                    telemetryFactory.Set((int)TelemetryConstants.EventProperty.ModelName, deviceInfo.SystemSku);
                }
                else if (!string.IsNullOrEmpty(deviceInfo.SystemProductName))
                {
                    string modelName = string.Empty;
                    if (!string.IsNullOrEmpty(deviceInfo.SystemManufacturer))
                    {
                        modelName += deviceInfo.SystemManufacturer;
                        modelName += "/";
                    }
                    modelName += deviceInfo.SystemProductName;
                    telemetryFactory.Set((int)TelemetryConstants.EventProperty.ModelName, modelName);
                }
                //#OriginName/OriginVersion#
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.OriginName, Regex.Replace(DriverName, @"\s+", "") + "/" + driverVersionStr);
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.AppDeployedID, appDeployedID);
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.AppDeployedUUID, appDeployedUUID);
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.EventId, eventIdStr);
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.OriginSequenceNumber, GetSequenceNumber(DriverName));
                // The time is already UTC, so the K specifier prints Z, with milliseconds kept.
                telemetryFactory.Set((int)TelemetryConstants.EventProperty.EventTime, DateTime.UtcNow.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffK"));

                //ValidateJSONSchema
                System.Collections.Generic.IList<string> messages;
                // Serialises the SOFTWARE category only to print the schema messages to the
                // console; nothing from this JSON goes into the event.
                string tmJson = telemetryFactory.GetTelemetryDataAsJsonString(TelemetryConstants.EventCategory.SOFTWARE, out messages);

                Console.WriteLine("<<< Result : \n" + tmJson);
                Console.WriteLine("<<< Messages, Count = {0} : \n", messages.Count);
                foreach (var msg in messages)
                {
                    Console.WriteLine("json schema invalid, {0}", msg);
                }
            }
            catch (Exception ex)
            {
                _Log.E("[TelemetryInteroper] Failed to initialize originator");
                _Log.E("[TelemetryInteroper] " + ex.Message);
            }
        }

        public static string ConvertDriverVersion(string ver)
        {
            var verArray = ver.Split('.');
            var driverVersionStr = verArray[0];
            for (int i = 1; i < verArray.Length; i++)
            {
                if (i == (verArray.Length - 1))
                {
                    driverVersionStr = driverVersionStr + "u" + verArray[i];
                }
                else
                {
                    driverVersionStr = driverVersionStr + "." + verArray[i];
                }
            }
            return driverVersionStr;
        }

        /// <summary>
        /// Resolves the print queue named in the environment to the name of its installed driver.
        /// Each step falls back separately: a missing PRINTER_QUEUE element or empty value uses the
        /// default as the queue name, and a failed queue lookup returns the default as the driver
        /// name.
        /// </summary>
        public static string GetDriverName(System.Xml.Linq.XElement env, string DefaultDriverName)
        {
            string queueName = string.Empty;
            string driverNameStr = DefaultDriverName;

            try
            {
                // If the element is missing, Element returns null and reading Value throws; the
                // catch turns that into the default queue name.
                queueName = env.Element("PRINTER_QUEUE").Value;
                if (string.IsNullOrEmpty(queueName))
                {
                    queueName = DefaultDriverName;
                }
            }
            catch (Exception qe)
            {
                _Log.I("[Failed] Get queue name from env -> " + qe.Message);
                queueName = DefaultDriverName;
            }

            try
            {
                LocalPrintServer LocalServer = new LocalPrintServer();
                driverNameStr = LocalServer.GetPrintQueue(queueName).QueueDriver.Name;
            }
            catch (Exception gdrvn)
            {
                _Log.I("[Failed] Get driver name by LocalPrintServer -> " + gdrvn.Message);
            }
            return driverNameStr;
        }

        /// <summary>
        /// Reads the DriverVersion value from the spooler's version-4 driver key for _DriverName,
        /// choosing the x64 or x86 environment from the OS bitness. A missing key or value throws
        /// inside the try, is logged, and gives an empty string; an empty stored value gives
        /// 1.0.0.1.
        /// </summary>
        public static string GetDriverVersion()
        {
            string driverVersionStr = string.Empty;
            string keyArchitecture = string.Empty;

            if (Environment.Is64BitOperatingSystem)
            {
                keyArchitecture = "Windows x64";
            }
            else
            {
                keyArchitecture = "Windows NT x86";
            }

            try
            {
                string registryKey = @"SYSTEM\CurrentControlSet\Control\Print\Environments\" + keyArchitecture + @"\Drivers\Version-4\" + _DriverName;

                string versionStr;
                using (RegistryKey driverKey = Registry.LocalMachine.OpenSubKey(registryKey))
                {
                    versionStr = driverKey.GetValue("DriverVersion").ToString();
                }

                driverVersionStr = string.IsNullOrEmpty(versionStr) ? "1.0.0.1" : versionStr;
            }
            catch (Exception ex)
            {
                _Log.I("[Failed] Get driver version from registry -> " + ex.Message);
            }
            return driverVersionStr;
        }

        /// <summary>
        /// Queries WMI for the computer system product and keeps the UUID of the last object
        /// returned. A ManagementException leaves the result empty; other exceptions are not caught
        /// here.
        /// </summary>
        public string GetSysUUID()
        {
            string uuidStr = string.Empty;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystemProduct"))
                using (ManagementObjectCollection queryResults = searcher.Get())
                {
                    foreach (ManagementObject queryObj in queryResults)
                    {
                        uuidStr = queryObj["UUID"].ToString();
                    }
                }
            }
            catch (ManagementException e)
            {
                Console.WriteLine("An error occurred while querying for WMI data: " + e.Message);
            }

            return uuidStr;
        }

        /// <summary>
        /// A persistent counter under the current user's Software\IXVEVO\&lt;driver name&gt; key,
        /// created when missing. It returns the stored value and writes back one more, so the first
        /// call returns 0 and stores 1, and the next returns 1.
        /// </summary>
        public static int GetSequenceNumber(string DriverName)
        {
            using (RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software", true))
            using (RegistryKey vendorKey = softwareKey.CreateSubKey("IXVEVO", true))
            using (RegistryKey rk = vendorKey.CreateSubKey(DriverName, true))
            {
                object numStr = rk.GetValue("SequenceNumber");
                if (numStr == null)
                {
                    numStr = 0;
                }
                int num;
                // A stored value that is not an integer is left unchanged, and the call returns 0.
                if (Int32.TryParse(numStr.ToString(), out num))
                {
                    rk.SetValue("SequenceNumber", (num + 1), RegistryValueKind.DWord);
                }
                else
                {
                    Console.WriteLine("Failed to parse SequenceNumber value(from registry).");
                }
                rk.Close();
                return num;
            }
        }
        
        /// <summary>
        /// Reads the showlog value from the 64-bit view of the local machine hive. A missing key or
        /// value gives false. A stored DWORD is true when non-zero, and a string must be True or
        /// False in any case, or Convert.ToBoolean throws to the caller.
        /// </summary>
        public static bool ReadShowLogRegistry()
        {
            RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            rk = rk.OpenSubKey(@"SOFTWARE\\hp\\ucde");
            if (rk == null)
            {
                return false;
            }
            object showLog = rk.GetValue("showlog");
            if (showLog != null)
            {
                rk.Close();
                return Convert.ToBoolean(showLog);
            }
            rk.Close();
            return false;
        }

        public void SaveUIUsageEventData()
        {
        }

        public void SaveIREventData()
        {
        }

        /// <summary>
        /// Picks the x-apikey value for a service name. Staging and pie share the same value; any
        /// name that matches none of the three keeps the default, which equals the production one.
        /// </summary>
        private static string GetXapiKeyClientCredential(string serviceName)
        {
            string clientCredential = "<PRODUCTION_API_KEY>";
            if (serviceName == productionServerJsonName)
            {
                clientCredential = "<PRODUCTION_API_KEY>";
            }
            else if (serviceName == stagingServerJsonName)
            {
                clientCredential = "<STAGING_API_KEY>";
            }
            else if (serviceName == pieServerJsonName)
            {
                clientCredential = "<STAGING_API_KEY>";
            }
            return clientCredential;
        }
        /// <summary>
        /// Decrypts the production credential by default and the staging one for any other service
        /// name, including pie and unknown names. The result is UTF-8 encoded and returned as
        /// Base64, or an empty string when decryption gives nothing.
        /// </summary>
        private static string GetBase64EncodedClientCredential(string serviceName)
        {
            string clientCredential = EncryptionHelper.Decrypt("<ENCRYPTED_PRODUCTION_CLIENT_CREDENTIAL>", "<PRODUCTION_CREDENTIAL_KEY>");

            if(serviceName != productionServerJsonName)
            {
                clientCredential = EncryptionHelper.Decrypt("<ENCRYPTED_STAGING_CLIENT_CREDENTIAL>", "<STAGING_CREDENTIAL_KEY>");
            }

            if (string.IsNullOrEmpty(clientCredential))
                return string.Empty;

            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(clientCredential));
        }

        /// <summary>
        /// Chooses a service name, then a credential for the requested auth type. A config file in
        /// the temp folder overrides the job's stack type; otherwise Prod, Stage and Pie map to
        /// their services and any other stack type stays on production.
        /// </summary>
        public static string GetTelemetryCredential(UCDEConstants.authTypes authType, string stackType)
        {
            // With one element, Path.Combine returns that string unchanged, so the path is the
            // temp folder path followed directly by the file name.
            string servCredJsonPath = System.IO.Path.Combine(new string[] { System.IO.Path.GetTempPath() + TelemetryServiceConfigFile });
            string serviceName = productionServerJsonName;

            if (File.Exists(servCredJsonPath))
            {
                // The service name from the file is lowercased, so Staging matches staging. A
                // missing telemetryService key makes ToLower throw, and malformed JSON makes Parse
                // throw; neither is caught here.
                serviceName = JObject.Parse(File.ReadAllText(servCredJsonPath))[telemetryServiceJsonName].Value<string>().ToLower();
            }
            else
            {
                switch (stackType)
                {
                    case DOCUMENT_APP_STACK_TYPE_PROD:
                        serviceName = productionServerJsonName;
                        break;
                    case DOCUMENT_APP_STACK_TYPE_STAGE:
                        serviceName = stagingServerJsonName;
                        break;
                    case DOCUMENT_APP_STACK_TYPE_PIE:
                        serviceName = pieServerJsonName;
                        break;
                }
            }
            _Log.I("[TelemetryInteroper] Stack server is " + serviceName);
            string clientCredential = "<PRODUCTION_API_KEY>";
            string credentialType = credentialXapiKeyTypeName;

            // An auth type other than the two handled keeps the default x-apikey value.
            switch (authType)
            {
                case UCDEConstants.authTypes.Basic:
                    {
                        clientCredential = GetBase64EncodedClientCredential(serviceName);
                        credentialType = credentialBasicTypeName;
                        break;
                    }
                case UCDEConstants.authTypes.XapiKey:
                    {
                        clientCredential = GetXapiKeyClientCredential(serviceName);
                        credentialType = credentialXapiKeyTypeName;
                        break;
                    }
            }
            _Log.D("[TelemetryInteroper] Credential type is " + credentialType);

            return clientCredential;
        }

        #region "Send to http"

        /// <summary>
        /// Tries the x-apikey credential first and, only if that upload fails, retries once with
        /// the basic credential. The two calls differ in the credential and in the third argument,
        /// false for the first and true for the retry. Returns the result of the last attempt.
        /// </summary>
        public static bool UploadTelemetryData(string json, string stackType)
        {
            string credential = GetTelemetryCredential(UCDEConstants.authTypes.XapiKey, stackType);
            string credentialType = credentialXapiKeyTypeName;
            bool ret = false;
            // An empty x-apikey credential skips both attempts. The basic retry is made without
            // checking that its own credential is non-empty.
            if (String.IsNullOrEmpty(credential))
            {
                _Log.E("[TelemetryInteroper] Failed to get Telemetry sender credential");
            }
            else
            {
                _Log.D("[TelemetryInteroper] Telemetry sender credential is valid");
                TelemetrySender sender = new TelemetrySender();
                ret = sender.UploadData(json, credential, false, stackType, "");
                if (!ret)
                {
                    // Try another auth type
                    UCDEConstants.authTypes authType = UCDEConstants.authTypes.Basic;
                    credentialType = credentialBasicTypeName;
                    credential = GetTelemetryCredential(authType, stackType);
                    ret = sender.UploadData(json, credential, true, stackType, "");
                }
            }
            // Logs the credential type of the last attempt, which is basic whenever the retry ran.
            _Log.D("[TelemetryInteroper] UploadTelemetryData credentialType is " + credentialType);
            _Log.D("[TelemetryInteroper] UploadTelemetryData result is " + ret);
            return ret;
        }
        #endregion
        #endregion

        #region XML Parser
        /// <summary>
        /// Finds the first Feature with the given name anywhere in the ticket and returns the name
        /// attribute of its first Option. It returns true only for a non-empty name; a missing
        /// feature or option leaves outValue null.
        /// </summary>
        public static bool GetOptionNameAttribute(System.Xml.XmlDocument xmlDoc, string featureName, out string outValue)
        {
            bool ret = false;
            outValue = null;
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace(PT_PSF_PREFIX, PT_PSF_NS);
            nsmgr.AddNamespace(PT_XSI_PREFIX, PT_XSI_NS);
            // The name is placed inside a single-quoted XPath literal, so the lookup only works
            // for names that hold no single quote; every name passed in this class is one of the
            // constants above.
            var featureNode = xmlDoc.SelectSingleNode("//psf:Feature[@name='" + featureName + "']", nsmgr);
            System.Xml.XmlNode nodeOption = featureNode?.SelectSingleNode("psf:Option", nsmgr);
            if (nodeOption?.Attributes != null)
            {
                outValue = nodeOption.Attributes["name"].Value;
                ret = !String.IsNullOrEmpty(outValue);
            }
            return ret;
        }

        /// <summary>
        /// Finds the first ParameterInit with the given name and returns the xsi:type and the text
        /// of its Value child. outValue is set even when the type is missing, but the return value
        /// is true only when both are non-empty.
        /// </summary>
        public static bool GetParameterInitValue(System.Xml.XmlDocument xmlDoc, string paramName, out string outValueType, out string outValue)
        {
            bool ret = false;
            outValueType = null;
            outValue = null;
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace(PT_PSF_PREFIX, PT_PSF_NS);
            nsmgr.AddNamespace(PT_XSI_PREFIX, PT_XSI_NS);
            var featureNode = xmlDoc.SelectSingleNode("//psf:ParameterInit[@name='" + paramName + "']", nsmgr);
            System.Xml.XmlNode nodeValue = featureNode?.SelectSingleNode("psf:Value", nsmgr);
            if (nodeValue?.Attributes != null)
            {
                // Looked up by qualified name, so the type is found only when the ticket binds the
                // XSI namespace to the xsi prefix.
                outValueType = nodeValue.Attributes["xsi:type"]?.Value;
                outValue = nodeValue.InnerText;
                ret = !String.IsNullOrEmpty(outValueType) && !String.IsNullOrEmpty(outValue);
            }
            return ret;
        }

        /// <summary>
        /// Same lookup as GetParameterInitValue, applied to Property elements, which is where the
        /// ticket keeps the printer and destination properties this class reads.
        /// </summary>
        public static bool GetPropertyValue(System.Xml.XmlDocument xmlDoc, string paramName, out string outValueType, out string outValue)
        {
            bool ret = false;
            outValueType = null;
            outValue = null;
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace(PT_PSF_PREFIX, PT_PSF_NS);
            nsmgr.AddNamespace(PT_XSI_PREFIX, PT_XSI_NS);
            var featureNode = xmlDoc.SelectSingleNode("//psf:Property[@name='" + paramName + "']", nsmgr);
            System.Xml.XmlNode nodeValue = featureNode?.SelectSingleNode("psf:Value", nsmgr);
            if (nodeValue?.Attributes != null)
            {
                outValueType = nodeValue.Attributes["xsi:type"]?.Value;
                outValue = nodeValue.InnerText;
                ret = !String.IsNullOrEmpty(outValueType) && !String.IsNullOrEmpty(outValue);
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when a UCDEProperties property exists and a JobIsRQueue property value
        /// parses as true. Missing nodes, unparsable text and any other exception all give false.
        /// </summary>
        public static bool IsRQueue(System.Xml.XmlDocument xmlDoc)
        {
            bool jobIsRQueue = false;
            try
            {
                System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
                nsmgr.AddNamespace(PT_PSF_PREFIX, PT_PSF_NS);
                nsmgr.AddNamespace(PT_XSI_PREFIX, PT_XSI_NS);
                var featureNode = xmlDoc.SelectSingleNode("//psf:Property[@name='ns0000:UCDEProperties']", nsmgr);
                // The inner path starts with //, so it searches the whole document rather than
                // only below UCDEProperties. UCDEProperties only has to exist for this search to
                // run.
                var jobIsRqueueNode = featureNode?.SelectSingleNode("//psf:Property[@name='ns0000:JobIsRQueue']", nsmgr);
                System.Xml.XmlNode nodeValue = jobIsRqueueNode?.SelectSingleNode("psf:Value", nsmgr);
                if (nodeValue != null)
                {
                    // Boolean.Parse accepts "true" or "false" in any case. Any other text throws,
                    // is swallowed below, and the job takes the RALSATO path.
                    jobIsRQueue = Boolean.Parse(nodeValue.InnerText);
                }
            }
            catch (Exception)
            { 

            }

            return jobIsRQueue;
        }
        #endregion

        /// <summary>
        /// Turns one error's delivery type, response code, printer state and status code into at
        /// most one error code and message. An empty result means the error could not be
        /// classified, and callers leave it out of the event.
        /// </summary>
        private static Dictionary<TelemetryEvent.ERROR_CODE, string> getErrorStateMessage(TelemetryEvent.DELIVERY_TYPE deliveryType, int responseCode, int printerState, int statusCode)
        {
            Dictionary<TelemetryEvent.ERROR_CODE, string> retDevErr = new Dictionary<TelemetryEvent.ERROR_CODE, string>();

            _Log.I("[StatusMonitor] getErrorStateMessage - printerState={0}, responseCode={1}, statusCode={2}", printerState, responseCode, statusCode);

            // Local delivery: a successful web response classifies only a stopped printer, using
            // the status flags in a fixed priority. Offline wins over supplies, supplies over door
            // open, door open over tray missing, and tray missing over no paper. Any other state
            // gives no entry.
            if (deliveryType == TelemetryEvent.DELIVERY_TYPE.LOCAL)
            {
                if (responseCode == (int)DeviceStatusConstants.EwsResponseCode.Success)
                {
                    if (printerState == (int)JobStatusConstants.IPP_PRINTER_STATE.STOPPED)
                    {
                        // printer state is stopped
                        JobStatusConstants.IppStatusCodeFlagBit ippCodeFlag = ((JobStatusConstants.IppStatusCodeFlagBit)statusCode);

                        if (ippCodeFlag.HasFlag(JobStatusConstants.IppStatusCodeFlagBit.offline))
                        {
                            // The message carries the raw numbers in the order state, response,
                            // status, for example Offline_{state}_{response}_{status}.
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.OFFLINE, string.Format("Offline_{0}_{1}_{2}", printerState, responseCode, statusCode));
                        }
                        else if (ippCodeFlag.HasFlag(JobStatusConstants.IppStatusCodeFlagBit.noToner) ||
                                ippCodeFlag.HasFlag(JobStatusConstants.IppStatusCodeFlagBit.markerSupplyMissing))
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.SUPPLIES, string.Format("SuppliesError_{0}_{1}_{2}", printerState, responseCode, statusCode));
                        }
                        else if (ippCodeFlag.HasFlag(JobStatusConstants.IppStatusCodeFlagBit.doorOpen))
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.DOOR_OPEN, string.Format("DoorOpen_{0}_{1}_{2}", printerState, responseCode, statusCode));
                        }
                        else if (ippCodeFlag.HasFlag(JobStatusConstants.IppStatusCodeFlagBit.inputTrayMissing))
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.TRAY_OPEN, string.Format("TrayOpen_{0}_{1}_{2}", printerState, responseCode, statusCode));
                        }
                        else if (ippCodeFlag.HasFlag(JobStatusConstants.IppStatusCodeFlagBit.noPaper))
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.NO_PAPER, string.Format("NoPaper_{0}_{1}_{2}", printerState, responseCode, statusCode));
                        }
                    }
                }
                else if (responseCode == (int)DeviceStatusConstants.EwsResponseCode.LoginReq)
                {
                    retDevErr.Add(TelemetryEvent.ERROR_CODE.OFFLINE, string.Format("Offline_{0}_{1}_{2}", printerState, responseCode, statusCode));
                }
                else
                {
                    retDevErr.Add(TelemetryEvent.ERROR_CODE.GENERAL, string.Format("General_{0}_{1}_{2}", printerState, responseCode, statusCode));
                }
            }
            else if (deliveryType == TelemetryEvent.DELIVERY_TYPE.CLOUD)
            {
                // PW error code
                switch (statusCode)
                {
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.LOGIN_FAILED:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_LOGIN_FAILED, "LoginFailed");
                        }
                        break;
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.SET_JOB_ATTRIBUTES_FAILED:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_SET_JOB_ATTRIBUTES_FAILED, "SetJobAttributesFailed");
                        }
                        break;
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.PRINTER_NOT_AVAILABLE:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_PRINTER_NOT_AVAILABLE, "PrinterNotAvailable");
                        }
                        break;
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.READY_TO_SEND_FAILED:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_READY_TO_SEND_FAILED, "ReadyToSendFailed");
                        }
                        break;
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.UPLOADING_FAILED:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_UPLOAD_FAILED, "UploadingFailed");
                        }
                        break;
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.PRINTING_COMPLETED_FAILED:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_PRINTING_COMPLETED_FAILED, "PrintingCompleteFailed");
                        }
                        break;
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.REQUEST_JOB_REPOSITORY_FAILED:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_REQUEST_JOB_REPO_FAILED, "RequestJobRepositoryFailed");
                        }
                        break;
                    case (int)TelemetryEvent.PW_DELIVERY_ERROR_CODE.SAVE_PRINT_DATA_FAILED:
                        {
                            retDevErr.Add(TelemetryEvent.ERROR_CODE.PW_ERROR_SAVE_PRINT_DATA_FAILED, "SavePrintDataFailed");
                        }
                        break;
                    
                }
            }
            return retDevErr;
        }
    }

}
