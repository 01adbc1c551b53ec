/*
 * Shows the header row of a template configuration screen: an editable template name inside a
 * Material TextInputLayout, plus a caption text view. UpdateViewReferences finds the input layout,
 * the caption view and the edit text. CreateBindings then ties them to a
 * TemplateConfigurationHeaderViewModel. The name is bound both ways, and the layout's hint and
 * error are driven by the view model.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using MvvmCross.DroidX.RecyclerView;
using Torvitec.BlueControl.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class TemplateConfigurationHeaderViewHolder : BaseViewHolder<TemplateConfigurationHeaderViewModel>
    {
        public static int DefaultLayout => Resource.Layout.view_holder_header_tempatecalibration;

        public TemplateConfigurationHeaderViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {
        }

        public TemplateConfigurationHeaderViewHolder(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        /// <summary>
        /// The wrapping input layout is kept separately from the edit text, because the hint and
        /// the error message are set on the layout rather than on the field.
        /// </summary>
        TextInputLayout _templateNameInput;
        TextView _basedOnTextView;

        /// <summary>
        /// Public with a protected setter, so other code can reach the name field while only this
        /// class or subclasses assign it.
        /// </summary>
        public EditText TemplateNameEditText { get; protected set; }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();
            _templateNameInput = FindViewById<TextInputLayout>(Resource.Id.templatecalibration_header_template_name_layout);
            _basedOnTextView = FindViewById<TextView>(Resource.Id.templatecalibration_header_based_on_textview);
            TemplateNameEditText = FindViewById<EditText>(Resource.Id.templatecalibration_header_template_name_edittext);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // TwoWay: the user's typing is written into TemplateName, and changes to TemplateName
            // update the field.
            this.CreateBindingSet<TemplateConfigurationHeaderViewHolder, TemplateConfigurationHeaderViewModel>()
                .Bind(TemplateNameEditText).To(vm => vm.TemplateName).TwoWay()
                .Bind(_templateNameInput).For(v => v.Hint).To(vm => vm.Title)
                .Bind(_templateNameInput).For(v => v.Error).To(vm => vm.InvalidTemplateNameErrorString)
                .Bind(_basedOnTextView).To(vm => vm.Caption)
                .Apply();
        }

    }
}
