using System;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Runs one action when created and the other when disposed, so a using block restores a
    /// state even when it is left by an exception.
    /// </summary>
    public sealed class ScopedAction : IDisposable
    {
        private Action exit;

        public ScopedAction(Action enter, Action exit)
        {
            this.exit = exit;
            enter?.Invoke();
        }

        public void Dispose()
        {
            // Only the first dispose runs the exit action.
            Action action = exit;
            exit = null;
            action?.Invoke();
        }
    }
}
