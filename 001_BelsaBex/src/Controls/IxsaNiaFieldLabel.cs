namespace BelsaBex.Controls
{
    /// <summary>
    /// Caption of a form field. Info carries an extra value for converters that are given the
    /// label as parameter (the certificate version for the type abbreviation).
    /// </summary>
    public class IxsaNiaFieldLabel : Label
    {
        public static readonly BindableProperty InfoProperty =
            BindableProperty.Create(nameof(Info), typeof(string), typeof(IxsaNiaFieldLabel));

        public IxsaNiaFieldLabel()
        {
            FontSize = 12;
            TextColor = Colors.Black;
            VerticalTextAlignment = TextAlignment.Center;
        }

        public string Info
        {
            get => (string)GetValue(InfoProperty);
            set => SetValue(InfoProperty, value);
        }
    }
}
