using System.Threading.Tasks;
using MvvmCross.IoC;

namespace Torvitec.App.Core.Setups
{
    /// <summary>
    /// Common setup that installs a variety of error handlers for intercepting and managing failures across the app.
    /// </summary>
    public class ErrorHandlerSetup : IComponentSetup
    {
        public void Initialize(IMvxIoCProvider ioc)
        {
            // Static, process-wide event. Running this setup twice subscribes the handler twice.
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marks every unobserved task exception as observed. Nothing is logged here.
            e.SetObserved();
        }
    }
}
