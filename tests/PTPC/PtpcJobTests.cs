/*
 * Exercises the converter's three conversions (standard PC, standard PT and intermediate PT) the
 * way a caller would. Each test builds a fresh converter through Lib from the device PT/PC and
 * product caps that PtpcXml supplies, passes the same JSON device description, and inspects the
 * XML it returns with PtpcXml's lookup helpers. The intermediate test chains its calls on one
 * converter: standard PC, then standard PT, then intermediate PT, then standard PT again.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using IXVEVO.RALSATO.V4.CompressString;
using IXVEVO.RALSATO.V4.PTPCConverterLib;
using Xunit;
using static IXVEVO.Tests.PTPC.PtpcXml;

namespace IXVEVO.Tests.PTPC
{
    /// <summary>The converter's three jobs, through PTPCConvertLib as a caller uses it.</summary>
    public class PtpcJobTests
    {
        /// <summary>
        /// Device description shared by all tests: CID1 matches the CID in ProductCaps, Tray1 is
        /// installed with long-edge feed, and MaxCopies 50 lies below the device PC's maximum of
        /// 99.
        /// </summary>
        internal const string Json = "{\"CID\":\"CID1\",\"JobStorage\":\"Installed\",\"Tray1\":\"Installed\",\"Tray1_FeedDirection\":\"LongEdge\",\"MaxCopies\":\"50\"}";

        /// <summary>
        /// Wraps the device PT, with any extra "name=option" features, and the device PC; rQueue
        /// picks the queue flavour the theories compare. Product caps are loaded before Initialize,
        /// and the converter is returned ready for use.
        /// </summary>
        internal static PTPCConvertLib Lib(bool rQueue, params string[] features)
        {
            PTPCConvertLib lib = new PTPCConvertLib(PT(features), PC(), rQueue, true, false, "/nonexistent");
            lib.LoadProductCaps(ProductCaps());
            lib.Initialize();
            return lib;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StandardPC_MergesMasterExtensionAndAppliesDeviceCaps(bool rQueue)
        {
            XElement pc = Lib(rQueue).ConvertToStandardPC(Json, null, false);

            // master extension options are added, the device's own keep their definition
            Assert.Equal("", Constraint(pc, "JobStorage", "JobStoragePersonalJob"));
            // The option after AutoSelect is Tray1, and its DisplayName "Tray 1" must come through
            // from the device PC.
            Assert.Equal("Tray 1", (string)Feature(pc, "PageInputBin").Elements(Psf + "Option").First().ElementsAfterSelf().First().Element(Psf + "Property"));
            // device caps: Tray1 enabled with its property, copies limited
            Assert.Equal("", Constraint(pc, "PageInputBin", "Tray1"));
            Assert.Contains("LongEdge", Feature(pc, "PageInputBin").ToString());
            // 50 comes from MaxCopies in Json and replaces the device PC's 99; the first Value
            // under the first ParameterDef is read.
            Assert.Equal("50", pc.Element(Psf + "ParameterDef").Descendants(Psf + "Value").First().Value);
            // the R queue reads the plain resources (no JobDeviceLanguage), other queues the RALSATO ones
            Assert.Equal(!rQueue, Feature(pc, "JobDeviceLanguage") != null);
        }

        [Fact]
        public void StandardPT_KeepsOwnSelectionsAddsExtensionAndProductData()
        {
            // The device PT is given JobStoragePersonalJob, yet the result below expects
            // JobStorageOff.
            XElement pt = Lib(true, "ns0000:JobStorage=ns0000:JobStoragePersonalJob").ConvertToStandardPT(Json, null, null);

            Assert.Equal("psk:NorthAmericaLetter", Selected(pt, "PageMediaSize"));
            Assert.Equal("ns0000:JobStorageOff", Selected(pt, "JobStorage"));   // no private job asked for
            // the master PT's Margin0 is below the product's margin: margin raised, layout scaled down
            Assert.Equal("ns0000:Margin100", Selected(pt, "JobDeviceMarigin"));
            Assert.Equal("ns0000:ScaleDown", Selected(pt, "JobDynamicLayoutAdjustment"));
            // A standard PT must carry no parameter ending in JobExtPT.
            Assert.Null(pt.Elements(Psf + "ParameterInit").FirstOrDefault(e => ((string)e.Attribute("name")).EndsWith("JobExtPT")));
            Assert.Equal("CID1", SubValue(pt, "UCDEProperties", "CID"));
            // DyMargin 100 is CID1's own value, taken over Product_PS's 70; FACEUP and Cat1 also
            // come from ProductCaps.
            Assert.Equal("100", SubValue(pt, "PrinterAttributes", "DyMargin"));
            Assert.Equal("FACEUP", SubValue(pt, "PrinterAttributes", "OutDirection"));
            Assert.Equal("Cat1", SubValue(pt, "PrinterAttributes", "RefDevCap"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IntermediatePT_KeepsKnownFeaturesAndPacksStandardPT(bool rQueue)
        {
            // AutoRotate is a device selection that is not in the default PT, so it can be traced
            // into the packed ticket.
            PTPCConvertLib lib = Lib(rQueue, "ns0000:PageRotate=ns0000:AutoRotate");
            lib.ConvertToStandardPC(Json, null, false);
            XElement stdPT = lib.ConvertToStandardPT(Json, null, null);
            // A stale JobExtPT is added so the test can check that it is kept out of the newly
            // packed ticket.
            stdPT.Add(new XElement(Psf + "ParameterInit", new XAttribute("name", "ns0000:JobExtPT"), new XElement(Psf + "Value", "old")));
            XElement ipt = lib.ConvertToIntermediatePT(stdPT);

            // Only PageMediaSize and PageInputBin stay at the top level, in that order;
            // PageRotate, although it is in the device PT, appears only inside the packed standard
            // PT.
            Assert.Equal(new[] { "PageMediaSize", "PageInputBin" }, ipt.Elements(Psf + "Feature").Select(e => ((string)e.Attribute("name")).Split(':')[1]));
            Assert.Null(SubValue(ipt, "UCDEProperties", "CID"));   // device property set moved out
            string packed = ipt.Elements(Psf + "ParameterInit").Single(e => (string)e.Attribute("name") == "ns0000:JobExtPT").Value;
            // The R queue packs the ticket as Base64 of UTF-8 text; other queues use
            // StringCompressor.
            XElement std = XElement.Parse(rQueue ? Encoding.UTF8.GetString(Convert.FromBase64String(packed)) : StringCompressor.DecompressString(packed));
            Assert.Equal("ns0000:AutoRotate", Selected(std, "PageRotate"));
            Assert.DoesNotContain(std.Elements(Psf + "ParameterInit"), e => ((string)e.Attribute("name")).EndsWith("JobExtPT"));   // the old one is not packed in

            // A second standard PT from the same converter still yields AutoRotate, Letter and the
            // CID.
            XElement again = lib.ConvertToStandardPT(Json, null, null);
            Assert.Equal("ns0000:AutoRotate", Selected(again, "PageRotate"));
            Assert.Equal("psk:NorthAmericaLetter", Selected(again, "PageMediaSize"));
            Assert.Equal("CID1", SubValue(again, "UCDEProperties", "CID"));
        }
    }
}
