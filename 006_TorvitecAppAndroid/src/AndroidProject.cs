/*
 * Exposes a constant namespace string and the assembly that contains this static class.
 */
using Torvitec.App.Android;
using Torvitec.App.Core;
using MvvmCross.Localization;
using System.Reflection;

namespace Torvitec.App.Android;

public static class AndroidProject
{
    public const string ExportNamespace = "eu.sample_vendor.customers.torvitec.app";
    /// <summary>
    /// Uses typeof, so it returns whichever assembly this class is compiled into.
    /// </summary>
    public static Assembly Assembly { get { return typeof(AndroidProject).Assembly; } }
}
