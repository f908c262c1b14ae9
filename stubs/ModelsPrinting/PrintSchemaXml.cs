// Stand-in helper for the print-schema object model of IXVEVO.OneDriver.V4.UCDE.ModelsPrinting (an outside
// library that is not available): shared XML plumbing of the replacement wrappers (names, lookups, imports).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>
    /// XML helpers for the print schema wrappers. Names are compared by local name; a namespace is
    /// compared only when one is given.
    /// </summary>
    internal static class PrintSchemaXml
    {
        internal const string Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        internal const string Psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        internal const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        internal const string Xsd = "http://www.w3.org/2001/XMLSchema";
        private const string XmlnsUri = "http://www.w3.org/2000/xmlns/";

        internal static string Local(string qname)
        {
            if (qname == null) return null;
            int i = qname.IndexOf(':');
            return i < 0 ? qname : qname.Substring(i + 1);
        }

        internal static string Prefix(string qname)
        {
            int i = qname == null ? -1 : qname.IndexOf(':');
            return i < 0 ? "" : qname.Substring(0, i);
        }

        /// <summary>Namespace URI of the prefix of the element's name attribute, or null.</summary>
        internal static string UriOf(XmlElement e)
        {
            string p = Prefix(e.GetAttribute("name"));
            string uri = p == "" ? "" : e.GetNamespaceOfPrefix(p);
            return uri == "" ? null : uri;
        }

        internal static IEnumerable<XmlElement> Children(XmlElement parent, string kind)
        {
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == kind && e.NamespaceURI == Psf);
        }

        internal static XmlElement Find(XmlElement parent, string kind, string name, string uri = null)
        {
            if (parent == null || string.IsNullOrEmpty(name)) return null;
            string local = Local(name);
            return Children(parent, kind).FirstOrDefault(e => Local(e.GetAttribute("name")) == local && (uri == null || UriOf(e) == uri));
        }

        internal static bool Remove(XmlElement parent, string kind, string name, string uri = null)
        {
            XmlElement e = Find(parent, kind, name, uri);
            if (e != null) parent.RemoveChild(e);
            return e != null;
        }

        /// <summary>Declares prefix on the document element unless it is already bound there.</summary>
        internal static void Declare(XmlElement root, string prefix, string uri)
        {
            if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(uri) || prefix == "xml" || prefix == "xmlns") return;
            if (root.GetNamespaceOfPrefix(prefix) != "") return;
            XmlAttribute a = root.OwnerDocument.CreateAttribute("xmlns", prefix, XmlnsUri);
            a.Value = uri;
            root.Attributes.Append(a);
        }

        /// <summary>Creates a detached psf element named prefix:local inside a holder document that binds the prefixes.</summary>
        internal static XmlElement Create(string kind, string local, string prefix, string uri)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement holder = doc.CreateElement("psf", "PrintTicket", Psf);
            doc.AppendChild(holder);
            Declare(holder, "psf", Psf);
            Declare(holder, "psk", Psk);
            Declare(holder, "xsi", Xsi);
            Declare(holder, "xsd", Xsd);
            Declare(holder, prefix, uri);
            XmlElement e = doc.CreateElement("psf", kind, Psf);
            e.SetAttribute("name", string.IsNullOrEmpty(prefix) ? local : prefix + ":" + local);
            holder.AppendChild(e);
            return e;
        }

        /// <summary>
        /// Appends a deep copy of node to target (or puts it in place of replaced) and declares on
        /// the target root every prefix the copy uses in names, attribute values and QName values.
        /// </summary>
        internal static XmlElement Import(XmlElement target, XmlElement node, XmlElement replaced = null)
        {
            XmlElement root = target.OwnerDocument.DocumentElement;
            foreach (XmlElement e in node.SelectNodes("descendant-or-self::*").OfType<XmlElement>())
            {
                DeclareFrom(root, e, e.Prefix);
                foreach (XmlAttribute a in e.Attributes)
                {
                    if (a.Prefix == "xmlns" || a.Name == "xmlns") continue;
                    DeclareFrom(root, e, a.Prefix);
                    if (a.LocalName == "name" || a.LocalName == "constrained" || a.LocalName == "type") DeclareFrom(root, e, Prefix(a.Value));
                }
                if (e.GetAttribute("type", Xsi).EndsWith("QName")) DeclareFrom(root, e, Prefix(e.InnerText));
            }
            XmlElement copy = (XmlElement)target.OwnerDocument.ImportNode(node, true);
            if (replaced != null)
            {
                target.ReplaceChild(copy, replaced);
            }
            else
            {
                target.AppendChild(copy);
            }
            return copy;
        }

        private static void DeclareFrom(XmlElement root, XmlElement source, string prefix)
        {
            if (string.IsNullOrEmpty(prefix)) return;
            Declare(root, prefix, source.GetNamespaceOfPrefix(prefix));
        }

        /// <summary>Text of the psf:Value child, or null.</summary>
        internal static string GetValue(XmlElement e)
        {
            return Children(e, "Value").FirstOrDefault()?.InnerText;
        }

        /// <summary>Sets (or creates) the psf:Value child; xsiType is used only when creating it.</summary>
        internal static void SetValue(XmlElement e, string xsiType, string text)
        {
            XmlElement v = Children(e, "Value").FirstOrDefault();
            if (v == null)
            {
                XmlElement root = e.OwnerDocument.DocumentElement;
                Declare(root, "xsi", Xsi);
                Declare(root, "xsd", Xsd);
                v = e.OwnerDocument.CreateElement(e.GetPrefixOfNamespace(Psf) is string p && p != "" ? p : "psf", "Value", Psf);
                XmlAttribute t = e.OwnerDocument.CreateAttribute("xsi", "type", Xsi);
                t.Value = string.IsNullOrEmpty(xsiType) ? "xsd:string" : xsiType;
                v.Attributes.Append(t);
                e.AppendChild(v);
            }
            v.InnerText = text ?? "";
        }

        internal static string TypeName(System.Type type, object value)
        {
            System.Type t = value?.GetType() ?? type;
            if (t == typeof(int) || t == typeof(long)) return "xsd:integer";
            if (t == typeof(bool)) return "xsd:boolean";
            return "xsd:string";
        }

        internal static string Text(object value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
