// Stand-in for Mono.Android's Java interop surface (Java.Lang, Java.Interop, Android.Runtime):
// plain managed objects; no Java VM exists here, handles are always zero.
using System;

namespace Java.Lang
{
    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    public interface IRunnable : Android.Runtime.IJavaObject { void Run(); }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public void Run() => _action?.Invoke();
    }

    public class IllegalArgumentException : System.Exception
    {
    }
}

namespace Java.Interop
{
    /// <summary>Names a managed method for Java callers; nothing reads it here.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExportAttribute : Attribute
    {
    }

    /// <summary>Access to static Java fields of a class; no Java VM is here, so reads fail.</summary>
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            StaticFields = new JniStaticFields(jniPeerTypeName);
        }

        public JniStaticFields StaticFields { get; }

        public sealed class JniStaticFields
        {
            private readonly string _typeName;
            internal JniStaticFields(string typeName) { _typeName = typeName; }

            public JniObjectReference GetObjectValue(string encodedMember)
                => throw new NotSupportedException($"No Java VM: {_typeName}.{encodedMember} cannot be read");
        }
    }

    public struct JniObjectReference
    {
        public IntPtr Handle { get; set; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public static class Extensions
    {
        /// <summary>No Java peer exists, so the cast is a managed one.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => instance as TResult;
    }

    public static class JNIEnv
    {
        public static string GetString(IntPtr value, JniHandleOwnership transfer) => null;
    }

    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }
}
