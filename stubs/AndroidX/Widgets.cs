// Stand-in for AndroidX RecyclerView, ViewPager, ViewPager2, ConstraintLayout, CoordinatorLayout,
// CardView, SwipeRefreshLayout, Flexbox and Google.Android.Material: plain widgets. A recycler view
// shows every item of its adapter and a view pager makes its current page and those beside it, as
// their layout does; nothing is drawn.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// Once the main thread is free after its adapter or the adapter's items change (its next
    /// layout), it shows every item: a view holder for each position, made anew where the position
    /// is new or its view type changed, bound to the item; the holders of positions gone are
    /// recycled.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        private readonly System.Collections.Generic.List<ViewHolder> _holders = new System.Collections.Generic.List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public RecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private Adapter _adapter;
        public virtual Adapter GetAdapter() => _adapter;

        public virtual void SetAdapter(Adapter adapter)
        {
            while (_holders.Count > 0)
                Recycle(_holders.Count - 1);
            _adapter = adapter;
            if (adapter != null)
                adapter.Owner = this;
            RequestLayout();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            var count = _adapter?.ItemCount ?? 0;
            for (var position = 0; position < count; position++)
            {
                var viewType = _adapter.GetItemViewType(position);
                if (position < _holders.Count && _holders[position].ItemViewType != viewType)
                    Recycle(position);
                if (position >= _holders.Count || _holders[position] == null)
                {
                    var holder = _adapter.OnCreateViewHolder(this, viewType);
                    holder.ItemViewType = viewType;
                    AddView(holder.ItemView);
                    if (position < _holders.Count) _holders[position] = holder; else _holders.Add(holder);
                }
                _holders[position].AdapterPosition = position;
                _adapter.OnBindViewHolder(_holders[position], position);
            }
            while (_holders.Count > count)
                Recycle(_holders.Count - 1);
        }

        /// <summary>The holder leaves: its view is removed and the adapter told; a gap stays where it stood among others.</summary>
        private void Recycle(int position)
        {
            var holder = _holders[position];
            if (position == _holders.Count - 1) _holders.RemoveAt(position); else _holders[position] = null;
            RemoveView(holder.ItemView);
            _adapter?.OnViewRecycled(holder);
        }
        public LayoutManager GetLayoutManager() => _layoutManager;
        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;
        private LayoutManager _layoutManager;
        public void AddItemDecoration(ItemDecoration decor) { }
        public void GetDecoratedBoundsWithMargins(View view, Android.Graphics.Rect outBounds) { }
        /// <summary>
        /// The holder is found through the child's Tag, so any view whose Tag is not its holder
        /// gives -1; AndroidX finds the holder from the view's layout params.
        /// </summary>
        public int GetChildAdapterPosition(View child) => (child.Tag as ViewHolder)?.AdapterPosition ?? -1;
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;

        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public virtual int GetItemViewType(int position) => 0;
            public virtual void OnViewRecycled(ViewHolder holder) { }
            internal RecyclerView Owner { get; set; }
            public void NotifyDataSetChanged() => Owner?.RequestLayout();
            /// <summary>
            /// Each of these requests one full layout that rebinds every item, while AndroidX
            /// updates only the positions named, with animations.
            /// </summary>
            public void NotifyItemRemoved(int position) => Owner?.RequestLayout();
            public void NotifyItemMoved(int fromPosition, int toPosition) => Owner?.RequestLayout();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Owner?.RequestLayout();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Owner?.RequestLayout();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Owner?.RequestLayout();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            protected ViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object { }
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state) { }
            public virtual void OnDraw(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
        }
        public class State : Java.Lang.Object { }
    }

    /// <summary>Drag and swipe on a recycler view: the callback decides; no touch arrives here.</summary>
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1;
        public const int Down = 2;

        private readonly Callback _callback;
        public ItemTouchHelper(Callback callback) { _callback = callback; }
        public void AttachToRecyclerView(RecyclerView recyclerView) => recyclerView?.AddItemDecoration(this);

        public abstract class Callback : Java.Lang.Object
        {
            /// <summary>
            /// The lowest byte stays empty here, while AndroidX also puts swipe and drag there for
            /// the idle state. For example, drag Up|Down = 3 and swipe 0 give 3 &lt;&lt; 16 =
            /// 196608 here, but 196611 in AndroidX.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags << 8) | (dragFlags << 16);
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState) { }
            public virtual void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos, RecyclerView.ViewHolder target, int toPos, int x, int y) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public LinearLayoutManager(Context context) { }
        /// <summary>
        /// reverseLayout is ignored in this stub.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
        public int Orientation { get; set; } = Vertical;
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public DividerItemDecoration(Context context, int orientation) { Orientation = orientation; }
        public Android.Graphics.Drawables.Drawable Drawable { get; set; }
        public int Orientation { get; private set; }
        public void SetOrientation(int orientation) => Orientation = orientation;
    }
}

