/*
 * Ten actions numbered 0 to 9. NO_ACTION is 0, so it is the default for an unset value.
 */
namespace BelsaBex.TransferModels
{
    public enum CheckinAction
    {
        NO_ACTION,

        LOGOUT_REQUIRED,

        CHANGE_PASSWORD,

        LOCKOUT_WARNING,

        LOCKOUT_ACTIVE,

        SUBSCRIPTION_NEEDED,

        CLEAR_DEVICE,

        TERMS_ACCEPTED,

        INVALID_ACCESSKEY,

        SEATING_REQUIRED
    }
}
