/*
 * Shows one relay channel in a list: its name, an icon chosen from its category, a progress bar
 * while the relay is being triggered, and a tap target that runs the trigger command. The Enabled
 * state of the cell, the name and the icon comes from the view model, and the name and icon are
 * also tied to TriggeringRelay. View references are found first and then bound in a single binding
 * set.
 */
using Android.Views;
using Android.Widget;

using AndroidX.ConstraintLayout.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Android.Converters;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.App.Core.Binding;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class ChannelItemViewHolder : BaseViewHolder<ChannelItemViewModel>
    {
        private ImageView icon;
        private TextView channelNameView;
        private ProgressBar progressIndicatorView;
        private ConstraintLayout channelView;

        public ChannelItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context) { }

        public ChannelItemViewHolder(System.IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }

        protected override void UpdateViewReferences()
        {
            channelNameView = FindViewById<TextView>(Resource.Id.channel_name);
            progressIndicatorView = FindViewById<ProgressBar>(Resource.Id.progress_indicator);
            icon = FindViewById<ImageView>(Resource.Id.imageView2);
            channelView = FindViewById<ConstraintLayout>(Resource.Id.channel_view);
        }

        protected override void CreateBindings()
        {
            var converter = new VisibleInvisibleConverter();

            var set = this.CreateBindingSet<ChannelItemViewHolder, ChannelItemViewModel>();
            // This is read only once, when the bindings are built, so ViewModel must already be
            // set at this point. A later change to Name does not change the flag passed to the
            // icon converter.
            bool isSilentDriveChannel = ViewModel.Name == Strings.ChannelNameSilentdriveCHANNEL3;

            set.Bind(channelNameView)
               .For(v => v.Text)
               .To(vm => vm.Name);
            set.Bind(channelView).For(v => v.BindClick()).To(vm => vm.TriggerRelayCommand);
            // The highlighted state reaches the cell through the BackgroundResource target named
            // as a string, not through a typed expression.
            set.Bind(channelView).For("BackgroundResource").To(vm => vm.IsHighlighted);
            set.Bind(progressIndicatorView).For(v => v.Visibility).To(vm => vm.TriggeringRelay).WithConversion(converter);
            set.Bind(channelView).For(v => v.Enabled).To(vm => vm.IsEnabled);
            set.Bind(channelNameView).For(v => v.Enabled).To(vm => vm.IsEnabled);
            set.Bind(icon).For(v => v.Enabled).To(vm => vm.IsEnabled);
            // The icon and the name each get two bindings on Enabled. One comes from IsEnabled and
            // the other from TriggeringRelay through ValueCombiners.Not. Both write the same
            // property, so whichever source changed last decides the state.
            set.Bind(icon).For(v => v.Enabled).ByCombining(ValueCombiners.Not, vm => vm.TriggeringRelay);
            set.Bind(channelNameView).For(v => v.Enabled).ByCombining(ValueCombiners.Not, vm => vm.TriggeringRelay);
            // The converter receives the silent-drive flag computed above, so that one channel can
            // get a different icon for the same category.
            set.Bind(icon).For(i => i.BindDrawableName()).To(vm => vm.Category).WithConversion(new AndroidCategoryToIconConverter(true, isSilentDriveChannel));

            set.Apply();
        }
    }
}
