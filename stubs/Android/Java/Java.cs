// Stand-in for the Java runtime classes of Mono.Android (Java.Lang.Object, Java.IO.File): only what the app's
// Android files call. There is no JVM here: a Java object is a plain .NET object, a Java file is a path on this machine.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Stands in for java.lang.Object, the base of every Android class.</summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    /// <summary>Stands in for java.io.File: an abstract path on this machine's disk.</summary>
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname)
        {
            path = pathname ?? throw new ArgumentNullException(nameof(pathname));
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string Path => path;

        public string AbsolutePath => System.IO.Path.GetFullPath(path);

        /// <summary>Bytes this program may still write on the volume holding the path; 0 when the path does not exist.</summary>
        public long UsableSpace
        {
            get
            {
                if (!System.IO.File.Exists(path) && !System.IO.Directory.Exists(path))
                    return 0;
                return new System.IO.DriveInfo(AbsolutePath).AvailableFreeSpace;
            }
        }

        public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            System.IO.Directory.CreateDirectory(path);
            return true;
        }

        public override string ToString() => path;
    }
}
