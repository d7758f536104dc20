namespace BelsaBex.Controls
{
    /// <summary>
    /// The list picker behind the arrow of an auto entry.
    /// </summary>
    public class IxsaNiaPicker : Picker
    {
        public IxsaNiaPicker()
        {
            FontSize = 12;
            TextColor = Colors.Black;
        }

        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
        }
    }
}