namespace AndroidX.ViewPager.Widget
{
    /// <summary>
    /// Once the main thread is free after its adapter, its pages or its current item change (its
    /// next layout), the pager has the adapter make the current page and those beside it and sets
    /// the current one as primary. A new current item is told to PageSelected.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                if (value != null)
                    value.Pager = this;
                RequestLayout();
            }
        }

        public int CurrentItem { get => _currentItem; set => SetCurrentItem(value, true); }
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (item == _currentItem)
                return;
            _currentItem = item;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            RequestLayout();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            var adapter = _adapter;
            if (adapter == null || _currentItem >= adapter.Count)
                return;
            Java.Lang.Object current = null;
            for (var position = Math.Max(0, _currentItem - 1); position <= Math.Min(adapter.Count - 1, _currentItem + 1); position++)
            {
                // Every layout asks the adapter again for each page in range, even pages it made
                // before, and pages that leave the range are never destroyed, unlike AndroidX,
                // which keeps pages once made and destroys the ones that leave.
                var page = adapter.InstantiateItem(this, position);
                if (position == _currentItem)
                    current = page;
            }
            adapter.SetPrimaryItem(this, _currentItem, current);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        protected PagerAdapter() { }
        protected PagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        internal ViewPager Pager { get; set; }
        public abstract int Count { get; }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }
        public void NotifyDataSetChanged() => Pager?.RequestLayout();
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public class ViewPager2 : ViewGroup
    {
        public ViewPager2(Context context) : base(context) { }
        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter { get; set; }
        public int CurrentItem { get; private set; }
        private OnPageChangeCallback _callback;
        /// <summary>
        /// Only the last callback registered is kept here, while AndroidX keeps and calls them all.
        /// </summary>
        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => _callback = callback;
        /// <summary>
        /// Any item is taken as given here, even with no adapter, unlike AndroidX, which limits it
        /// to the adapter's range, and smoothScroll is ignored.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            CurrentItem = item;
            _callback?.OnPageSelected(item);
        }

        public abstract class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageSelected(int position) { }
        }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ConstraintLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Flexbox
{
    public class FlexboxLayout : ViewGroup
    {
        public FlexboxLayout(Context context) : base(context) { }
        public FlexboxLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FlexboxLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FlexboxLayout(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.AppBar
{
    public class MaterialToolbar : AndroidX.AppCompat.Widget.Toolbar
    {
        public MaterialToolbar(Context context) : base(context) { }
        public MaterialToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppBarLayout : global::Android.Widget.LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetExpanded(bool expanded) { }
    }

    public class CollapsingToolbarLayout : global::Android.Widget.FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : global::Android.Widget.LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Error { get; set; }
        public string Hint { get; set; }
        public bool ErrorEnabled { get; set; }
        public int CounterMaxLength { get; set; }
    }

    public class TextInputEditText : global::Android.Widget.EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : global::Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : global::Android.Widget.FrameLayout
    {
        public const int ModeFixed = 1;
        public const int GravityCenter = 1;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int TabMode { get; set; }
        public int TabGravity { get; set; }
        private readonly System.Collections.Generic.List<Tab> _tabs = new System.Collections.Generic.List<Tab>();
        public int TabCount => _tabs.Count;
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;
        internal void AddTab(Tab tab) => _tabs.Add(tab);

        public class Tab : Java.Lang.Object
        {
            public string Text { get; set; }
            public int Position { get; internal set; }
            public int Icon { get; private set; }
            public Tab SetIcon(int resId) { Icon = resId; return this; }
        }
    }

    public class TabLayoutMediator : Java.Lang.Object
    {
        private readonly TabLayout _tabLayout;
        private readonly AndroidX.ViewPager2.Widget.ViewPager2 _viewPager;
        private readonly ITabConfigurationStrategy _strategy;

        public TabLayoutMediator(TabLayout tabLayout, AndroidX.ViewPager2.Widget.ViewPager2 viewPager, ITabConfigurationStrategy tabConfigurationStrategy)
        {
            _tabLayout = tabLayout;
            _viewPager = viewPager;
            _strategy = tabConfigurationStrategy;
        }

        /// <summary>Makes one tab per page of the pager's adapter, which must be set first.</summary>
        public void Attach()
        {
            // The tabs are made once and nothing links them to the pager afterward, so later
            // adapter or page changes don't reach them, while AndroidX keeps tabs and pages in
            // step.
            var adapter = _viewPager.Adapter ?? throw new InvalidOperationException("TabLayoutMediator attached before ViewPager2 has an adapter");
            for (var position = 0; position < adapter.ItemCount; position++)
            {
                var tab = new TabLayout.Tab { Position = position };
                _strategy.OnConfigureTab(tab, position);
                _tabLayout.AddTab(tab);
            }
        }

        public interface ITabConfigurationStrategy : global::Android.Runtime.IJavaObject
        {
            void OnConfigureTab(TabLayout.Tab tab, int position);
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;

        private string _text;
        private Snackbar(View parent, string text) { _text = text; View = new global::Android.Widget.FrameLayout(parent.Context); }

        public View View { get; }
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text);
        public Snackbar SetAction(string text, Action<View> clickHandler) => this;
        public Snackbar SetActionTextColor(int color) => this;
        /// <summary>The host has no screen: the message is written to the console.</summary>
        public void Show() => Console.WriteLine($"[snackbar] {_text}");
        public Snackbar SetText(string message) { _text = message; return this; }
        public void Dismiss() { }
    }
}

namespace Google.Android.Material.Chip
{
    public class Chip : global::Android.Widget.CheckBox
    {
        public Chip(Context context) : base(context) { }
        public Chip(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

// The apps import these namespaces without calling anything in them.
namespace AndroidX.Core.View { internal static class NamespaceMarker { } }
namespace Google.Android.Material.Dialog { internal static class NamespaceMarker { } }
namespace Google.Android.Material.Card { internal static class NamespaceMarker { } }
namespace Google.Android.Material.Badge { internal static class NamespaceMarker { } }
namespace Com.Google.Android.Material.AppBar { internal static class NamespaceMarker { } }
