namespace IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces
{
    /// <summary>
    /// Which of the intermediate print ticket and print capabilities the converter has loaded.
    /// </summary>
    public enum ConverterInitializeStatus
    {
        NotInitialized,
        PTInitialized,
        PCInitialized,
        PTPCInitialized
    }
}
