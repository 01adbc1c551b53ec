/*
 * Shows one daily-rides entry of the event feed as a list row bound to a DailyRidesEventViewModel.
 * UpdateViewReferences looks up the timestamp, label, icon and two connector views in the item
 * layout and keeps them in properties. CreateBindings then binds those stored views to the view
 * model, so the lookup must have run before binding or the targets are null. The icon is picked
 * from the event type through a converter, and each connector's visibility is derived from the
 * row's position.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Converters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance.EventFeed
{
    public class DailyRidesEventViewHolder : BaseViewHolder<DailyRidesEventViewModel>
    {
        private TextView TimeStamp { get; set; }
        private TextView Title { get; set; }
        private ImageView Icon { get; set; }
        private View TopConnector { get; set; }
        private View BottomConnector { get; set; }

        public DailyRidesEventViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime uses to wrap an existing Java object; it only
        /// hands the handle to the base class and looks up no views.
        /// </summary>
        public DailyRidesEventViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            TimeStamp = FindViewById<TextView>(Resource.Id.TimeStamp);
            Title = FindViewById<TextView>(Resource.Id.Label);
            Icon = FindViewById<ImageView>(Resource.Id.Icon);
            TopConnector = FindViewById<View>(Resource.Id.TopConnector);
            BottomConnector = FindViewById<View>(Resource.Id.BottomConnector);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var bindingSet = this.CreateBindingSet<DailyRidesEventViewHolder, DailyRidesEventViewModel>(ViewModel);

            // The date text follows later changes of FormattedDate, while the title is copied from
            // Text only once, when the binding set is applied.
            bindingSet.Bind(TimeStamp).To(vm => vm.FormattedDate).OneWay();
            bindingSet.Bind(Title).To(vm => vm.Text).OneTime();
            bindingSet.Bind(Icon).For(iv => iv.BindDrawableId()).To(vm => vm.EventType).WithConversion(EventTypeToDrawableConverter.NormalActive).OneWay();
            // Both connectors read the same Position, each through its own converter, so the top
            // and bottom lines can be shown or hidden independently.
            bindingSet.Bind(TopConnector).For(v => v.BindVisible()).To(vm => vm.Position).WithConversion<EventConnectorTopConverter>().OneWay();
            bindingSet.Bind(BottomConnector).For(v => v.BindVisible()).To(vm => vm.Position).WithConversion<EventConnectorBottomConverter>().OneWay();

            // None of the bindings above take effect until Apply runs.
            bindingSet.Apply();
        }
    }
}
