/*
 * Maps list items to RecyclerView layouts and view holder types for MvvmCross, using a collection
 * of ViewHolderMapping entries. The layout resource id serves as the view type. GetItemViewType
 * returns the item's layout id, GetItemLayoutId returns it unchanged, and ConstructViewHolder
 * finds the mapping again by that id to create the holder through reflection.
 */
using System;
using System.Linq;
using Android.Views;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.Core;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.App.Android.Templates.Selectors
{
    public class DefaultViewModelItemTemplateSelector
        : IConstructingTemplateSelector, IMvxTemplateSelector
    {
        private readonly ViewMappingCollection<ViewHolderMapping> _mapping;

        public DefaultViewModelItemTemplateSelector(ViewMappingCollection<ViewHolderMapping> mapping)
        {
            Guard.NotNull(mapping, nameof(mapping));

            _mapping = mapping;
        }

        public int ItemTemplateId { get; set; }

        public int GetItemLayoutId(int fromViewType)
        {
            // View types already are layout ids, so the value is returned as is.
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            Guard.NotNull(forItemObject, nameof(forItemObject));

            return MappingForItem(forItemObject).LayoutResourceId;
        }

        public ViewHolderMapping MappingForItem(object item)
        {
            Guard.NotNull(item, nameof(item));
            // The key is the item's runtime type, not the element type of the list.
            return MappingForItem(item.GetType());
        }

        public ViewHolderMapping MappingForItem(Type itemType)
        {
            Guard.NotNull(itemType, nameof(itemType));

            return _mapping[itemType];
        }

        public ViewHolderMapping MappingForLayoutResource(int viewType)
        {
            // If two mappings share a layout id, the first one in collection order wins.
            var map = _mapping.FirstOrDefault(map => map.LayoutResourceId == viewType);

            if (map == null)
            {
                throw new ArgumentOutOfRangeException(nameof(viewType), $"There is no mapping known for the given view type {viewType}");
            }

            return map;
        }

        public MvxRecyclerViewHolder ConstructViewHolder(int viewType, View view,
            MvxAndroidBindingContext bindingContext)
        {
            var viewHolderType = MappingForLayoutResource(viewType).ViewHolderType;
            // This calls the constructor that takes a View and a binding context, whose existence
            // ViewHolderMapping checks. The cast also requires the type to be an
            // MvxRecyclerViewHolder.
            return (MvxRecyclerViewHolder) Activator.CreateInstance(viewHolderType, view, bindingContext);
        }
    }
}
