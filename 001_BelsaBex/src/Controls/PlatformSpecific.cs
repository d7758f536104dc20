/*
 * Supplies per-platform image resource names and UI strings through static getters that check
 * DeviceInfo.Platform on every read; nothing is cached. Image names get a ".png" suffix on WinUI
 * and stay bare on every other platform, so "code_pass" is returned elsewhere and "code_pass.png"
 * on WinUI. A few members are fixed strings that do not vary by platform. PathSeparator and
 * SelectImage replace their whole value on WinUI.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace BelsaBex.Controls
{
    public static class PlatformSpecific
    {
        /// <summary>
        /// Each checkbox getter follows one pattern: start from a base name and append the
        /// extension only on WinUI, so a new image entry needs only a new base name in the same
        /// shape.
        /// </summary>
        public static string CheckboxTick
        {
            get
            {
                string temp = "checkbox_tick";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string CheckboxNA
        {
            get
            {
                string temp = "checkbox_na";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string CheckboxCross
        {
            get
            {
                string temp = "checkbox_cross";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string CheckboxLIM
        {
            get
            {
                string temp = "checkbox_lim";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        /// <summary>
        /// Both page indicator names already carry ".png" on every platform, unlike the checkbox
        /// and outcome names.
        /// </summary>
        public static string PageIndicator1 { get { return "page_bar_circle_1.png"; } }

        public static string PageIndicator2 { get { return "page_bar_circle_2.png"; } }

        /// <summary>
        /// Returns a one-character separator string: a backslash on WinUI and a forward slash on
        /// every other platform.
        /// </summary>
        public static string PathSeparator
        {
            get
            {
                var temp = "/";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = "\\";
                }

                return temp;
            }
        }

        /// <summary>
        /// Fixed text, the same on every platform.
        /// </summary>
        public static string Cancel { get { return "Cancel"; } }

        public static string CameraIcon
        {
            get
            {
                string temp = "camera_icon";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        /// <summary>
        /// Unlike the image getters, this replaces the whole label on WinUI instead of adding a
        /// suffix: "Browse for image" there and "Pick from image gallery" elsewhere.
        /// </summary>
        public static string SelectImage { get { 
                string temp = "Pick from image gallery";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = "Browse for image";
                }

                return temp;
            } }

        /// <summary>
        /// Same wording on every platform, with no WinUI branch.
        /// </summary>
        public static string TakeImage { get { return "Take new photo"; } }

        /// <summary>
        /// The outcome getters all follow the checkbox pattern, each with its own "code_" base
        /// name; only that base string differs between them.
        /// </summary>
        public static string OutcomePass
        {
            get
            {
                string temp = "code_pass";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeFail
        {
            get
            {
                string temp = "code_fail";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeC1
        {
            get
            {
                string temp = "code_c1";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeC2
        {
            get
            {
                string temp = "code_c2";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeC3
        {
            get
            {
                string temp = "code_c3";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeFI
        {
            get
            {
                string temp = "code_fi";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeNA
        {
            get
            {
                string temp = "code_na";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeNV
        {
            get
            {
                string temp = "code_nv";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeLIM
        {
            get
            {
                string temp = "code_lim";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        public static string OutcomeX
        {
            get
            {
                string temp = "code_x";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }

        /// <summary>
        /// The last outcome name, which follows the same rule of adding the suffix only on WinUI.
        /// </summary>
        public static string OutcomeNote
        {
            get
            {
                string temp = "code_note";
                if (DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    temp = temp + ".png";
                }

                return temp;
            }
        }


    }
}
