namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    /// <summary>Page description language of a product; the names equal the JobDeviceLanguage option names.</summary>
    public enum PDL_type
    {
        PCL,
        PCL3GUIBERT,
        PCLmS,
        PDF,
        PS,
        HybridPCL6,
        PCL6
    }
}
