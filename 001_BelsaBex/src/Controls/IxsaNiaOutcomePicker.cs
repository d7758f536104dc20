using BelsaBex.Enums;
using BelsaBex.Models;

namespace BelsaBex.Controls
{
    /// <summary>
    /// Chooses the outcome code of an inspection schedule item or an observation. The choices
    /// follow the certificate type: a periodic report (EICR, DEICR) rates items ✓, C1, C2, C3,
    /// FI, NV, LIM or N/A; an installation or minor works certificate rates them ✓, ✗, LIM or
    /// N/A; with no type (an observation) the codes are C1, C2, C3 and FI. AllowX and AllowNote
    /// add the X and Note codes of the 2022 forms. A blank choice clears the outcome.
    /// </summary>
    public class IxsaNiaOutcomePicker : ContentView
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(ScheduleResult), typeof(IxsaNiaOutcomePicker), ScheduleResult.Blank, BindingMode.TwoWay, propertyChanged: HandleValueChanged);

        public static readonly BindableProperty ItemProperty =
            BindableProperty.Create(nameof(Item), typeof(schedule_item), typeof(IxsaNiaOutcomePicker));

        public static readonly BindableProperty AllowXProperty =
            BindableProperty.Create(nameof(AllowX), typeof(bool), typeof(IxsaNiaOutcomePicker), false, propertyChanged: HandleChoicesChanged);

        public static readonly BindableProperty AllowNoteProperty =
            BindableProperty.Create(nameof(AllowNote), typeof(bool), typeof(IxsaNiaOutcomePicker), false, propertyChanged: HandleChoicesChanged);

        public static readonly BindableProperty CertTypeProperty =
            BindableProperty.Create(nameof(CertType), typeof(CertificateType?), typeof(IxsaNiaOutcomePicker), null, propertyChanged: HandleChoicesChanged);

        private readonly Picker OutcomeList;

        private List<ScheduleResult> choices = new List<ScheduleResult>();

        /// <summary>
        /// True while the list is being filled or set from Value, so only a user's pick raises
        /// OnPickerSelected.
        /// </summary>
        private bool updating;

        /// <summary>
        /// Raised after the user picks an outcome; Value already holds it.
        /// </summary>
        public event EventHandler OnPickerSelected;

        public IxsaNiaOutcomePicker()
        {
            BackgroundColor = Color.FromArgb("#E9EEF5");
            OutcomeList = new Picker
            {
                FontSize = 12,
                TextColor = Colors.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                Title = "Outcome"
            };
            OutcomeList.SelectedIndexChanged += OutcomeSelected;
            Content = OutcomeList;
            SetChoices();
        }

        public ScheduleResult Value
        {
            get => (ScheduleResult)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public schedule_item Item
        {
            get => (schedule_item)GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        public bool AllowX
        {
            get => (bool)GetValue(AllowXProperty);
            set => SetValue(AllowXProperty, value);
        }

        public bool AllowNote
        {
            get => (bool)GetValue(AllowNoteProperty);
            set => SetValue(AllowNoteProperty, value);
        }

        public CertificateType? CertType
        {
            get => (CertificateType?)GetValue(CertTypeProperty);
            set => SetValue(CertTypeProperty, value);
        }

        /// <summary>
        /// The outcomes offered, in list order.
        /// </summary>
        public IReadOnlyList<ScheduleResult> Choices => choices;

        public static List<ScheduleResult> ChoicesFor(CertificateType? certType, bool allowX, bool allowNote)
        {
            var list = new List<ScheduleResult> { ScheduleResult.Blank };
            switch (certType)
            {
                case null:
                    list.AddRange(new[] { ScheduleResult.C1, ScheduleResult.C2, ScheduleResult.C3, ScheduleResult.FI });
                    break;
                case CertificateType.EICR:
                case CertificateType.DEICR:
                    list.AddRange(new[] { ScheduleResult.Pass, ScheduleResult.C1, ScheduleResult.C2, ScheduleResult.C3, ScheduleResult.FI, ScheduleResult.NV, ScheduleResult.LIM, ScheduleResult.NA });
                    break;
                default:
                    list.AddRange(new[] { ScheduleResult.Pass, ScheduleResult.Fail, ScheduleResult.LIM, ScheduleResult.NA });
                    break;
            }
            if (allowX) list.Add(ScheduleResult.X);
            if (allowNote) list.Add(ScheduleResult.Note);
            return list;
        }

        /// <summary>
        /// The text shown for an outcome in the list.
        /// </summary>
        public static string DisplayText(ScheduleResult result)
        {
            switch (result)
            {
                case ScheduleResult.Blank:
                    return "";
                case ScheduleResult.Pass:
                    return "✓";
                case ScheduleResult.Fail:
                    return "✗";
                case ScheduleResult.NA:
                    return "N/A";
                default:
                    return result.ToString();
            }
        }

        private void SetChoices()
        {
            updating = true;
            choices = ChoicesFor(CertType, AllowX, AllowNote);
            OutcomeList.ItemsSource = choices.Select(DisplayText).ToList();
            OutcomeList.SelectedIndex = choices.IndexOf(Value);
            updating = false;
        }

        private void OutcomeSelected(object sender, EventArgs e)
        {
            if (updating || OutcomeList.SelectedIndex < 0)
            {
                return;
            }
            var picked = choices[OutcomeList.SelectedIndex];
            if (picked != Value)
            {
                Value = picked;
                OnPickerSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void HandleValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (IxsaNiaOutcomePicker)bindable;
            var index = picker.choices.IndexOf((ScheduleResult)newValue);
            if (picker.OutcomeList.SelectedIndex != index)
            {
                picker.updating = true;
                picker.OutcomeList.SelectedIndex = index;
                picker.updating = false;
            }
        }

        private static void HandleChoicesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((IxsaNiaOutcomePicker)bindable).SetChoices();
        }
    }
}
