namespace BelsaBex.Controls
{
    /// <summary>
    /// A tick box for the answers "Yes", "No", "NA" and "LIM". Each tap moves Value to the next
    /// allowed answer in that order and then back to blank; a radio button toggles between blank
    /// and its one answer (the page clears the other buttons of its group). The box shows ✓, ✗,
    /// N/A or LIM.
    /// </summary>
    public class IxsaNiaValueButton : ContentView
    {
        public const string YES = "Yes";
        public const string NO = "No";
        public const string NA = "NA";
        public const string LIM = "LIM";

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(IxsaNiaValueButton), "", BindingMode.TwoWay, propertyChanged: HandleValueChanged);

        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(IxsaNiaValueButton), true, propertyChanged: HandleEnabledChanged);

        public static readonly BindableProperty AllowsYesProperty =
            BindableProperty.Create(nameof(AllowsYes), typeof(bool), typeof(IxsaNiaValueButton), false);

        public static readonly BindableProperty AllowsNoProperty =
            BindableProperty.Create(nameof(AllowsNo), typeof(bool), typeof(IxsaNiaValueButton), false);

        public static readonly BindableProperty AllowsNaProperty =
            BindableProperty.Create(nameof(AllowsNa), typeof(bool), typeof(IxsaNiaValueButton), false);

        public static readonly BindableProperty AllowsLimProperty =
            BindableProperty.Create(nameof(AllowsLim), typeof(bool), typeof(IxsaNiaValueButton), false);

        public static readonly BindableProperty IsRadioProperty =
            BindableProperty.Create(nameof(IsRadio), typeof(bool), typeof(IxsaNiaValueButton), false, propertyChanged: HandleValueChanged);

        private readonly Label ValueLabel;

        /// <summary>
        /// Raised after every change of Value, whether tapped or set.
        /// </summary>
        public event EventHandler OnValueChanged;

        public IxsaNiaValueButton()
        {
            WidthRequest = 40;
            HeightRequest = 30;
            BackgroundColor = Color.FromArgb("#E9EEF5");
            ValueLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true
            };
            Content = ValueLabel;
            ValueLabel.Text = DisplayText(Value, IsRadio);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Tap();
            GestureRecognizers.Add(tap);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public bool AllowsYes
        {
            get => (bool)GetValue(AllowsYesProperty);
            set => SetValue(AllowsYesProperty, value);
        }

        public bool AllowsNo
        {
            get => (bool)GetValue(AllowsNoProperty);
            set => SetValue(AllowsNoProperty, value);
        }

        public bool AllowsNa
        {
            get => (bool)GetValue(AllowsNaProperty);
            set => SetValue(AllowsNaProperty, value);
        }

        public bool AllowsLim
        {
            get => (bool)GetValue(AllowsLimProperty);
            set => SetValue(AllowsLimProperty, value);
        }

        public bool IsRadio
        {
            get => (bool)GetValue(IsRadioProperty);
            set => SetValue(IsRadioProperty, value);
        }

        /// <summary>
        /// The circuit field a flood-fill button stands for.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// The answers this button may hold, in tap order.
        /// </summary>
        public List<string> AllowedValues
        {
            get
            {
                var values = new List<string>();
                if (AllowsYes) values.Add(YES);
                if (AllowsNo) values.Add(NO);
                if (AllowsNa) values.Add(NA);
                if (AllowsLim) values.Add(LIM);
                return values;
            }
        }

        /// <summary>
        /// The answer a tap gives: the next allowed one after the current value, or blank after
        /// the last. A disabled button keeps its value.
        /// </summary>
        public string NextValue()
        {
            var values = AllowedValues;
            if (!IsEnabled || !Enabled || values.Count == 0)
            {
                return Value;
            }
            if (IsRadio)
            {
                return string.IsNullOrEmpty(Value) ? values[0] : "";
            }
            // A value that is not allowed (or blank) starts the cycle again at the first answer.
            int index = values.IndexOf(Value ?? "");
            return index + 1 < values.Count ? values[index + 1] : "";
        }

        public void Tap()
        {
            Value = NextValue();
        }

        /// <summary>
        /// The text shown for an answer.
        /// </summary>
        public static string DisplayText(string value, bool radio)
        {
            if (string.IsNullOrEmpty(value))
            {
                return radio ? "○" : "";
            }
            if (radio)
            {
                return "●";
            }
            switch (value)
            {
                case YES:
                    return "✓";
                case NO:
                    return "✗";
                case NA:
                    return "N/A";
                default:
                    return value;
            }
        }

        private static void HandleValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (IxsaNiaValueButton)bindable;
            button.ValueLabel.Text = DisplayText(button.Value, button.IsRadio);
            if (oldValue != newValue && newValue is string)
            {
                button.OnValueChanged?.Invoke(button, EventArgs.Empty);
            }
        }

        private static void HandleEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((IxsaNiaValueButton)bindable).Opacity = (bool)newValue ? 1 : 0.5;
        }
    }
}
