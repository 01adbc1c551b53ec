/*
 * Returns the view model instance carried by a view pager fragment's request. It returns null when
 * the request is any other kind of request.
 */
using Torvitec.Core;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Android.Extensions
{
    public static class MvxFragmentInfoExtensions
    {
        public static IMvxViewModel GetViewModel(this MvxViewPagerFragmentInfo info)
        {
            Guard.NotNull(info, nameof(info));

            if (info.Request is MvxViewModelInstanceRequest request)
                return request.ViewModelInstance;

            return null;
        }
    }
}
