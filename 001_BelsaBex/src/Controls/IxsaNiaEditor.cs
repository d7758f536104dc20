namespace BelsaBex.Controls
{
    /// <summary>
    /// Multi-line text field; Item carries the object the text belongs to, so handlers can read it
    /// from the sender.
    /// </summary>
    public class IxsaNiaEditor : Editor
    {
        public static readonly BindableProperty ItemProperty =
            BindableProperty.Create(nameof(Item), typeof(object), typeof(IxsaNiaEditor));

        public IxsaNiaEditor()
        {
            FontSize = 12;
            TextColor = Colors.Black;
            BackgroundColor = Color.FromArgb("#E9EEF5");
            AutoSize = EditorAutoSizeOption.TextChanges;
        }

        public object Item
        {
            get => GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }
    }

    /// <summary>
    /// The same editor under the name some pages use.
    /// </summary>
    public class PCEditor : IxsaNiaEditor
    {
    }
}
