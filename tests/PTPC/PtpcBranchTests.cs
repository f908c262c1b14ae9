/*
 * Works through branches of PTPCConvertLib using the XML helpers imported from PtpcXml, plus the
 * Lib builder and Json device caps from PtpcJobTests. The tests follow the converter's order:
 * build it from an intermediate ticket and capabilities, then Initialize. Optional inputs come
 * next, such as a user PDL, defaults or a product default ticket. Then come ConvertToStandardPC
 * and ConvertToStandardPT with a device-caps JSON. Finally the tests read the selected options,
 * sub-property values or constraint attributes of the output.
 */
using System.Linq;
using System.Xml.Linq;
using IXVEVO.RALSATO.V4.PTPCConverterLib;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces;
using Xunit;
using static IXVEVO.Tests.PTPC.PtpcXml;

namespace IXVEVO.Tests.PTPC
{
    /// <summary>The rules and branches the converter's jobs rest on.</summary>
    public class PtpcBranchTests
    {
        [Theory]
        [InlineData(true, "{}", "PageMediaSize", "ISOA4", "psk:DeviceSettings")]           // R queue: device options constrained
        [InlineData(true, "{}", "JobStorage", "JobStoragePersonalJob", "psk:DeviceSettings")] // master keeps its own constraint
        [InlineData(true, PtpcJobTests.Json, "JobStorage", "JobStoragePersonalJob", "")]    // caps enable the whole feature
        [InlineData(true, "{\"PushToClient\":\"Supported\"}", "JobDestination", "PushToClient", "")] // caps enable one option
        [InlineData(true, "{\"PushToClient\":\"No\"}", "JobDestination", "PushToClient", "psk:DeviceSettings")]
        [InlineData(false, "{}", "JobDeviceMarigin", "Margin0", "psk:DeviceSettings")]     // other queues: all constrained
        [InlineData(false, PtpcJobTests.Json, "PageInputBin", "Tray1", "")]
        public void StandardPC_Constraints(bool rQueue, string json, string feature, string option, string constraint)
        {
            // The output capabilities are searched for the option's constraint.
            // "psk:DeviceSettings" means the option is constrained, and "" means it is free.
            Assert.Equal(constraint, Constraint(PtpcJobTests.Lib(rQueue).ConvertToStandardPC(json, null, false), feature, option));
        }

        [Theory]
        [InlineData("PrivateSecurePINtoPrint", "Off", "JobStoragePersonalJob", "UserNameCustom")] // auto-adjust rule fires
        [InlineData("PrivateSecureEncryptJob", "On", "JobStorageStoreJob", "UserNameCurrent")]
        [InlineData("PrivateSecureOff", "On", "JobStorageOff", "UserNameCurrent")]
        public void StandardPT_JobStorageAndAutoAdjust(string privateSecure, string store, string storage, string userName)
        {
            // An R-queue converter whose intermediate ticket sets the private-secure and store
            // options as "feature=option" pairs.
            PTPCConvertLib lib = PtpcJobTests.Lib(true, "ns0000:JobStoragePrivateSecure=ns0000:" + privateSecure, "ns0000:JobStorageStore=ns0000:" + store);
            // The PC conversion runs before the PT conversion here, as in every test that uses
            // Lib.
            lib.ConvertToStandardPC(PtpcJobTests.Json, null, false);
            XElement pt = lib.ConvertToStandardPT(PtpcJobTests.Json, null, null);
            // PIN-to-print with store Off gives the personal job and a custom user name. Encrypt
            // with store On gives a stored job. Off gives JobStorageOff.
            Assert.Equal("ns0000:" + storage, Selected(pt, "JobStorage"));
            Assert.Equal("ns0000:" + userName, Selected(pt, "JobStorageUserName"));
        }

