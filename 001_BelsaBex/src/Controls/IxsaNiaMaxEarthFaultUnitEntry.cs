namespace BelsaBex.Controls
{
    /// <summary>
    /// The measured earth fault loop impedance field. When the field loses focus after its text
    /// was changed, MaxZsExceeded is raised so the page can compare the reading with the maximum
    /// Zs and warn.
    /// </summary>
    public class IxsaNiaMaxEarthFaultUnitEntry : IxsaNiaUnitEntry
    {
        private bool textChanged;

        public event EventHandler MaxZsExceeded;

        public IxsaNiaMaxEarthFaultUnitEntry()
        {
            Entry.Focused += (s, e) => textChanged = false;
            Entry.TextChanged += (s, e) =>
            {
                if (e.OldTextValue != e.NewTextValue)
                {
                    textChanged = true;
                }
            };
            Entry.Unfocused += EntryUnfocused;
        }

        private void EntryUnfocused(object sender, FocusEventArgs e)
        {
            if (textChanged)
            {
                textChanged = false;
                MaxZsExceeded?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
