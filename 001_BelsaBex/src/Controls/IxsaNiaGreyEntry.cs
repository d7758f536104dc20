namespace BelsaBex.Controls
{
    /// <summary>
    /// The form field on a grey-blue background used across the certificate pages.
    /// </summary>
    public class IxsaNiaGreyEntry : IxsaNiaEntry
    {
        public IxsaNiaGreyEntry()
        {
            BackgroundColor = Color.FromArgb("#E9EEF5");
            HeightRequest = 30;
        }
    }
}
