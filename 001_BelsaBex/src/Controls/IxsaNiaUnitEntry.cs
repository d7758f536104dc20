/*
 * Builds a field from a grid: an entry in a star-width column, with a unit label in a fixed column
 * on its right, laid out by EntryWithSide, which the supply-circuit picker also uses for its
 * arrow. The bindable Text and the inner Entry's text mirror each other. Typing raises
 * EntryTextChanged, which copies the entry's text into Text, and a new Text passes through
 * HandleTextChanged, which cuts it to MaxLength before writing it to the entry. Each direction
 * writes only when the values differ, so the round trip stops after one pass. Unit, MaxLength and
 * Enabled reach the label, entry and grid through their change handlers.
 */
namespace BelsaBex.Controls
{
    /// <summary>
    /// A text field with its unit at the right end (for example "7" and "kA"). Text is two-way:
    /// typing updates the bound value and a new bound value shows in the field, cut to MaxLength.
    /// </summary>
    public class IxsaNiaUnitEntry : Grid
    {
        /// <summary>
        /// A bound value longer than MaxLength is written back shortened: with MaxLength 3 and
        /// "12345", the entry shows "123", its TextChanged sets Text to "123", and the second pass
        /// finds the entry already equal and stops.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(IxsaNiaUnitEntry), defaultBindingMode: BindingMode.TwoWay, propertyChanged: HandleTextChanged);

        /// <summary>
        /// The handler runs only on a change, so the inner entry keeps its own limit until a
        /// MaxLength other than int.MaxValue is set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(IxsaNiaUnitEntry), int.MaxValue, propertyChanged: HandleMaxLengthChanged);

        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create(nameof(Unit), typeof(string), typeof(IxsaNiaUnitEntry), propertyChanged: HandleUnitChanged);

        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(IxsaNiaUnitEntry), true, BindingMode.TwoWay, propertyChanged: HandleEnabledChanged);

        public IxsaNiaEntry Entry { get; }

        private readonly IxsaNiaUnitLabel UnitLabel;

        public IxsaNiaUnitEntry()
        {
            // Created before EntryWithSide because that call places it in the side column.
            UnitLabel = new IxsaNiaUnitLabel();
            Entry = EntryWithSide(this, UnitLabel);
            Entry.TextChanged += EntryTextChanged;
        }

        /// <summary>
        /// Lays a field grid out as one 30-high row: a transparent entry filling the width, and the given view
        /// (the unit, or the picker arrow) in a 30-wide column on its right.
        /// </summary>
        internal static IxsaNiaEntry EntryWithSide(Grid grid, View side)
        {
            // This adds definitions rather than replacing them, so it fits a new, empty grid and
            // one call per grid.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });
            grid.ColumnSpacing = 0;
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            grid.BackgroundColor = Color.FromArgb("#E9EEF5");

            var entry = new IxsaNiaEntry
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Colors.Transparent
            };
            grid.Add(entry, 0, 0);
            grid.Add(side, 1, 0);
            return entry;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// Reads and writes the inner entry's keyboard, so subclasses such as the numeric ones set
        /// it there.
        /// </summary>
        public Keyboard Keyboard
        {
            get => Entry.Keyboard;
            set => Entry.Keyboard = value;
        }

        /// <summary>
        /// Greys the whole field when it is switched off.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            // The entry also drops to 0.6 opacity, on top of the grid's grey background.
            Entry.SetEnabled(enabled);
            BackgroundColor = enabled ? Color.FromArgb("#E9EEF5") : Color.FromArgb("#c0c0c0");
        }

        private void EntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Comparing first means Text is set only when it differs, which ends the loop with
            // HandleTextChanged.
            if (Text != Entry.Text)
            {
                Text = Entry.Text;
            }
        }

        private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var unitEntry = (IxsaNiaUnitEntry)bindable;
            // A null value shows as an empty field.
            var text = (string)newValue ?? "";
            if (text.Length > unitEntry.MaxLength)
            {
                text = text.Substring(0, unitEntry.MaxLength);
            }
            if (unitEntry.Entry.Text != text)
            {
                unitEntry.Entry.Text = text;
            }
        }

        private static void HandleMaxLengthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((IxsaNiaUnitEntry)bindable).Entry.MaxLength = (int)newValue;
        }

        private static void HandleUnitChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((IxsaNiaUnitEntry)bindable).UnitLabel.Text = (string)newValue;
        }

        private static void HandleEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((IxsaNiaUnitEntry)bindable).SetEnabled((bool)newValue);
        }
    }
}
