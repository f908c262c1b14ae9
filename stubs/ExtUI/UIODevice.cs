// Stands in for the printer device that the UIO library (IXVEVO.OneDriver.UIOLib, not available here) reads over
// the local network. It answers from the companion-app stand-in's printer list: a listed printer with that IP
// address that is not Offline answers with an IPP-like printer state and state reasons; any other address is
// unreachable.
using System.Linq;
using CompanionAppStandIn;

namespace IXVEVO.OneDriver.UIOLib
{
    /// <summary>
    /// The printer at one IP address.
    /// </summary>
    public class UIODevice
    {
        private readonly string _IPAddress;
        private StandInPrinter _Printer;

        public UIODevice(string ipAddress)
        {
            _IPAddress = ipAddress;
        }

        /// <summary>
        /// True when a printer answers at the address.
        /// </summary>
        public bool Connect()
        {
            lock (CompanionApp.Printers)
            {
                _Printer = CompanionApp.Printers.FirstOrDefault(p => !string.IsNullOrEmpty(p.IPAddress) && p.IPAddress == _IPAddress && p.Status != "Offline");
            }
            return _Printer != null;
        }

        /// <summary>
        /// "stopped" for a printer in error, else "idle".
        /// </summary>
        public string PrinterState
        {
            get { return _Printer.Status == "Error" ? "stopped" : "idle"; }
        }

        /// <summary>
        /// The printer's state reasons, or "none".
        /// </summary>
        public string[] PrinterStateReasons
        {
            get { return _Printer.StateReasons.Count == 0 ? new[] { "none" } : _Printer.StateReasons.ToArray(); }
        }
    }
}
