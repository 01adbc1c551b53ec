/*
 * Displays one menu entry in a recycler list by binding its text views, icons and cell to a
 * MenuBaseViewModel through an MvvmCross binding set. UpdateViewReferences looks up the child
 * views from the MenuItem layout and stores them in properties, and CreateBindings then reads
 * those properties, so the lookups must run before the bindings are built. Cell colour and alpha
 * come from boolean view-model flags mapped through converters built from the shared colour and
 * dimension constants.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Core.Converters;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using System;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class MenuItemViewHolder : BaseViewHolder<MenuBaseViewModel>
    {
        View Cell { get; set; }
        TextView MenuNo { get; set; }
        TextView MenuName { get; set; }
        TextView MenuParameter { get; set; }
        TextView ParameterNo { get; set; }
        ImageView IsFactorySetting { get; set; }
        ImageView EditSymbol { get; set; }

        /// <summary>
        /// Hides the base layout so that this holder is inflated from the MenuItem layout.
        /// </summary>
        public static new int DefaultLayout => Resource.Layout.MenuItem;

        public MenuItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        { }
        /// <summary>
        /// Handle constructor used when the Android runtime wraps an existing Java peer rather than
        /// creating a new holder.
        /// </summary>
        public MenuItemViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        { }

        protected override void UpdateViewReferences()
        {
            Cell = FindViewById<View>(Resource.Id.MenuItemCell);
            MenuNo = FindViewById<TextView>(Resource.Id.MenuNo);
            MenuName = FindViewById<TextView>(Resource.Id.MenuName);
            MenuParameter = FindViewById<TextView>(Resource.Id.MenuParameter);
            ParameterNo = FindViewById<TextView>(Resource.Id.ParameterNo);
            IsFactorySetting = FindViewById<ImageView>(Resource.Id.IsFactorySetting);
            EditSymbol = FindViewById<ImageView>(Resource.Id.EditSymbol);

        }

        protected override void CreateBindings()
        {
            // Constructed with the active and inactive alpha dimensions, selected by the
            // IsAvailable flag below.
            var alphaConverter = new BooleanToFloatValueConverter(Dimensions.AlphaActive, Dimensions.AlphaInactive);
            var fontColorConverter = new GenericBooleanConverter<global::Android.Graphics.Color>(Colors.Primary.ToNativeColor(), Colors.FontSecondary.ToNativeColor());
            var backgroundColorConverter = new GenericBooleanConverter<global::Android.Graphics.Color>(Colors.Primary20p.ToNativeColor(), Colors.White.ToNativeColor());

            var set = this.CreateBindingSet<MenuItemViewHolder, MenuBaseViewModel>(ViewModel);

            // The alpha binding is added only for service items, so other cells keep their layout
            // alpha whatever IsAvailable is.
            if (ViewModel.IsService == true)
                set.Bind(Cell).For(c => c.Alpha).To(viewModel => viewModel.IsAvailable).WithConversion(alphaConverter).OneWay();

            set.Bind(MenuNo).To(vm => vm.MenuNumber).WithConversion<MenuNumberToStringConverter>().OneWay();
            set.Bind(MenuName).To(vm => vm.Name).OneWay();
            set.Bind(MenuParameter).To(viewModel => viewModel.CurrentValueLabel).OneWay();
            // UserCanOpenMenu selects between the primary colour and the secondary font colour.
            set.Bind(MenuParameter).For(v => v.BindTextColor()).To(viewModel => viewModel.UserCanOpenMenu).WithConversion(fontColorConverter);
            set.Bind(MenuParameter).For(v => v.BindVisible()).To(vm => vm.IsAvailable).OneWay();

            set.Bind(ParameterNo).For(v => v.BindVisible()).To(viewModel => viewModel.HasDisplayableValue).OneWay();
            set.Bind(ParameterNo).To(vm => vm.CurrentIndex).OneWay();


            set.Bind(IsFactorySetting).For(v => v.BindVisible()).To(vm => vm.IsFactorySetting).OneWay();
            set.Bind(EditSymbol).For(v => v.BindVisible()).ByCombining(ValueCombiners.And, vm => vm.IsEditable);

            set.Bind(Cell).For(v => v.BindClick()).To(viewModel => viewModel.OpenDetailViewCommand).OneWay();
            // Enabled follows the same flag as the text colour, so a dimmed label goes with a cell
            // that cannot be tapped.
            set.Bind(Cell).For(v => v.Enabled).To(viewModel => viewModel.UserCanOpenMenu).OneWay();
            set.Bind(Cell).For(v => v.BindBackgroundColor()).To(viewModel => viewModel.Highlighted).WithConversion(backgroundColorConverter).OneWay();

            // None of the bindings above take effect until the set is applied.
            set.Apply();
        }
    }
}
