/*
 * Registers, logs in, logs out, deletes accounts, checks in, and changes or resets passwords
 * through DataService, keeping the session in the AppSettings key-value store. A successful
 * register or login writes access_key, username and expiry, and later calls read them back to
 * build their requests. Login also ties the session to a local UserProfile row keyed by
 * registration date. It then copies server settings into AppSettings, with different overwrite
 * rules depending on whether the engineer may change settings. LogUserOut reads the stored key and
 * username before clearing the store, so that order must be kept.
 */
using BelsaBex.Controls;
using BelsaBex.TransferModels;

namespace BelsaBex.Helpers
{
    public static class UserManager
    {
        /// <summary>
        /// Uses the email as the username. A null reply from DataService.Register becomes a failure
        /// result with a connection message, so callers always get a non-null result. Unlike
        /// LogUserIn, it stores no registration_date and creates no UserProfile.
        /// </summary>
        public static async Task<RegisterResponseModel> RegisterUser(string firstname, string lastname, string email, string password, MyDeviceInfo info)
        {
            RegisterModel model = new RegisterModel();

            model.device_name = info.DeviceName;
            model.first_name = firstname;
            model.last_name = lastname;
            model.model = info.DeviceModel;
            model.os_version = info.OSVersion;
            model.platform = info.Platform;
            model.password = password;
            model.username = email;
            model.app_version = info.AppVersion;

            RegisterResponseModel? result = await DataService.Register(model);

            if (result == null)
            {
                result = new RegisterResponseModel();
                result.success = false;
                result.error_message = "There has been a problem connecting to the server. Please make sure you have an internet connection and try again.";
                return result;
            }

            if (result.success)
            {
                // Session values are written only on success; first and last name come from the
                // request model, not the server reply.
                AppSettings.SetSetting("access_key", result.access_key);
                AppSettings.SetSetting("username", model.username);
                AppSettings.SetSetting("expiry", result.expiry);
                AppSettings.SetSetting("load_content", "true");
                AppSettings.SetSetting("first_name", model.first_name);
                AppSettings.SetSetting("last_name", model.last_name);
            }

            return result;
        }

        /// <summary>
        /// Finds the local profile whose RegistrationDate exactly equals regDate, or creates one,
        /// and sets Globals.UserProfile in both cases.
        /// </summary>
        public static void CreateOrGetUserProfile(DateTime regDate)
        {
            // Matching is exact DateTime equality, so regDate must equal the stored value
            // precisely; any other value leads to a new profile.
            IxsaNia.Models.UserProfile? userProfile = AppSettings.Database.Table<IxsaNia.Models.UserProfile>().Where(e => e.RegistrationDate == regDate).FirstOrDefault();

            if (userProfile == null)
            {
                // create it
                userProfile = new IxsaNia.Models.UserProfile();
                userProfile.RegistrationDate = regDate;
                // Save runs before the updates below, which use userProfile.id as the owner value.
                userProfile.Save(true, true);
                // assign any existing items that have no LocalUserId to this new user profile.
                AppSettings.Database.Execute("Update Certificate SET LocalUserId = ? WHERE LocalUserId = 0 OR LocalUserId IS NULL", userProfile.id);
                AppSettings.Database.Execute("Update Client SET LocalUserId = ? WHERE LocalUserId = 0 OR LocalUserId IS NULL", userProfile.id);
                AppSettings.Database.Execute("Update Installation SET LocalUserId = ? WHERE LocalUserId = 0 OR LocalUserId IS NULL", userProfile.id);
                AppSettings.Database.Execute("Update Contractor SET LocalUserId = ? WHERE LocalUserId = 0 OR LocalUserId IS NULL", userProfile.id);
                AppSettings.Database.Execute("Update Engineer SET LocalUserId = ? WHERE LocalUserId = 0 OR LocalUserId IS NULL", userProfile.id);
                Globals.UserProfile = userProfile;
            }
            else
            {
                // When the global last_cert_synced is empty, the per-profile keys are moved into
                // the global ones. Example: with profile id 3 and last_cert_synced_3 set,
                // last_cert_synced_3 and last_updated_3 are copied to last_cert_synced and
                // last_updated, then blanked so the copy happens once.
                Globals.UserProfile = userProfile;
                // Extra check for user profile specific last_cert_synced and last_updated shared pref

                if (string.IsNullOrEmpty(AppSettings.GetSetting("last_cert_synced")))
                {
                    if (!string.IsNullOrEmpty(AppSettings.GetSetting("last_cert_synced_" + Globals.UserProfile.id.ToString())))
                    {
                        AppSettings.SetSetting("last_cert_synced", AppSettings.GetSetting("last_cert_synced_" + Globals.UserProfile.id.ToString()));
                        AppSettings.SetSetting("last_updated", AppSettings.GetSetting("last_updated_" + Globals.UserProfile.id.ToString()));
                        AppSettings.SetSetting("last_cert_synced_" + Globals.UserProfile.id.ToString(), "");
                        AppSettings.SetSetting("last_updated_" + Globals.UserProfile.id.ToString(), "");
                    }
                }
            }
        }

