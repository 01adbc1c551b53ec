/*
 * Binds one in-app message row of a list to an InAppMessageItemViewModel. UpdateViewReferences
 * looks up the row's child views into private properties, and CreateBindings wires those same
 * properties to the view model's title, text, type, timestamp and read state. It also binds a tap
 * command on the whole cell, so the bindings depend on the lookups having been done first.
 */
using System;
using System.Linq.Expressions;
using Android.Views;
using Torvitec.BleApp.Android.Converters;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels.InAppMessage;
using MvvmCross.Base;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Android.Widget;
using MvvmCross;
using Torvitec.App.Core.Binding;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class InAppMessageItemViewHolder : BaseViewHolder<InAppMessageItemViewModel>
    {
        private ImageView Icon { get; set; }
        private TextView Title { get; set; }
        private TextView Text { get; set; }
        private TextView TimeStamp { get; set; }
        private View ReadBubble { get; set; }
        private View InAppMessageItemCell { get; set; }

        public InAppMessageItemViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {
        }

        public InAppMessageItemViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            Icon = FindViewById<ImageView>(Resource.Id.inAppMessageTypeImageView);
            Title = FindViewById<TextView>(Resource.Id.titleTextView);
            Text = FindViewById<TextView>(Resource.Id.messageTextView);
            TimeStamp = FindViewById<TextView>(Resource.Id.timeStampTextView);
            ReadBubble = FindViewById<View>(Resource.Id.unreadBubbleView);
            InAppMessageItemCell = FindViewById<View>(Resource.Id.inAppMessageItemCell);
        }

        protected override void CreateBindings()
        {

            // The bindings below are collected in one set and take effect only when Apply is
            // called at the end.
            var set = this.CreateBindingSet<InAppMessageItemViewHolder, InAppMessageItemViewModel>(ViewModel);

            set.Bind(Title).To(vm => vm.Title);

            set.Bind(Text).To(vm => vm.Text);

            // The converter maps the message type to a drawable name, and OneWay means changes
            // flow only from the view model to the image.
            set.Bind(Icon)
                .For(i => i.BindDrawableName())
                .To(vm => vm.Type)
                .WithConversion(new AndroidInAppMessageTypeToIconConverter())
                .OneWay();

            // This converter is built through the IoC container rather than with new, so its
            // constructor dependencies are resolved there.
            var messageTimestampConverter = Mvx.IoCProvider.IoCConstruct<InAppMessageDateTimeConverter>();
            set.Bind(TimeStamp)
                .To(vm => vm.TimeStamp)
                .WithConversion(messageTimestampConverter);

            // Not inverts IsRead, so the bubble shows only for unread messages: IsRead false
            // becomes true and the bubble is visible.
            set.Bind(ReadBubble)
                .For(v => v.BindVisible())
                .ByCombining(ValueCombiners.Not, vm => vm.IsRead);

            // The converter is given 0.6 and 1 as the alpha values for the two IsRead states, so
            // one of them fades the whole cell.
            set.Bind(InAppMessageItemCell)
                .For(v => v.Alpha)
                .To(vm => vm.IsRead).
                WithConversion(new BooleanToFloatValueConverter(0.6f, 1f));

            set.Bind(InAppMessageItemCell)
                .For(v => v.BindClick())
                .To(vm => vm.ShowItemDetailsCommand);

            set.Apply();
        }

    }
}
