/*
 * Holds the registration request, which includes its own validation, and the server's reply.
 * Validate returns the first problem it finds as a message, or an empty string when every check
 * passes, so callers test the result for emptiness.
 */
using System;

namespace BelsaBex.TransferModels
{
    public class RegisterModel
    {
        public string username { get; set; }
        public string password { get; set; }
        public string device_name { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string platform { get; set; }
        public string model { get; set; }
        public string os_version { get; set; }
        public string app_version { get; set; }
        /// <summary>
        /// The checks run in a fixed order: username, then the password fields only when
        /// validate_password is true, then first name and last name. For example, a 10-character
        /// password with a different confirmation returns "Passwords do not match" before the name
        /// checks run.
        /// </summary>
        public string Validate(bool validate_password = false, string password_conf = "")
        {
            if (String.IsNullOrEmpty(username))
            {
                return "Email is required.";
            }
            // With the default arguments, the password and its confirmation are never checked.
            if (validate_password)
            {
                if (String.IsNullOrEmpty(password))
                {
                    return "Password is required";
                }
                else if (password.Length < 8)
                {
                    return "Password must be at least 8 characters long";
                }
                else if (String.IsNullOrEmpty(password_conf))
                {
                    return "Re-enter Password is required";
                }
                else if (password_conf != password)
                {
                    return "Passwords do not match";
                }
            }
            if (String.IsNullOrEmpty(first_name))
            {
                return "First name is required";
            }
            if (String.IsNullOrEmpty(last_name))
            {
                return "Last name is required";
            }
            return "";
        }
    }

    public class RegisterResponseModel
    {
        public bool success { get; set; }
        public string access_key { get; set; }
        public string expiry { get; set; }
        public string? error_message { get; set; }
    }
}
