// Stand-in for PrintSchemaOption of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
// (not available): a psf:Option, live or detached.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>An option; Constrained reads and writes its constrained attribute.</summary>
    public class PrintSchemaOption : IPrintSchemaOption
    {
        #region Fields
        internal readonly XmlElement _Element;
        #endregion

        internal PrintSchemaOption(XmlElement element)
        {
            _Element = element;
        }

        public static PrintSchemaOption CreateOption(string localName, string prefix, string namespaceUri)
        {
            return new PrintSchemaOption(PrintSchemaXml.Create("Option", localName, prefix, namespaceUri));
        }

        /// <summary>A detached option carrying a psk:DisplayName when displayName is not empty.</summary>
        public static PrintSchemaOption CreateOption(string localName, string prefix, string namespaceUri, string displayName)
        {
            PrintSchemaOption o = CreateOption(localName, prefix, namespaceUri);
            if (!string.IsNullOrEmpty(displayName)) o.SetProperty("DisplayName", displayName, PrintSchemaXml.Psk);
            return o;
        }

        public string Name
        {
            get { return PrintSchemaXml.Local(_Element.GetAttribute("name")); }
        }

        public string NamespaceUri
        {
            get { return PrintSchemaXml.UriOf(_Element); }
        }

        /// <summary>psk:DeviceSettings, psk:PrintTicketSettings, psk:AdminSettings; absent means None.</summary>
        public PrintSchemaConstrainedSetting Constrained
        {
            get
            {
                switch (PrintSchemaXml.Local(_Element.GetAttribute("constrained")))
                {
                    case "DeviceSettings": return PrintSchemaConstrainedSetting.Device;
                    case "PrintTicketSettings": return PrintSchemaConstrainedSetting.PrintTicket;
                    case "AdminSettings": return PrintSchemaConstrainedSetting.Admin;
                    default: return PrintSchemaConstrainedSetting.None;
                }
            }
            set
            {
                if (value == PrintSchemaConstrainedSetting.None)
                {
                    _Element.RemoveAttribute("constrained");
                    return;
                }
                XmlElement root = _Element.OwnerDocument.DocumentElement;
                PrintSchemaXml.Declare(root, "psk", PrintSchemaXml.Psk);
                string prefix = _Element.GetPrefixOfNamespace(PrintSchemaXml.Psk);
                _Element.SetAttribute("constrained", (prefix == "" ? "psk" : prefix) + ":" + value + "Settings");
            }
        }

        /// <summary>The psf:Property children.</summary>
        public IEnumerable<PrintSchemaProperty> Properties
        {
            get { return PrintSchemaXml.Children(_Element, "Property").Select(e => new PrintSchemaProperty(e)).ToList(); }
        }

        /// <summary>Adds a copy of the property, replacing one of the same local name.</summary>
        public void AddProperty(string key, PrintSchemaProperty property)
        {
            PrintSchemaXml.Import(_Element, property._Element, PrintSchemaXml.Find(_Element, "Property", property.Name));
        }

        /// <summary>Sets the string value of a property, creating it in namespaceUri when missing.</summary>
        public void SetProperty(string localName, string value, string namespaceUri)
        {
            XmlElement e = PrintSchemaXml.Find(_Element, "Property", localName);
            if (e == null)
            {
                string prefix = _Element.GetPrefixOfNamespace(namespaceUri);
                e = PrintSchemaXml.Import(_Element, PrintSchemaProperty.CreateProperty(localName, prefix == "" ? "psk" : prefix, namespaceUri, typeof(string), null)._Element);
            }
            PrintSchemaXml.SetValue(e, "xsd:string", value);
        }
    }
}
