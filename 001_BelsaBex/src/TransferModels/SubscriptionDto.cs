/*
 * Holds subscription details and audit entries. An audit entry stores both the raw change time and
 * a display string. A subscription marks app-store purchases with a flag that defaults to false.
 */
using System;

namespace BelsaBex.TransferModels
{
    public class SubscriptionAuditDto
    {
        public DateTime ChangeDate { get; set; }
        public string AuditDateDisplay { get; set; }
        /// <summary>
        /// The property name is used as it stands, and renaming it would change the name it
        /// serialises under.
        /// </summary>
        public string Changeype { get; set; }
        public string UserEmail { get; set; }
        public string Description { get; set; }

    }
    public class SubscriptionDto
    {
        public DateTime DateStart { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string? PaypalAccountEmail { get; set; }
        public int Quantity { get; set; }
        public string ExternalOrderId { get; set; }
        public bool NoSubscription { get; set; }
        /// <summary>
        /// This is false unless set, so a subscription built without it counts as not from an app
        /// store.
        /// </summary>
        public bool IsAppStoreSubscription { get; set; } = false;
    }
}
