// Part of the phone stand-in: the phone's UI thread. Everything the app posts (BeginInvokeOnMainThread,
// awaits, WebClient events) runs here, one action at a time, as on a phone's looper.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Phone
{
    public class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _thread;
        private int _operations;

        public bool IsCurrent => Environment.CurrentManagedThreadId == _thread;

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public void Enter()
        {
            _thread = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } finally { done.Set(); } }, null);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        // Downloads (WebClient's async operations) and async void handlers in flight keep Settle waiting.
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>
        /// Runs one posted action, waiting up to the timeout for it; an exception that the app
        /// does not catch leaves through here.
        /// </summary>
        public bool RunOne(int millisecondsTimeout)
        {
            if (!_queue.TryTake(out var action, millisecondsTimeout))
            {
                return false;
            }
            action();
            return true;
        }

        /// <summary>
        /// Lets the given time pass, running everything that comes in meanwhile.
        /// </summary>
        public void Pump(TimeSpan duration)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < duration)
            {
                RunOne((int)Math.Max(1, (duration - clock.Elapsed).TotalMilliseconds));
            }
        }

        /// <summary>
        /// Runs posted actions until nothing has come for a moment and no download or async
        /// handler is in flight, unless the app waits for the user (an open alert).
        /// </summary>
        public void Settle(Func<bool> waitingForUser)
        {
            var clock = Stopwatch.StartNew();
            var quietSince = clock.Elapsed;
            while (clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                if (RunOne(20))
                {
                    quietSince = clock.Elapsed;
                }
                else if ((_operations == 0 || waitingForUser()) && clock.Elapsed - quietSince > TimeSpan.FromMilliseconds(300))
                {
                    return;
                }
            }
        }
    }
}
