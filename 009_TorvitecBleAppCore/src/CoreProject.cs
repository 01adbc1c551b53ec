using System.Reflection;

namespace Torvitec.BleApp.Core
{
    public static class CoreProject
    {
        /// <summary>
        /// Gives other code one handle on this assembly, for example to find its types and
        /// embedded resources.
        /// </summary>
        public static Assembly Assembly => typeof(CoreProject).Assembly;
    }
}
