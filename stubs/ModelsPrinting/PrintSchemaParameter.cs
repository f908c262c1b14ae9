// Stand-in for PrintSchemaParameter of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
// (not available): a psf:ParameterInit of a ticket or psf:ParameterDef of capabilities.
using System;
using System.Xml;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>A parameter; GetValue returns the text of its psf:Value.</summary>
    public class PrintSchemaParameter : IPrintSchemaParameter
    {
        #region Fields
        internal readonly XmlElement _Element;
        #endregion

        internal PrintSchemaParameter(XmlElement element)
        {
            _Element = element;
        }

        /// <summary>A detached psf:ParameterInit holding value.</summary>
        public static PrintSchemaParameter CreateParameterInit(string localName, string prefix, string namespaceUri, Type valueType, object value)
        {
            XmlElement e = PrintSchemaXml.Create("ParameterInit", localName, prefix, namespaceUri);
            PrintSchemaXml.SetValue(e, PrintSchemaXml.TypeName(valueType, value), PrintSchemaXml.Text(value));
            return new PrintSchemaParameter(e);
        }

        public string Name
        {
            get { return PrintSchemaXml.Local(_Element.GetAttribute("name")); }
        }

        public string GetValue()
        {
            return PrintSchemaXml.GetValue(_Element);
        }

        /// <summary>
        /// Sets the value of the property with that local name (e.g. MaxValue of a ParameterDef),
        /// keeping its type; a missing one is created in namespaceUri.
        /// </summary>
        public void SetProperty(string localName, string value, string namespaceUri)
        {
            XmlElement e = PrintSchemaXml.Find(_Element, "Property", localName);
            if (e == null)
            {
                string prefix = _Element.GetPrefixOfNamespace(namespaceUri);
                e = PrintSchemaXml.Import(_Element, PrintSchemaProperty.CreateProperty(localName, prefix == "" ? "psk" : prefix, namespaceUri, typeof(string), null)._Element);
            }
            int number;
            PrintSchemaXml.SetValue(e, int.TryParse(value, out number) ? "xsd:integer" : "xsd:string", value);
        }
    }
}
