// Stand-in for MvvmCross.Platforms.Android.Presenters (with .Attributes): the attribute presenter.
// It shows a view model by starting the activity the views container maps to it, with the request
// in its intent (Android launches it on the main thread), or by adding the fragment; it writes
// each view shown, with its view model, to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using ViewPager = AndroidX.ViewPager.Widget.ViewPager;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
    }

    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxFragmentPresentationAttribute() { }

        /// <summary>
        /// This stub accepts isCacheableFragment but does not store it, and the attribute has no
        /// IsCacheableFragment property; the MvvmCross attribute keeps the value in
        /// IsCacheableFragment.
        /// </summary>
        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = 0, bool addToBackStack = false, Type fragmentHostViewType = null, bool isCacheableFragment = false, string tag = null)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
            FragmentHostViewType = fragmentHostViewType;
            Tag = tag;
        }

        public Type ActivityHostViewModelType { get; set; }
        public Type FragmentHostViewType { get; set; }
        public int FragmentContentId { get; set; }
        public bool AddToBackStack { get; set; }
        public string Tag { get; set; }
    }

    public class MvxViewPagerFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public MvxViewPagerFragmentPresentationAttribute(string title, int viewPagerResourceId, Type activityHostViewModelType = null, bool addToBackStack = false, Type fragmentHostViewType = null, bool isCacheableFragment = false)
            : base(activityHostViewModelType, 0, addToBackStack, fragmentHostViewType, isCacheableFragment)
        {
            Title = title;
            ViewPagerResourceId = viewPagerResourceId;
        }

        public string Title { get; set; }
        public int ViewPagerResourceId { get; set; }
    }

    public class MvxTabLayoutPresentationAttribute : MvxViewPagerFragmentPresentationAttribute
    {
        /// <summary>
        /// This stub accepts tabLayoutResourceId but does not store it, and the attribute has no
        /// TabLayoutResourceId property; the MvvmCross attribute keeps the value in
        /// TabLayoutResourceId.
        /// </summary>
        public MvxTabLayoutPresentationAttribute(string title, int viewPagerResourceId, int tabLayoutResourceId, Type activityHostViewModelType = null, bool addToBackStack = false, Type fragmentHostViewType = null, bool isCacheableFragment = false)
            : base(title, viewPagerResourceId, activityHostViewModelType, addToBackStack, fragmentHostViewType, isCacheableFragment)
        {
        }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxAndroidViewPresenter : MvxViewPresenter, IMvxAndroidViewPresenter
    {
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies;
        }

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        protected IMvxViewsContainer ViewsContainer => Mvx.IoCProvider.Resolve<IMvxViewsContainer>();

        /// <summary>The newest MvvmCross activity that is not finishing.</summary>
        protected virtual Activity CurrentActivity => MvxApplicationCallbacksCurrentTopActivity.Instance.Activity;

        protected virtual FragmentManager CurrentFragmentManager => (CurrentActivity as FragmentActivity)?.SupportFragmentManager;

        /// <summary>A fragment request waiting for its host activity to be shown.</summary>
        protected MvxViewModelRequest PendingRequest { get; set; }

        public override Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);
            var attribute = GetPresentationAttribute(viewType, request.ViewModelType);
            return attribute switch
            {
                MvxViewPagerFragmentPresentationAttribute pager => ShowViewPagerFragment(viewType, pager, request),
                MvxFragmentPresentationAttribute fragment => ShowFragment(viewType, fragment, request),
                MvxActivityPresentationAttribute activity => ShowActivity(viewType, activity, request),
                _ => Task.FromResult(false),
            };
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            var viewType = ViewsContainer.GetViewType(viewModel.GetType());
            var attribute = GetPresentationAttribute(viewType, viewModel.GetType());
            return attribute switch
            {
                MvxViewPagerFragmentPresentationAttribute pager => CloseViewPagerFragment(viewModel, pager),
                MvxFragmentPresentationAttribute fragment => CloseFragment(viewModel, fragment),
                MvxActivityPresentationAttribute activity => CloseActivity(viewModel, activity),
                _ => Task.FromResult(false),
            };
        }

        protected virtual MvxBasePresentationAttribute GetPresentationAttribute(Type viewType, Type viewModelType)
        {
            var attribute = viewType.GetCustomAttributes<MvxBasePresentationAttribute>(true)
                                .FirstOrDefault(a => a.ViewModelType == null || a.ViewModelType == viewModelType)
                            ?? (typeof(Fragment).IsAssignableFrom(viewType)
                                ? new MvxFragmentPresentationAttribute()
                                : new MvxActivityPresentationAttribute());
            attribute.ViewType = viewType;
            attribute.ViewModelType ??= viewModelType;
            return attribute;
        }

        /// <summary>Done once Android has launched the activity; then a fragment request waiting for it as its host is shown.</summary>
        protected virtual Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            Application.Context.StartActivity(MvxAndroidViewModelLoader.CreateIntent(Application.Context, view, request));
            var shown = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() =>
            {
                var activity = CurrentActivity;
                Console.WriteLine($"[android] shown {activity?.GetType().Name} with {(activity as IMvxView)?.ViewModel?.GetType().Name}");
                if (PendingRequest != null && (activity as IMvxView)?.ViewModel?.GetType() != PendingRequest.ViewModelType)
                {
                    var pending = PendingRequest;
                    PendingRequest = null;
                    Show(pending);
                }
                shown.SetResult(true);
            });
            return shown.Task;
        }

        protected virtual Task<bool> ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (attribute.ActivityHostViewModelType != null && attribute.ActivityHostViewModelType != GetCurrentActivityViewModelType())
            {
                PendingRequest = request;
                ShowHostActivity(attribute);
                return Task.FromResult(false);
            }

            var fragmentManager = CurrentFragmentManager;
            if (fragmentManager == null)
                return Task.FromResult(false);

            var fragment = (Fragment)Activator.CreateInstance(view);
            MvxFragmentRequest.Attach(fragment, request);
            var transaction = fragmentManager.BeginTransaction();
            transaction.Replace(attribute.FragmentContentId, fragment, attribute.Tag ?? view.FullName);
            if (attribute.AddToBackStack)
                transaction.AddToBackStack(attribute.Tag ?? view.FullName);
            OnFragmentChanged(transaction, fragment, attribute, request);
            transaction.Commit();
            Console.WriteLine($"[android] shown {view.Name} with {(fragment as IMvxView)?.ViewModel?.GetType().Name}");
            return Task.FromResult(true);
        }

        protected virtual Task<bool> ShowViewPagerFragment(Type view, MvxViewPagerFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var viewPager = CurrentActivity?.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            if (viewPager == null)
                return Task.FromResult(false);
            var info = new MvxViewPagerFragmentInfo(attribute.Title, attribute.Tag ?? view.FullName, view, request);
            if (viewPager.Adapter is MvxCachingFragmentStatePagerAdapter adapter)
            {
                adapter.FragmentsInfo.Add(info);
                adapter.NotifyDataSetChanged();
            }
            else
            {
                viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(CurrentActivity, CurrentFragmentManager, new List<MvxViewPagerFragmentInfo> { info });
            }
            return Task.FromResult(true);
        }

        protected virtual void ShowHostActivity(MvxFragmentPresentationAttribute attribute)
        {
            var hostViewModelType = attribute.ActivityHostViewModelType;
            var viewType = ViewsContainer.GetViewType(hostViewModelType);
            ShowActivity(viewType, new MvxActivityPresentationAttribute { ViewType = viewType, ViewModelType = hostViewModelType }, new MvxViewModelRequest(hostViewModelType));
        }

        protected virtual Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
        {
            if (CurrentActivity is IMvxView view && view.ViewModel == viewModel)
            {
                CurrentActivity.Finish();
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        protected virtual Task<bool> CloseFragment(IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
        {
            var fragmentManager = CurrentFragmentManager;
            var fragment = fragmentManager?.Fragments.FirstOrDefault(f => (f as IMvxView)?.ViewModel == viewModel);
            if (fragment == null)
                return Task.FromResult(false);
            var transaction = fragmentManager.BeginTransaction().Remove(fragment);
            OnFragmentPopped(transaction, fragment, attribute);
            transaction.Commit();
            return Task.FromResult(true);
        }

        protected virtual Task<bool> CloseViewPagerFragment(IMvxViewModel viewModel, MvxViewPagerFragmentPresentationAttribute attribute)
            => CloseFragment(viewModel, attribute);

        protected virtual void OnFragmentChanged(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request) { }

        protected virtual void OnFragmentPopped(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute) { }

        protected Type GetCurrentActivityViewModelType() => (CurrentActivity as IMvxView)?.ViewModel?.GetType();

        protected Fragment GetFragmentByViewType(Type type) => CurrentFragmentManager?.Fragments.FirstOrDefault(f => f.GetType() == type);
    }
}
