/*
 * Holds state for a subscription screen: a collection of in-app billing products, a row height,
 * and visibility flags for back, logout, subscriptions and portal. Products, ShowSubscriptions and
 * ShowPortal call Changed only on a real change. RowHeight, ShowBack and ShowLogout never call it,
 * so setting them after binding raises nothing.
 */
using Microsoft.Maui.Storage;
using Plugin.InAppBilling;
using System.Collections.ObjectModel;

namespace BelsaBex.ViewModels.Account
{
    public class SubscriptionViewModel : NotifyBase
    {
        public int RowHeight {  get; set; }

        private ObservableCollection<InAppBillingProduct> products = new ObservableCollection<InAppBillingProduct>();
        public ObservableCollection<InAppBillingProduct> Products
        {
            get
            {
                return products;
            }
            set
            {
                // Compares references, so assigning the same collection instance raises nothing.
                // Adding or removing items goes through the ObservableCollection's own change
                // events, not this property.
                if (value != products)
                {
                    products = value;
                    Changed("Products");
                }
            }
        }

        public bool ShowBack { get; set; }
        public bool ShowLogout { get; set; }
        public bool _showSubscriptions = false;
        public bool ShowSubscriptions { 
            get
            {
                return _showSubscriptions;
            }
            set
            {
                // Starts false, so the subscriptions stay hidden until this is set true; the
                // _showPortal field likewise defaults to false.
                if(value !=  _showSubscriptions)
                {
                    _showSubscriptions = value;
                    Changed("ShowSubscriptions");
                }
            }
        }
        public bool _showPortal;
        public bool ShowPortal { 
            get
            {
                return _showPortal;
            }
            set
            {
                if(value != _showPortal)
                {
                    _showPortal = value;
                    Changed("ShowPortal");
                }
            }
        }
    }
}
