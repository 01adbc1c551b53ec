/*
 * Binds one list row to a ParameterViewModel: three text views show the value, its text and a
 * description derived from the model's functional type, while the whole row carries the click
 * command and two background bindings. UpdateViewReferences must fill the text view fields before
 * CreateBindings runs, because the converter is built from the id view's context and every binding
 * targets those fields.
 */
using System;
using System.Linq.Expressions;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Converters;
using Torvitec.BlueControl.Core.Converters;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders
{
    public class ListMenuSequenceViewHolder : BaseViewHolder<ParameterViewModel>
    {
        private TextView _idTextView;
        private TextView _title;
        private TextView _description;
        /// <summary>
        /// Root view of the row, set only by the view-and-context constructor; the click and
        /// background bindings target it rather than a child view.
        /// </summary>
        private readonly View _itemView;

        public ListMenuSequenceViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            _itemView = itemView;
        }

        public ListMenuSequenceViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            _idTextView = FindViewById<TextView>(Resource.Id.textViewId);
            _title = FindViewById<TextView>(Resource.Id.textViewTitle);
            _description = FindViewById<TextView>(Resource.Id.textViewDescription);
        }

        protected override void CreateBindings()
        {
	        // Picks between two drawable resources from a boolean and needs a context to load
	        // them, taken from the id view, which would throw here if that view had not been
	        // looked up yet.
	        var booleanToDrawableConverter = new BooleanToDrawableConverter(_idTextView.Context,
		        Resource.Drawable.container_idred_background, Resource.Drawable.container_idancient_red_background);
	        
	        var set = this.CreateBindingSet<ListMenuSequenceViewHolder, ParameterViewModel>();
            
            set.Bind(_idTextView)
	            .To(vm => vm.Value)
	            .WithConversion(new ShortToFormattedStringConverter())
	            .OneWay();

            set.Bind(_title)
	            .To(vm => vm.ValueText);

            set.Bind(_description)
                .To(vm => vm.Model.FunctionalType)
                .WithConversion(new FunctionalTypeToDescriptionConverter())
	            .OneWay();
            
			set.Bind(_itemView)
				.For(v => v.BindClick())
				.To(vm => vm.ItemSelectedCommand)
				.OneWay();
			
			// This binding and the next both set the row background, one from IsSelected by
			// resource and one from Highlighted through the drawable converter.
			set.Bind(_itemView)
				.For("BackgroundResource")
				.To(vm => vm.IsSelected)
				.OneWay();
			
			set.Bind(_itemView)
				.For(v => v.Background)
				.To(vm => vm.Highlighted)
				.WithConversion(booleanToDrawableConverter)
				.OneWay();

            // Nothing reaches the views until the set is applied.
            set.Apply();
        }        
    }
}
