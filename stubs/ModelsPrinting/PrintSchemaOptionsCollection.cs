// Stand-in for PrintSchemaOptionsCollection of the outside print-schema object model
// IXVEVO.OneDriver.V4.UCDE.ModelsPrinting (not available): the live options of a capabilities feature.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>Options of one feature, in document order.</summary>
    public class PrintSchemaOptionsCollection : IEnumerable<PrintSchemaOption>
    {
        #region Fields
        private readonly List<PrintSchemaOption> _Options;
        #endregion

        internal PrintSchemaOptionsCollection(IEnumerable<PrintSchemaOption> options)
        {
            _Options = options.ToList();
        }

        public IEnumerator<PrintSchemaOption> GetEnumerator()
        {
            return _Options.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
