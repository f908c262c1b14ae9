/*
 * Supplies the fixed XML inputs and the lookup helpers that the converter tests share. PT and PC
 * parse print-schema documents whose prefixes are bound by Decl, and PT splices in extra features
 * given as "name=option" pairs. ProductCaps gives the product table keyed by CID. The lookups
 * match features, options and properties by the part of the name attribute after the colon, so any
 * prefix matches, and they return null when an element is missing.
 */
using System.Linq;
using System.Xml.Linq;

namespace IXVEVO.Tests.PTPC
{
    /// <summary>Builds the device's intermediate PT/PC the converter tests start from.</summary>
    internal static class PtpcXml
    {
        /// <summary>
        /// These must equal the URIs that Decl binds to psf, psk and ns0000, or queries on parsed
        /// and converted documents find nothing.
        /// </summary>
        internal static readonly XNamespace Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        internal static readonly XNamespace Psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        internal static readonly XNamespace Ns0000 = "http://schemas.hp.com/ptpc/2006/1";
        internal static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// Inserted into each root element so that the prefixed names in PT and PC parse.
        /// </summary>
        private const string Decl = "xmlns:psf='http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework' " +
            "xmlns:psk='http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords' " +
            "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema' " +
            "xmlns:ns0000='http://schemas.hp.com/ptpc/2006/1'";

        /// <summary>Device PT: Letter, auto-select tray, 2 copies, plus the given features (name=option, prefixed).</summary>
        internal static XElement PT(params string[] features)
        {
            // Each entry must contain '=' and is split into feature and option;
            // "ns0000:PageRotate=ns0000:AutoRotate" yields a PageRotate feature selecting
            // AutoRotate.
            string f = string.Concat(features.Select(x => x.Split('=')).Select(x =>
                $"<psf:Feature name='{x[0]}'><psf:Option name='{x[1]}'/></psf:Feature>"));
            // Extra features are placed after PageInputBin and before the copies parameter.
            return XElement.Parse($@"<psf:PrintTicket version='1' {Decl}>
  <psf:Feature name='psk:PageMediaSize'><psf:Option name='psk:NorthAmericaLetter'/></psf:Feature>
  <psf:Feature name='psk:PageInputBin'><psf:Option name='psk:AutoSelect'/></psf:Feature>{f}
  <psf:ParameterInit name='psk:JobCopiesAllDocuments'><psf:Value xsi:type='xsd:integer'>2</psf:Value></psf:ParameterInit>
</psf:PrintTicket>");
        }

        /// <summary>Device PC: Letter/A4, auto-select and Tray1 (with a DisplayName), copies 1..99.</summary>
        internal static XElement PC()
        {
            // Tray1 starts out constrained by DeviceSettings, so an empty constraint in a
            // converted PC shows that device caps enabled it.
            return XElement.Parse($@"<psf:PrintCapabilities version='1' {Decl}>
  <psf:Feature name='psk:PageMediaSize'><psf:Option name='psk:NorthAmericaLetter'/><psf:Option name='psk:ISOA4'/></psf:Feature>
  <psf:Feature name='psk:PageInputBin'><psf:Option name='psk:AutoSelect'/>
    <psf:Option name='ns0000:Tray1' constrained='psk:DeviceSettings'><psf:Property name='psk:DisplayName'><psf:Value xsi:type='xsd:string'>Tray 1</psf:Value></psf:Property></psf:Option></psf:Feature>
  <psf:ParameterDef name='psk:JobCopiesAllDocuments'>
    <psf:Property name='psf:MaxValue'><psf:Value xsi:type='xsd:integer'>99</psf:Value></psf:Property></psf:ParameterDef>
</psf:PrintCapabilities>");
        }

        /// <summary>Product caps: CID1 (PS first, dyMargin 100 over its product type's 70, devCap Cat1).</summary>
        internal static XElement ProductCaps()
        {
            // CID1 lists Product_PS first and Product_PCL6 second, but only Product_PS is defined;
            // its dyMargin of 70 differs from CID1's 100, so tests can tell which one wins.
            return XElement.Parse("<Caps><CIDs><CID name='CID1' productTypes='Product_PS,Product_PCL6' dyMargin='100' devCap='Cat1'/></CIDs>" +
                "<ProductTypes><ProductType name='Product_PS' dyMargin='70' outDirection='FACEUP'/></ProductTypes></Caps>");
        }

        /// <summary>Value of the sub-property parent/child of a top-level property, or null.</summary>
        internal static string SubValue(XElement doc, string parent, string child)
        {
            // Searches only top-level properties, taking the first whose name ends in ":" plus the
            // parent name.
            XElement p = doc.Elements(Psf + "Property").FirstOrDefault(e => ((string)e.Attribute("name")).EndsWith(":" + parent));
            return (string)p?.Elements(Psf + "Property").FirstOrDefault(e => ((string)e.Attribute("name")).EndsWith(":" + child))?.Element(Psf + "Value");
        }

        internal static XElement Feature(XElement doc, string local)
        {
            // Matching ":" + local means "PageInputBin" finds psk:PageInputBin; the first match is
            // returned, or null if there is none.
            return doc.Elements(Psf + "Feature").FirstOrDefault(e => ((string)e.Attribute("name")).EndsWith(":" + local));
        }

        /// <summary>Selected option's name of a ticket feature, or null.</summary>
        internal static string Selected(XElement pt, string local)
        {
            // In a ticket, a feature's first Option is its selection.
            return (string)Feature(pt, local)?.Element(Psf + "Option")?.Attribute("name");
        }

        /// <summary>Constraint of a PC option, "" when unconstrained, null when the option is missing.</summary>
        internal static string Constraint(XElement pc, string feature, string option)
        {
            XElement o = Feature(pc, feature)?.Elements(Psf + "Option").FirstOrDefault(e => ((string)e.Attribute("name")).EndsWith(":" + option));
            // The ?? operator binds tighter than ?:, so a missing option gives null and a present
            // option without a constrained attribute gives "".
            return o == null ? null : (string)o.Attribute("constrained") ?? "";
        }
    }
}
