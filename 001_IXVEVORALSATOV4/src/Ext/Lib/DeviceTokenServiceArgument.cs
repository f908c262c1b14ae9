using IXVEVO.RALSATO.V4.PTPCConverterLib.Model;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// The inputs of the device token server: the print ticket naming the printer, the
    /// shared-memory result its port is written to, and the named event that announces it.
    /// </summary>
    public class DeviceTokenServiceArgument
    {
        #region - Constructor
        public DeviceTokenServiceArgument(XmlDocumentArgument inPT, XmlDocumentArgument outResult, string tcpPortNumReadyEventName)
        {
            InPT = inPT;
            OutResult = outResult;
            TCPPortNumReadyEventName = tcpPortNumReadyEventName;
        }
        #endregion

        #region - Public property
        public XmlDocumentArgument InPT { get; }
        public XmlDocumentArgument OutResult { get; }
        public string TCPPortNumReadyEventName { get; }
        #endregion
    }
}
