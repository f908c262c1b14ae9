/*
 * Holds two XML elements, labelled intermediate and standard. They are set once in the constructor
 * and read through ITwinValue, since both backing fields are readonly.
 */
using System.Xml.Linq;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Interface
{
    internal class TwinValue : ITwinValue
    {
        private readonly XElement _IntermediateValue;
        private readonly XElement _StandardValue;

        public XElement IntermediateValue => _IntermediateValue;

        public XElement StandardValue => _StandardValue;

        /// <summary>
        /// Neither argument is checked, so a null element is stored as given.
        /// </summary>
        public TwinValue(XElement intermediate, XElement standard)
        {
            _IntermediateValue = intermediate;
            _StandardValue = standard;
        }
    }
}
