/*
 * A login request carries credentials and device details. The reply carries the access key,
 * expiry, subscription and trial flags, the current role and optional app settings.
 */
namespace BelsaBex.TransferModels
{
    public class LoginModel
    {
        public string username { get; set; }
        public string password { get; set; }
        public string device_name { get; set; }
        public string platform { get; set; }
        public string model { get; set; }
        public string os_version { get; set; }
        public string app_version { get; set; }
        /// <summary>
        /// This is an integer, not text like the other request fields. It stays 0 unless set.
        /// </summary>
        public int trial_mode_version { get; set; }
    }

    public class LoginResponseModel
    {
        public bool success { get; set; }
        public string access_key { get; set; }
        /// <summary>
        /// Expiry and both registration dates come back as strings, so callers must parse them
        /// before comparing.
        /// </summary>
        public string expiry { get; set; }
        public bool already_logged_in { get; set; }
        public bool needs_subscription { get; set; }
        /// <summary>
        /// This is the only reply field declared nullable.
        /// </summary>
        public string? error_message { get; set; }
        public string registration_date { get; set; }
        public string companyRegistrationDate { get; set; }
        public string CurrentRole { get; set; }
        public bool trial_mode { get; set; }
        public BelsaBex.TransferModels.AppSettingDto Settings { get; set; }
    }
}
