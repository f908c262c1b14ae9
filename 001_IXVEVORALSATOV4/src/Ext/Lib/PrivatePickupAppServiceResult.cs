/*
 * Immutable event data pairing an XML element with a changed flag, both exposed through get-only
 * properties.
 */
using System;
using System.Xml.Linq;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class PrivatePickupAppServiceResult : EventArgs
    {
        private readonly XElement _PT;
        private readonly bool _IsChanged;

        public PrivatePickupAppServiceResult(System.Xml.Linq.XElement pt, bool isChanged)
        {
            // A null element throws here, so PT is never null afterwards.
            _PT = pt ?? throw new ArgumentNullException(nameof(pt));
            _IsChanged = isChanged;
        }
        public XElement PT
        {
            get { return _PT; }
        }

        public bool IsChanged
        {
            get { return _IsChanged; }
        }
    }
}
