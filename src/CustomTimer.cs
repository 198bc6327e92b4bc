/*
 * Runs a callback once, after a delay, on the Xamarin.Forms device timer unless Stop comes first.
 * Start captures the current cancellation source, and the scheduled tick checks that captured
 * source. Stop swaps in a fresh source and cancels the old one, so every pending tick is dropped
 * and later Starts still work.
 */
using System;
using System.Threading;

using Xamarin.Forms;

namespace TorteTra
{
    public class CustomTimer
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;

        private CancellationTokenSource cancellation;

        public CustomTimer(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;
            this.cancellation = new CancellationTokenSource();
        }

        public void Start()
        {
            var cts = cancellation; // safe copy
            Device.StartTimer(timespan, () =>
            {
                if (cts.IsCancellationRequested)
                    return false;
                callback.Invoke();
                // Returning false ends the device timer after this tick, so each Start fires the
                // callback at most once.
                return false;
            });
        }

        public void Stop()
        {
            // The swap and the cancel happen in one exchange, so a concurrent Start captures
            // either the old source or the new one, never a half-replaced field.
            Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
        }
    }
}
