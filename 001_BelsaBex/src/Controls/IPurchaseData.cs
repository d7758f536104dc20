/*
 * Contract with one parameterless call that returns purchase data as a string.
 */
namespace BelsaBex.Controls
{
    public interface IPurchaseData
    {
        string PurchaseData();
    }
}
