namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    /// <summary>Which way printed pages leave the product.</summary>
    public enum Output_Direction
    {
        FACEUP,
        FACEDOWN
    }
}
