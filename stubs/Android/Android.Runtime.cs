// Stand-in for Mono.Android's Android.Runtime: binding attributes and handle types; the attributes only exist.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Handle types and binding attributes; RegisterAttribute keeps its name but drops the
    /// signature and connector that Mono.Android exposes.
    /// </summary>
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }

        public RegisterAttribute(string name, string signature, string connector) : this(name) { }

        public string Name { get; }
    }
}
