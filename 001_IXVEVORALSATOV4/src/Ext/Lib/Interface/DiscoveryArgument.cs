using IXVEVO.RALSATO.V4.PTPCConverterLib.Model;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    /// <summary>
    /// The inputs of one destination discovery: the print ticket, the environment info (with
    /// JOB_ID and PRINTER_QUEUE) and whether the chosen destination is to be saved.
    /// </summary>
    public class DiscoveryArgument
    {
        #region - Constructor
        public DiscoveryArgument(XmlDocumentArgument inPTArg, XmlDocumentArgument env_infoArg, bool isSave)
        {
            InPTArg = inPTArg;
            Env_infoArg = env_infoArg;
            IsSave = isSave;
        }
        #endregion

        #region - Public property
        public XmlDocumentArgument InPTArg { get; }
        public XmlDocumentArgument Env_infoArg { get; }
        public bool IsSave { get; }
        #endregion
    }
}
