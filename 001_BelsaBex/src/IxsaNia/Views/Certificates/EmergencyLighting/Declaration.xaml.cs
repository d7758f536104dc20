/*
 * Sets up a slider page that shows a declaration for an emergency lighting certificate. It chooses
 * the wording, the title and the property paths that the engineer, contractor and date controls
 * bind to. The choice is made once, in the constructor, from the type of the certificate held by
 * the shell's view model. For large-installation completion certificates it also depends on the
 * schedule type passed in. Each binding is a string path rooted at "Certificate", so values go to
 * and from whatever binding context the view inherits; Load does nothing, and Save asks the shell
 * certificate's details object to persist itself.
 */
using IxsaNia.Enums;
using BelsaBex.Models;
using System.Text.Json;
using BelsaBex;
using BelsaBex.Controls;
using BelsaBex.Enums;
using BelsaBex.Views.Generic;

namespace IxsaNia.Views.Certificates.EmergencyLighting;

public partial class Declaration : ContentView, ISliderView
{
    /// <summary>
    /// The type argument is read only for large-installation completion certificates; for every
    /// other certificate type it is ignored, so callers building those pages can leave it at
    /// Generic.
    /// </summary>
    public Declaration(EmergencyLightingScheduleType type = EmergencyLightingScheduleType.Generic)
    {
        // InitializeComponent has to run before the switch, because it creates the named controls
        // the switch assigns to (declaration_text, EngineerSelect, TitleLabel and the rest), and
        // they would be null without it.
        InitializeComponent();

        // Set the declaration wording and bindings based on the certificate type
        switch (CertificateShell.Instance?.ViewModel.Certificate?.type)
        {
            // If the shell instance, its certificate or its type is null, or the type matches none
            // of these cases, no case runs and the text, title and control values keep whatever
            // the XAML markup gives them.
            case CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
                // The wording is set directly on the label rather than through a binding, so it
                // comes from this constructor every time the view is built.
                declaration_text.Text =
                    "In consequence of acceptance of the appended declaration, I/we hereby declare that the emergency lighting system installation, or part thereof, at the above premises conforms, to the best of my/our knowledge and belief, to the appropriate recommendations given in BS 5266-1:2016, Emergency lighting - Part 1: Code of practice for the emergency lighting of premises, BS EN 1838:2013 Lighting applications - Emergency lighting and BS EN 50172:2004, Emergency escape lighting systems, as set out in the accompanying declarations, except as stated below/overleaf.";

                // Small installations use the inspection field set: first engineer, contractor and
                // first date, plus a second engineer and second date.
                EngineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection1");
                ContractorSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.con_inspection");
                DateSelect.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection1_date");
                EngineerSelect2.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection2");
                DateSelect2.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection2_date");

                TitleLabel.Text = "Declaration of Conformity";

                break;
            // Existing-site compliance differs from small installations only in the opening
            // reference to a checklist and report; its bindings and title are the same inspection
            // fields.
            case CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
                declaration_text.Text =
                    "In consequence of acceptance of the appended checklist and report, I/we hereby declare that the emergency lighting system installation, or part thereof, at the above premises conforms, to the best of my/our knowledge and belief, to the appropriate recommendations given in BS 5266-1:2016, Emergency lighting - Part 1: Code of practice for the emergency lighting of premises, BS EN 1838:2013 Lighting applications - Emergency lighting and BS EN 50172:2004, Emergency escape lighting systems, as set out in the accompanying declarations, except as stated below/overleaf.";

                EngineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection1");
                ContractorSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.con_inspection");
                DateSelect.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection1_date");
                EngineerSelect2.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection2");
                DateSelect2.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection2_date");

                TitleLabel.Text = "Declaration of Conformity";

                break;
            case CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
                // Each large-installation schedule binds to its own group of certificate
                // properties, so pages built with different schedule types read and write separate
                // values. A schedule value not listed here sets nothing and leaves the markup
                // defaults.
                switch (type)
                {
                    // Generic uses the same inspection fields as the other certificate types, so
                    // its values are shared with those layouts.
                    case EmergencyLightingScheduleType.Generic:
                        declaration_text.Text =
                            "In consequence of acceptance of the appended declarations, I/we hereby declare that the emergency lighting system installation, or part thereof, at the above premises conforms, to the best of my/our knowledge and belief, to the appropriate recommendations given in BS 5266-1:2016, Emergency lighting - Part 1: Code of practice for the emergency lighting of premises, BS EN 1838:2013 Lighting applications - Emergency lighting and BS EN 50172:2004, Emergency escape lighting systems, as set out in the accompanying declarations, except as stated below/overleaf.";

                        EngineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection1");
                        ContractorSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.con_inspection");
                        DateSelect.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection1_date");
                        EngineerSelect2.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection2");
                        DateSelect2.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection2_date");

                        TitleLabel.Text = "Declaration of Conformity";

                        break;
                    // Design, Installation and Verification replace the full declaration paragraph
                    // with a short prompt naming the kind of competent person being recorded.
                    case EmergencyLightingScheduleType.Design:
                        declaration_text.Text =
                            "Name of the competent person making the design declaration of conformity";

                        EngineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_design1");
                        ContractorSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.con_design1");
                        DateSelect.SetBinding(PCDatePicker.DateProperty, "Certificate.design1_date");
                        EngineerSelect2.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_design2");
                        DateSelect2.SetBinding(PCDatePicker.DateProperty, "Certificate.design2_date");

                        TitleLabel.Text = "Declaration for the Design";

                        break;
                    case EmergencyLightingScheduleType.Installation:
                        declaration_text.Text =
                            "Name of the competent person making the installation declaration of conformity";
                        // These paths use "construction" rather than "installation". Each string
                        // has to match a certificate model property name exactly, since the
                        // compiler does not check binding paths.
                        EngineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_construction");
                        ContractorSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.con_construction");
                        DateSelect.SetBinding(PCDatePicker.DateProperty, "Certificate.construction_date");
                        EngineerSelect2.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_construction2");
                        DateSelect2.SetBinding(PCDatePicker.DateProperty, "Certificate.construction2_date");

                        TitleLabel.Text = "Declaration for the Installation";

                        break;

                    case EmergencyLightingScheduleType.Verification:
                        declaration_text.Text =
                            "Name of the competent person making the verification declaration of conformity";
                        EngineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_verification1");
                        ContractorSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.con_verification");
                        DateSelect.SetBinding(PCDatePicker.DateProperty, "Certificate.verification1_date");
                        EngineerSelect2.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_verification2");
                        DateSelect2.SetBinding(PCDatePicker.DateProperty, "Certificate.verification2_date");

                        TitleLabel.Text = "Declaration for the Verification";
                        // Only the verification schedule shows the meters section; no other branch
                        // sets it, so everywhere else its visibility stays as the markup sets it.
                        meters.IsVisible = true;
                        break;
                }


                // Ends the outer case once the inner switch has applied a schedule's settings, or
                // skipped an unlisted one.
                break;

            // Periodic inspection certificates reuse the inspection field set, but with
            // certification wording about the inspected and tested items instead of a declaration.
            case CertificateType.EmergencyLightingPeriodInspectionCertificate:
                declaration_text.Text =
                    "I/we hereby certify that the emergency lighting system installation at the above premises has been inspected tested by me/us in accordance with the results of the items inspected and tested on page 2, and to the best of my/our knowledge and belief, the installation complies at the time of my/our inspection nd testing with the appropriate recommendations and requirements given in BS 5266-1:2016 Emergency lighting Part 1: Code of practice for the emergency lighting of premises, BS 1838:2013 Light applications - Emergency lighting and BS EN 50172: 2004 / BS 5266-8:2004 Emergency escape lighting systems, except for the deviations.";

                EngineerSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection1");
                ContractorSelect.SetBinding(PCAdminSelect.ValueProperty, "Certificate.con_inspection");
                DateSelect.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection1_date");
                EngineerSelect2.SetBinding(PCAdminSelect.ValueProperty, "Certificate.eng_inspection2");
                DateSelect2.SetBinding(PCDatePicker.DateProperty, "Certificate.inspection2_date");

                TitleLabel.Text = "Declaration of Conformity";

                break;
        }
    }

    /// <summary>
    /// Left empty because every field is two-way bound to the shell's certificate; Save stores
    /// the certificate details they are bound to.
    /// </summary>
    public void Load()
    {
    }

    /// <summary>
    /// Saves through the shell's certificate rather than reading this view's controls, relying on
    /// the bindings having already pushed edits into the model. If the shell, its certificate or
    /// its details object is null, the null-conditional chain turns this into a no-op.
    /// </summary>
    public void Save()
    {
        BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
    }
}
