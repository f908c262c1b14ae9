/*
 * Connects the print driver to a companion app through app-service interopers and mostly passes
 * their answers straight back: launching the app by URI, destinations, private pickup, tokens,
 * printer status and device capabilities. The main flow, CreateReceivingSession, asks the app for
 * a job repository and checks that the returned folder and job ID stay inside the app's package
 * data folder. It then receives the print data over a port, reads the job package JSON and asks
 * the app to print it. Failure reasons become numeric status codes through getRemoteStatus. When
 * telemetry is requested, the result is written as JSON while a named mutex lets another process
 * wait for the file.
 */
using Elrotor.OneDriver.Lib.EnvInfo;
using Elrotor.OneDriver.Lib.Telemetry;
using Elrotor.OneDriver.Lib.Telemetry.Events;
using Elrotor.OneDriver.Lib.Telemetry.VDIServices;
using Elrotor.OneDriver.Lib.Utilities;
using IXVEVO.RALSATO.V4.Ext.Lib.Utility;
using IXVEVO.OneDriver.Log4NetLogger;
using IXVEVO.RALSATO.V4.Lib;
using IXVEVO.RALSATO.V4.Lib.JobStatusXml;
using IXVEVO.RALSATO.V4.Lib.Pkg;
using IXVEVO.RALSATO.V4.Lib.Resource;
using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Windows.System;
using IXVEVO.UCDE.Shared;
using IXVEVO.UCDE.JobPackaging;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using IXVEVO.UCDE.JobPackaging.Naming;
using IXVEVO.RALSATO.V4.Lib.Common;
using IXVEVO.RALSATO.V4.Lib.DeviceCaps;
using System.IO.Pipes;
using IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class UCDEInteroper
    {
        // Set old error message that Web Channel mapped from failed reason
        public const string ValueSet_Failed_Reason_LoginFailed = "LoginFailed";
        /// <summary>
        /// getRemoteStatus matches on these strings, so changing one changes which status code that
        /// reason maps to.
        /// </summary>
        public const string ValueSet_Failed_Reason_SetJobAttributesFailed = "SetJobAttributesFailed";
        public const string ValueSet_Failed_Reason_PrinterNotAvailable = "PrinterNotAvailable";
        public const string ValueSet_Failed_Reason_ReadyToSendFailed = "ReadyToSendFailed";
        public const string ValueSet_Failed_Reason_UploaddingFailed = "UploadingFailed";
        public const string ValueSet_Failed_Reason_PrintingCompleteFailed = "PrintingCompleteFailed";
        public const string ValueSet_Failed_Reason_SavePrintDataFailed = "SavePrintDataFailed";
        public const string ValueSet_Failed_Reason_RequestJobRepositoryFailed = "RequestJobRepositoryFailed";

        private Logger _Log = Logger.GetGeneralLogger();
        /// <summary>
        /// Used for launching and terminating the app, the installation check, destination lookup,
        /// private-pickup ticket updates and the opt-in query.
        /// </summary>
        internal InProcessAppServiceInteroper _InProcessInteroper = new InProcessAppServiceInteroper();
        /// <summary>
        /// Carries the delivery commands used by CreateReceivingSession, plus the token, status,
        /// printer lookup, optimization, private-pickup and device-capability requests.
        /// </summary>
        internal UCDEAppServiceInteroper _UCDEAppServiceInteroper = new UCDEAppServiceInteroper();
        internal TelemetryInteroper _TelemetryInteroper = new TelemetryInteroper();

        /// <summary>
        /// Launches the companion app minimized in destination mode. It returns an empty string
        /// when no exception occurs and the exception message otherwise, so callers must test for
        /// empty text rather than catch.
        /// </summary>
        public async Task<string> LaunchSmartApp(XElement envElement = null)
        {
            try
            {
                // Minimized & destination mode
                string jobId = envElement?.XPathSelectElement("//JOB_ID")?.Value.ToString();
                _Log.I("LaunchSmartApp()");
                _Log.D(AppServiceUriBuilder.GetCMD_LaunchAppWithMinimizedAndDestination(jobId).ToString());
                await Launcher.LaunchUriAsync(AppServiceUriBuilder.GetCMD_LaunchAppWithMinimizedAndDestination(jobId));

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// Returns the result as text, 'True' or 'False', or the exception message if the check
        /// throws.
        /// </summary>
        public async Task<string> CheckIsAppInstalled()
        {
            bool resultValue = false;

            try
            {
                _Log.I("CheckAppIsInstalled()");
                resultValue = await _InProcessInteroper.CheckIsAppInstalled();

                return resultValue.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        public async Task<DestinationDeviceInfoArgument> GetDestinationFromAppSRV(DiscoveryArgument discoveryArgument)
        {
            // Unwraps the argument's ticket, environment info and save flag into the XElement
            // overload below.
            return await GetDestinationFromAppSRV(discoveryArgument.InPTArg.XmlDocument, discoveryArgument.Env_infoArg.XmlDocument, discoveryArgument.IsSave);
        }

        /// <summary>
        /// The order is: launch the app, ask it for the destination, then try to terminate it. The
        /// launch error text and the termination result are both discarded. An exception from
        /// GetDestination propagates and skips the termination.
        /// </summary>
        public async Task<DestinationDeviceInfoArgument> GetDestinationFromAppSRV(XElement pt, XElement envInfo, bool isSave)
        {
            _Log.I("GetDestinationFromAppSRV()");

            await LaunchSmartApp(envInfo);

            DestinationDeviceInfoArgument destination = await _InProcessInteroper.GetDestination(pt, envInfo, isSave);
            _Log.D("Result : {0}", destination);

            await TryTerminateApp();
            return destination;
        }

        public async Task<PrivatePickupAppServiceResult> GetUpdatedPrivatePickupTicketFromAppSRV(XElement inPT, string printerUUID)
        {
            return await _InProcessInteroper.GetUpdatedPrivatePickupTicket(inPT, printerUUID);
        }

        /// <summary>
        /// Reads 'Result' and, on failure, 'Reason' from the returned dictionary; the indexer
        /// throws if a needed key is absent. Example: {Result: 'Failed', Reason: 'Timeout'} gives
        /// '[Failed] TryTerminateApp_Timeout'.
        /// </summary>
        public async Task<string> TryTerminateApp()
        {
            string result = "[Failed] TryTerminateApp";

            Dictionary<string, string> resultLists = await _InProcessInteroper.TryTerminateApp();

            if (resultLists["Result"] == "Success")
            {
                result = "[Success] TryTerminateApp";
            }
            else
            {
                result = result + "_" + resultLists["Reason"];
            }

            return result;
        }

        /// <summary>
        /// Returns false unless Result is 'Success' and Value parses as a boolean. TryParse leaves
        /// result false for text such as 'yes'.
        /// </summary>
        public async Task<bool> GetUserOptedIn()
        {
            bool result = false;
            Dictionary<string, string> param = await _InProcessInteroper.GetUserOptedIn();
            if (param["Result"].ToString() == "Success")
            {
                bool.TryParse(param["Value"].ToString(), out result);
            }
            return result;
        }
        /// <summary>
        /// Maps a failure reason to a status code string. Example: 'LoginFailed' gives '7'. Unknown
        /// reasons and null fall to default and keep '12', the same code as PrintingCompleteFailed.
        /// RequestJobRepositoryFailed maps to '13' and SavePrintDataFailed to '14'.
        /// </summary>
        public string getRemoteStatus(string printJobResult)
        {
            string errorCode = "12";

            switch (printJobResult)
            {
                case ValueSet_Failed_Reason_LoginFailed:
                    errorCode = "7";
                    break;
                case ValueSet_Failed_Reason_SetJobAttributesFailed:
                    errorCode = "8";
                    break;
                case ValueSet_Failed_Reason_PrinterNotAvailable:
                    errorCode = "9";
                    break;
                case ValueSet_Failed_Reason_ReadyToSendFailed:
                    errorCode = "10";
                    break;
                case ValueSet_Failed_Reason_UploaddingFailed:
                    errorCode = "11";
                    break;
                case ValueSet_Failed_Reason_PrintingCompleteFailed:
                    errorCode = "12";
                    break;
                case ValueSet_Failed_Reason_SavePrintDataFailed:
                    errorCode = "14";
                    break;
                case ValueSet_Failed_Reason_RequestJobRepositoryFailed:
                    errorCode = "13";
                    break;
                default:
                    break;
            }

            return errorCode;
        }

        /// <summary>
        /// param must hold the PORT, JobID, JobName, JobStatusMonitor and JobTelemetry keys. A
        /// missing key or a non-numeric port throws before the try block and reaches the caller.
        /// Otherwise it returns '[Success] CreateReceivingSession' or a failure text, and
        /// exceptions inside the try are only logged.
        /// </summary>
        public async Task<string> CreateReceivingSession(Dictionary<string, string> param)
        {
            string result = "[Failed] CreateReceivingSession";
            int port = int.Parse(param[AppServiceCommandKey.Delivery.PORT]);
            string jobID = param[AppServiceCommandKey.Delivery.JobID];
            string jobName = param[AppServiceCommandKey.Delivery.JobName];
            string jobStatusMonitor = param[AppServiceCommandKey.Delivery.JobStatusMonitor];
            string jobTelemetry = param[AppServiceCommandKey.Delivery.JobTelemetry];
            
            // The companion app's package data folder under LocalApplicationData. Every folder
            // path taken from the app or from the package is checked against it with
            // IsPathInsideFolder. DoNotVerify builds the path even if the folder does not exist.
            string printBoxFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Packages", UCDEConstants.HPSmartPackageFamillyName); 
            bool saveTelemetryData = false;
            Mutex telemetryWaitMutex = null;
            Task telemetryWaitMutexOwner = null;
            // Set in finally to tell the mutex owner thread that the result file is done and the
            // mutex may be released.
            ManualResetEventSlim telemetryResultWritten = new ManualResetEventSlim();
            // Example: jobID 'A1' and port 9100 give 'RemotePrintingResult_A1_9100.json', which
            // serves both as the telemetry file name and as the mutex name.
            String resultFileName = string.Format("RemotePrintingResult_{0}_{1}.json", jobID, port);
            // The compare ignores case, so 'TRUE' also turns telemetry on. Any other value,
            // including null, leaves it off.
            if (string.Compare(jobTelemetry,"true",true) == 0)
            {
                saveTelemetryData = true;
                // The named mutex, taken once by WaitOne, lets another process wait until this
                // session's result file is written. A mutex must be released by the thread that
                // took it, and the awaits below may resume on other threads, so one owner thread
                // takes it and releases it once the result is written.
                telemetryWaitMutex = new System.Threading.Mutex(false, resultFileName);
                ManualResetEventSlim telemetryWaitMutexTaken = new ManualResetEventSlim();
                // LongRunning asks for a dedicated thread, because this owner blocks for the whole
                // session.
                telemetryWaitMutexOwner = Task.Factory.StartNew(() =>
                {
                    try { telemetryWaitMutex.WaitOne(); } finally { telemetryWaitMutexTaken.Set(); }
                    telemetryResultWritten.Wait();
                    telemetryWaitMutex.ReleaseMutex();
                }, TaskCreationOptions.LongRunning);
                // Blocks until the owner has attempted WaitOne, so the mutex is held before any
                // work starts. The owner sets the event in a finally block, so this wait ends even
                // if WaitOne throws.
                telemetryWaitMutexTaken.Wait();
                _Log.I("[CreateReceivingSession] TelemetryWaitMutex created, and do work..");
            }

            // Starts as a success record with no errors. Each failure branch below switches it to
            // FAILED, sets numOfErrors to 1 and sets a status code from getRemoteStatus.
            IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.PrintJobResult telemetryPrintJobResult = new IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.PrintJobResult
            {
                errorRecoveryResult = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.ERROR_RECOVERY_STATUS.SUCCESS,
                numOfErrors = 0,
                printResult = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.CLIENT_STATUS.SUCCESS,
                printerState = "",
                responseCode = "",
                statusCode = "",
                deliveryType = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.DELIVERY_TYPE.OSC_COMMON
            };

            try
            {
                // request com to make job fire
                // OSC bring the location of working directory for temporal transition to the upper layer
                Dictionary<string, string> returnValue = await _UCDEAppServiceInteroper.RequestJobRepository(jobName,jobStatusMonitor);

                // Default repository for the telemetry file; a path named in the package's print
                // ticket may replace it below.
                string telemetryRepoPath= Path.Combine(printBoxFolder, "LocalState", "TelemetryRepo"); //default telemetry repo path

                if (returnValue["Result"] == "Success")
                {
                    string filePath = returnValue[AppServiceCommandKey.Delivery.Location];
                    string jobUniqueueId = returnValue[AppServiceCommandKey.Delivery.JobID];

                    //check job ID and folder path for security
                    //if the path name is invalid or path is not the default working directory, deny the print job.
                    string packageFullPath = Path.GetFullPath(filePath);
                    // The job ID later becomes part of a file name, so it must be non-empty,
                    // contain no invalid file-name characters and contain no '..'.
                    bool isValidJobId = !string.IsNullOrEmpty(jobUniqueueId)
                        && jobUniqueueId.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                        && !jobUniqueueId.Contains("..");
                    // This check gates all file access. Example: a Location that resolves outside
                    // the package folder fails here, and the job is denied without receiving any
                    // data.
                    bool isValidCondition = IsPathInsideFolder(packageFullPath, printBoxFolder) && isValidJobId;


                    if (isValidCondition)
                    {
                        // We already have full job name with job unique ID. 
                        isValidCondition = await SavePrintData(jobID, jobUniqueueId, packageFullPath, port);
                    }

                    // False here means either the path or ID check failed or SavePrintData failed.
                    // Both cases reach the same else branch, which reports status '14'.
                    if (isValidCondition)
                    {
                        // get path of hpjpkg file to pass to appservice
                        string hpjpkgFilePath = Path.Combine(packageFullPath, jobUniqueueId + ".hpjpkg");
                        string jsonString = File.ReadAllText(hpjpkgFilePath);
                        DeliveryJsonProperties packageProps = JsonConvert.DeserializeObject(jsonString,typeof(DeliveryJsonProperties)) as DeliveryJsonProperties;

                        if (saveTelemetryData)
                        {
                            try
                            {
                                // Reads the telemetry repository path from the package's default
                                // print ticket. The ticket file and the path it names must both
                                // lie inside the package folder, otherwise the default stays.
                                XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
                                nsmgr.AddNamespace("psf", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                                nsmgr.AddNamespace("ns0000", "http://schemas.hp.com/ptpc/2006/1");
                                string ticketFilePath = packageProps.SourcePath + "\\" + packageProps.DefaultPrintTicketFile;
                                // The ticket is parsed only when its file is inside the package
                                // folder. If the ParameterInit element is absent the result is
                                // null, and the default path is kept.
                                string ticketRepoPath = IsPathInsideFolder(ticketFilePath, printBoxFolder)
                                    ? XElement.Parse(File.ReadAllText(ticketFilePath)).XPathSelectElement("//psf:ParameterInit[@name='ns0000:DocumentEventJobRepoPath']/psf:Value", nsmgr)?.Value
                                    : null;
                                if (!string.IsNullOrEmpty(ticketRepoPath) && IsPathInsideFolder(ticketRepoPath, printBoxFolder))
                                {
                                    telemetryRepoPath = ticketRepoPath;
                                }
                            }
                            catch
                            {
                                _Log.E("Failed to get telemetry repo path from ticket in package");
                                // Any read, parse or path error falls back to the default
                                // repository path.
                                telemetryRepoPath = Path.Combine(printBoxFolder, "LocalState", "TelemetryRepo");
                            }
                        }

                        // The print request is sent only after the data has been received and the
                        // package file has been read.
                        Dictionary<string, string> retValue = await _UCDEAppServiceInteroper.RequestPrintJob(jobID, jobUniqueueId, hpjpkgFilePath, jobStatusMonitor);

                        // SaveCloudJob defaults to true and is parsed only when a 'Value' key is
                        // present. bool.Parse throws on text other than true or false, and that
                        // exception goes to the outer catch before telemetry is written.
                        bool SaveCloudJob = true;
                        if (retValue.ContainsKey("Value"))
                        {
                            SaveCloudJob = bool.Parse(retValue[AppServiceCommandKey.Delivery.SaveCloudJob]);
                        }
                        
                        if (retValue["Result"] == "Success")
                        {
                            result = "[Success] CreateReceivingSession";
                        }
                        else
                        {
                            if (retValue.ContainsKey("Reason"))
                            {
                                // Example: Reason 'LoginFailed' gives status '7' and the result
                                // '[LoginFailed] _Failed to print job(...)'.
                                telemetryPrintJobResult.printResult = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.CLIENT_STATUS.FAILED;
                                telemetryPrintJobResult.numOfErrors = 1;
                                telemetryPrintJobResult.statusCode = getRemoteStatus(retValue["Reason"]);
                                result = "[" + retValue["Reason"] + "] " + "_Failed to print job(UCDEAppServiceInteroper.RequestPrintJob(jobID))";
                            }
                            else
                            {
                                // With no reason given, the failure counts as
                                // PrintingCompleteFailed and gets status '12'.
                                telemetryPrintJobResult.printResult = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.CLIENT_STATUS.FAILED;
                                telemetryPrintJobResult.numOfErrors = 1;
                                telemetryPrintJobResult.statusCode = getRemoteStatus(ValueSet_Failed_Reason_PrintingCompleteFailed);
                                result = "_Failed to print job(UCDEAppServiceInteroper.RequestPrintJob(jobID))";
                            }
                        }

                        // Deletes the received package only when the app says not to keep the
                        // cloud job and the source folder lies inside the package folder. Files
                        // are removed first, then the folder is removed recursively. Any delete
                        // error is swallowed and does not change the result.
                        if(retValue.ContainsKey("Value") && !SaveCloudJob && IsPathInsideFolder(packageProps.SourcePath, printBoxFolder))
                        {
                            DirectoryInfo packageFolder = new DirectoryInfo(packageProps.SourcePath);
                            try
                            {
                                foreach (FileInfo file in packageFolder.EnumerateFiles())
                                {
                                    file.Delete();
                                }
                                packageFolder.Delete(true);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        // Reached both when the path or job-ID check fails and when receiving
                        // fails. Both report SavePrintDataFailed ('14') and append to the
                        // '[Failed]' text.
                        telemetryPrintJobResult.printResult = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.CLIENT_STATUS.FAILED;
                        telemetryPrintJobResult.numOfErrors = 1;
                        telemetryPrintJobResult.statusCode = getRemoteStatus(ValueSet_Failed_Reason_SavePrintDataFailed);
                        result += "_Failed to receive a file(SavePrintData(jobId, jobUniqueId, filePath, port))";
                    }
                }
                else//Download Failed
                {
                    // The app did not return Success for the repository request, so the status is
                    // '13' and the result keeps its '[Failed]' prefix.
                    telemetryPrintJobResult.printResult = IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent.CLIENT_STATUS.FAILED;
                    telemetryPrintJobResult.numOfErrors = 1;
                    telemetryPrintJobResult.statusCode = getRemoteStatus(ValueSet_Failed_Reason_RequestJobRepositoryFailed);
                    result += "_Failed to get job repository(UCDEAppServiceInteroper.RequestJobRepository())";
                }

                // Telemetry is written for success and failure alike, unless an exception reached
                // the outer catch first. The folder is created if missing, and errors in either
                // step are only logged.
                if (saveTelemetryData)
                {
                    if (!Directory.Exists(telemetryRepoPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(telemetryRepoPath);
                        }
                        catch (Exception e)
                        {
                            _Log.E("Couldn't create telemetry repo folder.", e);
                        }
                    }
                    try
                    {
                        string telemetryJson = JsonConvert.SerializeObject(telemetryPrintJobResult);
                        File.WriteAllText(Path.Combine(telemetryRepoPath, resultFileName), telemetryJson);
                    }
                    catch (Exception e)
                    {
                        _Log.E("[Couldn't Write telemetryData]", e);
                    }                    
                }
            }
            catch (Exception e)
            {
                // An exception leaves result at whatever text it held when the throw happened.
                _Log.E("CreateReceivingSession has some exception...", e);
            }
            finally
            {
                // The release is in finally so a waiting process is not left blocked. The owner
                // thread releases the mutex once told that the result is written.
                if (telemetryWaitMutex != null)
                {
                    telemetryResultWritten.Set();
                    // Waiting for the owner ensures ReleaseMutex has run on the thread that took
                    // the mutex before the handle is disposed.
                    telemetryWaitMutexOwner.Wait();
                    telemetryWaitMutex.Dispose();
                    _Log.I("[CreateReceivingSession] telemetryWaitMutex has been released.");
                }
            }
            return result;
        }

        public Task<Dictionary<string, string>> SetPrivatePickup(XElement pt, bool mode)
        {
            // Returns the app's reply dictionary unchanged; the task is not awaited here.
            return _UCDEAppServiceInteroper.RequestSetPrivatePickup(pt, mode);
        }

        /// <summary>
        /// Converts both paths to full form, trims trailing separators, appends one separator and
        /// compares the prefixes ignoring case. The appended separator stops sibling names from
        /// matching: 'C:\A\Pkg2' becomes 'C:\A\Pkg2\', which does not start with 'C:\A\Pkg\'. The
        /// folder itself counts as inside, and relative paths resolve against the current
        /// directory.
        /// </summary>
        private static bool IsPathInsideFolder(string path, string baseFolder)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Receives the print data into filePath over the given port, then creates the job info
        /// only if the receive succeeded. Returns true only when both steps succeed.
        /// </summary>
        private async Task<bool> SavePrintData(string jobId, string jobUniqueId, string filePath, int port)
        {
            bool ret = false;

            UCDEJobReceiveController jobReceiveCtrl = new UCDEJobReceiveController();

            _Log.D($"SavePrintData JobId{ jobId}, UID={jobUniqueId}, filePath={filePath}, port={port}");
            jobReceiveCtrl.Initialize(jobId, jobUniqueId, port, filePath);

            // The assignment inside the condition stores the receive result, so a failed receive
            // returns false without trying CreateJobInfo.
            if (ret = await jobReceiveCtrl.Receive())
            {
                ret &= jobReceiveCtrl.CreateJobInfo();
                if (ret == false) _Log.D($"Failed to Create Job info!!!");
            }
            else
            {
                _Log.D("Failed to receive job");
            }
            return ret;
        }

        /// <summary>
        /// The companion app's token of the given scope for the printer; empty when it gives none.
        /// </summary>
        public Task<string> GetDeviceToken(string scope, string printerUUID)
        {
            return _UCDEAppServiceInteroper.RequestDeviceToken(scope, printerUUID);
        }

        public async Task<bool> IsSupportedCommand(string commandName)
        {
            // Asks the app whether it supports the named command before callers rely on it.
            return await _UCDEAppServiceInteroper.IsSupportedCommand(commandName);
        }

        public Task<string> GetRemotePrinterStatus(string uuid)
        {
            // Passes the app's status text for the printer UUID through unchanged.
            return _UCDEAppServiceInteroper.RequestRemotePrinterStatus(uuid);
        }

        public Task<Tuple<XElement, bool>> FindPrinter(XElement pt)
        {
            return _UCDEAppServiceInteroper.RequestFindPrinter(pt);
        }

        public async Task<Dictionary<string,string>>IsOptimizationRequired(string uuid)
        {
            return await _UCDEAppServiceInteroper.IsOptimizationRequired(uuid);
        }

        public async Task<Dictionary<string,string>>GetPrivatePickupControlSetting(XElement pt)
        {
            return await _UCDEAppServiceInteroper.GetPrivatePickupControlSetting(pt);
        }

        public Task SetOptimize(string uuid) 
        {
            // The task is returned without being awaited, so any failure surfaces in the caller's
            // await.
            return _UCDEAppServiceInteroper.SetOptimize(uuid);
        }

        internal Task<bool> ReloadDeviceCap(XElement pt)
        {
            return _UCDEAppServiceInteroper.ReloadDeviceCap(pt);
        }

        internal Task<bool> ReloadDeviceCapTask()
        {
            // Unlike ReloadDeviceCap, this takes no ticket; both return the app's boolean answer.
            return _UCDEAppServiceInteroper.ReloadDeviceCapTask();
        }
    }
}
