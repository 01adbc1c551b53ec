/*
 * Gets the view-model instance that a view-pager fragment entry was created with.
 */
using Torvitec.Core;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Android.Extensions
{
    public static class MvxFragmentInfoExtensions
    {
        public static IMvxViewModel GetViewModel(this MvxViewPagerFragmentInfo info)
        {
            Guard.NotNull(info, nameof(info));

            if (info.Request is MvxViewModelInstanceRequest instanceRequest)
            {
                // Only instance requests carry an existing view model. A request that gives just a
                // type returns null.
                return instanceRequest.ViewModelInstance;
            }

            return null;
        }
    }
}
