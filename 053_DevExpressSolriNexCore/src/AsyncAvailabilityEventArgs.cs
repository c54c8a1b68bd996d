/*
 * Exposes the abort state of an asynchronous availability check: IsAborted calls the supplied
 * callback on every read and is false when no callback was given.
 */
using System;

namespace DevExpress.SolriNex.Core
{
    public class AsyncAvailabilityEventArgs : EventArgs
    {
        AsyncAvailabilityCheckAbortedHandler _Handler;

        public AsyncAvailabilityEventArgs(AsyncAvailabilityCheckAbortedHandler handler)
        {
            _Handler = handler;
        }

        public bool IsAborted
        {
            get { return _Handler != null && _Handler(); }
        }
    }
}
