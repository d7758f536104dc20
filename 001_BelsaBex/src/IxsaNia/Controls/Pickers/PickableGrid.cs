/*
 * An empty Grid subclass that gives pickers their own grid type.
 */
namespace IxsaNia.Controls.Pickers
{
    public class PickableGrid : Grid
    {
    }
}
