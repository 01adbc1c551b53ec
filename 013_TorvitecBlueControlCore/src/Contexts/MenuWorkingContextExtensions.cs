using Torvitec.Core.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Contexts
{
    public static class MenuWorkingContextExtensions
    {
        /// <summary>
        /// Starts disposing the context from synchronous code without waiting for it; failures are
        /// intercepted instead of being left unobserved.
        /// </summary>
        public static void Dispose(this IMenuWorkingContext context)
        {
            context.DisposeAsync().InterceptFailures();
        }
    }
}
