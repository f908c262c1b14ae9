namespace IXVEVO.RALSATO.V4.Ext.Lib.Interoper
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Let you handle the result of private pickup app-service communication
    /// </summary>
    public class PrivatePickupAppServiceResult : EventArgs
    {
        private readonly XElement _PT;
        private readonly bool _IsChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivatePickupAppServiceResult"/> class.
        /// </summary>
        /// <param name="pt">The print ticket</param>
        /// <param name="isChanged">a value indicating whether the value is changed</param>
        /// <exception cref="ArgumentNullException">When the <see cref="_PT"/> is null</exception>
        public PrivatePickupAppServiceResult(XElement pt, bool isChanged)
        {
            // The ticket is required even when isChanged is false, so PT is never null.
            this._PT = pt ?? throw new ArgumentNullException(nameof(pt));
            this._IsChanged = isChanged;
        }

        /// <summary>
        /// Gets a value indicating whether the setting is changed
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return this._IsChanged;
            }
        }

        /// <summary>
        /// Gets a reference for the print ticket
        /// </summary>
        public XElement PT
        {
            get
            {
                return this._PT;
            }
        }
    }
}
