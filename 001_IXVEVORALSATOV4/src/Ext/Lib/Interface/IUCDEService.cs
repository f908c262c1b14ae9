namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    /// <summary>
    /// The UCDE service of one print queue, as PrinterExtensionInteroper.CreateUCDEService hands it out.
    /// </summary>
    public interface IUCDEService
    {
    }
}
