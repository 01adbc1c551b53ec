// Stand-in for MvvmCross.DroidX (RecyclerView with .ItemTemplates and .Model, SwipeRefreshLayout):
// the bindable recycler view (its adapter given the template selector its layout names), its
// adapter over an items source (with collection change notifications) and view holders whose data
// context is the item.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.DroidX.RecyclerView.Model;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.WeakSubscription;

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }
        int GetItemViewType(object forItemObject);
        int GetItemLayoutId(int fromViewType);
    }

}

namespace MvvmCross.DroidX.RecyclerView.Model
{
    public class MvxViewHolderBoundEventArgs : EventArgs
    {
        /// <summary>
        /// All three arguments are dropped in this stub, so the arguments carry nothing. The
        /// MvvmCross class exposes the position, data context and holder as properties.
        /// </summary>
        public MvxViewHolderBoundEventArgs(int itemPosition, object dataContext, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder)
        {
        }
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0, new MvxRecyclerAdapter()) { }
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs, defStyle, new MvxRecyclerAdapter()) { }
        /// <summary>The adapter gets the template selector the layout names in MvxTemplateSelector ("Type, Assembly").</summary>
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter) : base(context, attrs, defStyle)
        {
            var selector = attrs?.GetAttributeValue("http://schemas.android.com/apk/res-auto", "MvxTemplateSelector");
            if (selector != null)
                adapter.ItemTemplateSelector = (IMvxTemplateSelector)Activator.CreateInstance(Type.GetType(selector, true));
            SetAdapter(adapter as Adapter);
        }
        protected MvxRecyclerView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IMvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as IMvxRecyclerAdapter;
            set => SetAdapter(value as Adapter);
        }

        /// <summary>A new adapter takes over the items source, template selector and commands of the old one.</summary>
        public override void SetAdapter(Adapter adapter)
        {
            var existing = GetAdapter() as IMvxRecyclerAdapter;
            if (adapter is IMvxRecyclerAdapter next && existing != null && !ReferenceEquals(existing, next))
            {
                next.ItemTemplateSelector ??= existing.ItemTemplateSelector;
                next.ItemClick ??= existing.ItemClick;
                next.ItemsSource ??= existing.ItemsSource;
            }
            base.SetAdapter(adapter);
        }

        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set { if (Adapter != null) Adapter.ItemsSource = value; }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => Adapter?.ItemTemplateSelector;
            set { if (Adapter != null) Adapter.ItemTemplateSelector = value; }
        }

        public ICommand ItemClick
        {
            get => Adapter?.ItemClick;
            set { if (Adapter != null) Adapter.ItemClick = value; }
        }
    }

    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        IMvxTemplateSelector ItemTemplateSelector { get; set; }
        ICommand ItemClick { get; set; }
    }

    public class MvxRecyclerAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter, IMvxRecyclerAdapter
    {
        private IEnumerable _itemsSource;
        private IDisposable _subscription;

        public MvxRecyclerAdapter() : this(null) { }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
        }

        public MvxRecyclerAdapter(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public bool ReloadOnAllItemsSourceSets { get; set; }
        public IMvxTemplateSelector ItemTemplateSelector { get; set; }
        public ICommand ItemClick { get; set; }
        public ICommand ItemLongClick { get; set; }

        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (ReferenceEquals(_itemsSource, value) && !ReloadOnAllItemsSourceSets)
                return;
            _subscription?.Dispose();
            _subscription = null;
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged observable)
                _subscription = observable.WeakSubscribe(new EventHandler<NotifyCollectionChangedEventArgs>(OnItemsSourceCollectionChanged));
            NotifyDataSetChanged();
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged(e);

        /// <summary>
        /// Any collection change redraws the whole list in this stub. The MvvmCross adapter maps
        /// each change action to the matching item insert, remove, move or change notification.
        /// </summary>
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int ItemCount => _itemsSource?.Count() ?? 0;

        public virtual object GetItem(int viewPosition) => _itemsSource?.ElementAt(viewPosition);

        protected virtual int GetViewPosition(object item) => _itemsSource?.GetPosition(item) ?? -1;

        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);
            return ItemTemplateSelector?.GetItemViewType(item) ?? 0;
        }

        /// <summary>The item view: the template's layout inflated through the binding context.</summary>
        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var layoutId = ItemTemplateSelector?.GetItemLayoutId(viewType) ?? 0;
            var inflater = bindingContext?.LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(parent.Context);
            return inflater.Inflate(layoutId, parent, false);
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext?.LayoutInflaterHolder);
            var view = InflateViewForHolder(parent, viewType, itemBindingContext);
            return new MvxRecyclerViewHolder(view, itemBindingContext);
        }

        /// <summary>The holder shows the item; its clicks raise the list's commands, joined once however often it is bound.</summary>
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var item = GetItem(position);
            var mvxHolder = (IMvxRecyclerViewHolder)holder;
            mvxHolder.DataContext = item;
            mvxHolder.Click -= OnItemViewClick;
            mvxHolder.LongClick -= OnItemViewLongClick;
            mvxHolder.Click += OnItemViewClick;
            mvxHolder.LongClick += OnItemViewLongClick;
            OnMvxViewHolderBound(new MvxViewHolderBoundEventArgs(position, item, holder));
        }

        protected virtual void OnMvxViewHolderBound(MvxViewHolderBoundEventArgs obj) { }

        /// <summary>A holder that no longer shows an item lets go of it.</summary>
        public override void OnViewRecycled(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder)
        {
            if (holder is IMvxRecyclerViewHolder mvxHolder)
                mvxHolder.DataContext = null;
        }

        protected virtual void OnItemViewClick(object sender, EventArgs e) => Execute(ItemClick, ((IMvxRecyclerViewHolder)sender).DataContext);

        protected virtual void OnItemViewLongClick(object sender, EventArgs e) => Execute(ItemLongClick, ((IMvxRecyclerViewHolder)sender).DataContext);

        protected virtual void Execute(ICommand command, object itemDataContext)
        {
            if (command != null && command.CanExecute(itemDataContext))
                command.Execute(itemDataContext);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscription?.Dispose();
                _subscription = null;
            }
            base.Dispose(disposing);
        }
    }

    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        object DataContext { get; set; }
        event EventHandler<EventArgs> Click;
        event EventHandler<EventArgs> LongClick;
    }

    /// <summary>A view holder bound to its item: the item view's click raises Click.</summary>
    public class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, IMvxRecyclerViewHolder
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
            // Only the item view's click is wired, so LongClick is never raised in this stub. The
            // MvvmCross holder also raises LongClick from the item view's long click.
            itemView.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty);
        }

        public MvxRecyclerViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public event EventHandler<EventArgs> Click;
        public event EventHandler<EventArgs> LongClick;
    }

    /// <summary>
    /// This stub adds nothing to the linear layout manager. The MvvmCross class overrides child
    /// layout and catches the index-out-of-bounds error that the list can throw when its items
    /// change underneath it.
    /// </summary>
    public class MvxGuardedLinearLayoutManager : AndroidX.RecyclerView.Widget.LinearLayoutManager
    {
        public MvxGuardedLinearLayoutManager(Context context) : base(context) { }
    }
}

namespace MvvmCross.DroidX.SwipeRefreshLayout
{
    /// <summary>
    /// This stub is a plain swipe refresh layout. The MvvmCross class adds a RefreshCommand that
    /// runs when the user pulls to refresh.
    /// </summary>
    public class MvxSwipeRefreshLayout : AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout
    {
        public MvxSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
