/*
 * Checks whether an activity is an MvvmCross view bound to a given view-model type.
 */
using System;
using Android.App;
using Torvitec.Core;
using MvvmCross.Views;

namespace Torvitec.BleApp.Android.Extensions
{
    public static class ActivityExtensions
    {
        public static bool IsViewModelOfType(this Activity activity, Type viewModelType)
        {
            Guard.NotNull(activity, nameof(activity));

            if (activity is IMvxView view)
            {
                // IsAssignableFrom also accepts base types and interfaces of the bound view model.
                // A non-MvvmCross activity yields false.
                return viewModelType.IsAssignableFrom(view.ViewModel.GetType());
            }

            return false;
        }
    }
}
