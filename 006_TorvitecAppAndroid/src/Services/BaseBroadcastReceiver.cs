/*
 * Abstract MvvmCross broadcast receiver base that gives subclasses a logger tagged with their own
 * type.
 */
using Android.Content;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Services;
using Torvitec.App.Core.Extensions.Platform.Logging;

namespace Torvitec.App.Android.Services
{
    public abstract class BaseBroadcastReceiver : MvxBroadcastReceiver
    {
        protected BaseBroadcastReceiver()
        {
        }

        /// <summary>
        /// Passes an existing Java handle and its ownership mode straight to the base receiver.
        /// </summary>
        protected BaseBroadcastReceiver(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Resolved from the IoC container on every access, so the container must be set up before
        /// a subclass logs.
        /// </summary>
        protected IMvxLog Logger =>
            Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor(this);
    }
}
