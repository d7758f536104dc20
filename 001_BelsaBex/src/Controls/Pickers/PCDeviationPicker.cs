using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Type of an emergency lighting deviation (Design, Installation, Verification). The list may
    /// be narrowed to the types of the checklist item; with one type or none there is nothing to
    /// choose, so the picker is switched off. WhiteBackground keeps it white, as in the
    /// deviations list, instead of the usual field colour.
    /// </summary>
    public class PCDeviationPicker : PCPicker
    {
        public static readonly BindableProperty WhiteBackgroundProperty =
            BindableProperty.Create(nameof(WhiteBackground), typeof(bool), typeof(PCDeviationPicker), false, propertyChanged: (b, o, n) => ((PCDeviationPicker)b).CheckEnabled());

        public PCDeviationPicker()
        {
            ItemSource = ListHelper.DeviationTypes;
            SelectOnly = true;
        }

        public bool WhiteBackground
        {
            get => (bool)GetValue(WhiteBackgroundProperty);
            set => SetValue(WhiteBackgroundProperty, value);
        }

        public void CheckEnabled()
        {
            IsEnabled = ItemSource != null && ItemSource.Count > 1;
            if (IsEnabled && WhiteBackground)
            {
                BackgroundColor = Colors.White;
            }
        }
    }
}
