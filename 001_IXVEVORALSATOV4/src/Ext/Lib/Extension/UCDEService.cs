/*
 * Holds one print queue's name, its intermediate ticket, a converter and a property-bag accessor.
 * All four are given once through the constructor and kept in readonly fields, and the shown code
 * only stores them.
 */
using System.Xml.Linq;
using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Extension
{
    /// <summary>
    /// The UCDE service of one print queue: its name, intermediate ticket, converter and
    /// property bags.
    /// </summary>
    public class UCDEService : IUCDEService
    {
        #region - Private member Variables
        private readonly string _QueueName;
        private readonly XElement _IntermediatePT;
        private readonly IPTPCConvertLib _ConvertLib;
        private readonly IPropertyBagInteroper _PropertyBagInteroper;
        #endregion

        #region - Constructor
        /// <summary>
        /// No argument is checked for null, and each one is stored as passed.
        /// </summary>
        public UCDEService(string queueName, XElement intermediatePT, IPTPCConvertLib convertLib, IPropertyBagInteroper propertyBagInteroper)
        {
            _QueueName = queueName;
            _IntermediatePT = intermediatePT;
            _ConvertLib = convertLib;
            _PropertyBagInteroper = propertyBagInteroper;
        }
        #endregion
    }
}
