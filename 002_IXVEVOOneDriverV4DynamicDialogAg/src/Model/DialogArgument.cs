namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.Model
{
    using System.Xml.Linq;

    /// <summary>
    /// One block handed over by the driver: its kind, its shared memory name, its XML and its size.
    /// </summary>
    public class DialogArgument
    {
        #region Constructor

        public DialogArgument(DialogArgumentType type, string name, XElement xmlDocument, long size)
        {
            this.Type = type;
            this.Name = name;
            this.XmlDocument = xmlDocument;
            this.Size = size;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The kind of the block.
        /// </summary>
        public DialogArgumentType Type { get; private set; }

        /// <summary>
        /// The name of the shared memory block.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The XML read from the block; null for the output blocks.
        /// </summary>
        public XElement XmlDocument { get; set; }

        /// <summary>
        /// The size given on the command line.
        /// </summary>
        public long Size { get; private set; }

        #endregion
    }
}
