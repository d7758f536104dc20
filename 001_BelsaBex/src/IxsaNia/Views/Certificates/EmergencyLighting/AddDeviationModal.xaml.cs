/*
 * Shows a modal page for entering one emergency lighting deviation. The constructor builds the
 * declaration choices, narrowing them from the engineer's function codes. Saving checks three
 * required fields, saves the deviation, adds it to the open certificate's deviations and closes
 * the modal. A shared flag stops both buttons from running twice while an await is pending.
 */
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using BelsaBex.Helpers;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Views.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting
{
    public partial class AddDeviationModal : ContentPage
    {
        /// <summary>
        /// Set while a handler is awaiting, and cleared on every exit path, so a repeated tap
        /// returns at once.
        /// </summary>
        bool Clicked = false;
        private readonly AddDeviationViewModel ViewModel = new AddDeviationViewModel();

        public AddDeviationModal(Models.EmergencyLightingDeviation deviation, string engineer_function)
        {
            InitializeComponent();

            ViewModel.Deviation = deviation;

            // Starts from the full type list, which is kept when engineer_function has three or
            // more entries. With one or two entries it is rebuilt from them: "D,V" gives Design
            // and Verification. Unknown codes add nothing, so "X" leaves the list empty.
            ViewModel.Declarations = ListHelper.DeviationTypes.ToList();
            if (engineer_function != null)
            {
                var arraystr = engineer_function.Split(",");
                if (arraystr.Length < 3)
                {
                    if (arraystr.Length > 0)
                    {
                        ViewModel.Declarations.Clear();
                        foreach (var e in arraystr)
                        {
                            switch (e)
                            {
                                case "D":
                                    ViewModel.Declarations.Add("Design");
                                    break;
                                case "I":
                                    ViewModel.Declarations.Add("Installation");
                                    break;
                                case "V":
                                    ViewModel.Declarations.Add("Verification");
                                    break;
                            }
                        }
                    }
                }

                // A single choice is preselected: "I" sets TypeStr to "Installation".
                if (ViewModel.Declarations.Count == 1)
                {
                    ViewModel.Deviation.TypeStr = ViewModel.Declarations[0];
                }
            }


            BindingContext = (ViewModel);
        }

        async void CancelDeviation(object sender, EventArgs e)
        {
            if (Clicked)
                return;

            Clicked = true;
            await Navigation.PopModalAsync();
            Clicked = false;
        }

        async void SaveDeviation(object sender, EventArgs e)
        {
            if (Clicked)
                return;

            Clicked = true;
            // The checks run in order and stop at the first empty field, clearing Clicked so the
            // user can correct it and save again.
            if (string.IsNullOrEmpty(ViewModel.Deviation?.TypeStr))
            {
                await BelsaBex.App.Instance.DisplayAlert("Warning", "Declaration is required", "OK");
                Clicked = false;
                return;
            }
            if (string.IsNullOrEmpty(ViewModel.Deviation.ClauseNumber))
            {
                await BelsaBex.App.Instance.DisplayAlert("Warning", "Clause Number is required", "OK");
                Clicked = false;
                return;
            }
            if (string.IsNullOrEmpty(ViewModel.Deviation.Details))
            {
                await BelsaBex.App.Instance.DisplayAlert("Warning", "Details is required", "OK");
                Clicked = false;
                return;
            }

            // Saved before being added to the certificate's list.
            ViewModel.Deviation?.Save(true, true);

            // The list change and the modal close both run on the main thread; the close happens
            // even when no certificate shell exists.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (CertificateShell.Instance != null && ViewModel.Deviation != null)
                {
                    CertificateShell.Instance?.ViewModel.Certificate?.deviations.Add(ViewModel.Deviation);

                }

                await Navigation.PopModalAsync();
            });



            Clicked = false;
        }
    }
}