        [Theory]
        [InlineData(PtpcJobTests.Json, null, "PS", "Margin100", "ScaleDown", "FACEUP")]           // first product type, CID margin wins
        [InlineData(PtpcJobTests.Json, "Product_PCL6", "PCL6", "Margin100", "ScaleDown", "FACEDOWN")] // user PDL picks its type
        [InlineData("{}", null, "PCL6", "Margin0", "Clip", "FACEDOWN")]                           // no CID: product defaults
        public void StandardPT_ProductCapsOnOtherQueues(string json, string userPdl, string pdl, string margin, string layout, string direction)
        {
            PTPCConvertLib lib = PtpcJobTests.Lib(false);
            // A null PDL loads no user choice, so the first product type is used.
            lib.LoadUserDefinedPDL(userPdl);
            lib.ConvertToStandardPC(json, null, false);
            XElement pt = lib.ConvertToStandardPT(json, null, null);
            Assert.Equal("ns0000:" + pdl, Selected(pt, "JobDeviceLanguage"));
            Assert.Equal("ns0000:" + margin, Selected(pt, "JobDeviceMarigin"));
            Assert.Equal("ns0000:" + layout, Selected(pt, "JobDynamicLayoutAdjustment"));
            Assert.Equal(direction, SubValue(pt, "PrinterAttributes", "OutDirection"));
        }

        [Fact]
        public void StandardPT_BuiltPCTakesUserFormAndTurnsAutoRotationOffWithoutTrayData()
        {
            // The serialized ticket is edited: the AutoSelect bin becomes LFP_AUTOMATIC and Letter
            // becomes UserForm1, with AutoRotate requested.
            XElement intPT = XElement.Parse(PT("ns0000:PageRotate=ns0000:AutoRotate").ToString()
                .Replace("psk:AutoSelect", "ns0000:LFP_AUTOMATIC").Replace("psk:NorthAmericaLetter", "ns0000:UserForm1"));
            PTPCConvertLib lib = new PTPCConvertLib(intPT, PC());
            lib.Initialize();
            // With no caps, and so no tray data, rotation becomes NoRotation. The bin is output as
            // LFP_AUTO under a feature that keeps the psk:PageInputBin name.
            XElement pt = lib.ConvertToStandardPT((XElement)null);
            Assert.Equal("ns0000:NoRotation", Selected(pt, "PageRotate"));
            Assert.Equal("psk:PageInputBin", (string)Feature(pt, "PageInputBin").Attribute("name"));
            Assert.Equal("ns0000:LFP_AUTO", Selected(pt, "PageInputBin"));
            // The built capabilities leave LFP_AUTO and UserForm1 unconstrained, so the ticket's
            // choices stay valid.
            XElement pc = XElement.Load(lib.StandardPCSchema.GetReadStream());
            Assert.Equal("", Constraint(pc, "PageInputBin", "LFP_AUTO"));
            Assert.Equal("", Constraint(pc, "PageMediaSize", "UserForm1"));
        }

        [Fact]
        public void StandardPT_JobVarsBecomePJLAndParameters()
        {
            XElement intPT = PT("ns0000:JobStoragePrivateSecure=ns0000:PrivateSecurePINtoPrint", "ns0000:JobStorageUserName=ns0000:UserNameCustom");
            // JobVars carries a user name containing a double quote, and a PIN.
            intPT.Add(XElement.Parse($"<p:Property xmlns:p='{Psf}' xmlns:x='{Xsi}' name='ns0000:JobVars'>" +
                "<p:Property name='ns0000:UserName'><p:Value x:type='xsd:string'>bo\"b</p:Value></p:Property>" +
                "<p:Property name='ns0000:PIN'><p:Value x:type='xsd:string'>1234</p:Value></p:Property></p:Property>"));
            PTPCConvertLib lib = new PTPCConvertLib(intPT, PC());
            lib.Initialize();
            XElement pt = lib.ConvertToStandardPT(PtpcJobTests.Json, null, null);
            // The quote is dropped inside the PJL line, giving "bob". The PIN becomes both the
            // HOLDKEY line and a JobStoragePIN ParameterInit.
            Assert.Equal("@PJL SET USERNAME=\"bob\"", SubValue(pt, "DocumentStartPJL", "PJL1"));
            Assert.Equal("@PJL SET HOLDKEY=\"1234\"", SubValue(pt, "DocumentStartPJL", "PJL2"));
            Assert.Equal("1234", pt.Elements(Psf + "ParameterInit").Single(e => (string)e.Attribute("name") == "ns0000:JobStoragePIN").Value);
        }

