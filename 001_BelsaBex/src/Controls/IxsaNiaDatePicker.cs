namespace BelsaBex.Controls
{
    /// <summary>
    /// The date picker inside PCDatePicker, showing dates the UK way.
    /// </summary>
    public class IxsaNiaDatePicker : DatePicker
    {
        public IxsaNiaDatePicker()
        {
            Format = "dd/MM/yyyy";
            FontSize = 12;
            TextColor = Colors.Black;
        }
    }
}
