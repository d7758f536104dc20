// Stand-in for Android.Resource of Mono.Android: the framework resource ids the app names.
namespace Android
{
    public partial class Resource
    {
        public partial class Id
        {
            /// <summary>android.R.id.content, the frame an activity's content view sits in.</summary>
            public const int Content = 16908290;
        }
    }
}
