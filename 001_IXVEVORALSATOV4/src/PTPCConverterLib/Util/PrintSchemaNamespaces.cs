/*
 * Holds the namespace URIs of print ticket and capabilities XML, so code that builds or queries
 * these documents spells each namespace one way.
 */
namespace IXVEVO.RALSATO.V4.PTPCConverterLib.Util
{
    /// <summary>
    /// The XML namespaces of print tickets and capabilities.
    /// </summary>
    public static class PrintSchemaNamespaces
    {
        #region - Constants
        /// <summary>
        /// Psf qualifies the framework elements such as Feature, Option, Property and Value, while
        /// Psk qualifies keyword names used inside name attributes.
        /// </summary>
        public const string Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        public const string Psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        public const string Ns0000 = "http://schemas.hp.com/ptpc/2006/1";
        public const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        public const string Xsd = "http://www.w3.org/2001/XMLSchema";
        #endregion
    }
}
