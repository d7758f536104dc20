namespace BelsaBex.Controls
{
    /// <summary>
    /// The RCD disconnection time at 5 IΔn; a unit entry on a numeric keyboard.
    /// </summary>
    public class IxsaNiaMaxDiscTimeUnitEntry : IxsaNiaUnitEntry
    {
        public IxsaNiaMaxDiscTimeUnitEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