        [Fact]
        public void StandardPT_DefaultsFromDeviceCapsAndProductDefaultTicket()
        {
            PTPCConvertLib lib = PtpcJobTests.Lib(true);
            lib.setDefualt(true);
            lib.LoadProductDefaultTicket(XElement.Parse($"<psf:PrintTicket xmlns:psf='{Psf}' xmlns:ns0000='{Ns0000}'>" +
                "<psf:Feature name='ns0000:JobLocale'><psf:Option name='ns0000:French_France'/></psf:Feature></psf:PrintTicket>"));
            // The caps install job storage and name the default private-secure choice, which the
            // converter is expected to select.
            XElement pt = lib.ConvertToStandardPT("{\"JobStorage\":\"Installed\",\"DefaultPrivateSecure\":\"PrivateSecureEncryptJob\"}", null, null);
            Assert.Equal("ns0000:PrivateSecureEncryptJob", Selected(pt, "JobStoragePrivateSecure"));
            Assert.Equal("ns0000:JobStoragePersonalJob", Selected(pt, "JobStorage"));
            Assert.Equal("ns0000:French_France", Selected(pt, "JobLocale"));    // product default over master PT
            Assert.Equal("ns0000:Margin0", Selected(pt, "JobDeviceMarigin")); // master PT fills the rest
        }

        [Fact]
        public void Conversions_NeedTheirInputsLoaded()
        {
            // With no ticket loaded, the standard ticket conversion returns null.
            PTPCConvertLib none = new PTPCConvertLib(null);
            none.Initialize();
            Assert.Null(none.ConvertToStandardPT((XElement)null));
            // With only a ticket loaded, the status is PTInitialized, and both
            // capability-dependent conversions return null.
            PTPCConvertLib ptOnly = new PTPCConvertLib(PT());
            ptOnly.Initialize();
            Assert.Equal(ConverterInitializeStatus.PTInitialized, ptOnly.initialized);
            Assert.Null(ptOnly.ConvertToStandardPC());
            Assert.Null(ptOnly.ConvertToIntermediatePT(PT()));
            // With only capabilities loaded, an intermediate ticket can still be built; here the
            // page size is NorthAmericaLetter.
            PTPCConvertLib pcOnly = new PTPCConvertLib(null, PC());
            pcOnly.Initialize();
            Assert.Equal("psk:NorthAmericaLetter", Selected(pcOnly.ConvertToIntermediatePT(PT()), "PageMediaSize"));
        }

        [Fact]
        public void StandardPT_DeviceCapsSubPropertyIsSetUnderItsParent()
        {
            XElement intPT = PT();
            // There are two CID properties: one at the top level with "Other", and one nested
            // under UCDEProperties with "Old".
            intPT.Add(XElement.Parse($"<p:Property xmlns:p='{Psf}' name='ns0000:CID'><p:Value>Other</p:Value></p:Property>"));
            intPT.Add(XElement.Parse($"<p:Property xmlns:p='{Psf}' name='ns0000:UCDEProperties'><p:Property name='ns0000:CID'><p:Value>Old</p:Value></p:Property></p:Property>"));
            PTPCConvertLib lib = new PTPCConvertLib(intPT, PC());
            lib.Initialize();
            XElement pt = lib.ConvertToStandardPT(PtpcJobTests.Json, null, null);
            // The caps value CID1 replaces only the nested CID, and the top-level one keeps
            // "Other".
            Assert.Equal("CID1", SubValue(pt, "UCDEProperties", "CID"));
            Assert.Equal("Other", (string)pt.Elements(Psf + "Property").Single(e => (string)e.Attribute("name") == "ns0000:CID").Element(Psf + "Value"));
        }
    }
}
