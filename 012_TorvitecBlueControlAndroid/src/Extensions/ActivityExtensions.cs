/*
 * Reports whether an activity is an MvvmCross view whose view model is the given type or derives
 * from it. Activities that are not views return false instead of throwing.
 */
using System;
using Android.App;
using Torvitec.Core;
using MvvmCross.Views;

namespace Torvitec.BlueControl.Android.Extensions
{
    public static class ActivityExtensions
    {
        public static bool IsViewModelOfType(this Activity activity, Type viewModelType)
        {
            Guard.NotNull(activity, nameof(activity));

            if (!(activity is IMvxView view))
                return false;

            return viewModelType.IsAssignableFrom(view.ViewModel.GetType());
        }
    }
}
