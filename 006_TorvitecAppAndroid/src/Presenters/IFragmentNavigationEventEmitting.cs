/*
 * Exposes two events, AfterNavigate and AfterClose, each carrying MvvmCross navigation event
 * arguments.
 */
using System;
using MvvmCross.Navigation.EventArguments;

namespace Torvitec.App.Android.Presenters
{
    public interface IFragmentNavigationEventEmitting
    {
        event EventHandler<MvxNavigateEventArgs>? AfterNavigate;
        event EventHandler<MvxNavigateEventArgs>? AfterClose;
    }
}
