/*
 * Tests TelemetryInteroper. Uploads go to a loopback HttpListener whose address reaches the sender
 * through the TELEMETRY_SENDER_URL environment variable. Listen picks a free port and answers one
 * request per status given. It records the stack query value, which authentication was used and
 * the body of each request. The other tests call the static helpers on plain strings, or on
 * XmlDocument tickets built by the local Ticket method. The last test uses ExtLibTestKit's own
 * ticket instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using IXVEVO.OneDriver.Telemetry.Lib.TelemetryEvent;
using IXVEVO.RALSATO.V4.Ext.Lib;
using Xunit;

namespace IXVEVO.Tests.ExtLib
{
    /// <summary>Job 4: telemetry upload through the sender to a loopback listener, and the helpers the job event rests on.</summary>
    [Collection("ExtLib")]
    public class TelemetryTests
    {
        /// <summary>Answers each POST with the next status code and records method, headers and body.</summary>
        private static List<Tuple<string, string, string>> Listen(Func<bool> upload, params int[] statuses)
        {
            // Binding to port 0 lets the system choose a free port. The probe is stopped again so
            // the HttpListener can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/telemetry/";
            var seen = new List<Tuple<string, string, string>>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                Task server = Task.Run(() =>
                {
                    // Exactly one request is served per status. If the sender makes fewer
                    // requests, GetContext keeps blocking and the five-second wait below fails.
                    foreach (int status in statuses)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // The literal "x-api-key" is recorded, not the key's value. Without that
                        // header the Authorization header is recorded, such as "Basic ...", or
                        // null if neither is present.
                        string auth = context.Request.Headers["x-api-key"] != null ? "x-api-key" : context.Request.Headers["Authorization"];
                        seen.Add(Tuple.Create(context.Request.QueryString["stack"], auth, new StreamReader(context.Request.InputStream).ReadToEnd()));
                        context.Response.StatusCode = status;
                        context.Response.Close();
                    }
                });
                // The variable is cleared in finally, so a failed assertion does not leave the
                // address set for later tests.
                Environment.SetEnvironmentVariable("TELEMETRY_SENDER_URL", prefix);
                try
                {
                    // The upload must report success only when the last status is 200. Statuses
                    // (401, 401) therefore expect false.
                    Assert.Equal(statuses[statuses.Length - 1] == 200, upload());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TELEMETRY_SENDER_URL", null);
                }
                Assert.True(server.Wait(5000));
            }
            return seen;
        }

        [Fact]
        public void UploadTelemetryData_PostsTheEventWithApiKey()
        {
            // One 200 response: the event goes out for stack "Stage" with an API key, and its body
            // arrives unchanged.
            var seen = Listen(() => TelemetryInteroper.UploadTelemetryData("{\"event\":1}", "Stage"), 200);
            Assert.Equal(Tuple.Create("Stage", "x-api-key", "{\"event\":1}"), seen[0]);
        }

        [Fact]
        public void UploadTelemetryData_Rejected_RetriesWithBasicOnce()
        {
            // After the first 401 the sender tries again with Basic authorization. After the
            // second 401 the upload reports false.
            var seen = Listen(() => TelemetryInteroper.UploadTelemetryData("{}", "Prod"), 401, 401);
            Assert.Equal("x-api-key", seen[0].Item2);
            Assert.StartsWith("Basic", seen[1].Item2);
        }

        /// <summary>
        /// A recovered success gets its own value, and a cancel maps to "failAndJobCanceled" rather
        /// than plain "fail".
        /// </summary>
        [Theory]
        [InlineData(CLIENT_STATUS.SUCCESS, ERROR_RECOVERY_STATUS.NO_ERROR, "success")]
        [InlineData(CLIENT_STATUS.SUCCESS, ERROR_RECOVERY_STATUS.RECOVERED, "successWithErrorRecovery")]
        [InlineData(CLIENT_STATUS.FAILED, ERROR_RECOVERY_STATUS.NO_ERROR, "fail")]
        [InlineData(CLIENT_STATUS.CANCEL, ERROR_RECOVERY_STATUS.NO_ERROR, "failAndJobCanceled")]
        public void GetDeliveryResult_MapsStatusAndRecovery(CLIENT_STATUS status, ERROR_RECOVERY_STATUS recovery, string expected)
        {
            Assert.Equal(expected, TelemetryInteroper.GetDeliveryResult(status, recovery));
        }

        /// <summary>
        /// For PushToClient the cloud type picks the name, and an empty one falls back to
        /// localPush. PDF and Device count as localPush for the destination but as systemDefault
        /// for the delivery result.
        /// </summary>
        [Theory]
        [InlineData("ns0000:PushToClient", "CloudPull", "cloudPull", "cloudPull")]
        [InlineData("ns0000:PushToClient", "PrintAnywhere", "printAnywhere", "printAnywhere")]
        [InlineData("ns0000:PushToClient", "PrivatePickup", "privatePickup", "privatePickup")]
        [InlineData("ns0000:PushToClient", "", "localPush", "localPush")]
        [InlineData("ns0000:LocalNW_Device", "", "localPush", "localPush")]
        [InlineData("ns0000:PDF", "", "localPush", "systemDefault")]
        [InlineData("ns0000:Device", "", "localPush", "systemDefault")]
        public void JobDestination_MapsDestinationAndCloudType(string destination, string cloudType, string expected, string expectedDelivery)
        {
            Assert.Equal(expected, TelemetryInteroper.GetJobDestination(destination, cloudType));
            Assert.Equal(expectedDelivery, TelemetryInteroper.GetJobDestinationDeliveryResult(destination, cloudType));
        }

        /// <summary>
        /// Only the last dot becomes 'u': "4.2.0.1234" gives "4.2.0u1234". A version with no dot,
        /// or an empty one, is unchanged.
        /// </summary>
        [Theory]
        [InlineData("4.2.0.1234", "4.2.0u1234")]
        [InlineData("5", "5")]
        [InlineData("", "")]
        public void ConvertDriverVersion_LastDotBecomesU(string version, string expected)
        {
            Assert.Equal(expected, TelemetryInteroper.ConvertDriverVersion(version));
        }

        /// <summary>
        /// Gives true when either argument is exactly "True". Lower-case "true" with a null second
        /// value gives false.
        /// </summary>
        [Theory]
        [InlineData("True", "False", true)]
        [InlineData("False", "True", true)]
        [InlineData("true", null, false)]
        public void GetConfirmValue_ExactTrueOnly(string ask, string show, bool expected)
        {
            Assert.Equal(expected, TelemetryInteroper.GetConfirmValue(ask, show));
            // The device language drops the prefix before the colon: "psk:PCL6" becomes "PCL6".
            // Every row checks this.
            Assert.Equal("PCL6", TelemetryInteroper.GetJobDeviceLanguage("psk:PCL6"));
        }

        private static XmlDocument Ticket(string body)
        {
            var doc = new XmlDocument();
            // The ns0000 and xsd prefixes appear only inside attribute values, so LoadXml needs no
            // declaration for them.
            doc.LoadXml("<psf:PrintTicket xmlns:psf='http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>" + body + "</psf:PrintTicket>");
            return doc;
        }

        [Fact]
        public void TicketReaders_ReadOptionsParametersPropertiesAndRQueue()
        {
            XmlDocument pt = Ticket(
                "<psf:Feature name='ns0000:JobTelemetryUserOption'><psf:Option name='ns0000:OptIn'/></psf:Feature>" +
                "<psf:ParameterInit name='ns0000:DocumentappStackType'><psf:Value xsi:type='xsd:string'>Pie</psf:Value></psf:ParameterInit>" +
                "<psf:Property name='ns0000:UCDEProperties'><psf:Property name='ns0000:JobIsRQueue'><psf:Value>true</psf:Value></psf:Property></psf:Property>");
            string type, value;
            Assert.True(TelemetryInteroper.GetOptionNameAttribute(pt, "ns0000:JobTelemetryUserOption", out value));
            Assert.Equal("ns0000:OptIn", value);
            Assert.True(TelemetryInteroper.GetParameterInitValue(pt, "ns0000:DocumentappStackType", out type, out value));
            Assert.Equal("Pie", value);
            // For this property, nested under UCDEProperties, the call is expected to return false
            // while still giving out the value "true".
            Assert.False(TelemetryInteroper.GetPropertyValue(pt, "ns0000:JobIsRQueue", out type, out value));
            Assert.Equal("true", value);
            // IsRQueue is true for the nested JobIsRQueue value and false for a ticket with no
            // body.
            Assert.True(TelemetryInteroper.IsRQueue(pt));
            Assert.False(TelemetryInteroper.IsRQueue(Ticket("")));
        }

        [Fact]
        public async Task SaveJobEventData_OptedOut_UploadsNothing()
        {
            // With the kit's Office ticket and an empty environment element, the job event is not
            // sent, and the call reports "[Failed] DoTelemetric".
            Assert.Equal("[Failed] DoTelemetric", await TelemetryInteroper.SaveJobEventData(ExtLibTestKit.Ticket(ExtLibTestKit.Office), new System.Xml.Linq.XElement("ENV"), "{}", "{}"));
        }
    }
}
