/*
 * Creates an MvvmCross fluent binding set for an owner of a binding context; the second argument
 * only fixes the source type for inference, and its value is never read.
 */
using MvvmCross.Binding.BindingContext;

namespace Torvitec.App.Core.Binding.BindingContext
{
    public static class BindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target,
            TSource justUsedForTypeInference)
            where TTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);
        }
    }
}
