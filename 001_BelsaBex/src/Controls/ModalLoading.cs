namespace BelsaBex.Controls
{
    /// <summary>
    /// Closes the loading overlay (App.DisplayLoading) from any thread.
    /// </summary>
    public static class ModalLoading
    {
        public static void Remove()
        {
            MainThread.BeginInvokeOnMainThread(async () => await App.Instance.DismissLoading());
        }
    }
}
