using System;
using System.Threading;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;
using CompanionAppStandIn;
using IXVEVO.RALSATO.V4.Ext.Lib;
using Xunit;

namespace IXVEVO.Tests.ExtLib
{
    /// <summary>The Ext.Lib tests share the companion-app stand-in's state, so they run one at a time.</summary>
    [CollectionDefinition("ExtLib", DisableParallelization = true)]
    public class ExtLibCollection { }

    internal static class ExtLibTestKit
    {
        public const string Office = "0d5e1a0c-1f6b-4c55-9a0e-4a4f4b8a1001";
        public const string Home = "0d5e1a0c-1f6b-4c55-9a0e-4a4f4b8a1002";

        static ExtLibTestKit()
        {
            // The companion app's package folder lives under LocalApplicationData; keep it in a temp folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "extlib-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// A UCDEInteroper with its app-service interopers. Its constructor also builds a
        /// TelemetryInteroper, which queries WMI and throws under Mono, so the constructor is
        /// skipped and the fields it would set are filled in.
        /// </summary>
        public static UCDEInteroper NewUCDEInteroper()
        {
            CompanionApp.Reset();
            var interoper = (UCDEInteroper)FormatterServices.GetUninitializedObject(typeof(UCDEInteroper));
            foreach (string name in new[] { "_Log", "_InProcessInteroper", "_UCDEAppServiceInteroper" })
            {
                FieldInfo field = typeof(UCDEInteroper).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                object value = name == "_Log" ? IXVEVO.OneDriver.Log4NetLogger.Logger.GetGeneralLogger() : Activator.CreateInstance(field.FieldType, true);
                field.SetValue(interoper, value);
            }
            return interoper;
        }

        public static XElement Ticket(string printerUUID)
        {
            return XElement.Parse(
                "<psf:PrintTicket xmlns:psf='http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework' " +
                "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema' xmlns:ns0000='http://schemas.hp.com/ptpc/2006/1'>" +
                "<psf:Property name='ns0000:UCDEProperties'><psf:Property name='ns0000:JobPrinterUUID'><psf:Value xsi:type='xsd:string'>" + printerUUID +
                "</psf:Value></psf:Property></psf:Property></psf:PrintTicket>");
        }

        public static string PrinterUUIDOf(string ticket)
        {
            return CompanionApp.GetPrinterUUID(XElement.Parse(ticket));
        }

        /// <summary>
        /// Runs an async call with each continuation on a new thread, as when the host's replies
        /// arrive on other threads than the one that made the call.
        /// </summary>
        public static T RunOnNewThreads<T>(Func<Task<T>> call)
        {
            var done = new TaskCompletionSource<T>();
            new NewThreadContext(done.Task).Post(async _ =>
            {
                try { done.SetResult(await call()); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Each callback runs on a new thread that stays alive until the call is done.</summary>
        private sealed class NewThreadContext : SynchronizationContext
        {
            private readonly IAsyncResult _Done;

            public NewThreadContext(IAsyncResult done)
            {
                _Done = done;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    d(state);
                    _Done.AsyncWaitHandle.WaitOne();
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>Serves one job (a zip of the given files) to the first client on a loopback port.</summary>
        public static int ServeJob(params Tuple<string, string>[] files)
        {
            var data = new MemoryStream();
            using (var zip = new ZipArchive(data, ZipArchiveMode.Create, true))
            {
                foreach (var file in files)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(file.Item1).Open()))
                    {
                        writer.Write(file.Item2);
                    }
                }
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.GetStream().Write(data.ToArray(), 0, (int)data.Length);
                }
                listener.Stop();
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
    }
}
