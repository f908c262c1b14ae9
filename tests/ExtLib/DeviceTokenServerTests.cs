/*
 * Runs DeviceTokenServer on a background thread and waits for its named ready event. It then reads
 * the port from the XML the server published and connects as a loopback TCP client. The client
 * sends a getDeviceToken request, then a close message, and the test expects the thread to exit.
 * Publishing goes through the delegate given to the constructor, which records the shared name and
 * the data and returns the data's length.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CompanionAppStandIn;
using IXVEVO.RALSATO.V4.Ext.Lib;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Model;
using Xunit;
using static IXVEVO.Tests.ExtLib.ExtLibTestKit;

namespace IXVEVO.Tests.ExtLib
{
    /// <summary>Job 3: the device token server answering a loopback client with the app's token.</summary>
    [Collection("ExtLib")]
    public class DeviceTokenServerTests
    {
        [Theory]
        [InlineData(Office)]
        [InlineData("unknown")]   // the app gives no token: answered empty, not waited on forever
        public void ExecuteDeviceTokenServer_PublishesPort_AndAnswersWithTheAppsToken(string printerUUID)
        {
            var ucde = NewUCDEInteroper();
            // A fresh name per run keeps parallel or repeated runs from sharing one system-wide
            // named event.
            string eventName = "DeviceTokenReady_" + Guid.NewGuid().ToString("N");
            string published = null, sharedName = null;
            using (var ready = new EventWaitHandle(false, EventResetMode.ManualReset, eventName))
            {
                var argument = new DeviceTokenServiceArgument(new XmlDocumentArgument("InPT", Ticket(printerUUID), 0), new XmlDocumentArgument("OutResult", null, 0), eventName);
                // Captures what the server publishes under the "OutResult" name instead of writing
                // it anywhere.
                var server = new DeviceTokenServer(argument, ucde, (name, data) => { sharedName = name; published = data; return data.Length; });
                var thread = new Thread(server.ExecuteDeviceTokenServer) { IsBackground = true };
                thread.Start();

                // The event is awaited before reading published, and the 10-second limits here and
                // at Join stop a stuck server from hanging the run.
                Assert.True(ready.WaitOne(10000));
                Assert.Equal("OutResult", sharedName);
                XElement result = XElement.Parse(published);
                Assert.Equal("SUCCESS", result.Element("RETURN").Value);

                string reply;
                using (var client = new TcpClient("127.0.0.1", int.Parse(result.Element("TCP_PORT_NUMBER").Value)) { ReceiveTimeout = 20000 })
                {
                    NetworkStream stream = client.GetStream();
                    byte[] request = Encoding.UTF8.GetBytes("{ \"getDeviceToken\" : null }");
                    stream.Write(request, 0, request.Length);
                    var buffer = new byte[256];
                    // Takes a single read of up to 256 bytes as the whole reply.
                    reply = Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    byte[] close = Encoding.UTF8.GetBytes("{\"close\":null}");
                    stream.Write(close, 0, close.Length);
                }
                Assert.True(thread.Join(10000));
                // Office's token is the first printer's DeviceToken and must be non-empty, so the
                // two cases really differ. The reply is compact JSON such as
                // {"getDeviceToken":""}.
                string token = printerUUID == Office ? CompanionApp.Printers[0].DeviceToken : "";
                Assert.Equal(printerUUID == Office, !string.IsNullOrEmpty(token));
                Assert.Equal("{\"getDeviceToken\":\"" + token + "\"}", reply);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task GetDeviceToken_UnknownPrinter_IsEmpty()
        {
            var ucde = NewUCDEInteroper();
            Assert.Equal(string.Empty, await ucde.GetDeviceToken("IppPrint.v1", "unknown"));
            // Two calls for the same printer must give the same token.
            Assert.Equal(await ucde.GetDeviceToken("IppPrint.v1", Home), await ucde.GetDeviceToken("IppPrint.v1", Home));
        }
    }
}
