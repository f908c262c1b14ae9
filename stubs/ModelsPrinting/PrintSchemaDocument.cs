// Stand-in for the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting (not available):
// common base of the ticket and capabilities replacements, a live view over one XmlDocument.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>
    /// A psf:PrintTicket or psf:PrintCapabilities document. Every wrapper handed out edits this
    /// document in place, so the edits show in GetReadStream.
    /// </summary>
    public abstract class PrintSchemaDocument : IPrintSchemaElement
    {
        #region Fields
        internal readonly XmlElement _Root;
        #endregion

        protected PrintSchemaDocument(XmlElement root)
        {
            _Root = root;
        }

        /// <summary>The root element, carrying the xmlns declarations.</summary>
        public XmlNode XmlNode
        {
            get { return _Root; }
        }

        /// <summary>The whole document as UTF-8 XML, positioned at 0.</summary>
        public Stream GetReadStream()
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (XmlWriter w = XmlWriter.Create(ms, settings))
            {
                w.WriteStartDocument();
                _Root.WriteTo(w);
                w.WriteEndDocument();
            }
            ms.Position = 0;
            return ms;
        }

        public bool RemoveFeature(string name)
        {
            return PrintSchemaXml.Remove(_Root, "Feature", name);
        }

        public bool RemoveProperty(string name)
        {
            return PrintSchemaXml.Remove(_Root, "Property", name);
        }

        public XmlNamespaceManager GetNamespaceManager()
        {
            return NamespaceManager;
        }

        /// <summary>The prefixes declared on the root element.</summary>
        public XmlNamespaceManager NamespaceManager
        {
            get
            {
                if (_NamespaceManager == null)
                {
                    _NamespaceManager = new XmlNamespaceManager(_Root.OwnerDocument.NameTable);
                    foreach (XmlAttribute a in _Root.Attributes.OfType<XmlAttribute>().Where(x => x.Prefix == "xmlns"))
                    {
                        _NamespaceManager.AddNamespace(a.LocalName, a.Value);
                    }
                }
                return _NamespaceManager;
            }
        }
        private XmlNamespaceManager _NamespaceManager;

        protected XmlElement CloneRoot()
        {
            return ((XmlDocument)_Root.OwnerDocument.CloneNode(true)).DocumentElement;
        }

        /// <summary>
        /// Adds to this document the top-level features, parameters and properties of src that it
        /// lacks (by kind and local name). With AddNotExistionOption, features present in both also
        /// get the options and sub-features they lack; existing options are left untouched.
        /// </summary>
        protected TicketOperationResult Merge(PrintSchemaDocument src, TickeReplaceMode mode)
        {
            if (src == null) return TicketOperationResult.Failed;
            MergeChildren(_Root, src._Root, mode == TickeReplaceMode.AddNotExistionOption);
            return TicketOperationResult.Success;
        }

        private static void MergeChildren(XmlElement target, XmlElement source, bool addOptions)
        {
            foreach (XmlElement s in source.ChildNodes.OfType<XmlElement>().Where(e => e.NamespaceURI == PrintSchemaXml.Psf).ToList())
            {
                XmlElement t = PrintSchemaXml.Find(target, s.LocalName, s.GetAttribute("name"));
                if (t == null)
                {
                    PrintSchemaXml.Import(target, s);
                }
                else if (addOptions && s.LocalName == "Feature")
                {
                    MergeChildren(t, s, true);
                }
            }
        }
    }
}
