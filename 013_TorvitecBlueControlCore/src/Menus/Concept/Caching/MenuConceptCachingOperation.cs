using System;

namespace Torvitec.BlueControl.Core.Menus.Concept.Caching
{
    /// <summary>
    /// Invokes the reset callback on Dispose. The finalizer calls it as well, so without an
    /// explicit Dispose the callback still runs later during garbage collection; an explicit
    /// Dispose keeps the finalizer from running it again.
    /// </summary>
    public class MenuConceptCachingOperation : IDisposable
    {
        private readonly Action _resetCache;

        public MenuConceptCachingOperation(Action resetCache)
        {
            _resetCache = resetCache;
        }

        ~MenuConceptCachingOperation()
        {
            Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            _resetCache?.Invoke();
        }
    }
}
