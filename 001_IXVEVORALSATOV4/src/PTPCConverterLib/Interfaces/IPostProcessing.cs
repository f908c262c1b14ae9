namespace IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces
{
    /// <summary>
    /// Marks a handler that post-processes the converted print capabilities (PCHandler).
    /// </summary>
    public interface IPostProcessing
    {
    }
}
