namespace BelsaBex.Helpers
{
    /// <summary>
    /// Joins a protective device and its type into the one text shown in the circuit schedule, as
    /// the board does for its supply device ("60898 MCB" and "B" give "60898 MCB B").
    /// </summary>
    public static class CompositeCircuitType
    {
        /// <summary>
        /// Blank parts are left out, so a device with no type prints alone and two blanks give "".
        /// </summary>
        public static string MakeComposite(string device, string type)
        {
            return string.Join(" ", new[] { device, type }.Where(e => !string.IsNullOrWhiteSpace(e)).Select(e => e.Trim()));
        }
    }
}
