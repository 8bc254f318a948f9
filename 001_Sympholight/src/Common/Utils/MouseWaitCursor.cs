using System;
using System.Windows.Input;

namespace Sympholight.Common.Utils
{
    /// <summary>
    /// Provides a convenient way to change the mouse cursor to "waiting" cursor (and back) using the "using" statement.
    /// </summary>
    /// <example>
    /// Use this class in your code like this:
    /// using (new MouseWaitCursor())
    ///	{
    ///	   //Here, your long operation call
    ///	}
    /// </example>
    public sealed class MouseWaitCursor : IDisposable
    {
        private bool disposed;
        private readonly Cursor previousCursor;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWaitCursor"/> class.
        /// </summary>
        public MouseWaitCursor()
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The guard makes Dispose idempotent, so a second call cannot re-apply a stale
            // previous cursor.
            if (!disposed)
            {
                disposed = true;
                Mouse.OverrideCursor = previousCursor;
            }
        }
    }
}
