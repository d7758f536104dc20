/*
 * Loads stored app settings into a single view model bound to this page, lets the user edit them,
 * and writes them back on save. OnAppearing runs SetSettings unless SkipLoading is set;
 * SetSettings reads each key, fills gaps with defaults (0 for colour parts, "00001" for the next
 * number, GREEN for the template), binds the view model, then moves the colour sliders. The slider
 * change handler keeps Red/Green/Blue and the preview box in step. Save_Clicked writes every value
 * on a background task and updates the button and loading state through the main thread. The cloud
 * sync tap suppresses reloading while it syncs, then reloads.
 */
using BelsaBex.Helpers;
using BelsaBex.ViewModels.Settings;
using BelsaBex.Views.Generic;
using System;
using System.Threading.Tasks;

namespace BelsaBex.Views.Settings;

public partial class Settings : ContentPage
{
    /// <summary>
    /// One instance lives for the whole page, so each reload overwrites its properties instead of
    /// starting from fresh defaults.
    /// </summary>
    private readonly GeneralSettingsViewModel ViewModel = new();
    /// <summary>
    /// Set by Cert_Sync_Clicked while a sync is running so OnAppearing does not reload settings
    /// during it.
    /// </summary>
    public bool SkipLoading = false;

    public Settings()
	{
		InitializeComponent();
        
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // With SkipLoading true the page keeps its current view model values; Cert_Sync_Clicked
        // reloads them itself once the sync ends.
        if (!SkipLoading) SetSettings();
    }

    private void SetSettings()
    {
        // editing is locked when the admin has not granted permission
        if (AppSettings.GetSetting("engineer_change_settings") == "false")
        {
            // Only the exact string "false" locks editing; a missing key or any other value leaves
            // it editable.
            ViewModel.CanEdit = false;
            overlay.IsVisible = true;
        }
        else
        {
            ViewModel.CanEdit = true;
            overlay.IsVisible = false;
        }

        // logo path
        ViewModel.LogoPath = AppSettings.GetSetting("logo_path");

        // certificate colour
        ViewModel.Red = AppSettings.GetSetting("primary_red");
        ViewModel.Blue = AppSettings.GetSetting("primary_blue");
        ViewModel.Green = AppSettings.GetSetting("primary_green");
        // A company with no brand colour stores none; as in the PDF builders, a missing part is 0.
        if (string.IsNullOrEmpty(ViewModel.Red)) ViewModel.Red = "0";
        if (string.IsNullOrEmpty(ViewModel.Green)) ViewModel.Green = "0";
        if (string.IsNullOrEmpty(ViewModel.Blue)) ViewModel.Blue = "0";

        // generate certificate number
        if (AppSettings.GetSetting("auto_ref") == "Yes")
        {
            ViewModel.AutoGenerateRef = "Yes";
        }
        else
        {
            ViewModel.AutoGenerateRef = "";
        }

        // auto sync
        if (AppSettings.GetSetting("auto_cloud_sync") == "Yes")
        {
            // Wi-Fi-only sync is shown as on only when auto sync is also on, even if
            // sync_over_wifi is stored as "Yes".
            ViewModel.AutoSync = "Yes";
            if (AppSettings.GetSetting("sync_over_wifi") == "Yes")
            {
                ViewModel.SyncOverWifi = "Yes";
            }
            else
            {
                ViewModel.SyncOverWifi = "";
            }
        }
        else
        {
            ViewModel.AutoSync = "";
            ViewModel.SyncOverWifi = "";
        }

        // next certificate number
        ViewModel.NextNo = AppSettings.GetSetting("ref_next_number");
        // Kept as text so leading zeros survive, for example "00042" is shown and saved as
        // "00042".
        if (string.IsNullOrEmpty(ViewModel.NextNo)) ViewModel.NextNo = "00001";
        
        // prefix / suffix
        ViewModel.Prefix = AppSettings.GetSetting("ref_prefix");
        ViewModel.Suffix = AppSettings.GetSetting("ref_suffix");

        // pdf template colour
        var template_colour = AppSettings.GetSetting("pdf_template")?.ToUpper();
        // ToUpper lets a stored "green" match the GREEN case; a missing value is also written back
        // to storage, so merely loading the page changes it.
        if (string.IsNullOrEmpty(template_colour))
        {
            // green is default
            AppSettings.SetSetting("pdf_template", "GREEN");
            template_colour = "GREEN";
        }
        // A value outside the four names sets no flag.
        switch (template_colour)
        {
            case "GREEN":
                ViewModel.GreenColor = "Yes";
                break;
            case "BLUE":
                ViewModel.BlueColor = "Yes";
                break;
            case "RED":
                ViewModel.RedColor = "Yes";
                break;
            case "PURPLE":
                ViewModel.PurpleColor = "Yes";
                break;
        }

        // Bound only after every property is filled, so the page reads the complete set.
        BindingContext = ViewModel;
        // Reads Red/Green/Blue as integers, so these must be loaded before this call.
        UpdateColorBox();

        // Sliders are set after the view model is loaded because each assignment raises
        // OnSliderValueChanged, which writes the truncated slider value back into Red/Green/Blue.
        // Stored colour values are parsed as integers, for example "126" moves the slider to 126.
        redSlider.Value = ParseColour(ViewModel.Red);
        greenSlider.Value = ParseColour(ViewModel.Green);
        blueSlider.Value = ParseColour(ViewModel.Blue);

        Globals.SetKeyboard(Content);
    }

