/*
 * Contract for a destination result: a twin-value ticket plus a selection-changed flag.
 */
namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    public interface IDestinationArgument
    {
        bool IsSelectionChanged { get; }
        ITwinValue Ticket { get; }
    }
}
