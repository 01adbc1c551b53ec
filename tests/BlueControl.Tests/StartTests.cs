using Android.App;
using Android.Runtime;
using MvvmCross;
using MvvmCross.Views;
using Torvitec.App.Android.Platform;
using Torvitec.BlueControl.Android;
using Torvitec.BlueControl.Android.Activities;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using UTIL.DependencyService;

namespace BlueControl.Tests
{
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Each start gets a fresh process, as on the phone: the container and the HAL registry
        /// are statics here, shared with the other tests.
        /// </summary>
        public StartTests() => Dispose();

        public void Dispose()
        {
            MvxSingleton.ClearAllSingletons();
            DependencyService.UnregisterAll();
        }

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
