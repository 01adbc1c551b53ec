/*
 * Binds one functional menu entry in a list to its MenuBaseViewModel: the number and name text,
 * plus the cell's opacity, background, enabled state and tap command. UpdateViewReferences looks
 * up the cell and two labels in the layout, and CreateBindings relies on those references when it
 * builds a single binding set against the current ViewModel. Every binding is one-way, so the view
 * only reflects the view model and never writes back to it.
 */
using System;
using System.Linq.Expressions;

using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.BlueControl.Core.Converters;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Views;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Core;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class FunctionalMenuItemViewHolder : BaseViewHolder<MenuBaseViewModel>
    {
        /// <summary>
        /// The layout resource this holder is built for; the ids looked up in UpdateViewReferences
        /// must exist in it.
        /// </summary>
        public static int DefaultLayout => Resource.Layout.functionalmenuitem;

        View Cell { get; set; }
        TextView MenuNo { get; set; }
        TextView MenuName { get; set; }

        public FunctionalMenuItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public FunctionalMenuItemViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            Cell = FindViewById<View>(Resource.Id.cell);
            MenuNo = FindViewById<TextView>(Resource.Id.menuNo);
            MenuName = FindViewById<TextView>(Resource.Id.menuName);
        }

        protected override void CreateBindings()
        {
            // Both converters are created on each CreateBindings call; availability only changes
            // the cell's opacity, choosing between the two alpha dimensions, while whether the
            // cell reacts to taps is bound separately below.
            var boolToOpacity = new BooleanToFloatValueConverter(Dimensions.AlphaActive, Dimensions.AlphaInactive);
            var boolToBackgroundColor = new GenericBooleanConverter<Color>(Colors.Primary20p.ToNativeColor(), Colors.White.ToNativeColor());

			MvxFluentBindingDescriptionSet<FunctionalMenuItemViewHolder, MenuBaseViewModel> set = this.CreateBindingSet<FunctionalMenuItemViewHolder, MenuBaseViewModel>(ViewModel);            
			set.Bind(Cell).For(c => c.Alpha).To(vm => vm.IsAvailable).WithConversion(boolToOpacity).OneWay();
			set.Bind(MenuNo).To(vm => vm.MenuNumber).WithConversion<MenuNumberToStringConverter>().OneWay();
			set.Bind(MenuName).To(vm => vm.Name).OneWay();
			// Click and Enabled come from different properties, so a cell can look available yet
			// stay disabled when UserCanOpenMenu is false.
			set.Bind(Cell).For(v => v.BindClick()).To(vm => vm.OpenDetailViewCommand).OneWay();
			set.Bind(Cell).For(v => v.Enabled).To(vm => vm.UserCanOpenMenu).OneWay();
			set.Bind(Cell).For(v => v.BindBackgroundColor()).To(vm => vm.Highlighted).WithConversion(boolToBackgroundColor).OneWay();
			set.Apply();
        }


    }
}
