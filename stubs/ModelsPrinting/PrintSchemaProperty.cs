// Stand-in for PrintSchemaProperty of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
// (not available): a psf:Property or psf:ScoredProperty, live or detached.
using System;
using System.Linq;
using System.Xml;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>A property with an optional psf:Value and sub-properties.</summary>
    public class PrintSchemaProperty : IPrintSchemaProperty
    {
        #region Fields
        internal readonly XmlElement _Element;
        #endregion

        internal PrintSchemaProperty(XmlElement element)
        {
            _Element = element;
        }

        /// <summary>A detached property; a null value gives no psf:Value child.</summary>
        public static PrintSchemaProperty CreateProperty(string localName, string prefix, string namespaceUri, Type valueType, object value)
        {
            XmlElement e = PrintSchemaXml.Create("Property", localName, prefix, namespaceUri);
            if (value != null) PrintSchemaXml.SetValue(e, PrintSchemaXml.TypeName(valueType, value), PrintSchemaXml.Text(value));
            return new PrintSchemaProperty(e);
        }

        /// <summary>A detached property whose value has the xsi:type valueType (e.g. xsd:string).</summary>
        public static PrintSchemaProperty CreateProperty(string localName, string prefix, string namespaceUri, string valueType, string value)
        {
            XmlElement e = PrintSchemaXml.Create("Property", localName, prefix, namespaceUri);
            if (value != null) PrintSchemaXml.SetValue(e, valueType, value);
            return new PrintSchemaProperty(e);
        }

        /// <summary>A detached scored property with a QName value.</summary>
        public static PrintSchemaProperty CreateScoredPropertyWithQName(string localName, string prefix, string namespaceUri, string qname)
        {
            XmlElement e = PrintSchemaXml.Create("ScoredProperty", localName, prefix, namespaceUri);
            PrintSchemaXml.SetValue(e, "xsd:QName", qname);
            return new PrintSchemaProperty(e);
        }

        public string Name
        {
            get { return PrintSchemaXml.Local(_Element.GetAttribute("name")); }
        }

        /// <summary>The enclosing property, or null for a top-level one.</summary>
        public PrintSchemaProperty Parent
        {
            get
            {
                XmlElement p = _Element.ParentNode as XmlElement;
                return p != null && p.LocalName == "Property" && p.NamespaceURI == PrintSchemaXml.Psf ? new PrintSchemaProperty(p) : null;
            }
        }

        public bool HasSubProperties()
        {
            return PrintSchemaXml.Children(_Element, "Property").Any();
        }

        /// <summary>Adds a copy of the property as a child, replacing one of the same local name.</summary>
        public void AddSubProperty(IPrintSchemaProperty property)
        {
            PrintSchemaProperty p = (PrintSchemaProperty)property;
            PrintSchemaXml.Import(_Element, p._Element, PrintSchemaXml.Find(_Element, "Property", p.Name));
        }

        public string GetValue()
        {
            return PrintSchemaXml.GetValue(_Element);
        }

        public void SetValue(string value)
        {
            PrintSchemaXml.SetValue(_Element, "xsd:string", value);
        }
    }
}
