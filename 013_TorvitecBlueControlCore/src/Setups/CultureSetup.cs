/*
 * Sets the calling thread's formatting culture from the app's localization id and falls back to
 * "en" when .NET does not know that culture name. CreateSpecificCulture turns a neutral name into
 * a specific one, such as "en" into "en-US".
 */
namespace Torvitec.BlueControl.Core.Setups
{
    using System.Globalization;
    using System.Threading;
    using Torvitec.App.Core.Setups;
    using Torvitec.BlueControl.Core.Localization;
    using Torvitec.App.Core;

    public class CultureSetup : IComponentSetup
    {
        public void Initialize(MvvmCross.IoC.IMvxIoCProvider ioc)
        {
            try
            {
                SetCurrentThreadCulture(Strings.Id);
            }
            catch (CultureNotFoundException)
            {
                System.Diagnostics.Debugger.Break();
                SetCurrentThreadCulture("en");
            }
        }

        private static void SetCurrentThreadCulture(string name)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(name);
        }
    }
}
