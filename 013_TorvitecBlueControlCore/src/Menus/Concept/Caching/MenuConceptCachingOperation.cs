using System;

namespace Torvitec.BlueControl.Core.Menus.Concept.Caching
{
    /// <summary>
    /// Invokes the reset callback on Dispose. The finalizer calls it as well, so without an
    /// explicit Dispose the callback still runs later during garbage collection, and running it a
    /// second time is not prevented.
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
            _resetCache?.Invoke();
        }
    }
}
