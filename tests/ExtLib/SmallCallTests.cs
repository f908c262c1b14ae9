/*
 * Covers several small helpers one at a time. It checks that encryption round-trips, and that
 * decryption gives an empty string on bad input. It decodes a base64 JSON CRD into per-stack
 * client info and checks how ReferenceConfig maps stacks to client ids. It also checks that
 * TelemetryRemoteWaitMutex blocks while another thread holds the named mutex.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.RALSATO.V4.Ext.Lib;
using Xunit;

namespace IXVEVO.Tests.ExtLib
{
    /// <summary>Job 6: encryption, CRD decoding, client ids per stack and the remote-result wait.</summary>
    [Collection("ExtLib")]
    public class SmallCallTests
    {
        /// <summary>
        /// Keys are 16 and 32 characters long. The second row shows that even an empty plaintext
        /// gives a cipher text unlike itself, which decrypts back to "".
        /// </summary>
        [Theory]
        [InlineData("0123456789abcdef", "client:secret")]
        [InlineData("0123456789abcdef0123456789abcdef", "")]
        public void Encryption_RoundTrips(string key, string plain)
        {
            string cipher = EncryptionHelper.Encrypt(plain, key);
            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, EncryptionHelper.Decrypt(cipher, key));
        }

        /// <summary>
        /// Text that is not base64 and a five-character key both come back as "" instead of
        /// throwing.
        /// </summary>
        [Theory]
        [InlineData("not base64", "0123456789abcdef")]
        [InlineData("AAAA", "short")]
        public void Decrypt_BadInput_GivesEmpty(string cipher, string key)
        {
            Assert.Equal("", EncryptionHelper.Decrypt(cipher, key));
        }

        [Fact]
        public void CrdInfo_DecodesClientsPerStack()
        {
            // The CRD is base64 over UTF-8 JSON holding a Version and a Clients list, each entry
            // with Provider, Stack and Id.
            string crd = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"Version\":\"1\",\"Clients\":[{\"Provider\":\"p\",\"Stack\":\"Prod\",\"Id\":\"id-1\"}]}"));
            var converted = new TelemetryCrdInfoConverter(crd).ClientInfoForStack;
            Assert.Equal("1", converted.Version);
            Assert.Equal("id-1", converted.ProviderStackIdList[0].Id);
            // "@@" is not valid base64. The converter still yields an info object, whose Version
            // is null.
            Assert.Null(new TelemetryCrdInfoConverter("@@").ClientInfoForStack.Version);
        }

        /// <summary>
        /// Devstack gets a fixed id whatever the config holds. PIE, Integration and ITG all share
        /// the Pie value, and both client ids map the same way.
        /// </summary>
        [Theory]
        [InlineData(Stack.Devstack, "client-id-placeholder")]
        [InlineData(Stack.PIE, "pie")]
        [InlineData(Stack.Integration, "pie")]
        [InlineData(Stack.ITG, "pie")]
        [InlineData(Stack.Stage, "stage")]
        [InlineData(Stack.Prod, "prod")]
        public void ReferenceConfig_MapsStacksToClientIds(Stack stack, string expected)
        {
            var config = new ReferenceConfig
            {
                DataIngressClientID = new StackClientID { Pie = "pie", Stage = "stage", Prod = "prod" },
                DataValveClientID = new StackClientID { Pie = "pie", Stage = "stage", Prod = "prod" },
            };
            Assert.Equal(expected, config.DataIngressClientIdForStack(stack));
            Assert.Equal(expected, config.DataValveControllerClientIdForStack(stack));
        }

        [Fact]
        public void TelemetryRemoteWaitMutex_WaitsUntilTheWriterReleases()
        {
            // The GUID makes the mutex name unique, so no other test or process can already hold
            // it.
            string name = "RemotePrintingResult_" + Guid.NewGuid().ToString("N") + ".json";
            // No one holds the mutex yet, so this call has to return at once, or the test would
            // hang here.
            TelemetryRemoteWaitMutex.Wait(name);
            var taken = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var writer = new Thread(() =>
            {
                // The writer takes the mutex and keeps it until release is set. The taken event
                // guarantees it is held before the waiting task starts.
                using (var mutex = new Mutex(false, name))
                {
                    mutex.WaitOne();
                    taken.Set();
                    release.Wait();
                    mutex.ReleaseMutex();
                }
            });
            writer.Start();
            taken.Wait();
            Task wait = Task.Run(() => TelemetryRemoteWaitMutex.Wait(name));
            // Still running after 300 ms shows Wait blocks while the mutex is held. Once the
            // writer releases, Wait must finish within five seconds.
            Assert.False(wait.Wait(300));
            release.Set();
            Assert.True(wait.Wait(5000));
            // Joining lets the writer dispose its mutex before the test ends.
            writer.Join();
        }
    }
}
