// Stands in for MvvmCross (core): MvvmCross.Presenters, .Presenters.Hints, .Presenters.Attributes
// and MvvmCross.Views: the view presenter a platform registers, presentation hints, the view
// dispatcher that hands navigation to the presenter, and the view-model-to-view map.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Hints
{
    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint() : this(new MvxBundle()) { }

        protected MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle();
        }

        protected MvxPresentationHint(IDictionary<string, string> hints) : this(new MvxBundle(hints)) { }

        public MvxBundle Body { get; }
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }

    public class MvxPopPresentationHint : MvxPresentationHint
    {
        public MvxPopPresentationHint(Type viewModelToPopTo, bool animated = true)
        {
            ViewModelToPopTo = viewModelToPopTo;
            Animated = animated;
        }

        public Type ViewModelToPopTo { get; }
        public bool Animated { get; }
    }

    public class MvxPopToRootPresentationHint : MvxPresentationHint
    {
        public MvxPopToRootPresentationHint(bool animated = true)
        {
            Animated = animated;
        }

        public MvxPopToRootPresentationHint(MvxBundle body, bool animated = true) : base(body)
        {
            Animated = animated;
        }

        public MvxPopToRootPresentationHint(IDictionary<string, string> hints, bool animated = true) : base(hints)
        {
            Animated = animated;
        }

        public bool Animated { get; }
    }
}

namespace MvvmCross.Presenters.Attributes
{
    public interface IMvxPresentationAttribute
    {
        Type ViewType { get; set; }
        Type ViewModelType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class MvxBasePresentationAttribute : Attribute, IMvxPresentationAttribute
    {
        public Type ViewType { get; set; }
        public Type ViewModelType { get; set; }
    }
}

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
        void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint;
    }

    /// <summary>
    /// Base of a platform presenter: a close hint goes to Close, other hints to the handler added
    /// for their type (or the nearest base type).
    /// </summary>
    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers =
            new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();

        public abstract Task<bool> Show(MvxViewModelRequest request);

        public abstract Task<bool> Close(IMvxViewModel viewModel);

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
            => hint is MvxClosePresentationHint closeHint ? Close(closeHint.ViewModelToClose) : HandlePresentationChange(hint);

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint
            => _hintHandlers[typeof(THint)] = hint => action((THint)hint);

        protected Task<bool> HandlePresentationChange(MvxPresentationHint hint)
        {
            for (var type = hint.GetType(); type != null; type = type.BaseType)
                if (_hintHandlers.TryGetValue(type, out var handler))
                    return handler(hint);
            return Task.FromResult(false);
        }
    }
}

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxViewDispatcher : IMvxMainThreadAsyncDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvvmCross.Presenters.Hints.MvxPresentationHint hint);
    }

    /// <summary>Hands shows and presentation changes to the presenter, inline.</summary>
    public class MvxViewDispatcher : MvxMainThreadAsyncDispatcher, IMvxViewDispatcher
    {
        public MvxViewDispatcher(MvvmCross.Presenters.IMvxViewPresenter presenter)
        {
            Presenter = presenter;
        }

        public MvvmCross.Presenters.IMvxViewPresenter Presenter { get; }

        /// <summary>
        /// MvvmCross marshals shows and presentation changes onto the main thread through
        /// ExecuteOnMainThreadAsync; this stub calls the presenter on the caller's thread.
        /// </summary>
        public virtual Task<bool> ShowViewModel(MvxViewModelRequest request) => Presenter.Show(request);

        public virtual Task<bool> ChangePresentation(MvvmCross.Presenters.Hints.MvxPresentationHint hint) => Presenter.ChangePresentation(hint);
    }

    public interface IMvxViewsContainer
    {
        void Add(Type viewModelType, Type viewType);
        void Add<TViewModel, TView>() where TViewModel : IMvxViewModel where TView : IMvxView;
        void AddAll(IDictionary<Type, Type> viewModelViewLookup);
        Type GetViewType(Type viewModelType);
    }

    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _bindingMap = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType) => _bindingMap[viewModelType] = viewType;

        public void Add<TViewModel, TView>() where TViewModel : IMvxViewModel where TView : IMvxView
            => Add(typeof(TViewModel), typeof(TView));

        public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
        {
            foreach (var pair in viewModelViewLookup) Add(pair.Key, pair.Value);
        }

        /// <summary>
        /// Only exact entries added through Add are found here, and a null type throws as well,
        /// whereas MvvmCross also asks its secondary view finders before throwing
        /// KeyNotFoundException.
        /// </summary>
        public virtual Type GetViewType(Type viewModelType)
        {
            if (viewModelType != null && _bindingMap.TryGetValue(viewModelType, out var viewType))
                return viewType;
            throw new KeyNotFoundException(new MvxException("Could not find view for {0}", viewModelType).Message);
        }
    }
}
