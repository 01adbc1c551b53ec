/*
 * Shows one menu-history entry of the event feed as a list row, binding its child views one way to
 * a MenuHistoryEventViewModel. UpdateViewReferences looks up the row's child views and keeps them
 * in private properties, and CreateBindings then binds those properties to view-model values, so
 * the lookups must happen before the bindings are built. The new value fills the sub-group labels
 * and the old value fills the previous-value labels. The event type picks the icon through a
 * converter, and the row's position decides whether the top and bottom connectors are visible.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Services;
using Torvitec.BlueControl.Android.Converters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance.EventFeed
{
    public class MenuHistoryEventViewHolder : BaseViewHolder<MenuHistoryEventViewModel>
    {
        #region Properties

        /// <summary>
        /// These view references stay unset until UpdateViewReferences assigns them, and
        /// CreateBindings reads them as its binding targets.
        /// </summary>
        private ImageView IconView { get; set; }
        private TextView TimestampLabel { get; set; }
        private TextView MainGroupNumberLabel { get; set; }
        private TextView MainGroupDescriptionLabel { get; set; }
        private TextView SubGroupNumberLabel { get; set; }
        private TextView SubGroupDescriptionLabel { get; set; }
        private View Separator { get; set; }
        private TextView PreviousValueNumberLabel { get; set; }
        private TextView PreviousValueDescriptionLabel { get; set; }
        private View TopConnector { get; set; }
        private View BottomConnector { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Hands the inflated row view and the MvvmCross binding context to the base holder.
        /// </summary>
        public MenuHistoryEventViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        /// <summary>
        /// Xamarin.Android calls this JNI-handle constructor when it needs a managed wrapper for an
        /// existing Java object, so it must stay even though the app code does not call it.
        /// </summary>
        public MenuHistoryEventViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        #endregion

        #region Lifecycle overrides

        /// <summary>
        /// Every lookup uses an id from the shared view_event_history_event layout, so that layout
        /// must contain each of these ids.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            IconView = FindViewById<ImageView>(Resource.Id.view_event_history_event__icon_image_view);
            TimestampLabel = FindViewById<TextView>(Resource.Id.view_event_history_event__timestamp_label);

            MainGroupNumberLabel = FindViewById<TextView>(Resource.Id.view_event_history_event__main_group_number_label);
            MainGroupDescriptionLabel = FindViewById<TextView>(Resource.Id.view_event_history_event__main_group_description_label);

            Separator = FindViewById<View>(Resource.Id.view_event_history_event__separator);

            SubGroupNumberLabel =
                FindViewById<TextView>(Resource.Id.view_event_history_event__sub_group_number_label);
            SubGroupDescriptionLabel =
                FindViewById<TextView>(Resource.Id.view_event_history_event__sub_group_description_label);

            PreviousValueNumberLabel =
                FindViewById<TextView>(Resource.Id.view_event_history_event__previous_value_number_label);
            PreviousValueDescriptionLabel =
                FindViewById<TextView>(Resource.Id.view_event_history_event__previous_value_description_label);

            // These connectors are the only views here whose visibility is bound, and it is driven
            // by the row's Position.
            TopConnector = FindViewById<View>(Resource.Id.view_event_history_event__top_connector);
            BottomConnector = FindViewById<View>(Resource.Id.view_event_history_event__bottom_connector);
        }

        protected override void CreateBindings()
        {
            // Runs the base class's binding setup before this holder adds its own bindings.
            base.CreateBindings();

            // The set is typed on this holder and its current ViewModel, and none of the bindings
            // below take effect until Apply is called. Paths such as NewValue.Text follow the
            // nested object, so a NewValue or OldValue change updates both of its labels. Because
            // every binding is OneWay, the view never writes back to the model.
            var set = this.CreateBindingSet<MenuHistoryEventViewHolder, MenuHistoryEventViewModel>(ViewModel);

            // Title
            set.Bind(MainGroupDescriptionLabel)
                .To(vm => vm.Title).OneWay();

            // Menu number
            set.Bind(MainGroupNumberLabel)
                .To(vm => vm.MenuNumber).OneWay();

            // Sub title
            set.Bind(SubGroupDescriptionLabel)
                .To(vm => vm.NewValue.Text).OneWay();

            // Sub menu number
            set.Bind(SubGroupNumberLabel)
                .To(vm => vm.NewValue.ValueRepresentation).OneWay();

            // Timestamp
            set.Bind(TimestampLabel)
                .To(vm => vm.FormattedDate).OneWay();

            // Icon
            set.Bind(IconView)
                .For(iv => iv.BindDrawableId())
                .To(vm => vm.EventType)
                .WithConversion(EventTypeToDrawableConverter.NormalActive)
                .OneWay();
            
            // Previous title
            set.Bind(PreviousValueDescriptionLabel)
                .To(vm => vm.OldValue.Text).OneWay();

            // Previous value number
            set.Bind(PreviousValueNumberLabel)
                .To(vm => vm.OldValue.ValueRepresentation).OneWay();

            // Top connector (depends on position in list)
            set.Bind(TopConnector)
                .For(v => v.BindVisible())
                .To(vm => vm.Position)
                .WithConversion(new EventConnectorTopConverter())
                .OneWay();

            // Bottom connector (depends on position in list)
            set.Bind(BottomConnector)
                .For(v => v.BindVisible())
                .To(vm => vm.Position)
                .WithConversion(new EventConnectorBottomConverter())
                .OneWay();
            
            // Activates every binding declared on the set. Without this call, no view would show
            // view-model data.
            set.Apply();
        }

        #endregion
    }
}
