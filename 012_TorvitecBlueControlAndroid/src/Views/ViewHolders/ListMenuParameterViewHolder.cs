/*
 * Renders one parameter row in a menu list from a ParameterViewModel. UpdateViewReferences finds
 * the id, value and icon views, and CreateBindings then binds them along with the whole row view.
 * The lookup must run first, or the bindings would target null fields. Every binding is one way:
 * the two texts, the icon's visibility from the factory-setting flag, the background from the
 * selection state, and the row tap, which runs the item command.
 */
using System;
using Android.Runtime;
using Android.Views;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Android.Widget;


namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class ListMenuParameterViewHolder : BaseViewHolder<ParameterViewModel>
    {
        #region Fields

        private TextView _idTextView;
        private TextView _valueTextView;
        private ImageView _iconView;
        /// <summary>
        /// Kept from the constructor because the tap and background bindings target the whole row
        /// rather than a child view.
        /// </summary>
        private readonly View _itemView;

        #endregion Fields

        #region Constructors

        public ListMenuParameterViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            _itemView = itemView;
        }

        public ListMenuParameterViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        #endregion Constructors

        protected override void UpdateViewReferences()
        {
            _idTextView = FindViewById<TextView>(Resource.Id.id_text_view);
            _valueTextView = FindViewById<TextView>(Resource.Id.value_text_view);
            _iconView = FindViewById<ImageView>(Resource.Id.icon_view);
        }

        #region Bindings

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ListMenuParameterViewHolder, ParameterViewModel>(ViewModel);
            set.Bind(_idTextView).To(vm => vm.Representation).OneWay();
            set.Bind(_valueTextView).To(vm => vm.ValueText).OneWay();
            // BindVisible shows the icon while IsFactorySetting is true and hides it otherwise.
            set.Bind(_iconView).For(i => i.BindVisible()).To(vm => (object)vm.IsFactorySetting).OneWay();
            set.Bind(_itemView).For(v => v.BindClick()).To(vm => vm.ItemSelectedCommand).OneWay();
            // Targets the row's BackgroundResource property by name, so the selection state drives
            // the row background.
            set.Bind(_itemView).For("BackgroundResource").To(vm => (object) vm.IsSelected).OneWay();
            set.Apply();
        }

        #endregion
    }
}
