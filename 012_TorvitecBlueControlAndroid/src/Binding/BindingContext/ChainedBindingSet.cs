/*
 * Wraps MvvmCross's fluent binding set so that bindings can be written as one chain. Each Bind
 * adds a new description to the wrapped set. For, To, OneWay and TwoWay configure that description
 * and return the same link. Because each link is also a set, the chain can go on with the next
 * Bind or end with Apply. An example is set.Bind(a).To(x).Bind(b).For(...).To(y).Apply().
 */
using System;
using System.Linq.Expressions;
using MvvmCross.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Binding.BindingContext
{
    public static class ChainedBindingContextOwnerExtensions
    {
        /// <summary>
        /// A binding set whose bindings chain: each Bind starts the next binding of the same set,
        /// and Apply at the end of the chain applies them all.
        /// </summary>
        public static ChainedBindingSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner)
            where TOwner : class, IMvxBindingContextOwner
            => new ChainedBindingSet<TOwner, TSource>(new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner));
    }

    public class ChainedBindingSet<TOwner, TSource>
        where TOwner : class, IMvxBindingContextOwner
    {
        private readonly MvxFluentBindingDescriptionSet<TOwner, TSource> _set;

        /// <summary>
        /// Internal, so sets come from CreateBindingSet or from a link of a chain.
        /// </summary>
        internal ChainedBindingSet(MvxFluentBindingDescriptionSet<TOwner, TSource> set) => _set = set;

        public ChainedBinding<TOwner, TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
            => new ChainedBinding<TOwner, TTarget, TSource>(_set, _set.Bind(target));

        public void Apply() => _set.Apply();
    }

    /// <summary>
    /// One binding of a chained set, described as on the set's own bindings.
    /// </summary>
    public class ChainedBinding<TOwner, TTarget, TSource> : ChainedBindingSet<TOwner, TSource>
        where TOwner : class, IMvxBindingContextOwner
        where TTarget : class
    {
        /// <summary>
        /// Every For, To, OneWay and TwoWay call on this link changes this one description.
        /// </summary>
        private readonly MvxFluentBindingDescription<TTarget, TSource> _description;

        internal ChainedBinding(MvxFluentBindingDescriptionSet<TOwner, TSource> set, MvxFluentBindingDescription<TTarget, TSource> description)
            : base(set) => _description = description;

        public ChainedBinding<TOwner, TTarget, TSource> For(Expression<Func<TTarget, string>> targetPropertyName)
        {
            _description.For(targetPropertyName);
            return this;
        }

        public ChainedBinding<TOwner, TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            _description.To(sourceProperty);
            return this;
        }

        public ChainedBinding<TOwner, TTarget, TSource> OneWay()
        {
            _description.OneWay();
            return this;
        }

        public ChainedBinding<TOwner, TTarget, TSource> TwoWay()
        {
            _description.TwoWay();
            return this;
        }
    }
}
