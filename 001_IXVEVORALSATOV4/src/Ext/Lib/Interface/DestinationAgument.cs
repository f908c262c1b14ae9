/*
 * Implements IDestinationArgument. It exposes a ticket as an ITwinValue and a selection-changed
 * flag through read-only properties backed by private fields. Its constructor takes a ticket
 * XElement and the flag.
 */
using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
using System.Xml.Linq;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    internal class DestinationAgument : IDestinationArgument
    {
        private ITwinValue _IntermediatePT;
        private bool _IsSelectionChanged;

        public ITwinValue Ticket => _IntermediatePT;

        public bool IsSelectionChanged => _IsSelectionChanged;

        public DestinationAgument(XElement intermediatePT, bool isSelectionChanged)
        {

        }
    }
}
