/*
 * Shows one template in a selectable list from a TemplateItemViewModel: its label, its subtitle,
 * its last-changed value, a checkbox and a disclosure indicator. UpdateViewReferences stores the
 * five views in fields, and CreateBindings binds them in one set against the current ViewModel.
 * EditingMode switches the row between showing the checkbox for selection and showing the
 * disclosure indicator.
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
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Templating.ViewModels;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
	public class TemplateSelectionViewHolder : BaseViewHolder<TemplateItemViewModel>
	{
        /// <summary>
        /// The layout resource that holds the five ids looked up in UpdateViewReferences.
        /// </summary>
        public static int DefaultLayout => Resource.Layout.templateselectionlayout;

        private TextView _templateNameLabel;
        private TextView _subtitleLabel;
        private TextView _dateLabel;
        private CheckBox _checkBox;
        private ImageView _disclosureIndicator;

        public TemplateSelectionViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public TemplateSelectionViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

		protected override void UpdateViewReferences()
		{
			_templateNameLabel = FindViewById<TextView>(Resource.Id.templateNameLabel);
			_subtitleLabel = FindViewById<TextView>(Resource.Id.subtitleLabel);
			_dateLabel = FindViewById<TextView>(Resource.Id.dateLabel);
			_checkBox = FindViewById<CheckBox>(Resource.Id.checkBox);
			_disclosureIndicator = FindViewById<ImageView>(Resource.Id.disclosureIndicator);
		}

		protected override void CreateBindings()
		{            
			MvxFluentBindingDescriptionSet<TemplateSelectionViewHolder, TemplateItemViewModel> set = this.CreateBindingSet<TemplateSelectionViewHolder, TemplateItemViewModel>(ViewModel);
			set.Bind(_templateNameLabel).To(vm => vm.Label).OneWay();
			set.Bind(_subtitleLabel).To(vm => vm.Subtitle).OneWay();
			set.Bind(_dateLabel).To(vm => vm.LastChanged).OneWay();
			// This binding is one-way only, so the checkbox shows IsSelected, but toggling it does
			// not write back to the view model.
			set.Bind(_checkBox).To(vm => vm.IsSelected).OneWay();
			set.Bind(_checkBox).For(v => v.BindVisible()).To(vm => vm.EditingMode).OneWay();
			// Not inverts EditingMode, so exactly one of the checkbox and the indicator is
			// visible: true shows the checkbox and hides the indicator, and false does the
			// reverse.
			set.Bind(_disclosureIndicator).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.EditingMode).OneWay();
			set.Apply();
        }
    }
}
