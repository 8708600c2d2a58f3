// Stand-in for Mono.Android's Java.* bindings: the base object of Android views/listeners, Java strings,
// the [Export] attribute and Java.IO.File over the host's file system.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of every Android object; disposing releases nothing but marks it disposed.</summary>
    public class Object : IJavaObject, IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }

        private bool disposed;

        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
                disposed = true;
            }
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>A Java string wrapping a .NET string.</summary>
    public sealed class String : Object
    {
        private readonly string value;

        public String(string value) { this.value = value; }

        public override string ToString() => value;

        public static implicit operator String(string s) => s == null ? null : new String(s);
    }
}

namespace Java.Lang.Annotation
{
    public interface IAnnotation { }
}

namespace Java.Util
{
    public interface ICollection { }
}

namespace Java.Interop
{
    /// <summary>Gives a method the name page script calls it by (see Android.Webkit.WebView.CallJavascriptInterface).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }

        public ExportAttribute(string name) { Name = name; }

        public string Name { get; set; }
    }
}

namespace Java.IO
{
    /// <summary>A path on the device (the host's file system).</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public File(File dir, string name) : this(System.IO.Path.Combine(dir.Path, name)) { }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Mkdirs()
        {
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public override string ToString() => Path;
    }
}
