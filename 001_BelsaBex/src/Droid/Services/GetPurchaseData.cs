/*
 * Implements IPurchaseData on Android by returning an empty string.
 */
using BelsaBex.Controls;
using BelsaBex.Droid.Services;

namespace BelsaBex.Droid.Services
{
    public class GetPurchaseData : IPurchaseData
    {
        public string PurchaseData()
        {
            return "";
        }
    }
}
