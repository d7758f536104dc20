namespace BelsaBex.Controls
{
    /// <summary>
    /// The unit shown at the right end of a field, such as "A" or "Ω".
    /// </summary>
    public class IxsaNiaUnitLabel : Label
    {
        public IxsaNiaUnitLabel()
        {
            FontSize = 12;
            TextColor = Colors.Gray;
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
            InputTransparent = true;
        }
    }
}
