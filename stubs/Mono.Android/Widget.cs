// Stand-in for Mono.Android's Android.Widget: plain widgets whose properties keep what is set.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Imitates Android widgets whose setters only store values; apart from Spinner.SetSelection,
    /// no member here raises the widgets' change events, and PopupMenu and Toast use the console
    /// instead of a screen.
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }

        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
            public float Weight { get; set; }
        }

        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Setting Text raises neither TextChanged nor AfterTextChanged here, though Android does.
        /// </summary>
        public string Text { get; set; }
        public string Hint { get; set; }
        public Text.InputTypes InputType { get; set; }
        public Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public Text.Method.IKeyListener KeyListener { get; set; }
        public event EventHandler<Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<Text.AfterTextChangedEventArgs> AfterTextChanged;
        public void SetSingleLine(bool singleLine) { }
        public void SetTextIsSelectable(bool selectable) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Button(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class EditText : TextView
    {
        public ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }
        public Views.InputMethods.ImeAction ImeOptions { get; set; }
        /// <summary>
        /// Selection calls do nothing.
        /// </summary>
        public void SelectAll() { }
        public void SetSelection(int index) { }

        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public EditText(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public CompoundButton(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Setting Checked does not raise CheckedChange, unlike Android.
        /// </summary>
        public bool Checked { get; set; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioGroup : LinearLayout
    {
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        /// <summary>
        /// Does nothing, whereas Android checks the button and raises CheckedChange.
        /// </summary>
        public void Check(int id) { }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }

        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ImageView(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>What the view shows: a resource id, a bitmap or a URI.</summary>
        public object Image { get; private set; }
        /// <summary>
        /// The image is only recorded, never loaded.
        /// </summary>
        public void SetImageResource(int resId) => Image = resId;
        public void SetImageBitmap(Graphics.Bitmap bm) => Image = bm;
        public void SetImageURI(Net.Uri uri) => Image = uri;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// Setting Progress raises no ProgressChanged on a SeekBar, unlike Android.
        /// </summary>
        public int Progress { get; set; }
    }

    public class SeekBar : ProgressBar
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress) { Progress = progress; }
            public int Progress { get; }
        }

        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RatingBar : ProgressBar
    {
        public float Rating { get; set; }
        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;

        public class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(float rating) { Rating = rating; }
            public float Rating { get; }
        }

        public RatingBar(Context context) : base(context) { }
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ISpinnerAdapter Adapter { get; set; }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        /// <summary>Selects the item and reports it, as the spinner does on its next layout.</summary>
        public void SetSelection(int position, bool animate) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, position));
    }

    public interface ISpinnerAdapter : Runtime.IJavaObject { }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>The views of a home screen widget, as set.</summary>
    public class RemoteViews : Java.Lang.Object
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        /// <summary>
        /// The package name and layout id are ignored.
        /// </summary>
        public RemoteViews(string packageName, int layoutId) { }
        public void SetTextViewText(int viewId, string text) => _values[viewId] = text;
        public void SetImageViewResource(int viewId, int srcId) => _values[viewId] = srcId;
        public void SetViewVisibility(int viewId, [Runtime.GeneratedEnum] ViewStates visibility) => _values[-viewId] = visibility;
        public void SetOnClickPendingIntent(int viewId, App.PendingIntent pendingIntent) { }
    }

    public class ArrayAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        private readonly System.Collections.IList _objects;
        /// <summary>
        /// The context and layout resource are ignored; only the list is kept.
        /// </summary>
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) { _objects = objects; }
        public int Count => _objects.Count;
        public void SetDropDownViewResource(int resource) { }
    }

    public sealed class ViewStub : View
    {
        public ViewStub(Context context) : base(context) { }
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }
    }

    public class PopupMenu : Java.Lang.Object
    {
        private IOnMenuItemClickListener _listener;
        /// <summary>
        /// The anchor is ignored.
        /// </summary>
        public PopupMenu(Context context, View anchor) { }
        public IMenu Menu { get; } = new Menu();
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _listener = listener;

        /// <summary>
        /// Shown once the main thread is free, as the alert dialogs are: its items are offered on
        /// the console and one line of standard input picks one by its number or title, which goes
        /// to the listener; any other line, or the end of input, dismisses it.
        /// </summary>
        public void Show() => new Handler(Looper.MainLooper).Post(() =>
        {
            var items = ((Menu)Menu).Items;
            var titles = items.Select(i => i.Title).ToArray();
            var picked = App.AlertContent.Picked(App.ConsoleDialog.Ask("Menu", null, null, string.Join("  ", App.AlertContent.Numbered(titles)))?.Trim(), titles);
            if (picked >= 0)
                _listener?.OnMenuItemClick(items[picked]);
        });

        public interface IOnMenuItemClickListener : Runtime.IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;
        private Toast(string text) { _text = text; }
        /// <summary>
        /// The duration is ignored.
        /// </summary>
        public static Toast MakeText(Context context, string text, [Runtime.GeneratedEnum] ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, [Runtime.GeneratedEnum] ToastLength duration) => new Toast(context.GetString(resId));
        /// <summary>The host has no screen: the toast is written to the console.</summary>
        public void Show() => Console.WriteLine($"[toast] {_text}");
    }
}
