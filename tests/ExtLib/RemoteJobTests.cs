/*
 * Drives the receiving-session entry point end to end. Each test serves a job's files from a
 * loopback sender through ServeJob and runs CreateReceivingSession on new threads through
 * RunOnNewThreads. It then checks the returned status string, what the companion app printed, the
 * package folder left behind, and the JSON result written for telemetry. Session and ReadResult
 * both build their keys from the same port, so the job id and the result file name line up.
 * ReadResult is only called after the session call has returned, because it first waits on the
 * named mutex that guards the result file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CompanionAppStandIn;
using IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent;
using IXVEVO.RALSATO.V4.Ext.Lib;
using IXVEVO.UCDE.Shared;
using Newtonsoft.Json;
using Xunit;
using static IXVEVO.Tests.ExtLib.ExtLibTestKit;

namespace IXVEVO.Tests.ExtLib
{
    /// <summary>Job 2: CreateReceivingSession with UCDEJobReceiveController against a loopback sender.</summary>
    [Collection("ExtLib")]
    public class RemoteJobTests
    {
        /// <summary>
        /// Builds the command dictionary the session reads. JobID is "job" followed by the port, so
        /// port 5000 gives "job5000", and every delivery value is a string.
        /// </summary>
        private static Dictionary<string, string> Session(int port, string jobName = "Report.pdf")
        {
            return new Dictionary<string, string>
            {
                { AppServiceCommandKey.Delivery.PORT, port.ToString() },
                { AppServiceCommandKey.Delivery.JobID, "job" + port },
                { AppServiceCommandKey.Delivery.JobName, jobName },
                { AppServiceCommandKey.Delivery.JobStatusMonitor, "monitor" },
                { AppServiceCommandKey.Delivery.JobTelemetry, "TRUE" },
            };
        }

        private static PrintJobResult ReadResult(int port)
        {
            // The port fills both format slots: for port 5000 the name is
            // RemotePrintingResult_job5000_5000.json, under the app's LocalState/TelemetryRepo
            // folder.
            string file = Path.Combine(CompanionApp.PackageFolder, "LocalState", "TelemetryRepo", string.Format("RemotePrintingResult_job{0}_{0}.json", port));
            // The session has released its mutex, so the telemetry side's wait returns at once.
            Assert.True(Task.Run(() => TelemetryRemoteWaitMutex.Wait(Path.GetFileName(file))).Wait(5000));
            // The file is read only after the wait above has finished within five seconds;
            // otherwise the assertion has already failed the test.
            return JsonConvert.DeserializeObject<PrintJobResult>(File.ReadAllText(file));
        }

        [Fact]
        public void CreateReceivingSession_ReceivesPrintsRemovesPackage_AndWritesSuccessResult()
        {
            // Every test makes its own interoper. The shared "ExtLib" collection makes xUnit run
            // these tests one at a time, which they need because they share the static
            // CompanionApp state.
            var ucde = NewUCDEInteroper();
            // ServeJob returns the port of the loopback sender that will hand out the listed
            // files: a ticket built from the kit's Office settings and a small print-data file.
            int port = ServeJob(Tuple.Create("ticket.xml", Ticket(Office).ToString()), Tuple.Create("data.prn", "PRINTDATA"));

            string result = RunOnNewThreads(() => ucde.CreateReceivingSession(Session(port)));

            // On success exactly one job is printed. Its PrintBox folder keeps the .hpjpkg
            // package, but the extracted subfolder with the job's own name is gone.
            Assert.Equal("[Success] CreateReceivingSession", result);
            Assert.Single(CompanionApp.PrintedJobs);
            string location = Path.Combine(CompanionApp.PackageFolder, "LocalState", "PrintBox", CompanionApp.PrintedJobs[0]);
            Assert.True(File.Exists(Path.Combine(location, CompanionApp.PrintedJobs[0] + ".hpjpkg")));
            Assert.False(Directory.Exists(Path.Combine(location, CompanionApp.PrintedJobs[0])));
            // The written result records a successful print, maps to the delivery result "success"
            // and carries the cloud delivery type.
            PrintJobResult written = ReadResult(port);
            Assert.Equal(CLIENT_STATUS.SUCCESS, written.printResult);
            Assert.Equal("success", TelemetryInteroper.GetDeliveryResult(written.printResult, written.errorRecoveryResult));
            Assert.Equal(DELIVERY_TYPE.CLOUD, written.deliveryType);
        }

        [Fact]
        public void CreateReceivingSession_AppKeepsJob_PackageStays()
        {
            var ucde = NewUCDEInteroper();
            // With SaveCloudJob set, the extracted folder PrintBox/<job>/<job> is expected to
            // remain, still holding ticket.xml, unlike the previous test.
            CompanionApp.SaveCloudJob = true;
            int port = ServeJob(Tuple.Create("ticket.xml", Ticket(Office).ToString()));
            Assert.Equal("[Success] CreateReceivingSession", RunOnNewThreads(() => ucde.CreateReceivingSession(Session(port))));
            string job = CompanionApp.PrintedJobs[0];
            Assert.True(File.Exists(Path.Combine(CompanionApp.PackageFolder, "LocalState", "PrintBox", job, job, "ticket.xml")));
        }

        /// <summary>
        /// Rows: "offline" marks the printer Offline, so the print request fails with code "9".
        /// "noticket" serves only print data, and "escape" names the ticket "../ticket.xml",
        /// outside the job folder; both fail while receiving, with code "14". "norepository" sends
        /// an empty job name, so the repository request fails with code "13".
        /// </summary>
        [Theory]
        [InlineData("offline", "9", "[PrinterNotAvailable] _Failed to print job(UCDEAppServiceInteroper.RequestPrintJob(jobID))")]
        [InlineData("noticket", "14", "[Failed] CreateReceivingSession_Failed to receive a file(SavePrintData(jobId, jobUniqueId, filePath, port))")]
        [InlineData("escape", "14", "[Failed] CreateReceivingSession_Failed to receive a file(SavePrintData(jobId, jobUniqueId, filePath, port))")]
        [InlineData("norepository", "13", "[Failed] CreateReceivingSession_Failed to get job repository(UCDEAppServiceInteroper.RequestJobRepository())")]
        public void CreateReceivingSession_Failures_ReportReasonAndDeliveryCode(string fault, string statusCode, string expected)
        {
            var ucde = NewUCDEInteroper();
            // Only the first printer in the app is touched. It is set back to "Ready" for every
            // fault except "offline".
            CompanionApp.Printers[0].Status = fault == "offline" ? "Offline" : "Ready";
            string ticketName = fault == "escape" ? "../ticket.xml" : "ticket.xml";
            // Only the "noticket" row serves the print data, and with no ticket at all. The other
            // rows serve a ticket under the chosen name.
            int port = fault == "noticket" ? ServeJob(Tuple.Create("data.prn", "PRINTDATA")) : ServeJob(Tuple.Create(ticketName, Ticket(Office).ToString()));

            // Only the "norepository" row passes an empty job name; every other row uses
            // "Report.pdf".
            string result = RunOnNewThreads(() => ucde.CreateReceivingSession(Session(port, fault == "norepository" ? "" : "Report.pdf")));

            Assert.Equal(expected, result);
            // Whatever the failure, nothing reaches the printer. A result file is still written,
            // recording FAILED, one error and the row's status code.
            Assert.Empty(CompanionApp.PrintedJobs);
            PrintJobResult written = ReadResult(port);
            Assert.Equal(CLIENT_STATUS.FAILED, written.printResult);
            Assert.Equal(1, written.numOfErrors);
            Assert.Equal(statusCode, written.statusCode);
        }
    }
}
