/*
 * Shows a single toggleable event filter as a chip. The chip has title text, an active and an
 * inactive icon chosen by event type, and a background that follows the active state.
 * InitializeViewModel sets the data context, looks up the child views and then binds them, in that
 * order, because the binding set targets the fields the lookup fills. Tapping the chip runs the
 * view model's toggle command, and the Active bindings then swap icon visibility and background.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Torvitec.BlueControl.Android.Converters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.App.Core.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BlueControl.Android.Views {
    [Register("eu.obratix.customers.torvitec.bluecontrol.FilterChipView")]
    public class FilterChipView : ConstraintLayout, IMvxBindingContextOwner {
        private TextView Text { get; set; }
        private ImageView IconActive { get; set; }
        private ImageView IconInactive { get; set; }

        protected FilterChipView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : 
            base(javaReference, transfer) {
            // Each constructor creates its own binding context, because DataContext and ViewModel
            // dereference it.
            this.BindingContext = new MvxBindingContext();
        }

        public FilterChipView(Context context) : base(context) {
            this.BindingContext = new MvxBindingContext();
        }

        public FilterChipView(Context context, IAttributeSet attrs) : base(context, attrs) {
            this.BindingContext = new MvxBindingContext();
        }
        public FilterChipView(Context context, IAttributeSet attrs, Int32 defStyleAttr) : base(context, attrs, defStyleAttr) {
            this.BindingContext = new MvxBindingContext();
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        ToggleFilterViewModel ViewModel { 
            get => (ToggleFilterViewModel) DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// This must run after the chip layout has been inflated into this view, or the lookups
        /// return null.
        /// </summary>
        public void InitializeViewModel(ToggleFilterViewModel viewModel) {
            ViewModel = viewModel;
            UpdateViewReferences();
            CreateBindings();
        }

        private void UpdateViewReferences() {
            Text = FindViewById<TextView>(Resource.Id.chip_title_text);
            IconActive = FindViewById<ImageView>(Resource.Id.chip_icon_active);
            IconInactive = FindViewById<ImageView>(Resource.Id.chip_icon_not_active);
        }

        private void CreateBindings() {
            var converter = new BooleanToDrawableConverter(this.Context, Resource.Drawable.chip_background_selected, Resource.Drawable.chip_background_not_selected);
            var set = this.CreateBindingSet<FilterChipView, ToggleFilterViewModel>(ViewModel);
            // OneTime reads the title once, so later title changes are not shown.
            set.Bind(Text).To(vm => vm.Title).OneTime();
            set.Bind(this).For(v => v.BindClick()).To(vm => vm.ToggleCommand).OneWay();
            // When Active is true, IconActive is visible and IconInactive is hidden; when it is
            // false the reverse holds, so one icon shows at a time.
            set.Bind(IconActive).For(v => v.BindVisible()).To(vm => vm.Active).OneWay();
            set.Bind(IconInactive).For(v => v.BindHidden()).To(vm => vm.Active).OneWay();
            // The same EventType feeds both icons, through the small active and the small inactive
            // drawable converters respectively.
            set.Bind(IconActive).For(iv => iv.BindDrawableId()).To(vm => vm.EventType).WithConversion(EventTypeToDrawableConverter.SmallActive).OneWay();
            set.Bind(IconInactive).For(iv => iv.BindDrawableId()).To(vm => vm.EventType).WithConversion(EventTypeToDrawableConverter.SmallInactive).OneWay();
            // The converter receives the selected background first and the not-selected one
            // second. No binding mode is set here, so the binding set's default applies.
            set.Bind(this).For(v => v.Background).To(vm => vm.Active).WithConversion(converter);
            // Nothing binds until Apply runs.
            set.Apply();
        }
    }
}
