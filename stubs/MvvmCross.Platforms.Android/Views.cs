// Stand-in for MvvmCross.Platforms.Android.Views (with .Fragments, .ViewPager) and .Services:
// activities that get their view model on OnCreate, from the navigation request the presenter put
// in their intent (or the default request for their view model type), fragments that get it as
// they are made for a request, both through the core's view model loader; they pass the Android
// lifecycle on to it (and to the lifetime monitor); the current top activity, of any kind, from
// the application's activity lifecycle callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// The app's top activity, of any kind, as the application's activity lifecycle callbacks tell
    /// them: the newest created that is neither finishing nor destroyed.
    /// </summary>
    internal sealed class MvxApplicationCallbacksCurrentTopActivity : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public static readonly MvxApplicationCallbacksCurrentTopActivity Instance = new MvxApplicationCallbacksCurrentTopActivity();
        private readonly List<WeakReference<Activity>> _living = new List<WeakReference<Activity>>();

        public Activity Activity
        {
            get
            {
                lock (_living)
                    return _living.Select(r => r.TryGetTarget(out var activity) ? activity : null).LastOrDefault(a => a != null && !a.IsFinishing);
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            lock (_living) _living.Add(new WeakReference<Activity>(activity));
        }

        public void OnActivityDestroyed(Activity activity)
        {
            lock (_living) _living.RemoveAll(r => !r.TryGetTarget(out var living) || living == activity);
        }

        public void OnActivityPaused(Activity activity) { }
        public void OnActivityResumed(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityStarted(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
    }
}

namespace MvvmCross.Platforms.Android.Views.Base
{
    public class MvxEventSourceActivity : AppCompatActivity
    {
        protected MvxEventSourceActivity() { }
        protected MvxEventSourceActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner
    {
    }

    public interface IMvxFragmentView : IMvxView, IMvxBindingContextOwner
    {
    }

    public interface IMvxAndroidViewModelLoader
    {
        IMvxViewModel Load(Intent intent, IMvxBundle savedState, Type viewModelTypeHint);
    }

    /// <summary>
    /// Loads the view model for an activity's intent: the request the presenter put in it, or else
    /// the default request for the view model type, through the core's view model loader.
    /// </summary>
    public class MvxAndroidViewModelLoader : IMvxAndroidViewModelLoader
    {
        private static readonly ConditionalWeakTable<Intent, MvxViewModelRequest> Requests = new ConditionalWeakTable<Intent, MvxViewModelRequest>();

        /// <summary>The intent that starts the view for the request.</summary>
        internal static Intent CreateIntent(Context context, Type viewType, MvxViewModelRequest request)
        {
            var intent = new Intent(context, viewType);
            Requests.AddOrUpdate(intent, request);
            return intent;
        }

        public IMvxViewModel Load(Intent intent, IMvxBundle savedState, Type viewModelTypeHint)
        {
            var request = intent != null && Requests.TryGetValue(intent, out var carried)
                ? carried
                : new MvxViewModelRequest(viewModelTypeHint);
            return Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, savedState);
        }
    }

    /// <summary>Runs work on Android's main thread: at once when called there, else posted to its looper.</summary>
    public class MvxAndroidMainThreadDispatcher : MvvmCross.Base.MvxMainThreadAsyncDispatcher
    {
        public override bool IsOnMainThread => Looper.MainLooper.IsCurrentThread;

        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
            => new Handler(Looper.MainLooper).Post(action);
    }

    /// <summary>Hands shows and presentation changes to the presenter on the main thread.</summary>
    public class MvxAndroidViewDispatcher : MvxAndroidMainThreadDispatcher, IMvxViewDispatcher
    {
        private readonly MvvmCross.Presenters.IMvxViewPresenter _presenter;

        public MvxAndroidViewDispatcher(MvvmCross.Presenters.IMvxViewPresenter presenter) { _presenter = presenter; }

        public Task<bool> ShowViewModel(MvxViewModelRequest request) => MvxMainThreadDispatcherExtensions.ExecuteOnMainThreadAsync(this, () => _presenter.Show(request));

        public Task<bool> ChangePresentation(MvvmCross.Presenters.Hints.MvxPresentationHint hint) => MvxMainThreadDispatcherExtensions.ExecuteOnMainThreadAsync(this, () => _presenter.ChangePresentation(hint));
    }

    public class MvxActivity : Base.MvxEventSourceActivity, IMvxAndroidView
    {
        protected MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, new MvxSimpleLayoutInflaterHolder(() => LayoutInflater));
        }

        protected MvxActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(this, new MvxSimpleLayoutInflaterHolder(() => LayoutInflater));
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet() { }

        private static Core.MvxAndroidLifetimeMonitor LifetimeMonitor
            => Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<global::MvvmCross.Core.IMvxLifetime>(out var lifetime) ? lifetime as Core.MvxAndroidLifetimeMonitor : null;

        /// <summary>The type of view model this activity shows.</summary>
        protected virtual Type ViewModelType => typeof(IMvxViewModel);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            LifetimeMonitor?.OnCreate();
            if (ViewModel == null)
                ViewModel = Mvx.IoCProvider.Resolve<IMvxAndroidViewModelLoader>().Load(Intent, null, ViewModelType);
            ViewModel?.ViewCreated();
        }

        protected override void OnStart()
        {
            base.OnStart();
            LifetimeMonitor?.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            LifetimeMonitor?.OnStop();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroy(IsFinishing);
            BindingContext?.ClearAllBindings();
            base.OnDestroy();
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity, IMvxAndroidView
        where TViewModel : class, IMvxViewModel
    {
        protected MvxActivity() { }
        protected MvxActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override Type ViewModelType => typeof(TViewModel);
    }

    public static class MvxFragmentExtensions
    {
        /// <summary>The Java class name the fragment type is known by.</summary>
        public static string FragmentJavaName(this Type fragmentType)
            => $"{fragmentType.Namespace?.ToLowerInvariant()}.{fragmentType.Name}";
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    /// <summary>
    /// What the MvvmCross fragments share: a binding context whose data context is the view model,
    /// given to a fragment as it is made for a navigation request (the navigation's instance, else
    /// a new one from the loader), so it has it in OnCreate.
    /// </summary>
    internal static class MvxFragmentRequest
    {
        public static IMvxBindingContext NewBindingContext(Fragment fragment)
            => new MvxAndroidBindingContext(null, new MvxSimpleLayoutInflaterHolder(() => LayoutInflater.From(fragment.Activity)));

        public static void Attach(Fragment fragment, MvxViewModelRequest request)
            => ((IMvxView)fragment).ViewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
    }

    public class MvxFragment : Fragment, IMvxFragmentView
    {
        protected MvxFragment() { BindingContext = MvxFragmentRequest.NewBindingContext(this); }
        protected MvxFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { BindingContext = MvxFragmentRequest.NewBindingContext(this); }

        public IMvxBindingContext BindingContext { get; set; }
        public IMvxViewModel ViewModel { get => BindingContext.DataContext as IMvxViewModel; set => BindingContext.DataContext = value; }

        public override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); ViewModel?.ViewCreated(); }
        public override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        public override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        public override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        public override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }
        public override void OnDestroy() { ViewModel?.ViewDestroy(); base.OnDestroy(); }
    }

    public class MvxFragment<TViewModel> : MvxFragment, IMvxFragmentView where TViewModel : class, IMvxViewModel
    {
        protected MvxFragment() { }
        protected MvxFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    public class MvxDialogFragment : DialogFragment, IMvxFragmentView
    {
        protected MvxDialogFragment() { BindingContext = MvxFragmentRequest.NewBindingContext(this); }
        protected MvxDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { BindingContext = MvxFragmentRequest.NewBindingContext(this); }

        public IMvxBindingContext BindingContext { get; set; }
        public IMvxViewModel ViewModel { get => BindingContext.DataContext as IMvxViewModel; set => BindingContext.DataContext = value; }

        public override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); ViewModel?.ViewCreated(); }
        public override void OnDestroy() { ViewModel?.ViewDestroy(); base.OnDestroy(); }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment, IMvxFragmentView where TViewModel : class, IMvxViewModel
    {
        protected MvxDialogFragment() { }
        protected MvxDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.ViewPager
{
    /// <summary>One page of a view pager: its title, tag, fragment type and the request for its view model.</summary>
    public class MvxViewPagerFragmentInfo
    {
        public MvxViewPagerFragmentInfo(string title, string tag, Type fragmentType, MvxViewModelRequest request)
        {
            Title = title;
            Tag = tag;
            FragmentType = fragmentType;
            Request = request;
        }

        public string Title { get; }
        public string Tag { get; }
        public Type FragmentType { get; }
        public MvxViewModelRequest Request { get; }
    }

    /// <summary>
    /// Pages made from fragment infos; each page's fragment is made once, with its view model, when
    /// asked for, and added to the fragment manager under its tag when the pager makes its page.
    /// </summary>
    public class MvxCachingFragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        private readonly Context _context;
        private readonly FragmentManager _fragmentManager;
        private readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>();

        protected MvxCachingFragmentStatePagerAdapter(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, List<MvxViewPagerFragmentInfo> fragmentsInfo)
        {
            _context = context;
            _fragmentManager = fragmentManager;
            FragmentsInfo = fragmentsInfo;
        }

        public List<MvxViewPagerFragmentInfo> FragmentsInfo { get; }

        public override int Count => FragmentsInfo.Count;

        public virtual Fragment GetItem(int position)
        {
            if (!_fragments.TryGetValue(position, out var fragment))
            {
                var info = FragmentsInfo[position];
                fragment = (Fragment)Activator.CreateInstance(info.FragmentType);
                Fragments.MvxFragmentRequest.Attach(fragment, info.Request);
                _fragments[position] = fragment;
            }
            return fragment;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            if (!_fragmentManager.Fragments.Contains(fragment))
                _fragmentManager.BeginTransaction().Add(container.Id, fragment, FragmentsInfo[position].Tag).Commit();
            return fragment;
        }
    }
}

namespace MvvmCross.Platforms.Android.Services
{
    public abstract class MvxBroadcastReceiver : BroadcastReceiver
    {
        protected MvxBroadcastReceiver() { }
        protected MvxBroadcastReceiver(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
