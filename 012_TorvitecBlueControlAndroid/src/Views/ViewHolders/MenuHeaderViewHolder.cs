/*
 * Fills a menu section header from a MenuHeaderViewModel with a title, a caption and a left
 * display that shows the first menu number as text. UpdateViewReferences resolves the views after
 * the base lookup, and CreateBindings then binds them once and hides the right display.
 */
using System;

using Android.Runtime;
using Android.Views;
using Android.Widget;

using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Converters;
using Torvitec.BlueControl.Core.ViewModels.Headers;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class MenuHeaderViewHolder : BaseViewHolder<MenuHeaderViewModel>
    {
		public static int DefaultLayout => Resource.Layout.menu_header_flex_layout;

        TextView Title { get; set; }
        TextView Caption { get; set; }
        View DisplayLeft { get; set; }
        View DisplayRight { get; set; }
		TextView DisplayValueLeft { get; set; }

		public MenuHeaderViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

		public MenuHeaderViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

		protected override void UpdateViewReferences()
		{
			base.UpdateViewReferences();
			Title = FindViewById<TextView>(Resource.Id.title);
			Caption = FindViewById<TextView>(Resource.Id.container);
			DisplayLeft = FindViewById<View>(Resource.Id.displayLeft);
			// The search runs inside DisplayLeft rather than the whole item, so it finds the label
			// in the left display even if the id appears elsewhere; DisplayLeft must be found
			// first and must not be null.
			DisplayValueLeft = DisplayLeft.FindViewById<TextView>(Resource.Id.displayValueLabel);
			DisplayRight = FindViewById<View>(Resource.Id.displayRight);
		}
		
		protected override void CreateBindings()
		{
			base.CreateBindings();
			MvxFluentBindingDescriptionSet<MenuHeaderViewHolder, MenuHeaderViewModel> set = this.CreateBindingSet<MenuHeaderViewHolder, MenuHeaderViewModel>(ViewModel);
            // One-time bindings read each value once on Apply, so later changes to Title, Caption
            // or FirstMenuNumber are not shown.
            set.Bind(Title).To(vm => vm.Title).OneTime();
			set.Bind(Caption).To(vm => vm.Caption).OneTime();            
			set.Bind(DisplayValueLeft).To(vm => vm.FirstMenuNumber).WithConversion(new MenuNumberToStringConverter()).OneTime();
			// Gone hides the right display and frees its space; it is set directly rather than
			// bound, so nothing here shows it again.
			DisplayRight.Visibility = ViewStates.Gone;
			set.Apply();
		}

       
    }
}
