using Android.App;
using Android.Runtime;
using MvvmCross.Views;
using Torvitec.App.Android.Platform;
using Torvitec.BlueControl.Android;
using Torvitec.BlueControl.Android.Activities;
using Torvitec.BlueControl.Core.Authorization.ViewModels;

namespace BlueControl.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Plays Android as examples/BlueControl.Start does: the application, then the launcher.
        /// </summary>
        [Fact]
        public void AppStartShowsSelectRole()
        {
            var instrumentation = new Instrumentation();
            instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            instrumentation.CallActivityOnCreate(new SelectRoleActivity(), null);

            var shown = Assert.IsType<SelectRoleActivity>(NavigationLifecycle.GetTopActivity());
            Assert.IsType<SelectRoleViewModel>(((IMvxView)shown).ViewModel);
        }
    }
}
