/*
 * Checks PrinterExtensionInteroper against PrinterExtensionManager.Queues, a shared list of
 * contexts that each carry driver, user and queue property bags. AddQueue swaps in a fresh context
 * for a queue name, so every test begins with empty bags. The interoper is built from a queue
 * name, or from two names and an IPP flag. The asserts then look at what it reads from and writes
 * into that queue's bags, and at what it returns for a queue that is not in the list.
 */
using System;
using IXVEVO.RALSATO.V4.Ext.Lib;
using Microsoft.Samples.Printing.PrinterExtension;
using Xunit;

namespace IXVEVO.Tests.ExtLib
{
    /// <summary>Job 5: PrinterExtensionInteroper on its queue's property bags in the printer-extension stand-in.</summary>
    [Collection("ExtLib")]
    public class PrinterExtensionTests
    {
        private const string Queue = "Quavilor Smart Universal Printing";
        private static readonly Guid UniversalDriver = new Guid("4D853BAF-CBF1-4016-8F2A-6F7C697C2907");
        private static readonly Guid IppDriver = new Guid("843381EB-3290-4FE6-A157-D40CFD70287A");

        private static PrinterExtensionContext AddQueue(string name, Guid driver)
        {
            var context = new PrinterExtensionContext(name, driver);
            // The list is static and shared, so removal and addition happen under one lock.
            lock (PrinterExtensionManager.Queues)
            {
                // Dropping any earlier context of the same name ensures the interoper finds only
                // this one.
                PrinterExtensionManager.Queues.RemoveAll(q => q.Name == name);
                PrinterExtensionManager.Queues.Add(context);
            }
            return context;
        }

        [Fact]
        public void PropertyBagCalls_WorkOnTheQueuesOwnBags()
        {
            PrinterExtensionContext context = AddQueue(Queue, UniversalDriver);
            context.DriverProperties.SetString("CrdInfo", "crd");
            // Consent entries have the form user:Value_n. The current user's name has "\" replaced
            // by "_" to match it, and didUserOptIn must pick that user's True entry, not other's
            // False one.
            string user = System.Security.Principal.WindowsIdentity.GetCurrent().Name.Replace("\\", "_");
            context.GetProperties().SetString("UserConsent", "other:False_1," + user + ":True_2");

            using (var pei = new PrinterExtensionInteroper(Queue))
            {
                // One confirm call writes two user-bag values: AskDestConfirmAlways "True" and
                // ShowPrintingTo "False".
                pei.SetUPBConfirm(true);
                Assert.Equal("True", context.UserProperties.GetString("AskDestConfirmAlways"));
                Assert.Equal("False", context.UserProperties.GetString("ShowPrintingTo"));
                // The autoset flag is false until it has been set.
                Assert.False(pei.GetNewEnvDestAutosetFromUPB());
                pei.SetNewEnvDestAutosetFromUPB(true);
                Assert.True(pei.GetNewEnvDestAutosetFromUPB());
                Assert.Equal("crd", pei.GetCrdInfoFromDPB());
                Assert.True(pei.didUserOptIn());
                Assert.NotNull(pei.CreateUCDEService());
            }
        }

        [Theory]
        [InlineData("Office IPP", false)]
        [InlineData("Office IPP", true)]
        public void SecondConstructor_FindsTheQueueByDriver(string queue, bool isRQueue)
        {
            PrinterExtensionContext context = AddQueue(queue, isRQueue ? IppDriver : UniversalDriver);
            context.DriverProperties.SetString("CrdInfo", queue + isRQueue);
            // The queue is registered with either driver GUID, and the second name matches no
            // queue. The interoper must still read this queue's CrdInfo, for example "Office
            // IPPTrue".
            using (var pei = new PrinterExtensionInteroper(queue, Queue + " (Debug)", isRQueue))
            {
                Assert.Equal(queue + isRQueue, pei.GetCrdInfoFromDPB());
            }
        }

        [Fact]
        public void UnknownQueue_DoesNotReadAnotherQueuesBags()
        {
            AddQueue("Known IPP", IppDriver).DriverProperties.SetString("CrdInfo", "known");
            using (var known = new PrinterExtensionInteroper("Known IPP"))
            {
                Assert.Equal("known", known.GetCrdInfoFromDPB());
            }
            // A name not in the list yields null CrdInfo, no opt-in and no service, rather than
            // Known IPP's values.
            using (var unknown = new PrinterExtensionInteroper("Unknown IPP"))
            {
                Assert.Null(unknown.GetCrdInfoFromDPB());
                Assert.False(unknown.didUserOptIn());
                Assert.Null(unknown.CreateUCDEService());
            }
        }
    }
}
