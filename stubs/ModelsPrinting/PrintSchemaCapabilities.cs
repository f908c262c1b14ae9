// Stand-in for PrintSchemaCapabilities of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
// (not available): a live view over a psf:PrintCapabilities document with only the members the converter calls.
using System.Collections.Generic;
using System.Xml;
using IXVEVO.OneDriver.V4.IPC;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>
    /// A psf:PrintCapabilities. Lookups take local names (an optional prefix is ignored). Default
    /// options come from SetDefaultOption, else from the default ticket.
    /// </summary>
    public class PrintSchemaCapabilities : PrintSchemaDocument
    {
        #region Fields
        internal PrintSchemaTicket _DefaultTicket;
        internal Dictionary<string, string> _DefaultOptions = new Dictionary<string, string>();
        #endregion

        public PrintSchemaCapabilities(XmlElement root) : base(root)
        {
        }

        /// <summary>Deep copy of the document, with the same defaults.</summary>
        public object Clone()
        {
            PrintSchemaCapabilities c = new PrintSchemaCapabilities(CloneRoot());
            c._DefaultTicket = _DefaultTicket;
            c._DefaultOptions = new Dictionary<string, string>(_DefaultOptions);
            return c;
        }

        public TicketOperationResult MergeFrom(PrintSchemaCapabilities src, TickeReplaceMode mode)
        {
            return Merge(src, mode);
        }

        /// <summary>The ticket whose selections are the feature defaults; null means none.</summary>
        public HP_IPC_RESULT SetDefaultTicket(PrintSchemaTicket ticket)
        {
            _DefaultTicket = ticket;
            return HP_IPC_RESULT.HP_IPC_OK;
        }

        /// <summary>Top-level features by local name (a snapshot of live wrappers).</summary>
        public Dictionary<string, PrintSchemaCapabilitiesFeature> Features
        {
            get
            {
                Dictionary<string, PrintSchemaCapabilitiesFeature> d = new Dictionary<string, PrintSchemaCapabilitiesFeature>();
                foreach (XmlElement e in PrintSchemaXml.Children(_Root, "Feature"))
                {
                    string key = PrintSchemaXml.Local(e.GetAttribute("name"));
                    if (!d.ContainsKey(key)) d.Add(key, new PrintSchemaCapabilitiesFeature(e, this));
                }
                return d;
            }
        }

        public PrintSchemaCapabilitiesFeature GetFeatureWithoutPrefix(string name)
        {
            return GetFeatureByKeyName(name);
        }

        public PrintSchemaCapabilitiesFeature GetFeatureByKeyName(string key)
        {
            XmlElement e = PrintSchemaXml.Find(_Root, "Feature", key);
            return e == null ? null : new PrintSchemaCapabilitiesFeature(e, this);
        }

        public void AddFeature(string key, PrintSchemaCapabilitiesFeature feature)
        {
            PrintSchemaXml.Import(_Root, feature._Element, PrintSchemaXml.Find(_Root, "Feature", key));
        }

        public PrintSchemaParameter GetParameterDef(string name)
        {
            XmlElement e = PrintSchemaXml.Find(_Root, "ParameterDef", name);
            return e == null ? null : new PrintSchemaParameter(e);
        }

        public bool RemoveParameterDef(string name)
        {
            return PrintSchemaXml.Remove(_Root, "ParameterDef", name);
        }
    }
}
