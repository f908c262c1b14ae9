namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.Model
{
    using System.Xml;

    /// <summary>
    /// Resolves the psf prefix used in the XPaths over tickets and capabilities.
    /// </summary>
    public class PrintSchemaNamespaceManager : XmlNamespaceManager
    {
        #region Properties

        public static PrintSchemaNamespaceManager Instance { get; } = new PrintSchemaNamespaceManager();

        #endregion

        #region Constructor

        private PrintSchemaNamespaceManager()
            : base(new NameTable())
        {
            this.AddNamespace("psf", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
        }

        #endregion
    }
}
