using System.Xml;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Resolves the print schema prefixes (psf, psk, ns0000, xsi, xsd) used in the XPaths on print
    /// tickets. Filled once and only read afterwards, so the UI thread and the status thread can
    /// share it.
    /// </summary>
    public sealed class PrintSchemaNamespaceManager : XmlNamespaceManager
    {
        #region - Private member variables

        private static readonly PrintSchemaNamespaceManager _Instance = new PrintSchemaNamespaceManager();

        #endregion

        #region - Constructor

        private PrintSchemaNamespaceManager() : base(new NameTable())
        {
            AddNamespace("psf", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
            AddNamespace("psk", "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");
            AddNamespace("ns0000", "http://schemas.hp.com/ptpc/2006/1");
            AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
        }

        #endregion

        #region - public Property

        /// <summary>
        /// Get Singleton instance
        /// </summary>
        public static PrintSchemaNamespaceManager Instance
        {
            get { return _Instance; }
        }

        #endregion
    }
}
