/*
 * Shows one warning event of the service event feed as a list row by binding its child views one
 * way to a WarningEventViewModel. UpdateViewReferences stores the row's views in fields and
 * CreateBindings binds those fields, so the references must be set before the bindings are made.
 * Group numbers are padded to two digits, several views are shown or hidden from view model flags,
 * and the connectors above and below the icon depend on the event's position.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.BlueControl.Android.Converters;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using MvvmCross;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance.EventFeed
{
    public class WarningEventViewHolder : BaseViewHolder<WarningEventViewModel>
    {
        private ImageView IconView { get; set; }
        private TextView TimestampLabel { get; set; }
        private TextView MainGroupNumberLabel { get; set; }
        private TextView MainGroupDescriptionLabel { get; set; }
        private TextView SubGroupNumberLabel { get; set; }
        private TextView SubGroupDescriptionLabel { get; set; }
        private TextView DetailedInformationLabel { get; set; }
        private View Separator { get; set; }
        private View TopConnector { get; set; }
        private View BottomConnector { get; set; }

        /// <summary>
        /// One static converter shared by every holder; "{0:00}" pads to at least two digits, so 3
        /// becomes "03" while 12 and 123 stay as they are.
        /// </summary>
        private static IMvxValueConverter TwoDigitNumberConverter = new StringFormatValueConverter("{0:00}");

        /// <summary>
        /// Passes the inflated row view and the binding context on to the base holder.
        /// </summary>
        public WarningEventViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        /// <summary>
        /// Constructor that the Xamarin.Android runtime uses to wrap an existing Java object from
        /// its JNI handle.
        /// </summary>
        public WarningEventViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            // Each field is looked up in the row view by a fixed resource id, and the bindings
            // below target these fields.
            IconView = FindViewById<ImageView>(2131296511);
            TimestampLabel = FindViewById<TextView>(2131296785);
            MainGroupNumberLabel = FindViewById<TextView>(2131296566);
            MainGroupDescriptionLabel = FindViewById<TextView>(2131296565);
            Separator = FindViewById<View>(2131296709);
            SubGroupNumberLabel = FindViewById<TextView>(2131296747);
            SubGroupDescriptionLabel = FindViewById<TextView>(2131296746);
            DetailedInformationLabel = FindViewById<TextView>(2131296425);
            TopConnector = FindViewById<View>(2131296796);
            BottomConnector = FindViewById<View>(2131296355);
        }

        protected override void CreateBindings()
        {
            // Runs the base bindings before this holder's own set is built.
            base.CreateBindings();

            var set = this.CreateBindingSet<WarningEventViewHolder, WarningEventViewModel>(ViewModel);

            set.Bind(MainGroupDescriptionLabel).To(vm => vm.MainGroup.Description).OneWay();
            set.Bind(MainGroupNumberLabel).To(vm => vm.MainGroup.Number).WithConversion(TwoDigitNumberConverter).OneWay();

            set.Bind(SubGroupDescriptionLabel).To(vm => vm.SubGroup.Description).OneWay();
            set.Bind(SubGroupNumberLabel).To(vm => vm.SubGroup.Number).WithConversion(TwoDigitNumberConverter).OneWay();

            set.Bind(TimestampLabel).To(vm => vm.FormattedDate).OneWay();

            // Chooses the icon's drawable from the event type through the converter's NormalActive
            // instance.
            set.Bind(IconView).For(iv => iv.BindDrawableId()).To(vm => vm.EventType).WithConversion(EventTypeToDrawableConverter.NormalActive).OneWay();

            // The separator and the detailed information label both follow HasDetailedInformation,
            // so they appear and hide together.
            set.Bind(Separator).For(v => v.BindVisible()).To(vm => vm.HasDetailedInformation).OneWay();

            // The sub group number and description are both hidden when there is no sub warning.
            set.Bind(SubGroupNumberLabel).For(v => v.BindVisible()).To(vm => vm.HasSubWarning).OneWay();
            set.Bind(SubGroupDescriptionLabel).For(v => v.BindVisible()).To(vm => vm.HasSubWarning).OneWay();

            set.Bind(DetailedInformationLabel).For(v => v.BindVisible()).To(vm => vm.HasDetailedInformation).OneWay();

            // Tapping the detailed information label runs the view model's command.
            set.Bind(DetailedInformationLabel).For(v => v.BindClick()).To(vm => vm.ShowDetailedInformationCommand).OneWay();

            // The same Position value drives both connectors, each through its own converter.
            set.Bind(TopConnector).For(v => v.BindVisible()).To(vm => vm.Position).WithConversion<EventConnectorTopConverter>().OneWay();
            set.Bind(BottomConnector).For(v => v.BindVisible()).To(vm => vm.Position).WithConversion<EventConnectorBottomConverter>().OneWay();

            // No binding in the set takes effect until the set is applied.
            set.Apply();
        }
    }
}
