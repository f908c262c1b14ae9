using System.Xml;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Util;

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
            AddNamespace("psf", PrintSchemaNamespaces.Psf);
            AddNamespace("psk", PrintSchemaNamespaces.Psk);
            AddNamespace("ns0000", PrintSchemaNamespaces.Ns0000);
            AddNamespace("xsi", PrintSchemaNamespaces.Xsi);
            AddNamespace("xsd", PrintSchemaNamespaces.Xsd);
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
