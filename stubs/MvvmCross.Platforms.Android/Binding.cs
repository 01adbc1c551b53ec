// Stand-in for MvvmCross.Platforms.Android.Binding (with .BindingContext, .Target): the Android
// binding context and its layout inflater holder, the Android target binding base and the names of
// the Android view bindings (BindClick, BindVisible, ...). Plain: bindings are recorded, nothing is
// rendered.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;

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
