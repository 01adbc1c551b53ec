// Plays Android's part for the BlueControl app and no more: starts the application, then the
// launcher activity. The MvvmCross stand-in writes the activity and view model it shows.
using Android.App;
using Android.Runtime;
using Torvitec.BlueControl.Android;
using Torvitec.BlueControl.Android.Activities;

var instrumentation = new Instrumentation();
instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
instrumentation.CallActivityOnCreate(new SelectRoleActivity(), null);
return 0;
