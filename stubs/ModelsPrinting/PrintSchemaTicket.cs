// Stand-in for PrintSchemaTicket of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
// (not available): a live view over a psf:PrintTicket document with only the members the converter calls.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IXVEVO.OneDriver.V4.IPC;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>
    /// A psf:PrintTicket. Lookups take local names (an optional prefix is ignored); the bound
    /// capabilities resolve options for SetOption(string).
    /// </summary>
    public class PrintSchemaTicket : PrintSchemaDocument
    {
        #region Fields
        private PrintSchemaCapabilities _Capabilities;
        #endregion

        public PrintSchemaTicket(XmlElement root, PrintSchemaCapabilities capabilities) : base(root)
        {
            _Capabilities = capabilities;
        }

        /// <summary>Wraps a ticket with no capabilities; the flag is accepted for the callers' form.</summary>
        public PrintSchemaTicket(XmlElement root, bool standalone) : base(root)
        {
        }

        #region Binding
        /// <summary>Binds the ticket to pc (null unbinds); later SetOption calls resolve options there.</summary>
        public HP_IPC_RESULT InitializeWithPC(PrintSchemaCapabilities pc)
        {
            _Capabilities = pc;
            return HP_IPC_RESULT.HP_IPC_OK;
        }

        public PrintSchemaCapabilities GetCapabilities()
        {
            return _Capabilities;
        }

        /// <summary>Deep copy of the document, bound to the same capabilities.</summary>
        public object Clone()
        {
            return new PrintSchemaTicket(CloneRoot(), _Capabilities);
        }

        public TicketOperationResult MergeFrom(PrintSchemaTicket src, TickeReplaceMode mode)
        {
            return Merge(src, mode);
        }

        /// <summary>
        /// Checks each selected option against the bound capabilities; nothing is changed. Fails
        /// when a selected option is missing from a feature the capabilities define.
        /// </summary>
        public TicketOperationResult ValidatePrintTicket()
        {
            if (_Capabilities == null) return TicketOperationResult.Success;
            foreach (PrintSchemaTicketFeature f in Features.Values)
            {
                PrintSchemaCapabilitiesFeature cf = _Capabilities.GetFeatureWithoutPrefix(f.Name);
                string selected = f.SelectedOption?.Name;
                if (cf != null && selected != null && cf.GetOption(selected) == null) return TicketOperationResult.Failed;
            }
            return TicketOperationResult.Success;
        }
        #endregion

        #region Features
        /// <summary>Top-level features by local name (a snapshot of live wrappers).</summary>
        public Dictionary<string, PrintSchemaTicketFeature> Features
        {
            get
            {
                Dictionary<string, PrintSchemaTicketFeature> d = new Dictionary<string, PrintSchemaTicketFeature>();
                foreach (XmlElement e in PrintSchemaXml.Children(_Root, "Feature"))
                {
                    string key = PrintSchemaXml.Local(e.GetAttribute("name"));
                    if (!d.ContainsKey(key)) d.Add(key, new PrintSchemaTicketFeature(e, this));
                }
                return d;
            }
        }

        public IPrintSchemaFeature GetFeatureByKeyName(string key)
        {
            return GetFeature(key);
        }

        public IPrintSchemaFeature GetFeatureWithoutPrefix(string localName)
        {
            return GetFeature(localName);
        }

        public IPrintSchemaFeature GetFeature(string name, string namespaceUri = null)
        {
            XmlElement e = PrintSchemaXml.Find(_Root, "Feature", name, namespaceUri);
            return e == null ? null : new PrintSchemaTicketFeature(e, this);
        }

        public void AddFeature(string key, PrintSchemaTicketFeature feature)
        {
            PrintSchemaXml.Import(_Root, feature._Element);
        }

        /// <summary>Replaces the top-level feature of the same local name, or adds it.</summary>
        public void SetFeature(string key, PrintSchemaTicketFeature feature)
        {
            PrintSchemaXml.Import(_Root, feature._Element, PrintSchemaXml.Find(_Root, "Feature", key));
        }
        #endregion

        #region Parameters
        /// <summary>ParameterInits by local name.</summary>
        public Dictionary<string, PrintSchemaParameter> Parameters
        {
            get
            {
                Dictionary<string, PrintSchemaParameter> d = new Dictionary<string, PrintSchemaParameter>();
                foreach (XmlElement e in PrintSchemaXml.Children(_Root, "ParameterInit"))
                {
                    string key = PrintSchemaXml.Local(e.GetAttribute("name"));
                    if (!d.ContainsKey(key)) d.Add(key, new PrintSchemaParameter(e));
                }
                return d;
            }
        }

        public PrintSchemaParameter GetParameterInit(string name)
        {
            XmlElement e = PrintSchemaXml.Find(_Root, "ParameterInit", name);
            return e == null ? null : new PrintSchemaParameter(e);
        }

        /// <summary>Adds the parameter, replacing one of the same local name.</summary>
        public void AddParameterInit(string name, IPrintSchemaParameter parameter)
        {
            PrintSchemaXml.Import(_Root, ((PrintSchemaParameter)parameter)._Element, PrintSchemaXml.Find(_Root, "ParameterInit", name));
        }

        public bool RemoveParameterInit(string name)
        {
            return PrintSchemaXml.Remove(_Root, "ParameterInit", name);
        }
        #endregion

        #region Properties
        /// <summary>Top-level properties by local name, and their sub-properties as "Parent:Child".</summary>
        public Dictionary<string, PrintSchemaProperty> Properties
        {
            get
            {
                Dictionary<string, PrintSchemaProperty> d = new Dictionary<string, PrintSchemaProperty>();
                foreach (XmlElement e in PrintSchemaXml.Children(_Root, "Property"))
                {
                    string key = PrintSchemaXml.Local(e.GetAttribute("name"));
                    if (!d.ContainsKey(key)) d.Add(key, new PrintSchemaProperty(e));
                    foreach (XmlElement s in PrintSchemaXml.Children(e, "Property"))
                    {
                        string subKey = key + ":" + PrintSchemaXml.Local(s.GetAttribute("name"));
                        if (!d.ContainsKey(subKey)) d.Add(subKey, new PrintSchemaProperty(s));
                    }
                }
                return d;
            }
        }

        public PrintSchemaProperty GetProperty(string name, string namespaceUri = null)
        {
            XmlElement e = PrintSchemaXml.Find(_Root, "Property", name, namespaceUri);
            return e == null ? null : new PrintSchemaProperty(e);
        }

        public HP_IPC_RESULT AddProperty(string name, IPrintSchemaProperty property)
        {
            PrintSchemaProperty p = property as PrintSchemaProperty;
            if (p == null) return HP_IPC_RESULT.HP_IPC_ERROR;
            PrintSchemaXml.Import(_Root, p._Element, PrintSchemaXml.Find(_Root, "Property", name));
            return HP_IPC_RESULT.HP_IPC_OK;
        }

        public PrintSchemaProperty GetSubProperty(string parentName, string name, string namespaceUri)
        {
            XmlElement e = PrintSchemaXml.Find(PrintSchemaXml.Find(_Root, "Property", parentName), "Property", name, namespaceUri);
            return e == null ? null : new PrintSchemaProperty(e);
        }

        /// <summary>Adds a sub-property to the top-level parent, replacing one of the same local name.</summary>
        public HP_IPC_RESULT AddSubProperty(string parentName, string name, PrintSchemaProperty property)
        {
            XmlElement parent = PrintSchemaXml.Find(_Root, "Property", parentName);
            if (parent == null || property == null) return HP_IPC_RESULT.HP_IPC_ERROR;
            PrintSchemaXml.Import(parent, property._Element, PrintSchemaXml.Find(parent, "Property", name));
            return HP_IPC_RESULT.HP_IPC_OK;
        }

        public bool RemoveSubProperty(string parentName, string name)
        {
            XmlElement parent = PrintSchemaXml.Find(_Root, "Property", parentName);
            return parent != null && PrintSchemaXml.Remove(parent, "Property", name);
        }
        #endregion
    }
}
