namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    /// <summary>
    /// Product data of one printer model, read by PTHandler from the product caps (CID and product
    /// type attributes). The defaults are the values the product caps' "anything else" cases give.
    /// </summary>
    public class ProductInfo
    {
        #region Properties
        public string CID { get; set; }
        public PDL_type pdlType { get; set; } = PDL_type.PCL6;
        public int dyMargin { get; set; } = 0;
        public Output_Direction outDirection { get; set; } = Output_Direction.FACEDOWN;
        public bool rotateForLand { get; set; } = false;
        public bool supportSnapping { get; set; } = false;
        public string manualDuplexType { get; set; }
        public string devCapCategory { get; set; }
        public ROAM_DOCUMENT_TYPE roamDocumentType { get; set; } = ROAM_DOCUMENT_TYPE.TRANSFER;
        public REMOTE_DELIVERY_TYPE remoteDeliveryType { get; set; } = REMOTE_DELIVERY_TYPE.smart_print;
        #endregion
    }
}
