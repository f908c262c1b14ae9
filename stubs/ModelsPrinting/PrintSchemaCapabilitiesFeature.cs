// Stand-in for PrintSchemaCapabilitiesFeature of the outside print-schema object model
// IXVEVO.OneDriver.V4.UCDE.ModelsPrinting (not available): a psf:Feature of a capabilities document.
using System.Linq;
using System.Xml;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>A capabilities feature with its options.</summary>
    public class PrintSchemaCapabilitiesFeature
    {
        #region Fields
        internal readonly XmlElement _Element;
        private readonly PrintSchemaCapabilities _Owner;
        #endregion

        internal PrintSchemaCapabilitiesFeature(XmlElement element, PrintSchemaCapabilities owner)
        {
            _Element = element;
            _Owner = owner;
        }

        /// <summary>A detached feature with its selection type and display name; the flag is accepted for the callers' form.</summary>
        public static PrintSchemaCapabilitiesFeature CreateFeature(string localName, string prefix, string namespaceUri,
            PrintSchemaSelectionType selectionType, string displayName, bool flag)
        {
            XmlElement e = PrintSchemaXml.Create("Feature", localName, prefix, namespaceUri);
            PrintSchemaProperty selection = PrintSchemaProperty.CreateProperty("SelectionType", "psf", PrintSchemaXml.Psf, typeof(string), null);
            PrintSchemaXml.SetValue(selection._Element, "xsd:QName", "psk:" + selectionType);
            PrintSchemaXml.Import(e, selection._Element);
            if (!string.IsNullOrEmpty(displayName))
            {
                PrintSchemaXml.Import(e, PrintSchemaProperty.CreateProperty("DisplayName", "psk", PrintSchemaXml.Psk, typeof(string), displayName)._Element);
            }
            return new PrintSchemaCapabilitiesFeature(e, null);
        }

        public string Name
        {
            get { return PrintSchemaXml.Local(_Element.GetAttribute("name")); }
        }

        public string NamespaceUri
        {
            get { return PrintSchemaXml.UriOf(_Element); }
        }

        public PrintSchemaOptionsCollection Options
        {
            get { return GetOptions(); }
        }

        public PrintSchemaOptionsCollection GetOptions()
        {
            return new PrintSchemaOptionsCollection(PrintSchemaXml.Children(_Element, "Option").Select(e => new PrintSchemaOption(e)));
        }

        public PrintSchemaOption GetOptionWithoutPrefix(string name)
        {
            return GetOption(name);
        }

        /// <summary>Option by local name (an optional prefix is ignored), in namespaceUri when given.</summary>
        public PrintSchemaOption GetOption(string name, string namespaceUri = null)
        {
            XmlElement e = PrintSchemaXml.Find(_Element, "Option", name, namespaceUri);
            return e == null ? null : new PrintSchemaOption(e);
        }

        /// <summary>The option with a property or scored property "localName=value"; null if none or no argument.</summary>
        public PrintSchemaOption GetOptionWithPropertyNameValue(string nameValue)
        {
            if (string.IsNullOrEmpty(nameValue) || !nameValue.Contains("=")) return null;
            string[] pair = nameValue.Split(new[] { '=' }, 2);
            return GetOptions().FirstOrDefault(o => o._Element.ChildNodes.OfType<XmlElement>().Any(p =>
                (p.LocalName == "Property" || p.LocalName == "ScoredProperty") &&
                PrintSchemaXml.Local(p.GetAttribute("name")) == pair[0] && PrintSchemaXml.GetValue(p) == pair[1]));
        }

        /// <summary>Adds the option, replacing one of the same local name.</summary>
        public void SetOption(string key, PrintSchemaOption option)
        {
            PrintSchemaXml.Import(_Element, option._Element, PrintSchemaXml.Find(_Element, "Option", key));
        }

        /// <summary>Adds a copy of a (ticket) option with the given constraint, replacing one of the same name.</summary>
        public void AddOption(string key, IPrintSchemaOption option, PrintSchemaConstrainedSetting constrained)
        {
            PrintSchemaOption o = option as PrintSchemaOption;
            if (o == null) return;
            XmlElement copy = PrintSchemaXml.Import(_Element, o._Element, PrintSchemaXml.Find(_Element, "Option", key));
            new PrintSchemaOption(copy).Constrained = constrained;
        }

        public bool RemoveOption(string name, string namespaceUri)
        {
            return PrintSchemaXml.Remove(_Element, "Option", name, namespaceUri);
        }

        /// <summary>The option set by SetDefaultOption, else the one the default ticket selects; null if none.</summary>
        public PrintSchemaOption DefaultOption
        {
            get
            {
                string name;
                if (_Owner == null) return null;
                if (!_Owner._DefaultOptions.TryGetValue(Name, out name))
                {
                    name = _Owner._DefaultTicket?.GetFeatureWithoutPrefix(Name)?.SelectedOption?.Name;
                }
                return name == null ? null : GetOption(name);
            }
        }

        public void SetDefaultOption(string name, PrintSchemaOption option)
        {
            if (_Owner != null) _Owner._DefaultOptions[Name] = option?.Name ?? name;
        }
    }
}
