using System;
using MvvmCross.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public static class BindingSetExtensions
    {
        /// <summary>
        /// Describes the bindings of the set in <paramref name="bind"/>, then applies them.
        /// </summary>
        public static void Apply<TTarget, TSource>(this MvxFluentBindingDescriptionSet<TTarget, TSource> set, Action<MvxFluentBindingDescriptionSet<TTarget, TSource>> bind)
            where TTarget : class, IMvxBindingContextOwner
        {
            bind(set);
            set.Apply();
        }
    }
}