    private async void OnBlur(object? sender, EventArgs e)
    {
        // Also fails for numbers beyond the int range, for example "99999999999", as well as text
        // like "12a"; the entry is refocused until the value parses.
        if (!int.TryParse(ViewModel.NextNo, out int val))
        {
            await App.Instance.DisplayAlert("Error", "Next No. must be numeric", "OK");
            ((Entry)sender).Focus();
        }
    }

    private void Home_Clicked(object? sender, EventArgs e)
    {
        // Replaces the displayed page with a new Home instance, discarding any unsaved edits here.
        App.Instance.Page = new Home();
    }

    /// <summary>
    /// Runs on the caller's thread, so the button text and loading flag are changed through the
    /// main thread before the work starts.
    /// </summary>
    public void Save_Clicked(object? sender, EventArgs e)
    {
        // show saving & loading
        MainThread.BeginInvokeOnMainThread(() =>
        {
            save_btn.Text = "Saving...";
            ViewModel.Loading = true;
        });

        // run as new thread
        Task.Run(() =>
        {
            // logo path
            AppSettings.SetSetting("logo_path", ViewModel.LogoPath);

            // cert colours
            AppSettings.SetSetting("primary_red", ViewModel.Red);
            AppSettings.SetSetting("primary_green", ViewModel.Green);
            AppSettings.SetSetting("primary_blue", ViewModel.Blue);

            // generate cert ref
            if (ViewModel.AutoGenerateRef == "Yes")
            {
                AppSettings.SetSetting("auto_ref", "Yes");
            }
            else
            {
                AppSettings.SetSetting("auto_ref", "");
            }

            // auto sync
            if (ViewModel.AutoSync == "Yes")
            {
                AppSettings.SetSetting("auto_cloud_sync", "Yes");
            }
            else
            {
                AppSettings.SetSetting("auto_cloud_sync", "");
                // Turning auto sync off also clears the stored acceptance of the auto sync prompt.
                AppSettings.SetSetting("auto_sync_prompt_accepted", "");
            }

            // sync over wifi
            if (ViewModel.SyncOverWifi == "Yes")
            {
                // Stored as given even when auto sync is off; SetSettings ignores it in that case.
                AppSettings.SetSetting("sync_over_wifi", "Yes");
            }
            else
            {
                AppSettings.SetSetting("sync_over_wifi", "");
            }

            // next cert no
            if (int.TryParse(ViewModel.NextNo, out int val))
            {
                // A non-numeric value is skipped without a message, so the last stored number
                // stays in effect.
                AppSettings.SetSetting("ref_next_number", ViewModel.NextNo);
            }

            // prefix / suffix
            AppSettings.SetSetting("ref_prefix", ViewModel.Prefix);
            AppSettings.SetSetting("ref_suffix", ViewModel.Suffix);

            // template colour
            if (ViewModel.GreenColor == "Yes")
            {
                AppSettings.SetSetting("pdf_template", "GREEN");
            }
            else if (ViewModel.PurpleColor == "Yes")
            {
                AppSettings.SetSetting("pdf_template", "PURPLE");
            }
            else if (ViewModel.BlueColor == "Yes")
            {
                AppSettings.SetSetting("pdf_template", "BLUE");
            }
            else if (ViewModel.RedColor == "Yes")
            {
                AppSettings.SetSetting("pdf_template", "RED");
            }

            // display complete
            MainThread.BeginInvokeOnMainThread(() =>
            {
                save_btn.Text = "Complete";
                ViewModel.Loading = false;

                // After two seconds the button label returns to "Save"; the reset goes through the
                // main thread so the button is only touched from the UI thread.
                Timer.StartTimer(TimeSpan.FromSeconds(2), (s,c) =>
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        save_btn.Text = "Save";
                    });
                }, false);
            });
        });
    }

    private void OnSliderValueChanged(object sender, ValueChangedEventArgs args)
    {
        if (sender == redSlider)
        {
            // when red changes, alter red value
            ViewModel.Red = ((int)args.NewValue).ToString();
        }
        else if (sender == greenSlider)
        {
            ViewModel.Green = ((int)args.NewValue).ToString();
        }
        else if (sender == blueSlider)
        {
            ViewModel.Blue = ((int)args.NewValue).ToString();
        }
        // update the colour
        UpdateColorBox();
    }

    private void UpdateColorBox()
    {
        // Non-numeric parts count as 0, so Red "abc", Green "128" and Blue "" give the colour
        // built from 0, 128 and 0.
        color_view.Color = Color.FromRgb(ParseColour(ViewModel.Red), ParseColour(ViewModel.Green), ParseColour(ViewModel.Blue));
    }

    private static int ParseColour(string? value)
    {
        // Returns 0 for null, empty or non-numeric text, for example "12a" gives 0 and "200" gives
        // 200.
        return int.TryParse(value, out int parsed) ? parsed : 0;
    }

    private async void Cert_Sync_Clicked(object? sender, TappedEventArgs e)
    {
        // sync with cloud
        SkipLoading = true;

        // trigger sync
        await SyncHelper.PerformPageSync();

        // reload settings
        SkipLoading = false;
        // Reloads after the sync so values changed by it reach the view model and sliders.
        SetSettings();
    }
}
