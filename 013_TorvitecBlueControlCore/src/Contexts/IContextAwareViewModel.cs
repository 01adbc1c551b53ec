/*
 * An MvvmCross view model that exposes its menu working context, covariant in the context type.
 */
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Contexts
{
    public interface IContextAwareViewModel<out TContext> : IMvxViewModel
        where TContext : class, IMenuWorkingContext
    {
        TContext Context { get; }
    }
}
