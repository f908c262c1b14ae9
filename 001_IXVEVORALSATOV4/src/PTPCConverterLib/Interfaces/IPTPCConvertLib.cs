namespace IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces
{
    /// <summary>
    /// Marks the print ticket / print capabilities converter (PTPCConvertLib).
    /// </summary>
    public interface IPTPCConvertLib
    {
    }
}
