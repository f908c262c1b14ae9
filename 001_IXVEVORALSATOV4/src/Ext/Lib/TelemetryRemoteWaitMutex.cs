/*
 * Blocks until a named mutex that some other owner already created becomes free, then releases it
 * at once so the caller can go on; if no mutex by that name exists, it returns without waiting.
 */
using IXVEVO.OneDriver.Log4NetLogger;
using System;
using System.Threading;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public static class TelemetryRemoteWaitMutex
    {
        public static void Wait(string mutexName)
        {
            Logger _log = Logger.GetGeneralLogger();

            Mutex _mutex = null;
            // On failure TryOpenExisting leaves _mutex null, which the later null check relies on.
            if (Mutex.TryOpenExisting(mutexName, out _mutex))
            {
                //mutex already exist
                try
                {
                    _log.I("[TelemetryInteroper] TelemetryRemoteWaitMutex wait..", (Exception)null);
                    _mutex.WaitOne();
                }
                catch
                {
                    // An AbandonedMutexException still gives this thread ownership, so the release
                    // below covers that case too.
                    _log.I("[TelemetryInteroper] TelemetryRemoteWaitMutex abandoned.", (Exception)null);
                }
            }

            _log.I("[TelemetryInteroper] TelemetryRemoteWaitMutex keep.going...", (Exception)null);
            if (_mutex != null)
            {
                // Released straight away: the mutex serves only as a wait point here, not as a
                // held lock.
                _mutex.ReleaseMutex();
                _mutex.Dispose();
            }
        }
    }
}
