namespace BelsaBex.Controls
{
    /// <summary>
    /// A cell of the circuit grid; its ClassId names the circuit field it fills.
    /// </summary>
    public class IxsaNiaCircuitEntry : IxsaNiaEntry
    {
        public IxsaNiaCircuitEntry()
        {
            FontSize = 11;
            HorizontalTextAlignment = TextAlignment.Center;
            BackgroundColor = Color.FromArgb("#E9EEF5");
        }
    }
}
