// Stands in for MvvmCross (core): MvvmCross.ViewModels, view models and their lifecycle, the
// locator and loader that build them, bundles, requests, interactions, observable collection,
// the application and its app start.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Through the app's main-thread dispatcher; inline where none is registered.</summary>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            if (Mvx.IoCProvider?.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher) == true)
                dispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
            else
                action();
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(((MemberExpression)(property.Body is UnaryExpression unary ? unary.Operand : property.Body)).Member.Name);

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            // Raises the event inline on the calling thread and returns a completed task at once.
            // The library's MvxNotifyPropertyChanged by default raises it on the main thread
            // through the dispatcher, so in this stub handlers run on whichever thread set the
            // property.
            PropertyChanged?.Invoke(this, changedArgs);
            return Task.CompletedTask;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>The action runs after the change was raised, only when the value changed.</summary>
        protected bool SetProperty<T>(ref T storage, T value, Action afterAction, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName))
                return false;
            afterAction?.Invoke();
            return true;
        }
    }

    /// <summary>A task whose state can be bound to.</summary>
    public sealed class MvxNotifyTask : MvxNotifyPropertyChanged
    {
        private MvxNotifyTask(Task task)
        {
            Task = task;
            if (!task.IsCompleted)
                task.ContinueWith(_ =>
                {
                    RaisePropertyChanged(nameof(IsCompleted));
                    RaisePropertyChanged(nameof(IsNotCompleted));
                }, TaskScheduler.Default);
        }

        public static MvxNotifyTask Create(Func<Task> task, Action<Exception> onException = null)
        {
            Task started;
            try { started = task(); }
            catch (Exception e) { started = Task.FromException(e); }
            started.ContinueWith(t => onException?.Invoke(t.Exception?.InnerException), TaskContinuationOptions.OnlyOnFaulted);
            return new MvxNotifyTask(started);
        }

        /// <summary>
        /// Only the task and its completion state are exposed here, and only IsCompleted and
        /// IsNotCompleted are raised when it finishes. The library's MvxNotifyTask also offers and
        /// raises status, result and fault properties such as IsFaulted, IsSuccessfullyCompleted
        /// and Exception.
        /// </summary>
        public Task Task { get; }
        public bool IsCompleted => Task.IsCompleted;
        public bool IsNotCompleted => !Task.IsCompleted;
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void ReloadState(IMvxBundle state);
        void SaveState(IMvxBundle state);
        void Prepare();
        Task Initialize();
        MvxNotifyTask InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public MvxNotifyTask InitializeTask { get; set; }

        public void ReloadState(IMvxBundle state) => ReloadFromBundle(state);
        public void SaveState(IMvxBundle state) => SaveStateToBundle(state);
        protected virtual void ReloadFromBundle(IMvxBundle state) { }
        protected virtual void SaveStateToBundle(IMvxBundle bundle) { }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>Stands for "no view model": a view shown without one.</summary>
    public class MvxNullViewModel : MvxViewModel
    {
    }

    public interface IMvxInteraction
    {
        event EventHandler Requested;
    }

    public class MvxInteraction : IMvxInteraction
    {
        public event EventHandler Requested;

        public void Raise() => Requested?.Invoke(this, EventArgs.Empty);
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvxValueEventArgs<T>> Requested;

        public void Raise(T request) => Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
    }

    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        private int _suppressed;

        public MvxObservableCollection() { }

        public MvxObservableCollection(IEnumerable<T> items) : base(items) { }

        /// <summary>Events stay off until the handle is disposed; then one reset is raised.</summary>
        protected IDisposable SuppressEvents()
        {
            _suppressed++;
            return new Unsuppress(this);
        }

        private sealed class Unsuppress : IDisposable
        {
            private MvxObservableCollection<T> _owner;
            public Unsuppress(MvxObservableCollection<T> owner) { _owner = owner; }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                if (owner == null || --owner._suppressed > 0)
                    return;
                owner.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                owner.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                owner.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_suppressed == 0) base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_suppressed == 0) base.OnPropertyChanged(e);
        }

        public void AddRange(IEnumerable<T> items)
        {
            using (SuppressEvents())
                foreach (var item in items.ToList()) Add(item);
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            using (SuppressEvents())
            {
                var list = items.ToList();
                Clear();
                foreach (var item in list) Add(item);
            }
        }

        public void RemoveItems(IEnumerable<T> items)
        {
            using (SuppressEvents())
                foreach (var item in items.ToList()) Remove(item);
        }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest() { }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data;
            PresentationValues = presentationBundle?.Data;
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
    }

    /// <summary>A request that carries the view model already built and prepared.</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType) : base(viewModelType) { }

        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
        IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
        IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
        IMvxViewModel<TParameter> Reload<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// Builds view models through the container and runs their start of life: saved state,
    /// Prepare, Prepare(parameter), then Initialize, whose task is kept in InitializeTask.
    /// </summary>
    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        private readonly IMvxIoCProvider _iocProvider;

        public MvxDefaultViewModelLocator(IMvxIoCProvider iocProvider = null)
        {
            _iocProvider = iocProvider;
        }

        private IMvxIoCProvider IoCProvider => _iocProvider ?? Mvx.IoCProvider;

        protected virtual IMvxViewModel Create(Type viewModelType)
        {
            if (viewModelType == typeof(MvxNullViewModel))
                return new MvxNullViewModel();
            return (IMvxViewModel)IoCProvider.IoCConstruct(viewModelType);
        }

        public IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
            => Reload(Create(viewModelType), parameterValues, savedState, navigationArgs);

        public IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
            => Reload((IMvxViewModel<TParameter>)Create(viewModelType), param, parameterValues, savedState, navigationArgs);

        /// <summary>
        /// Both Reload overloads ignore parameterValues and navigationArgs. In the library's
        /// locator, the parameter values are passed to the view model's Init methods, and the
        /// lifecycle stops early when the navigation is cancelled. Here every view model goes
        /// through the saved state, Prepare and Initialize steps.
        /// </summary>
        public IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (savedState != null)
                viewModel.ReloadState(savedState);
            viewModel.Prepare();
            StartInitialize(viewModel);
            return viewModel;
        }

        public IMvxViewModel<TParameter> Reload<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (savedState != null)
                viewModel.ReloadState(savedState);
            viewModel.Prepare();
            viewModel.Prepare(param);
            StartInitialize(viewModel);
            return viewModel;
        }

        private void StartInitialize(IMvxViewModel viewModel)
        {
            viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize, exception =>
            {
                if (IoCProvider?.TryResolve<IMvxLogProvider>(out var logProvider) == true)
                    logProvider.GetLogFor(viewModel).ErrorException("Initialize failed", exception);
            });
        }
    }

    public interface IMvxViewModelLocatorCollection
    {
        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request = null);
    }

    public class MvxViewModelLocatorCollection : IMvxViewModelLocatorCollection
    {
        private readonly IMvxViewModelLocator _defaultLocator;

        public MvxViewModelLocatorCollection(IMvxViewModelLocator defaultLocator)
        {
            _defaultLocator = defaultLocator;
        }

        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request = null) => _defaultLocator;
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// Gives a view its view model: the one a navigation has already built and carries in an
    /// instance request, else a new one from the locator.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public MvxViewModelLoader(IMvxViewModelLocatorCollection locatorCollection)
        {
            LocatorCollection = locatorCollection;
        }

        protected IMvxViewModelLocatorCollection LocatorCollection { get; }

        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;
            return LocatorCollection.FindViewModelLocator(request)
                .Load(request.ViewModelType, new MvxBundle(request.ParameterValues), savedState, navigationArgs);
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;
            return LocatorCollection.FindViewModelLocator(request)
                .Load(request.ViewModelType, param, new MvxBundle(request.ParameterValues), savedState, navigationArgs);
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
        void ResetStart();
    }

    /// <summary>Starts the app by navigating to its first view model, once.</summary>
    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        private int _isStarted;

        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }
        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted => _isStarted != 0;

        public void Start(object hint = null) => StartAsync(hint).GetAwaiter().GetResult();

        public async Task StartAsync(object hint = null)
        {
            if (System.Threading.Interlocked.CompareExchange(ref _isStarted, 1, 0) == 1)
                return;
            await Application.Startup().ConfigureAwait(false);
            await NavigationService.Navigate<TViewModel>().ConfigureAwait(false);
        }

        public void ResetStart() => _isStarted = 0;
    }

    public interface IMvxApplication
    {
        void Initialize();
        Task Startup();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        public virtual Task Startup() => Task.CompletedTask;

        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.IoCProvider.RegisterSingleton(appStart);

        protected virtual void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, MvxAppStart<TViewModel>>();
    }
}
