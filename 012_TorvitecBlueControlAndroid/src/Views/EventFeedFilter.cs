/*
 * Lays out one filter chip per entry of an event-feed filters view model in a flex layout.
 * InitializeViewModel stores the view model as the binding data context, then inflates one
 * FilterChipView per filter and hands each chip its own filter view model. The chips bind
 * themselves, so this view only creates and adds them. Each call adds a fresh set of chips without
 * removing earlier ones.
 */
using Com.Google.Android.Flexbox;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using MvvmCross.Binding.BindingContext;
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Torvitec.BlueControl.Android.Views {
    [Register("eu.obratix.customers.torvitec.bluecontrol.EventFeedFilter")]
    public class EventFeedFilter : FlexboxLayout, MvvmCross.Binding.BindingContext.IMvxBindingContextOwner {
        public object DataContext {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        EventFeedFiltersViewModel ViewModel {
            // The cast throws InvalidCastException if the data context holds another type.
            get => (EventFeedFiltersViewModel) DataContext;
            set => DataContext = value;
        }


        protected EventFeedFilter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public EventFeedFilter(Context context) : base(context) { }
        public EventFeedFilter(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EventFeedFilter(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        /// <summary>
        /// The initializer runs before any base constructor, so every constructor, including the
        /// JNI one, gets a binding context.
        /// </summary>
        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public void InitializeViewModel(EventFeedFiltersViewModel viewModel) {
            ViewModel = viewModel;
            CreateBindings();
        }

        private void CreateBindings() {
            InitializeChips();
        }

        private void InitializeChips() {
            LayoutInflater layoutInflater = LayoutInflater.From(Context);
            foreach (var filterViewModel in ViewModel.FilterViewModels) {
                AddView(CreateChip(layoutInflater, filterViewModel));
            }
        }

        private View CreateChip(LayoutInflater layoutInflater, ToggleFilterViewModel viewModel) {
            // Inflating with a null root skips the layout file's root layout parameters, and
            // AddView then applies the flexbox defaults. The cast fails if the layout's root
            // element is not a FilterChipView.
            var nextChip = (FilterChipView)layoutInflater.Inflate(Resource.Layout.component_filter_chip, null);
            nextChip.InitializeViewModel(viewModel);
            return nextChip;
        }
    }
}
