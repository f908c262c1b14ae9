/*
 * Exercises three pieces of the dialog agent that need no UI: string lookup through the
 * StringDictionary singleton, writing text into a named shared memory block and reading it back
 * with MemoryMapHelper, and the manual-duplex popup's view model. The constructor loads a
 * capabilities document into StringDictionary, and it runs again for every test case because xUnit
 * builds a new class instance for each one. The popup test injects its ticket into the
 * AggregationModel singleton and deletes that instance at its end.
 */
namespace IXVEVO.Tests.DynamicDialogAgent
{
    using System.IO.MemoryMappedFiles;
    using System.Reflection;
    using System.Xml.Linq;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.Model;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.Util;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.ViewModel;
    using Xunit;

    /// <summary>
    /// What of the dialog agent runs without WPF: texts, the shared memory blocks, the manual-duplex popup's model.
    /// The singletons are shared, so these tests sit in one class and run one after another.
    /// </summary>
    public class DynamicDialogAgentTests
    {
        /// <summary>
        /// Namespace declarations spliced into each root element, so that the psf, psk, xsi and xsd
        /// prefixes used inside the fragments resolve when parsed.
        /// </summary>
        private const string Psf = "xmlns:psf='http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework' "
            + "xmlns:psk='http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords' "
            + "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'";

        /// <summary>
        /// The JobStringsCluster0 feature holds three keyed display strings. "Stapel wenden. "
        /// keeps its trailing space because the popup joins texts with nothing in between.
        /// IDS_PW_ENTER appears only under PageMediaSize, and the lookup test expects English for
        /// it, not this option's text.
        /// </summary>
        private static readonly XElement Capabilities = XElement.Parse(
            "<psf:PrintCapabilities " + Psf + ">"
            + "<psf:Feature name='ns0000:JobStringsCluster0'>"
            + StringOption("IDS_JOB_ACCOUNTING_USER_CODE", "Benutzercode")
            + StringOption("IDS_MD_TURN", "Stapel wenden. ")
            + StringOption("IDS_MD_INSERT", "Einlegen.")
            + "</psf:Feature>"
            + "<psf:Feature name='psk:PageMediaSize'>" + StringOption("IDS_PW_ENTER", "not a string cluster") + "</psf:Feature>"
            + "</psf:PrintCapabilities>");

        public DynamicDialogAgentTests()
        {
            // Replaces the singleton's capabilities before each test case.
            StringDictionary.Instance.SetPrinterCapability(Capabilities);
        }

        /// <summary>
        /// Three cases: a key found in the cluster gives the cluster text, a key found only in
        /// another feature gives the English text, and a string that is no key comes back
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("IDS_JOB_ACCOUNTING_USER_CODE", "Benutzercode")]
        [InlineData("IDS_PW_ENTER", "Enter the password in both boxes.")]
        [InlineData("Enter at least 4 characters.", "Enter at least 4 characters.")]
        public void StringDictionary_GivesClusterStringElseEnglishElseTheTextItself(string key, string expected)
        {
            Assert.Equal(expected, StringDictionary.Instance.GetString(key));
        }

        [Fact]
        public void SetString_WritesUtf8IntoTheNamedBlockAndMemoryMapHelperReadsItBack()
        {
            const string Name = "DynamicDialogAgentTests_r";
            // "ä" is one char but two UTF-8 bytes, so the text takes Result.Length + 1 bytes,
            // which is the count SetString must return.
            const string Result = "<RESULT><RETURN>UPDATED</RETURN><PT_SIZE>ä</PT_SIZE></RESULT>";
            // The using keeps the 256-byte named block alive while SetString and the helper open
            // it by name.
            using (MemoryMappedFile.CreateNew(Name, 256))
            {
                Assert.Equal(Result.Length + 1, AggregationModel.SetString(Name, Result));
                using (var helper = new MemoryMapHelper())
                {
                    helper.OpenSharedMemory(Name, 256);
                    // The read covers the whole block: Result.Length + 1 bytes of text plus 256 -
                    // Result.Length - 1 zero bytes make 256.
                    Assert.Equal(Result + new string('\0', 256 - Result.Length - 1), helper.ReadString());
                }
            }
        }

        [Fact]
        public void ManualDuplexPopup_JoinsTheTicketsTextKeysAndFindsItsImages()
        {
            // Text1 names two keys separated by a comma. Text2 names a key absent from the
            // capabilities. There is no Image3 entry.
            var ticket = XElement.Parse(
                "<psf:PrintTicket " + Psf + ">"
                + ParameterInit("JobManualDuplexInstructionText1", "IDS_MD_TURN,IDS_MD_INSERT")
                + ParameterInit("JobManualDuplexInstructionText2", "IDS_OK")
                + ParameterInit("JobManualDuplexInstructionImage1", "Straight.png")
                + "</psf:PrintTicket>");
            // The instance must exist before its private field can be set on it.
            AggregationModel.CreateInstance();
            // Sets the private _InPT field by reflection so that the popup built next reads this
            // ticket.
            typeof(AggregationModel).GetField("_InPT", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(AggregationModel.Instance, new DialogArgument(DialogArgumentType.InTicket, "i", ticket, 0));

            var popup = new ManualDuplexPopupVM();

            // "Stapel wenden. " plus "Einlegen." gives "Stapel wenden. Einlegen.". IDS_OK is not
            // in the cluster, so the English "OK" is used.
            Assert.Equal("Stapel wenden. Einlegen.", popup.TextFirstPart);
            Assert.Equal("OK", popup.TextSecondPart);
            // Image names gain the "../Asset/Image/" prefix, and a missing image parameter gives
            // an empty path.
            Assert.Equal("../Asset/Image/Straight.png", popup.ImagePath1);
            Assert.Equal(string.Empty, popup.ImagePath3);
            // Clears the singleton so later tests start without this ticket.
            AggregationModel.DeleteInstance();
        }

        private static string StringOption(string key, string text)
        {
            return "<psf:Option name='ns0000:" + key + "'><psf:Property name='psk:DisplayName'>"
                + "<psf:Value xsi:type='xsd:string'>" + text + "</psf:Value></psf:Property></psf:Option>";
        }

        private static string ParameterInit(string name, string value)
        {
            return "<psf:ParameterInit name='ns0000:" + name + "'><psf:Value xsi:type='xsd:string'>" + value + "</psf:Value></psf:ParameterInit>";
        }
    }
}
