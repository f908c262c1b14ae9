/*
 * Contract for a read-only pair of XML elements, one intermediate and one standard.
 */
using System.Xml.Linq;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    public interface ITwinValue
    {
        XElement IntermediateValue { get; }
        XElement StandardValue { get; }
    }
}
