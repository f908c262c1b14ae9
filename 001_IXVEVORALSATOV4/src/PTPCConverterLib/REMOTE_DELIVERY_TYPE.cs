namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    /// <summary>Remote delivery service of a product.</summary>
    public enum REMOTE_DELIVERY_TYPE
    {
        roam,
        smart_print
    }
}
