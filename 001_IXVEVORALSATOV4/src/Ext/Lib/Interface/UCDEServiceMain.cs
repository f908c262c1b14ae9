using System.Xml.Linq;
using System.Xml.XPath;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    /// <summary>
    /// Reads the UCDE destination from a print ticket.
    /// </summary>
    public static class UCDEServiceMain
    {
        #region - Public method
        /// <summary>
        /// The ticket's UCDEProperties/JobPrinterUUID value, or null when it has none.
        /// </summary>
        public static string GetPrinterUUID(XElement pt)
        {
            return pt?.XPathSelectElement("//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:JobPrinterUUID']/psf:Value", PrintSchemaNamespaceManager.Instance)?.Value;
        }

        /// <summary>
        /// True when the ticket already names a destination printer.
        /// </summary>
        public static bool IsDestinationSelected(XElement pt)
        {
            return !string.IsNullOrEmpty(GetPrinterUUID(pt));
        }
        #endregion
    }
}