        /// <summary>
        /// Fails early with no server call when there is no internet access. force selects
        /// DataService.ForceLogin instead of Login. A null reply becomes a failure result. A
        /// success with already_logged_in set is returned without storing anything.
        /// </summary>
        public static async Task<LoginResponseModel> LogUserIn(string username, string password, MyDeviceInfo info, bool force = false)
        {
            LoginModel model = new LoginModel();

            model.device_name = info.DeviceName;
            model.model = info.DeviceModel;
            model.os_version = info.OSVersion;
            model.password = password;
            model.platform = info.Platform;
            model.username = username;
            model.app_version = info.AppVersion;
            model.trial_mode_version = 1;

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                LoginResponseModel r = new LoginResponseModel();
                r.success = false;
                r.error_message = "You are not connected to internet.";
                return r;
            }
            // This initial value is replaced in both branches below.
            var result = new LoginResponseModel();
            if (!force)
                result = await DataService.Login(model);
            else
                result = await DataService.ForceLogin(model);

            if (result == null)
            {
                result = new LoginResponseModel();
                result.success = false;
                result.error_message = "Connection to remote server has failed.";
            }

            // Only a fresh successful login touches settings; every other outcome falls through to
            // the return with stored values unchanged.
            if (result.success && !result.already_logged_in)
            {
                AppSettings.SetSetting("access_key", result.access_key);
                AppSettings.SetSetting("username", model.username);
                AppSettings.SetSetting("expiry", result.expiry);
                AppSettings.SetSetting("load_content", "true");
                // The same string is parsed with DateTime.Parse for the profile lookup. A missing
                // or unparsable value throws out of this method after the keys above have already
                // been saved.
                AppSettings.SetSetting("registration_date", result.registration_date);
                AppSettings.SetSetting("trial_mode", result.trial_mode.ToString());
                AppSettings.SetSetting("engineer", result.CurrentRole);

                //create or get userProfile
                CreateOrGetUserProfile(DateTime.Parse(result.registration_date));
                var userProfile = AppSettings.GetSetting("load_content");

                //  saved additional settings
                if (result.Settings != null)
                {
                    // When the engineer may not change settings, server values replace local ones.
                    // The exceptions are ref_next_number, kept once set, and the two sync options,
                    // kept once auto_sync_prompt_accepted is "Yes".
                    if (!result.Settings.EngineerCanChangeSettings)
                    {
                        AppSettings.SetSetting("primary_color", result.Settings.PrimaryColor);
                        if (!string.IsNullOrEmpty(result.Settings.PrimaryColor))
                        {
                            // Example: "rgb(12,34,56)" splits into "rgb(12", "34" and "56)",
                            // giving red 12, green 34 and blue 56 after the prefix and ")" are
                            // removed. Fewer than three comma-separated parts throws
                            // IndexOutOfRangeException.
                            var RGB = result.Settings.PrimaryColor.Split(',')[0]?.Replace("rgb(", "");
                            var RGB1 = result.Settings.PrimaryColor.Split(',')[1];
                            var RGB2 = result.Settings.PrimaryColor.Split(',')[2].Replace(")", "");
                            AppSettings.SetSetting("primary_red", RGB);
                            AppSettings.SetSetting("primary_green", RGB1);
                            AppSettings.SetSetting("primary_blue", RGB2);
                        }
                        AppSettings.SetSetting("pdf_template", result.Settings.TableHeaderColor.ToUpper());
                        // Flags are stored as "Yes" or an empty string;
                        // IncreaseAutoCertNumbersIfRequired tests for "Yes".
                        AppSettings.SetSetting("auto_ref", result.Settings.AutoGenerateCertNumber ? "Yes" : "");

                        // Keeping an existing counter stops a repeat login from restarting
                        // certificate numbering.
                        if (string.IsNullOrEmpty(AppSettings.GetSetting("ref_next_number")))
                        {
                            AppSettings.SetSetting("ref_next_number", result.Settings.NextCertNumber.ToString());
                        }

                        AppSettings.SetSetting("ref_prefix", result.Settings.CertNumberPrefix);
                        AppSettings.SetSetting("ref_suffix", result.Settings.CertNumberSuffix);
                        if (AppSettings.GetSetting("auto_sync_prompt_accepted") != "Yes")
                        {
                            AppSettings.SetSetting("auto_cloud_sync", result.Settings.AutomaticCloudSync ? "Yes" : "");
                            AppSettings.SetSetting("sync_over_wifi", result.Settings.SyncOverWifi ? "Yes" : "");
                        }

                        AppSettings.SetSetting("engineer_change_settings", result.Settings.EngineerCanChangeSettings ? "true" : "false");
                    }
                    else
                    {
                        // can still save colours if ok

                        if (string.IsNullOrEmpty(AppSettings.GetSetting("primary_color")))
                        {
                            // In this branch local values win, and a server value fills a key only
                            // when the key is unset. Here that means empty for primary_color. For
                            // the ref and sync keys below it means empty or equal to the key's own
                            // name.
                            AppSettings.SetSetting("primary_color", result.Settings.PrimaryColor);
                            if (!string.IsNullOrEmpty(result.Settings.PrimaryColor))
                            {
                                var RGB = result.Settings.PrimaryColor.Split(',')[0]?.Replace("rgb(", "");
                                var RGB1 = result.Settings.PrimaryColor.Split(',')[1];
                                var RGB2 = result.Settings.PrimaryColor.Split(',')[2].Replace(")", "");
                                AppSettings.SetSetting("primary_red", RGB);
                                AppSettings.SetSetting("primary_green", RGB1);
                                AppSettings.SetSetting("primary_blue", RGB2);
                            }
                        }
                        // pdf_template is overwritten from the server in both branches, whatever
                        // its local value.
                        AppSettings.SetSetting("pdf_template", result.Settings.TableHeaderColor.ToUpper());
                        // Once auto_ref is "Yes" locally it stays; otherwise the server flag is
                        // applied on every login.
                        if (AppSettings.GetSetting("auto_ref") != "Yes")
                        {
                            AppSettings.SetSetting("auto_ref", result.Settings.AutoGenerateCertNumber ? "Yes" : "");

                        }
                        // A stored value equal to the key name counts as unset. Example:
                        // ref_next_number holding "ref_next_number" is replaced by the server's
                        // NextCertNumber.
                        if (string.IsNullOrEmpty(AppSettings.GetSetting("ref_next_number")) || AppSettings.GetSetting("ref_next_number") == "ref_next_number")
                        {
                            AppSettings.SetSetting("ref_next_number", result.Settings.NextCertNumber.ToString());

                        }

                        if (string.IsNullOrEmpty(AppSettings.GetSetting("ref_prefix")) || AppSettings.GetSetting("ref_prefix") == "ref_prefix")
                        {
                            AppSettings.SetSetting("ref_prefix", result.Settings.CertNumberPrefix);

                        }

                        if (string.IsNullOrEmpty(AppSettings.GetSetting("ref_suffix")) || AppSettings.GetSetting("ref_suffix") == "ref_suffix")
                        {
                            AppSettings.SetSetting("ref_suffix", result.Settings.CertNumberSuffix);

                        }

                        if (string.IsNullOrEmpty(AppSettings.GetSetting("auto_cloud_sync")) || AppSettings.GetSetting("auto_cloud_sync") == "auto_cloud_sync")
                        {
                            AppSettings.SetSetting("auto_cloud_sync", result.Settings.AutomaticCloudSync ? "Yes" : "");

                        }

                        if (string.IsNullOrEmpty(AppSettings.GetSetting("sync_over_wifi")) || AppSettings.GetSetting("sync_over_wifi") == "sync_over_wifi")
                        {
                            AppSettings.SetSetting("sync_over_wifi", result.Settings.SyncOverWifi ? "Yes" : "");

                        }

                        if (string.IsNullOrEmpty(AppSettings.GetSetting("engineer_change_settings")) || AppSettings.GetSetting("engineer_change_settings") == "engineer_change_settings")
                        {
                            AppSettings.SetSetting("engineer_change_settings", result.Settings.EngineerCanChangeSettings ? "true" : "false");
                        }
                    }
                }
            }

