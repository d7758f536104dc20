// Stand-in for Android.Runtime of Mono.Android: the JNI handle ownership that Android classes' handle constructors take.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        DoNotRegister = 16,
        TransferGlobalRef = 2,
    }
}
