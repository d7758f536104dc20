namespace BelsaBex.Controls
{
    /// <summary>
    /// The comment field of an inspection schedule row.
    /// </summary>
    public class IxsaNiaScheduleEntry : IxsaNiaEntry
    {
        public IxsaNiaScheduleEntry()
        {
            BackgroundColor = Colors.White;
        }
    }
}