            // Failures and already-logged-in replies come back here unchanged for the caller to
            // inspect.
            return result;


        }

        /// <summary>
        /// Local settings are cleared and LastCheckin and LastSync reset to DateTime.MinValue
        /// before any server call, so local logout happens whatever the server reply. The server is
        /// called only when tellServer is true; otherwise null is returned.
        /// </summary>
        public static async Task<WSResult?> LogUserOut(bool tellServer = false)
        {
            LogoutModel lm = new LogoutModel();
            lm.AccessKey = AppSettings.GetSetting("access_key");
            lm.Username = AppSettings.GetSetting("username");

            AppSettings.ClearSettings();

            AppSettings.LastCheckin = DateTime.MinValue;
            AppSettings.LastSync = DateTime.MinValue;

            if (tellServer)
            {

                return await DataService.Logout(lm);

            }
            else
                return null;
        }

        /// <summary>
        /// Sends the stored access key and username; local settings are not changed here.
        /// </summary>
        public static async Task<WSResult?> DeleteAccount()
        {
            LogoutModel lm = new LogoutModel();
            lm.AccessKey = AppSettings.GetSetting("access_key");
            lm.Username = AppSettings.GetSetting("username");
            return await DataService.DeleteAccount(lm);

        }

        /// <summary>
        /// Reports the app version and the requested action with the stored access key, and returns
        /// the action the server asks for.
        /// </summary>
        public static async Task<CheckinAction> CheckUserIn(MyDeviceInfo info, CheckinAction action = CheckinAction.NO_ACTION)
        {
            var result = await DataService.CheckIn(new CheckinModel
            {
                access_key = AppSettings.GetSetting("access_key"),
                app_version = info.AppVersion,
                action = action,

            });

            // With no reply, the stored expiry decides: an expiry earlier than DateTime.Now yields
            // LOGOUT_REQUIRED. An empty or unparsable expiry, or one not yet passed, yields
            // NO_ACTION.
            if (result == null)
            {
                string expiry = AppSettings.GetSetting("expiry");
                DateTime expDt = DateTime.MinValue;
                if (DateTime.TryParse(expiry, out expDt))
                {
                    if (DateTime.Parse(expiry) < DateTime.Now)
                    {
                        return CheckinAction.LOGOUT_REQUIRED;
                    }
                    else
                    {
                        return CheckinAction.NO_ACTION;
                    }
                }
                else
                {
                    return CheckinAction.NO_ACTION;
                }
            }
            else
            {
                // A reply refreshes expiry, is_paypal (lower-cased) and trial_mode from the
                // server.
                AppSettings.SetSetting("expiry", result.expiry_date);
                AppSettings.SetSetting("is_paypal", result.IsPayPal.ToString().ToLower());
                AppSettings.SetSetting("trial_mode", result.IsTrial.ToString());
                return result.action;
            }
        }

        /// <summary>
        /// Requires the stored access_key from a prior login or registration.
        /// </summary>
        public static async Task<ChangePasswordResponseModel> ChangePassword(string old_pass, string new_pass)
        {
            return await DataService.ChangePassword(new ChangePasswordModel
            {
                new_password = new_pass,
                old_password = old_pass,
                access_key = AppSettings.GetSetting("access_key")
            });
        }

        /// <summary>
        /// Needs no stored session; only the email is sent as the username.
        /// </summary>
        public static async Task<ForgotPasswordResponseModel> ForgotPassword(string email)
        {
            return await DataService.ForgotPassword(new ForgotPasswordModel
            {
                username = email
            });
        }
    }
}
