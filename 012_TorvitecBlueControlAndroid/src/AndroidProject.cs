/*
 * Exposes a fixed export namespace string and the assembly that holds this class, whose name
 * AndroidSetup gives its logger.
 */
using System.Reflection;
using Android;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Torvitec.BlueControl.Android
{
    public static class AndroidProject
    {
        public const string ExportNamespace = "eu.examplevendor.customers.torvitec.bluecontrol";

        public static Assembly Assembly => typeof(AndroidProject).Assembly;
    }
}
