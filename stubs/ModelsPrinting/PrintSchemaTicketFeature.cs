// Stand-in for PrintSchemaTicketFeature of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
// (not available): a psf:Feature of a ticket, live or detached.
using System.Linq;
using System.Xml;
using IXVEVO.OneDriver.V4.IPC;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>A ticket feature; its first psf:Option is the selected option.</summary>
    public class PrintSchemaTicketFeature : IPrintSchemaFeature
    {
        #region Fields
        internal readonly XmlElement _Element;
        private readonly PrintSchemaTicket _Ticket;
        private PrintSchemaCapabilitiesFeature _Capabilities;
        #endregion

        internal PrintSchemaTicketFeature(XmlElement element, PrintSchemaTicket ticket)
        {
            _Element = element;
            _Ticket = ticket;
        }

        /// <summary>A detached feature named prefix:localName.</summary>
        public static PrintSchemaTicketFeature CreateFeature(string localName, string prefix, string namespaceUri)
        {
            return new PrintSchemaTicketFeature(PrintSchemaXml.Create("Feature", localName, prefix, namespaceUri), null);
        }

        /// <summary>A detached feature named like the capabilities feature key, bound to it; null when absent.</summary>
        public static PrintSchemaTicketFeature CreateFeature(string key, PrintSchemaCapabilities capabilities)
        {
            PrintSchemaCapabilitiesFeature cf = capabilities?.GetFeatureByKeyName(key);
            if (cf == null) return null;
            PrintSchemaTicketFeature f = CreateFeature(cf.Name, PrintSchemaXml.Prefix(cf._Element.GetAttribute("name")), cf.NamespaceUri);
            f._Capabilities = cf;
            return f;
        }

        public string Name
        {
            get { return PrintSchemaXml.Local(_Element.GetAttribute("name")); }
        }

        public IPrintSchemaOption SelectedOption
        {
            get
            {
                XmlElement e = PrintSchemaXml.Children(_Element, "Option").FirstOrDefault();
                return e == null ? null : new PrintSchemaOption(e);
            }
        }

        public IPrintSchemaOption GetOption(string name, string namespaceUri)
        {
            XmlElement e = PrintSchemaXml.Find(_Element, "Option", name, namespaceUri);
            return e == null ? null : new PrintSchemaOption(e);
        }

        /// <summary>Makes a deep copy of option the selected option.</summary>
        public HP_IPC_RESULT SetOption(string name, IPrintSchemaOption option)
        {
            PrintSchemaOption o = option as PrintSchemaOption;
            if (o == null) return HP_IPC_RESULT.HP_IPC_ERROR;
            Select(o._Element);
            return HP_IPC_RESULT.HP_IPC_OK;
        }

        /// <summary>
        /// Selects the option of that name as the bound capabilities define it (name and scored
        /// properties). Fails when the capabilities lack it.
        /// </summary>
        public HP_IPC_RESULT SetOption(string name)
        {
            PrintSchemaCapabilitiesFeature cf = _Capabilities ?? _Ticket?.GetCapabilities()?.GetFeatureWithoutPrefix(Name);
            PrintSchemaOption definition = cf?.GetOption(name);
            if (definition == null) return HP_IPC_RESULT.HP_IPC_ERROR;
            XmlElement selected = Select(definition._Element);
            selected.RemoveAttribute("constrained");
            foreach (XmlElement p in PrintSchemaXml.Children(selected, "Property").ToList())
            {
                selected.RemoveChild(p);
            }
            return HP_IPC_RESULT.HP_IPC_OK;
        }

        public void InitializeCapabilities(PrintSchemaCapabilitiesFeature capabilitiesFeature)
        {
            _Capabilities = capabilitiesFeature;
        }

        public bool HasSubFeatures()
        {
            return PrintSchemaXml.Children(_Element, "Feature").Any();
        }

        private XmlElement Select(XmlElement option)
        {
            XmlElement[] old = PrintSchemaXml.Children(_Element, "Option").ToArray();
            XmlElement copy = PrintSchemaXml.Import(_Element, option, old.FirstOrDefault());
            foreach (XmlElement e in old.Skip(1))
            {
                _Element.RemoveChild(e);
            }
            return copy;
        }
    }
}
