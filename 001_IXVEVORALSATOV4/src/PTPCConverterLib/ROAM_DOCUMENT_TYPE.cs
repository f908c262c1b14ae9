namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    /// <summary>How a roam job's document is sent.</summary>
    public enum ROAM_DOCUMENT_TYPE
    {
        RAW,
        TRANSFER
    }
}
