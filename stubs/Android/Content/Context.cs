// Stand-in for android.content.Context / ContextWrapper of Mono.Android: the app's folders, its resources and its
// system services. The folders are those Android gives an app, under Android.OS.Environment.DeviceRoot:
// /data/data/<package>/files and /cache, and /storage/emulated/0/Android/data/<package>/files.
using System.IO;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        /// <summary>Stand-in only: the app's package name, the name of its folders. The host may set it.</summary>
        public static string DefaultPackageName { get; set; } = "com.ixsania.belsabex";

        public virtual string PackageName => DefaultPackageName;

        public abstract Resources Resources { get; }

        public virtual Java.IO.File FilesDir => AppDir("files");

        public virtual Java.IO.File CacheDir => AppDir("cache");

        /// <summary>The app's folder on shared storage (or its subfolder <paramref name="type"/>), made if missing.</summary>
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Android", "data", PackageName, "files");
            if (!string.IsNullOrEmpty(type))
                path = Path.Combine(path, type);
            var dir = new Java.IO.File(path);
            dir.Mkdirs();
            return dir;
        }

        /// <summary>A context like this one whose resources follow <paramref name="overrideConfiguration"/>.</summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration)
            => new ConfigurationContext(this, new Resources(overrideConfiguration));

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(name);

        Java.IO.File AppDir(string name)
        {
            var dir = new Java.IO.File(Path.Combine(Android.OS.Environment.DataDirectory.AbsolutePath, "data", PackageName, name));
            dir.Mkdirs();
            return dir;
        }

        sealed class ConfigurationContext : ContextWrapper
        {
            readonly Resources resources;

            public ConfigurationContext(Context baseContext, Resources resources) : base(baseContext)
            {
                this.resources = resources;
            }

            public override Resources Resources => resources;
        }
    }

    public class ContextWrapper : Context
    {
        Context baseContext;
        Resources resources;

        public ContextWrapper(Context baseContext)
        {
            this.baseContext = baseContext;
        }

        public Context BaseContext => baseContext;

        public override string PackageName => baseContext?.PackageName ?? base.PackageName;

        /// <summary>The base context's resources, or, with none, resources of the device's own configuration.</summary>
        public override Resources Resources => baseContext?.Resources ?? (resources ??= new Resources(Configuration.DeviceConfiguration()));

        protected void AttachBaseContext(Context baseContext)
        {
            this.baseContext = baseContext;
        }
    }

    /// <summary>The system services one device has, shared by all its contexts.</summary>
    static class SystemServices
    {
        static readonly Android.Views.InputMethods.InputMethodManager inputMethod = new Android.Views.InputMethods.InputMethodManager();

        public static Java.Lang.Object Get(string name) => name switch
        {
            Context.InputMethodService => inputMethod,
            _ => null,
        };
    }

    /// <summary>Stands in for android.content.ClipDescription; PDFBuilder.ObservationPage.cs imports its statics and uses none.</summary>
    public class ClipDescription : Java.Lang.Object
    {
    }
}
