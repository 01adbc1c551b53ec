using System;
using System.Reflection;
using Android.Views;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.Core;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.App.Android.Templates.Selectors
{
    /// <inheritdoc />
    public class ViewHolderMapping : IItemTypeReference
    {
        /// <summary>
        /// Gets the resource Id of the layout for a presenter.
        /// </summary>
        public int LayoutResourceId { get; }
        /// <inheritdoc />
        public Type ItemType { get; }
        /// <summary>
        /// Gets the type of the <see cref="AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder"/> the <see cref="ItemType"/> is mapped to.
        /// </summary>
        public Type ViewHolderType { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewHolderMapping"/> class.
        /// </summary>
        /// <param name="layoutResourceId">The resource id of the layout resource that the given <paramref name="viewHolderType"/> displays.</param>
        /// <param name="itemType">The type of the data item one wants to map with a view and its view model (e.g. DTO).</param>
        /// <param name="viewHolderType">The type of the <see cref="AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder"/> used for visual display of the given <paramref name="layoutResourceId"/>.</param>
        /// <exception cref="ArgumentException">Thrown if the given <paramref name="viewHolderType"/> does not extend <see cref="AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder"/>.</exception>
        public ViewHolderMapping(int layoutResourceId, Type itemType, Type viewHolderType)
        {
            // All checks run at construction, so a bad mapping fails when it is registered instead
            // of when the list first shows a matching item.
            Guard.NotNull(itemType, nameof(itemType));
            Guard.NotNull(viewHolderType, nameof(viewHolderType));
            Guard.That<ArgumentException>(typeof(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder).IsAssignableFrom(viewHolderType), "The given view holder type does not extend ViewHolder", nameof(viewHolderType));

            // DefaultViewModelItemTemplateSelector creates holders with
            // Activator.CreateInstance(type, view, bindingContext). A type without a public
            // constructor accepting those two arguments is rejected here.
            var constructor = viewHolderType.GetConstructor(new[] {typeof(View), typeof(MvxAndroidBindingContext)});
            Guard.That<InvalidImplementationException>(constructor != null, $"The view holder type {viewHolderType.FullName} does not implement a public constructor taking a {nameof(View)} and {nameof(MvxAndroidBindingContext)}");

            // The properties are assigned only after every guard has passed, so an instance never
            // carries an unchecked view holder type.
            LayoutResourceId = layoutResourceId;
            ItemType = itemType;
            ViewHolderType = viewHolderType;
        }
    }

    /// <inheritdoc cref="ViewHolderMapping"/>
    /// <typeparam name="TItem">The type of the data item one wants to map with a view and its view model (e.g. DTO).</typeparam>
    /// <typeparam name="TViewHolder">The type of the <see cref="AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder"/> used for visual display of <typeparamref name="TItem"/>.</typeparam>
    public class ViewHolderMapping<TItem, TViewHolder> : ViewHolderMapping
        where TViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewHolderMapping&lt;TItem,TViewHolder&gt;"/> class.
        /// </summary>
        /// <param name="layoutResourceId">The resource id of the layout resource that <typeparamref name="TViewHolder"/> displays.</param>
        public ViewHolderMapping(int layoutResourceId)
            : base(layoutResourceId, typeof(TItem), typeof(TViewHolder))
        {
        }
    }
}
