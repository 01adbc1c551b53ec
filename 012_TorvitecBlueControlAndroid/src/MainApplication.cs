/*
 * Defines the Android Application that starts the app through BaseApplication with AndroidSetup.
 * Its constructor installs the dialog service and records the screen density before any activity
 * exists. The lifecycle callbacks then add and remove each activity in NavigationLifecycle, which
 * the dialogs query for the top activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

using Torvitec.App.Android.Extensions.Content;
using Torvitec.App.Android.Platform;

using Torvitec.BlueControl.Core.Views;

using Torvitec.BlueControl.Android.Services;

namespace Torvitec.BlueControl.Android
{
    /// <summary>
    /// AllowBackup false opts the app's data out of Android backup.
    /// </summary>
    [global::Android.App.Application(AllowBackup = false,
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        Label = "@string/app_name")]
    public class MainApplication : BaseApplication<AndroidSetup, Core.Application>
    {
        public const int ForegroundServiceNotificationId = 458906;

        /// <summary>
        /// The runtime calls this constructor with a JNI handle when it creates the application.
        /// </summary>
        public MainApplication(System.IntPtr handle, JniHandleOwnership transer)
          :base(handle, transer)
        {
            this.InitializeLibraries();
            this.InitializeDimensions();
        }

		private void InitializeLibraries()
		{
            // The dialogs get the GetTopActivity method itself, so each dialog asks for whatever
            // activity is current at that moment.
            Acr.UserDialogs.UserDialogs.Instance = new AndroidUserDialogs(NavigationLifecycle.GetTopActivity);
        }

        private void InitializeDimensions()
        {
            var wm = Application.Context.GetSystemService<IWindowManager>(Context.WindowService);
            var displayMetrics = new DisplayMetrics();
            wm.DefaultDisplay.GetMetrics(displayMetrics);
            // Density is the scale from density-independent pixels to real pixels: 1.0 at 160 dpi
            // and 2.0 at 320 dpi, so 16 dp becomes 32 pixels.
            Dimensions.Density = displayMetrics.Density;
        }

        public override void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            base.OnActivityCreated(activity, savedInstanceState);

            // Created and destroyed activities update NavigationLifecycle, which keeps
            // GetTopActivity current.
            NavigationLifecycle.AddActivity(activity);
        }

        public override void OnActivityDestroyed(Activity activity)
        {
            base.OnActivityDestroyed(activity);

            NavigationLifecycle.RemoveActivity(activity);
        }
	}
}
