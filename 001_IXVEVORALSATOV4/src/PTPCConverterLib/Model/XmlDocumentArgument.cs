using System.Xml.Linq;

namespace IXVEVO.RALSATO.V4.PTPCConverterLib.Model
{
    /// <summary>
    /// One XML argument handed between the driver and its helper processes: the shared-memory
    /// name it travels under, the XML itself and its size in bytes.
    /// </summary>
    public class XmlDocumentArgument
    {
        #region - Constructor
        public XmlDocumentArgument(string name, XElement xmlDocument, long size)
        {
            Name = name;
            XmlDocument = xmlDocument;
            Size = size;
        }
        #endregion

        #region - Public property
        public string Name { get; }

        /// <summary>
        /// The same element on every read, so changes made to it are seen by later readers.
        /// </summary>
        public XElement XmlDocument { get; }

        public long Size { get; }
        #endregion
    }
}
