// Stand-in for Mono.Android's Android.Views (with InputMethods and Animations): plain views.
// Nothing is laid out or drawn; properties keep what is set. A view finds the views of its
// inflated layout by id (FindViewById); for an id not among them it hands out one plain child
// view of the asked type per id, as if the layout had declared it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Imitates Android views for a program with no screen: LayoutInflater takes a shipped layout
    /// from ResourceTable.Current or else an empty FrameLayout, and FindViewById searches that tree
    /// through FindInLayout, depth first over added children, before using a per-view cache of made
    /// children keyed by id, where a cached child of another type is replaced. RequestLayout posts
    /// one OnLayout to the main looper, and a Menu makes an item for any id it is asked for.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        private readonly Dictionary<int, View> _children = new Dictionary<int, View>();

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        public View(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public int Id { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Pressed { get; set; }
        public bool LongClickable { get; set; }
        public string ContentDescription { get; set; }
        public float Alpha { get; set; } = 1;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float Elevation { get; set; }
        public float Rotation { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int MeasuredWidth { get; set; }
        public int MeasuredHeight { get; set; }
        public Runtime.IJavaObject WindowToken => null;
        public Content.Res.Resources Resources => Context?.Resources;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        /// <summary>
        /// Always the view itself, whereas Android returns the topmost view of the hierarchy.
        /// </summary>
        public View RootView => this;

        /// <summary>
        /// Unlike Android, which gives null for an id not in the hierarchy, this never returns
        /// null.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            if (FindInLayout(id) is { } inLayout)
                return (T)inLayout;
            lock (_children)
            {
                if (_children.TryGetValue(id, out var view) && view is T found)
                    return found;
                var created = Create<T>(Context);
                created.Id = id;
                created.Parent = this as IViewParent;
                _children[id] = created;
                return created;
            }
        }

        public View FindViewById(int id) => FindViewById<View>(id);

        internal virtual View FindInLayout(int id) => Id == id && id != 0 ? this : null;

        /// <summary>A plain view of the given type, made with the constructor a layout would use.</summary>
        private static T Create<T>(Context context) where T : View
        {
            var type = typeof(T) == typeof(View) || typeof(T) == typeof(ViewGroup) ? typeof(Widget.FrameLayout) : typeof(T);
            var withContext = type.GetConstructor(new[] { typeof(Context) });
            if (withContext != null)
                return (T)withContext.Invoke(new object[] { context });
            var withAttributes = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttributes != null)
                return (T)withAttributes.Invoke(new object[] { context, null });
            return (T)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Each call adds another handler, and null removes none, whereas Android replaces its one
        /// listener.
        /// </summary>
        public void SetOnClickListener(IOnClickListener l) { if (l != null) Click += (s, e) => l.OnClick(this); }
        private bool _layoutRequested;

        /// <summary>The view is laid out once the main thread is free: OnLayout runs then, once for any number of requests.</summary>
        public void RequestLayout()
        {
            if (_layoutRequested)
                return;
            _layoutRequested = true;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                _layoutRequested = false;
                OnLayout(true, 0, 0, Width, Height);
            });
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>A tap on the view: its click handlers run.</summary>
        public bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return true; }
        /// <summary>
        /// Ignored here; Android sets a color drawable as the background.
        /// </summary>
        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundResource(int resid) => Background = new Drawable();
        /// <summary>
        /// Measure keeps no size, and Layout stores one but never calls OnLayout as Android does.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
        public void Layout(int l, int t, int r, int b) { Width = r - l; Height = b - t; }
        public void Draw(Canvas canvas) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        /// <summary>
        /// Always true, even where Android would refuse focus.
        /// </summary>
        public bool RequestFocus() => true;
        /// <summary>
        /// Runs the action at once on the calling thread, where Android queues it for the UI
        /// thread.
        /// </summary>
        public bool Post(Action action) { action(); return true; }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public interface IOnClickListener : Runtime.IJavaObject { void OnClick(View v); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public interface IOnTouchListener : Runtime.IJavaObject { bool OnTouch(View v, MotionEvent e); }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, [Runtime.GeneratedEnum] MeasureSpecMode mode) => size | (int)mode;
        }
    }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = int.MinValue }

    public interface IViewParent : Runtime.IJavaObject { }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _added = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public int ChildCount => _added.Count;
        public View GetChildAt(int index) => index >= 0 && index < _added.Count ? _added[index] : null;
        /// <summary>
        /// Android throws when the child already has a parent; this stub adds it again.
        /// </summary>
        public virtual void AddView(View child) { _added.Add(child); child.Parent = this; }
        public virtual void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child); }
        public virtual void RemoveView(View view) { _added.Remove(view); }

        internal override View FindInLayout(int id) => base.FindInLayout(id) ?? _added.Select(child => child.FindInLayout(id)).FirstOrDefault(found => found != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) => BottomMargin = bottom;
        }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        internal ViewPropertyAnimator(View view) { _view = view; }
        public ViewPropertyAnimator Alpha(float value) { _view.Alpha = value; return this; }
        public ViewPropertyAnimator TranslationY(float value) { _view.TranslationY = value; return this; }
        public ViewPropertyAnimator Rotation(float value) { _view.Rotation = value; return this; }
        /// <summary>Nothing is animated, so the animation ends at once.</summary>
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { runnable?.Run(); return this; }
        public void Start() { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;
        private LayoutInflater(Context context) { _context = context; }
        public Context Context => _context;
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => From(context);

        /// <summary>The shipped layout's views, or else a plain view group that hands out its children by id.</summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // Android throws for a layout it cannot find; here an empty FrameLayout is returned.
            var view = Content.Res.ResourceTable.Current?.Inflate(resource, _context) ?? new Widget.FrameLayout(_context);
            if (attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }

    public interface IMenu : Runtime.IJavaObject
    {
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        void SetGroupEnabled(int group, bool enabled);
        void Clear();
        IMenuItem GetItem(int index);
        void RemoveItem(int id);
    }

    public interface IMenuItem : Runtime.IJavaObject
    {
        int ItemId { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetTitle(string title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
    }

    /// <summary>A plain menu: its items are the ones added, or met when looked up by id; they keep what is set.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();
        /// <summary>
        /// Android returns null for an id with no item; here the item is made and kept.
        /// </summary>
        public IMenuItem FindItem(int id)
        {
            var item = _items.Find(i => i.ItemId == id);
            if (item == null)
                _items.Add(item = new MenuItem(0, id));
            return item;
        }
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var item = new MenuItem(groupId, itemId); _items.Add(item); return item.SetTitle(title); }
        /// <summary>
        /// The title resource is not looked up, so the item has no title.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, (string)null);
        public void SetGroupEnabled(int group, bool enabled) { foreach (var item in _items.FindAll(i => i.GroupId == group)) item.SetEnabled(enabled); }
        public void Clear() => _items.Clear();
        public IMenuItem GetItem(int index) => _items[index];
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);
        internal IReadOnlyList<MenuItem> Items => _items;

        internal sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int groupId, int itemId) { GroupId = groupId; ItemId = itemId; }
            public int ItemId { get; }
            public int GroupId { get; }
            public bool IsEnabled { get; private set; } = true;
            public bool IsChecked { get; private set; }
            public string Title { get; private set; }
            public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
            public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
            public IMenuItem SetTitle(string title) { Title = title; return this; }
            public IMenuItem SetIcon(int iconRes) => this;
            public IMenuItem SetIcon(Drawable icon) => this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        /// <summary>No menu resources are here: the menu's items appear when looked up by id.</summary>
        public void Inflate(int menuRes, IMenu menu) { }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public View DecorView { get; set; } = new View((Content.Context)null);
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void AddFlags([Runtime.GeneratedEnum] WindowManagerFlags flags) { }
        public void SetFlags([Runtime.GeneratedEnum] WindowManagerFlags flags, [Runtime.GeneratedEnum] WindowManagerFlags mask) { }
    }

    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192, DrawsSystemBarBackgrounds = int.MinValue }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
    }

    public interface IWindowManager : Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>Leaves the metrics as they are: the host has no screen.</summary>
        public void GetMetrics(DisplayMetrics outMetrics) { }
    }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Del = 67 }

    public class MotionEvent : Java.Lang.Object { }

    public class ActionMode : Java.Lang.Object
    {
        public interface ICallback : Runtime.IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }

    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613 }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Runtime.IJavaObject windowToken, [Runtime.GeneratedEnum] HideSoftInputFlags flags) => true;
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }
}
