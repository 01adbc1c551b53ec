/*
 * Declares an internal marker attribute with two public flags, AllMembers and Conditional. It may
 * be placed on types and most member kinds but not on assemblies, modules, parameters or return
 * values. It is hidden from code coverage and from editor completion, and nothing in the class
 * reads either flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Net.Http;
using Refit;

namespace Torvitec.App.CoreRefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : System.Attribute
    {
        // Whether to preserve all members too, or not
        public bool AllMembers;

        // Whether to preserve conditionally (default false)
        public bool Conditional;
    }
}
