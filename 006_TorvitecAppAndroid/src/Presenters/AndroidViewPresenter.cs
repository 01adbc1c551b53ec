/*
 * MvvmCross view presenter that raises events after a fragment is shown or popped, passing the
 * fragment's view model and the navigation mode. It closes activities itself by finishing the
 * living activity bound to the given view model, and falls back to the base presenter when no
 * living activity matches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using AndroidX.Fragment.App;
using MvvmCross.Base;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Torvitec.App.Android.Platform;
using MvvmCross.Navigation;

namespace Torvitec.App.Android.Presenters
{
    public class AndroidViewPresenter : MvxAndroidViewPresenter, IFragmentNavigationEventEmitting
    {
        public AndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        { }

        public event EventHandler<MvxNavigateEventArgs> AfterNavigate;
        public event EventHandler<MvxNavigateEventArgs> AfterClose;

        private MvxNavigateEventArgs MvxNavigateEventArgsForFragment(AndroidX.Fragment.App.Fragment fragment, NavigationMode mode)
        {
            // A fragment that is not an MvvmCross fragment view produces event arguments with a
            // null view model.
            return new MvxNavigateEventArgs((fragment as IMvxFragmentView)?.ViewModel, mode);
        }

        protected override void OnFragmentChanged(AndroidX.Fragment.App.FragmentTransaction ft, AndroidX.Fragment.App.Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            base.OnFragmentChanged(ft, fragment, attribute, request);
            // Raised only after the base presenter has handled the change.
            AfterNavigate?.Invoke(this, MvxNavigateEventArgsForFragment(fragment, NavigationMode.Show));
        }

        protected override void OnFragmentPopped(AndroidX.Fragment.App.FragmentTransaction ft, AndroidX.Fragment.App.Fragment fragment, MvxFragmentPresentationAttribute attribute)
        {
            base.OnFragmentPopped(ft, fragment, attribute);
            AfterClose?.Invoke(this, MvxNavigateEventArgsForFragment(fragment, NavigationMode.Close));
        }


        protected override Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
        {
            // Searches the snapshot of living activities, which leaves out stopped activities, so
            // a stopped activity for this view model is left to the base presenter. Only the first
            // match is finished, and true is returned at once.
            IReadOnlyList<Activity> activitiesToClose = ApplicationLifecycle.LivingActivities;
            foreach(Activity livingActivity in activitiesToClose)
            {
                IMvxView livingMvxView = livingActivity as IMvxView;
                if(livingMvxView != null && livingMvxView.ViewModel == viewModel)
                {
                    livingActivity.Finish();
                    return Task.FromResult(true);
                }
            }
            return base.CloseActivity(viewModel, attribute);
        }


    }
}
