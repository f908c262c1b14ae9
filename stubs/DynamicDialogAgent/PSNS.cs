// Stand-in for IXVEVO.OneDriver.V4.Shared.Model.PrintSchema.PSNS of the driver's shared model library
// (not in this tree): the Print Schema framework element names the dialog agent builds tickets with.
namespace IXVEVO.OneDriver.V4.Shared.Model.PrintSchema
{
    using System.Xml.Linq;

    /// <summary>
    /// Print Schema namespaces and element names.
    /// </summary>
    public static class PSNS
    {
        /// <summary>
        /// The Print Schema framework namespace and the elements the agent uses.
        /// </summary>
        public static class Psf
        {
            public static readonly XNamespace Namespace = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

            public static readonly XName Feature = Namespace + "Feature";

            public static readonly XName Option = Namespace + "Option";

            public static readonly XName ParameterInit = Namespace + "ParameterInit";

            public static readonly XName Value = Namespace + "Value";

            public static readonly XName ScoredProperty = Namespace + "ScoredProperty";

            public static readonly XName ParameterRef = Namespace + "ParameterRef";
        }
    }
}
