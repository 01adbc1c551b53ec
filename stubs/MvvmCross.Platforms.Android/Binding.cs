// Stand-in for MvvmCross.Platforms.Android.Binding (with .BindingContext, .Target): the Android
// binding context and its layout inflater holder, the Android target binding base, the names of
// the Android view bindings (BindClick, BindVisible, ...) and their target bindings.
using System;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        private readonly Func<LayoutInflater> _getInflater;
        public MvxSimpleLayoutInflaterHolder(Func<LayoutInflater> getInflater) { _getInflater = getInflater; }
        public LayoutInflater LayoutInflater => _getInflater();
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        /// <summary>
        /// The context argument is dropped in this stub; the MvvmCross binding context keeps it for
        /// inflating bound layouts.
        /// </summary>
        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
    }

    /// <summary>The Android view bindings, named on a binding description.</summary>
    public static class MvxAndroidFluentBindingDescriptionExtensions
    {
        public static MvxFluentBindingDescription<TTarget, TSource> BindClick<TTarget, TSource>(this MvxFluentBindingDescription<TTarget, TSource> description)
            where TTarget : View
            => description.For(Binding.MvxAndroidPropertyBinding.BindClick(description.Target));

        public static MvxFluentBindingDescription<TTarget, TSource> BindVisible<TTarget, TSource>(this MvxFluentBindingDescription<TTarget, TSource> description)
            where TTarget : View
            => description.For(Binding.MvxAndroidPropertyBinding.BindVisible(description.Target));
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
    }

    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxTargetBinding<TTarget, TValue> where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target) { }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>
    /// The Android view bindings the apps name: a command run by a click or long click, visibility,
    /// text, an image by id or by drawable name; a button binds its click by default, a compound
    /// button its check, a text view its text.
    /// </summary>
    internal static class MvxAndroidBindingBuilder
    {
        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // Clicks here only run the command when it can execute. The MvvmCross click binding
            // also follows the command's CanExecuteChanged and enables or disables the view to
            // match; this stub never changes Enabled.
            registry.RegisterCustomBindingFactory<View>("Click", view => new MvxViewClickBinding(view, false));
            registry.RegisterCustomBindingFactory<Button>(string.Empty, view => new MvxViewClickBinding(view, false));
            registry.RegisterCustomBindingFactory<View>("LongClick", view => new MvxViewClickBinding(view, true));
            registry.RegisterCustomBindingFactory<View>("Visible", view => Setter<View>(view, typeof(bool), (v, value) => v.Visibility = MvxBooleans.IsTrue(value) ? ViewStates.Visible : ViewStates.Gone));
            registry.RegisterCustomBindingFactory<View>("Hidden", view => Setter<View>(view, typeof(bool), (v, value) => v.Visibility = MvxBooleans.IsTrue(value) ? ViewStates.Gone : ViewStates.Visible));
            // Text flows only from the source to the view in this stub. The MvvmCross text view
            // binding is two-way and sends the view's text changes back to the source.
            registry.RegisterCustomBindingFactory<TextView>("Text", view => Setter<TextView>(view, typeof(string), (v, value) => v.Text = value?.ToString()));
            registry.RegisterCustomBindingFactory<TextView>(string.Empty, view => Setter<TextView>(view, typeof(string), (v, value) => v.Text = value?.ToString()));
            // Checked is set from the source only, so a tap on the button never reaches the view
            // model. The MvvmCross compound button binding is two-way and follows the checked
            // change.
            registry.RegisterCustomBindingFactory<CompoundButton>(string.Empty, view => Setter<CompoundButton>(view, typeof(bool), (v, value) => v.Checked = MvxBooleans.IsTrue(value)));
            registry.RegisterCustomBindingFactory<ImageView>("DrawableId", view => Setter<ImageView>(view, typeof(int), (v, value) => v.SetImageResource(Convert.ToInt32(value))));
            registry.RegisterCustomBindingFactory<ImageView>("DrawableName", view => Setter<ImageView>(view, typeof(string),
                (v, value) => v.SetImageResource(v.Resources.GetIdentifier((string)value, "drawable", v.Context.PackageName))));
        }

        private static IMvxTargetBinding Setter<TView>(TView view, Type valueType, Action<TView, object> set) where TView : class
            => new MvxSetterTargetBinding<TView>(view, valueType, set);

        private sealed class MvxSetterTargetBinding<TView> : MvxConvertingTargetBinding where TView : class
        {
            private readonly Type _valueType;
            private readonly Action<TView, object> _set;

            public MvxSetterTargetBinding(TView view, Type valueType, Action<TView, object> set) : base(view)
            {
                _valueType = valueType;
                _set = set;
            }

            public override Type TargetValueType => _valueType;

            protected override void SetValueImpl(object target, object value) => _set((TView)target, value);
        }

        /// <summary>Runs the bound command on a click of the view, when it can execute.</summary>
        private sealed class MvxViewClickBinding : MvxConvertingTargetBinding
        {
            private readonly View _view;
            private readonly bool _longClick;
            private ICommand _command;

            public MvxViewClickBinding(View view, bool longClick) : base(view)
            {
                _view = view;
                _longClick = longClick;
                if (longClick) view.LongClick += OnLongClick; else view.Click += OnClick;
            }

            public override Type TargetValueType => typeof(ICommand);

            protected override void SetValueImpl(object target, object value) => _command = value as ICommand;

            private void OnClick(object sender, EventArgs e)
            {
                if (_command?.CanExecute(null) == true)
                    _command.Execute(null);
            }

            private void OnLongClick(object sender, View.LongClickEventArgs e) => OnClick(sender, e);

            protected override void Dispose(bool isDisposing)
            {
                if (_longClick) _view.LongClick -= OnLongClick; else _view.Click -= OnClick;
                base.Dispose(isDisposing);
            }
        }
    }

    /// <summary>The names the Android view bindings are registered under.</summary>
    public static class MvxAndroidPropertyBinding
    {
        public static string BindClick(this View view) => "Click";
        public static string BindLongClick(this View view) => "LongClick";
        public static string BindVisible(this View view) => "Visible";

        public static string BindHidden(this View view) => "Hidden";
        public static string BindText(this TextView textView) => "Text";
        public static string BindDrawableId(this ImageView imageView) => "DrawableId";
        public static string BindDrawableName(this ImageView imageView) => "DrawableName";
    }
}

namespace MvvmCross.Platforms.Android.WeakSubscription
{
    public static class MvxAndroidWeakSubscriptionExtensions
    {
        /// <summary>A weak subscription to the named event of an Android object.</summary>
        public static IDisposable WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            where TSource : Java.Lang.Object
            => new MvvmCross.WeakSubscription.MvxWeakEventSubscription<TSource, TEventArgs>(source, eventName, eventHandler);
    }
}

namespace MvvmCross.Plugin.Color.Platforms.Android
{
    public static class MvxColorExtensions
    {
        public static global::Android.Graphics.Color ToNativeColor(this System.Drawing.Color color)
            => new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);
    }
}

namespace MvvmCross.Plugin.Color.Platforms.Android.Binding
{
    /// <summary>The names the color bindings are registered under.</summary>
    public static class MvxColorPropertyBinding
    {
        public static string BindBackgroundColor(this View view) => "BackgroundColor";
        public static string BindTextColor(this TextView textView) => "TextColor";
    }
}

// The apps import these namespaces without calling anything in them.
namespace MvvmCross.Platforms.Android.Binding.Views { internal static class NamespaceMarker { } }
namespace MvvmCross.Platforms.Android.Binding.Attributes { internal static class NamespaceMarker { } }
