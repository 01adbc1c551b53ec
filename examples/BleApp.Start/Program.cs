// Plays Android's part for the first app (BleApp) and no more: starts the application, then the
// launcher activity, and prints the activity and the view model it shows.
using Android.App;
using Android.Runtime;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;

var instrumentation = new Instrumentation();
instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));

var launcher = new ApplianceListActivity();
instrumentation.CallActivityOnCreate(launcher, null);
Console.WriteLine($"shown {launcher.GetType().Name} with {launcher.ViewModel?.GetType().Name}");
return 0;
