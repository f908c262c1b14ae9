/*
 * Keeps the user, driver and queue property bags of one print queue in readonly fields set once by
 * the constructor. IPropertyBagInteroper declares no members, so the shown code only stores them.
 */
using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
using Microsoft.Samples.Printing.PrinterExtension.Types;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Interoper
{
    /// <summary>
    /// Holds a print queue's user (UPB), driver (DPB) and queue (QPB) property bags.
    /// </summary>
    public class PropertyBagInteroper : IPropertyBagInteroper
    {
        #region - Private member Variables
        private readonly IPrinterPropertyBag _UserProperties;
        private readonly IPrinterPropertyBag _DriverProperties;
        private readonly IPrinterPropertyBag _QueueProperties;
        #endregion

        #region - Constructor
        /// <summary>
        /// The order must be user, driver, queue, since the three arguments share one type. None is
        /// checked for null.
        /// </summary>
        public PropertyBagInteroper(IPrinterPropertyBag userProperties, IPrinterPropertyBag driverProperties, IPrinterPropertyBag queueProperties)
        {
            _UserProperties = userProperties;
            _DriverProperties = driverProperties;
            _QueueProperties = queueProperties;
        }
        #endregion
    }
}
