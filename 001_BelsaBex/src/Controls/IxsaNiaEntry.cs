namespace BelsaBex.Controls
{
    /// <summary>
    /// The app's text field: small black text, an optional capitalisation mode, a bindable Enabled
    /// flag, and an Item that carries the object the field belongs to (for example the schedule
    /// item of a comment row), so handlers can read it from the sender.
    /// </summary>
    public class IxsaNiaEntry : Entry
    {
        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(IxsaNiaEntry), true, BindingMode.TwoWay, propertyChanged: HandleEnabledChanged);

        public static readonly BindableProperty ItemProperty =
            BindableProperty.Create(nameof(Item), typeof(object), typeof(IxsaNiaEntry));

        private KeyboardTypes keyboardType = KeyboardTypes.Default;

        public IxsaNiaEntry()
        {
            FontSize = 12;
            TextColor = Colors.Black;
            VerticalTextAlignment = TextAlignment.Center;
            TextChanged += CapitaliseText;
            Focused += OnFocused;
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public object Item
        {
            get => GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        /// <summary>
        /// Capitalisation of what is typed. CapitalizeAll also upper-cases whatever is typed or
        /// bound, so the stored text is always in capitals. A keyboard chosen for the field (such
        /// as Numeric) is kept; only the plain text keyboard gets the capitalising one.
        /// </summary>
        public KeyboardTypes KeyboardType
        {
            get => keyboardType;
            set
            {
                keyboardType = value;
                if (Keyboard == Keyboard.Default || Keyboard == Keyboard.Text || Keyboard is CustomKeyboard)
                {
                    switch (value)
                    {
                        case KeyboardTypes.CapitalizeAll:
                            Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                            break;
                        case KeyboardTypes.CapitalizeSentences:
                            Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
                            break;
                        case KeyboardTypes.CapitalizeWords:
                            Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord);
                            break;
                    }
                }
                CapitaliseText(this, null);
            }
        }

        /// <summary>
        /// Switches the field on or off; a disabled field is shown grey.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            Opacity = enabled ? 1 : 0.6;
        }

        private void CapitaliseText(object sender, TextChangedEventArgs e)
        {
            if (keyboardType == KeyboardTypes.CapitalizeAll && !string.IsNullOrEmpty(Text) && Text != Text.ToUpper())
            {
                Text = Text.ToUpper();
            }
        }

        private void OnFocused(object sender, FocusEventArgs e)
        {
            // Remembered so the keyboard can be closed before a picker list opens.
            Globals.LastEntry = this;
        }

        private static void HandleEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((IxsaNiaEntry)bindable).SetEnabled((bool)newValue);
        }
    }
}
