/*
 * Binds a section header row of the event feed to an EventSectionViewModel and shows only its
 * title. UpdateViewReferences finds the Title view, and CreateBindings binds that stored view.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.App.Android.Views.ViewHolders;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Torvitec.App.Core.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance.EventFeed
{
    public class EventSectionViewHolder : BaseViewHolder<EventSectionViewModel>
    {
        private TextView Title { get; set; }

        public EventSectionViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        protected override void UpdateViewReferences()
        {
            Title = FindViewById<TextView>(Resource.Id.Title);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var bindingSet = this.CreateBindingSet<EventSectionViewHolder, EventSectionViewModel>(ViewModel);

            // No target property or mode is given, so the framework's default TextView target and
            // binding mode apply here.
            bindingSet.Bind(Title).To(vm => vm.Title);

            bindingSet.Apply();
        }
    }
}
