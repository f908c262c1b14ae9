namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    /// <summary>
    /// Access to one print queue's user, driver and queue property bags.
    /// </summary>
    public interface IPropertyBagInteroper
    {
    }
}
