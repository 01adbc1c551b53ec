using System;
using System.Threading;

namespace Torvitec.App.Core.Disposables
{
    /// <summary>
    /// Provides a <see cref="IDisposable"/> base implementation which combines safety with the expected .net Dispose pattern:
    ///  * It allows multiple invocations of Dispose(), but it ensures that Dispose(bool) is actually invoked only one time
    ///  * It allows to derive from the type and allows implementing the expected .net pattern for Dispose with a finalizer
    /// </summary>
    public abstract class SafeDisposable : IDisposable
    {
        #region Data

        /// <summary>
        /// Holds 0 while live and 1 once Dispose() has started. It is switched atomically, so only
        /// one of several concurrent callers gets through.
        /// </summary>
        private int _disposed;

        #endregion

        #region Methods

        /// <summary>
        /// Implements the Dispose-Finalize Pattern as described here:
        /// https://docs.microsoft.com/en-us/dotnet/standard/design-guidelines/dispose-pattern#dispose-pattern-for-reference-types
        /// </summary>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization. It
        /// passes false to signal the finalizer path, and it never sets _disposed.
        /// </summary>
        ~SafeDisposable()
        {
            Dispose(false);
        }

        /// <summary>
        /// Provides a quick information about a disposed state
        /// </summary>
        protected bool Disposed
        {
            get
            {
                return _disposed != 0;
            }
        }

        /// <summary>
        /// Gets the name of the derived class. The default implementation returns the full type name,
        /// but you can also produce more specific names, e.g. if the derived class is a generic class,
        /// this property could also return the generic type arguments.
        /// </summary>
        protected virtual string ObjectName
        {
            get
            {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// Releases the underlying resource(s).
        /// </summary>
        public void Dispose()
        {
            // Only the first caller sees 0 and continues. Any later or concurrent call returns
            // here, so Dispose(true) runs at most once.
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
            {
                // Dispose() invoked multiple times -> nothing to do
                return;
            }

            Dispose(true);
            // Once the explicit cleanup has run, the finalizer must not call Dispose(false) a
            // second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checks if the object has been disposed and throws an exception if so. This can be used to ensure that
        /// one can work with this object safely at certain points.
        /// </summary>
        protected void EnsureUndisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(ObjectName);
            }
        }

        #endregion
    }
}
