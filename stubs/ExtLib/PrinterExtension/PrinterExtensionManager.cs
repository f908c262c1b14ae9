// Stands in for Microsoft.Samples.Printing.PrinterExtension (PrinterExtensionManager, PrinterExtensionContext,
// PrinterQueuesEnumeratedEventArgs; the Windows print spooler's printer-extension API, Windows only).
// A plain in-memory host: Queues lists the print queues this machine "has"; EnableEvents raises
// OnPrinterQueuesEnumerated (on a worker thread) with the queues whose driver extension id matches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Samples.Printing.PrinterExtension.Types;

namespace Microsoft.Samples.Printing.PrinterExtension
{
    public class PrinterExtensionManager
    {
        /// <summary>The queues known to the stand-in spooler.</summary>
        public static readonly List<PrinterExtensionContext> Queues = new List<PrinterExtensionContext>();

        public event EventHandler<PrinterQueuesEnumeratedEventArgs> OnPrinterQueuesEnumerated;

        public void EnableEvents(Guid printerExtensionGuid)
        {
            List<IPrinterExtensionContext> contexts;
            lock (Queues)
            {
                contexts = Queues.Where(q => q.DriverExtensionId == printerExtensionGuid).Cast<IPrinterExtensionContext>().ToList();
            }
            Task.Run(() => OnPrinterQueuesEnumerated?.Invoke(this, new PrinterQueuesEnumeratedEventArgs(contexts)));
        }
    }

    public class PrinterQueuesEnumeratedEventArgs : EventArgs, IEnumerable<IPrinterExtensionContext>
    {
        private readonly List<IPrinterExtensionContext> _Contexts;

        public PrinterQueuesEnumeratedEventArgs(List<IPrinterExtensionContext> contexts)
        {
            _Contexts = contexts;
        }

        public IEnumerator<IPrinterExtensionContext> GetEnumerator() { return _Contexts.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>One print queue with its user (UPB), driver (DPB) and queue (QPB) property bags.</summary>
    public class PrinterExtensionContext : IPrinterExtensionContext, IPrinterQueue
    {
        private readonly PrinterPropertyBag _QueueProperties = new PrinterPropertyBag();

        public PrinterExtensionContext(string queueName, Guid driverExtensionId)
        {
            Name = queueName;
            DriverExtensionId = driverExtensionId;
        }

        public string Name { get; }
        public Guid DriverExtensionId { get; }
        public IPrinterQueue Queue { get { return this; } }
        public IPrinterPropertyBag UserProperties { get; } = new PrinterPropertyBag();
        public IPrinterPropertyBag DriverProperties { get; } = new PrinterPropertyBag();

        /// <summary>The underlying spooler context; here the context itself.</summary>
        public IPrinterExtensionContext RealContext { get { return this; } }

        public IPrinterPropertyBag GetProperties() { return _QueueProperties; }
    }

    /// <summary>String property bag; a missing name throws, as the spooler's does.</summary>
    public class PrinterPropertyBag : IPrinterPropertyBag
    {
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public string GetString(string name)
        {
            lock (_Values)
            {
                return _Values[name];
            }
        }

        public void SetString(string name, string value)
        {
            lock (_Values)
            {
                _Values[name] = value;
            }
        }
    }
}
