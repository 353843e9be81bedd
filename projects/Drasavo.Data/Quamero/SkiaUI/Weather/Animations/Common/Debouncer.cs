using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quamero.SkiaUI.Weather.Animations.Common
{
    public class Debouncer
    {
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly object _lock = new object();
        private readonly TimeSpan _delay;

        public Debouncer(TimeSpan delay)
        {
            _delay = delay;
        }

        public async Task DebounceAsync(Func<Task> action)
        {
            CancellationTokenSource cts;
            // Cancels the wait of any earlier call, so only the last call within the delay runs.
            lock (_lock)
            {
                // Cancel the previous task and create a new CancellationTokenSource
                _cts.Cancel();
                // A waiter that already captured the old source can still touch it after it is
                // disposed.
                _cts.Dispose();
                _cts = new CancellationTokenSource();
                cts = _cts;
            }

            try
            {
                // Wait for the delay period
                await Task.Delay(_delay, cts.Token);

                // Execute the callback if not canceled
                if (!cts.Token.IsCancellationRequested)
                {
                    // The returned Task is awaited, so the action's errors reach the caller.
                    await action.Invoke();
                }
            }
            catch (TaskCanceledException)
            {
                // Task was canceled, do nothing
            }
        }


        public void Debounce(Action action)
        {
            CancellationTokenSource cts;
            lock (_lock)
            {
                // Cancel the previous task and create a new CancellationTokenSource
                _cts.Cancel();
                _cts.Dispose();
                _cts = new CancellationTokenSource();
                cts = _cts;
            }

            // Start a new task with the delay
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(_delay, cts.Token);

                    // Execute the callback if not canceled
                    if (!cts.Token.IsCancellationRequested)
                    {
                        action.Invoke();
                    }
                }
                catch (OperationCanceledException)
                {
                    // Delay was canceled, do nothing
                }
            });
        }
    }
}
