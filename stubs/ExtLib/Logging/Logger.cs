// Stands in for IXVEVO.OneDriver.Log4NetLogger.Logger (the product's logging library, not available here):
// a thin wrapper that hands each message on to the log4net package and never throws.
using System;
using log4net;

namespace IXVEVO.OneDriver.Log4NetLogger
{
    /// <summary>
    /// General logger; I = info, D = debug, E = error. Formatting or appender faults are swallowed.
    /// </summary>
    public class Logger
    {
        private static readonly Logger _General = new Logger(LogManager.GetLogger(typeof(Logger)));
        private readonly ILog _Log;

        private Logger(ILog log)
        {
            _Log = log;
        }

        public static Logger GetGeneralLogger()
        {
            return _General;
        }

        public void I(string message) { Write(l => l.Info(message)); }
        public void I(string format, params object[] args) { Write(l => l.Info(Format(format, args))); }
        public void I(string message, Exception e) { Write(l => l.Info(message, e)); }
        public void D(string message) { Write(l => l.Debug(message)); }
        public void D(string format, params object[] args) { Write(l => l.Debug(Format(format, args))); }
        public void E(string message) { Write(l => l.Error(message)); }
        public void E(string message, Exception e) { Write(l => l.Error(message, e)); }
        public void E(Exception e) { Write(l => l.Error(e?.Message, e)); }

        private static string Format(string format, object[] args)
        {
            try
            {
                return args == null || args.Length == 0 ? format : string.Format(format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }

        private void Write(Action<ILog> write)
        {
            try
            {
                write(_Log);
            }
            catch
            {
                // Logging must never break the caller.
            }
        }
    }
}
