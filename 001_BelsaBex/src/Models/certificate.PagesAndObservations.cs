/*
 * Builds the ordered list of slider pages for a certificate and manages its observations
 * collection. GetPages and Title both branch on the certificate type and on whether Version equals
 * the exact string "18.2". That value selects the newer view classes and the (A2) titles, while
 * any other Version, including null, gets the older views. GetPages reads shared state such as
 * main_supply, additional_supplies, boards and job_no, and for condition reports it also writes
 * empty strings into three board fields. The observation methods reorder, duplicate or add entries
 * in the observations collection in place, working from list positions found with IndexOf.
 */
namespace BelsaBex.Models;

public partial class certificate : base_model, System.ComponentModel.INotifyPropertyChanged
{   
    /// <summary>
    /// Returns a new list on each call, so every page view is constructed afresh, and the order of
    /// the Add calls is the order the pages appear. The overview page always comes first, then the
    /// pages for the type, then, when Version is "18.2", an Associated Images page. A type matched
    /// by no branch yields only the overview page, plus that images page on 18.2.
    /// </summary>
    public List<Controls.SliderPage> GetPages()
    {
        var items = new List<Controls.SliderPage>();
        // Each SliderPage takes a view plus two strings; in these calls the first is the fuller
        // heading and the second a shorter label, as with "Details and Extent of the Installation
        // & Comments" and "Installation Details".
        items.Add(new Controls.SliderPage(new Views.Generic.CertificateOverview(false), "Certificate Overview", "Certificate Overview"));

        // Minor works gets four pages: details, installation, tests and declaration. Only the view
        // classes differ by version; the headings and labels are the same.
        if (type == Enums.CertificateType.MW)
        {
            if (Version == "18.2")
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks182.Page1_18_2(), "Details of the Minor Works", "Minor Works"));
                items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks182.Page2_18_2(), "Installation Details", "Installation Details"));
                items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks182.Page3_18_2(), "Essential Tests", "Essential Tests"));
				items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks182.Part4_18_2(), "Declaration", "Declaration"));
            }
            else
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks.Part1(), "Details of the Minor Works", "Minor Works"));
                items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks.Part2(), "Installation Details", "Installation Details"));
                items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks.Part3(), "Essential Tests", "Essential Tests"));
                items.Add(new Controls.SliderPage(new Views.Certificates.MinorWorks.Part4(), "Declaration", "Declaration"));
            }
        }
        else if (type == Enums.CertificateType.EIC || type == Enums.CertificateType.DEIC)
        {
            items.Add(new Controls.SliderPage(new Views.Certificates.DEIC.DetailsExtentInstallation(), "Details and Extent of the Installation & Comments", "Installation Details"));
            items.Add(new Controls.SliderPage(new Views.Certificates.EIC.DetailsOfTheElectricalContractor(), "Details of the Electrical Contractor", "Contractor Details"));
            
            // main_supply is passed with index 0, and the additional supplies below start at 1.
            if (Version == "18.2")
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics_18_2(main_supply, 0, job_no), "Supply Characteristics & Earthing Arrangements", "Supply & Earthing"));
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation_18_2(main_supply, 0, job_no), "Particulars of Installation", "Particulars of Installation"));
            }
            else
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics(main_supply, 0, job_no), "Supply Characteristics & Earthing Arrangements", "Supply & Earthing"));
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation(main_supply, 0, job_no), "Particulars of Installation", "Particulars of Installation"));
            }

            // count starts at 1, one past the main supply's 0, and each additional supply adds two
            // pages. With two extra supplies the labels run "Supply Characteristics 1", "Supply
            // Particulars 1", "Supply Characteristics 2", "Supply Particulars 2".
            var count = 1;

            foreach (var supply in this.additional_supplies)
            {
                if (Version == "18.2")
                {
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics_18_2(supply, count, job_no), "Additional Supply " + count + ": Supply Characteristics",  "Supply Characteristics " + count.ToString()));
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation_18_2(supply, count, job_no), "Additional Supply " + count + ": Particulars of Installation",  "Supply Particulars " + count.ToString()));
                }
                else
                { 
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics(supply, count, job_no), "Additional Supply " + count + ": Supply Characteristics",  "Supply Characteristics " + count.ToString()));
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation(supply, count, job_no), "Additional Supply " + count + ": Particulars of Installation",  "Supply Particulars " + count.ToString()));
                }

                count++;
            }
            
            // This branch uses the older Schedule view even when Version is "18.2", unlike the
            // report branch below.
            items.Add(new Controls.SliderPage(new Views.Certificates.Schedule.Schedule(), "Schedule of Items Inspected", "Inspection Schedule"));     
            items.Add(new Controls.SliderPage(new Views.Certificates.EIC.Design(), "Design", "Design"));
            items.Add(new Controls.SliderPage(new Views.Certificates.EIC.Construction(), "Construction", "Construction"));
            items.Add(new Controls.SliderPage(new Views.Certificates.EIC.InspectionAndTesting(), "Inspection & Testing", "Inspection & Testing"));
            items.Add(new Controls.SliderPage(new Views.Certificates.DEIC.NextInspection(), "Next Inspection", "Next Inspection"));
       
            // One page per board, headed and labelled by its designation; the boards come after
            // Next Inspection and end this type's sequence.
            foreach (var board in boards)
            {
                if (Version == "18.2")
                {
                    items.Add(new Controls.SliderPage(new Views.Certificates.Boards.DistributionBoard_18_2(board), board.designation,  board.designation));
                }
                else 
                { 
                    items.Add(new Controls.SliderPage(new Views.Certificates.Boards.DistributionBoard(board), board.designation,  board.designation));
                }
            }                       
        }
        else if (type == Enums.CertificateType.DEICR || type == Enums.CertificateType.EICR)
        {            
            // Condition reports (EICR and DEICR) open with reasons, installation details and
            // extent pages before the supply pages.
            items.Add(new Controls.SliderPage(new Views.Certificates.EICR.ReasonsForProducingReport(), "Reasons for Producing this Report", "Report Reasons"));   
            items.Add(new Controls.SliderPage(new Views.Certificates.EICR.DetailsOfTheInstallation(), "Details of the Installation", "Installation Details"));
            items.Add(new Controls.SliderPage(new Views.Certificates.EICR.ExtentOfTheInstallation(), "Extent of the Installation & Limitations on the Inspection & Testing", "Extent and Limitations"));
            
            if (Version == "18.2")
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics_18_2(main_supply, 0, job_no), "Supply Characteristics & Earthing Arrangements", "Supply and Earthing"));
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation_18_2(main_supply, 0, job_no), "Particulars of Installation", "Particulars of Installation"));
            }
            else
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics(main_supply, 0, job_no), "Supply Characteristics & Earthing Arrangements", "Supply and Earthing"));
                items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation(main_supply, 0, job_no), "Particulars of Installation", "Particulars of Installation"));                       
            }

            // Numbering matches the installation certificate branch, but the labels differ. The
            // characteristics page gets the plain label "Supply Characteristics" for every supply,
            // and the particulars page gets "Additional Supply n", so one extra supply gives
            // "Supply Characteristics" and "Additional Supply 1".
            var count = 1;
            foreach (var supply in additional_supplies)
            {
                if (Version == "18.2")
                {
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics_18_2(supply, count, job_no), "Additional Supply " + count + ": Supply Characteristics",  "Supply Characteristics"));
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation_18_2(supply, count, job_no), "Additional Supply " + count + ": Particulars of Installation",  "Additional Supply " + count));
                }
                else
                {
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.SupplyCharacteristics(supply, count, job_no), "Additional Supply " + count + ": Supply Characteristics",  "Supply Characteristics"));
                    items.Add(new Controls.SliderPage(new Views.Certificates.Supply.ParticularsOfInstallation(supply, count, job_no), "Additional Supply " + count + ": Particulars of Installation",  "Additional Supply " + count));
                }

                count++;
            }

            // Here the schedule view follows the version.
            if (Version == "18.2")
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.Schedule.Schedule_18_2(), "Schedule of Items Inspected", "Inspection Schedule"));      
            }
            else
            {
                items.Add(new Controls.SliderPage(new Views.Certificates.Schedule.Schedule(), "Schedule of Items Inspected", "Inspection Schedule"));          
            }
            
            // Observations sit between the schedule and the board pages.
            items.Add(new Controls.SliderPage(new Views.Certificates.EICR.Observations(), "Observations", "Observations"));
       
            var boardCount = 0;
            foreach (var board in boards)
            {
                // Null or empty values of supply_device, spd_confirmed and supply_rating are
                // replaced with "" on the board object itself before its view is built. This
                // changes the board held in boards, so the effect outlasts this call.
                if (string.IsNullOrEmpty(board.supply_device))
                {
                    board.supply_device = "";
                }

                if (string.IsNullOrEmpty(board.spd_confirmed))
                {
                    board.spd_confirmed = "";
                }

                if (string.IsNullOrEmpty(board.supply_rating))
                {
                    board.supply_rating = "";
                }

                if (Version == "18.2")
                {
                    items.Add(new Controls.SliderPage(new Views.Certificates.Boards.DistributionBoard_18_2(board), board.designation,  board.designation));
                }
                else
                { 
                    items.Add(new Controls.SliderPage(new Views.Certificates.Boards.DistributionBoard(board), board.designation,  board.designation));
                }

                boardCount++;
            }
            
            // After the boards come next inspection, condition summary and declaration, in that
            // order.
            items.Add(new Controls.SliderPage(new Views.Certificates.DEIC.NextInspection(), "Next Inspection", "Next Inspection"));
            items.Add(new Controls.SliderPage(new Views.Certificates.EICR.SummaryOfTheCondition(), "Summary of the Condition", "Condition Summary"));
            items.Add(new Controls.SliderPage(new Views.Certificates.EICR.Declaration(), "Declaration", "Declaration"));
        }
        else if (type == Enums.CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations)
        {
			// Schedule is given the checklist heading as its argument, the same text used as the
			// page heading.
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.InstallationDetails(), "Installation Details",  "Installation Details"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.RelatedReferenceDocs(), "Related Reference Documents", "Related Reference Documents"));
            items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Schedule("Emergency Lighting Compliancy Checklist"),  "Emergency Lighting Compliancy Checklist",  "Compliancy Checklist"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Deviations(),  "Deviations from Standards",  "Deviations"));
			items.Add(new Controls.SliderPage(new Views.Certificates.DEIC.NextInspection(), "Next Inspection", "Next Inspection"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Declaration(IxsaNia.Enums.EmergencyLightingScheduleType.Generic),  "Declaration of Conformity",  "Declaration"));
			items.Add(new Controls.SliderPage(new Views.Generic.AssociatedImages(), "Associated Images and Photos", "Associated Images and Photos"));
        }
		else if (type == Enums.CertificateType.EmergencyLightingExistingSiteComplianceCertificate)
        {
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.InstallationDetails(), "Installation Details",  "Installation Details"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.RelatedReferenceDocs(), "Related Reference Documents", "Related Reference Documents"));
            items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Schedule("Compliance Checklist"),  "Compliance Checklist",  "Compliance Checklist"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Deviations(),  "Deviations from Standards",  "Deviations"));
			items.Add(new Controls.SliderPage(new Views.Certificates.DEIC.NextInspection(), "Next Inspection", "Next Inspection"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Declaration(IxsaNia.Enums.EmergencyLightingScheduleType.Generic),  "Declaration of Conformity",  "Declaration"));
			items.Add(new Controls.SliderPage(new Views.Generic.AssociatedImages(), "Associated Images and Photos", "Associated Images and Photos"));
        }
		else if (type == Enums.CertificateType.EmergencyLightingPeriodInspectionCertificate)
		{
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.InstallationDetails(), "Installation Details",  "Installation Details"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.RelatedReferenceDocs(), "Related Reference Documents", "Related Reference Documents"));                             
            items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.ELSystem(), "Emergency Lighting System", "Emergency Lighting System"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.SingleSchedule("Emergency Lighting Inspection Checklist", IxsaNia.Enums.EmergencyLightingScheduleType.Generic),  "Emergency Lighting Inspection Checklist",  "Inspection Checklist"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Deviations(), "Deviations from Standards", "Deviations"));
			items.Add(new Controls.SliderPage(new Views.Certificates.DEIC.NextInspection(), "Next Inspection", "Next Inspection"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.GeneralComments(),  "General Comments",  "General Comments"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Declaration(IxsaNia.Enums.EmergencyLightingScheduleType.Generic),  "Certification",  "Certification"));
			items.Add(new Controls.SliderPage(new Views.Generic.AssociatedImages(), "Associated Images and Photos", "Associated Images and Photos"));
		}
		else if (type == Enums.CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations)
		{
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.InstallationDetails(), "Installation Details",  "Installation Details"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.RelatedReferenceDocs(), "Related Reference Documents", "Related Reference Documents"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.SingleSchedule("Design Declaration of Conformity", IxsaNia.Enums.EmergencyLightingScheduleType.Design),  "Design Declaration of Conformity",  "Design Declaration of Conformity"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Declaration(IxsaNia.Enums.EmergencyLightingScheduleType.Design), "Declaration for the Design", "Declaration for the Design"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.SingleSchedule("Installation Declaration of Conformity", IxsaNia.Enums.EmergencyLightingScheduleType.Installation),  "Installation Declaration of Conformity",  "Installation Declaration of Conformity"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Declaration(IxsaNia.Enums.EmergencyLightingScheduleType.Installation), "Declaration for the Installation", "Declaration for the Installation"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.SingleSchedule("Verification Declaration of Conformity", IxsaNia.Enums.EmergencyLightingScheduleType.Verification),  "Verification Declaration of Conformity",  "Verification Declaration of Conformity"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Declaration(IxsaNia.Enums.EmergencyLightingScheduleType.Verification), "Declaration for the Verification", "Declaration for the Verification"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Deviations(), "Deviations from Standards", "Deviations"));
			items.Add(new Controls.SliderPage(new Views.Certificates.DEIC.NextInspection(), "Next Inspection", "Next Inspection"));
			items.Add(new Controls.SliderPage(new IxsaNia.Views.Certificates.EmergencyLighting.Declaration(IxsaNia.Enums.EmergencyLightingScheduleType.Generic), "Declaration of Conformity", "Declaration of Conformity"));
			items.Add(new Controls.SliderPage(new Views.Generic.AssociatedImages(), "Associated Images and Photos", "Associated Images and Photos"));
		}

        // This runs after every type branch, so on 18.2 this images page is the last page whatever
        // the type.
        if (Version == "18.2")
        {
            items.Add(new Controls.SliderPage(new Views.Generic.AssociatedImages(), "Associated Images and Photos", "Associated Images and Photos"));
        }

        return items;
    }
    
    /// <summary>
    /// Maps type and version to a display name. Only MW, EIC and EICR vary with the version: "18.2"
    /// gives the (A2) suffix and any other value "(Obsolete)". DEIC and DEICR are always marked
    /// obsolete, the emergency lighting titles ignore the version, and an unmatched type gives
    /// "Unknown".
    /// </summary>
    public string Title
    {
        get
        {
            var is182 = false;
            if (Version == "18.2")
            {
                is182 = true;
            }
            
            switch (type)
            {
                case Enums.CertificateType.MW:
                    return is182 ? "Minor Works (A2)" : "Minor Works (Obsolete)";
                    
                case Enums.CertificateType.EIC:
                    return is182 ? "Electrical Installation (A2)" : "Electrical Installation (Obsolete)";
                    
                case Enums.CertificateType.DEIC:
                    return "Domestic Electrical Installation (Obsolete)";
                    
                case Enums.CertificateType.EICR:
                    return is182 ? "Electrical Installation Condition Report (A2)" : "Electrical Installation Condition Report (Obsolete)";                                       
                    
                case Enums.CertificateType.DEICR:
                    return "Domestic Electrical Installation Condition Report (Obsolete)";

					case Enums.CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations:
						return "Emergency Lighting Completion Certificate for Small Installations";
						
					case Enums.CertificateType.EmergencyLightingExistingSiteComplianceCertificate:
						return "Emergency Lighting Existing Site Compliance Certificate";
						
					case Enums.CertificateType.EmergencyLightingCompletionCertificateForLargeInstallations:
						return "Emergency Lighting Completion Certificate for Large Installations";
						
					case Enums.CertificateType.EmergencyLightingPeriodInspectionCertificate:
						return "Emergency Lighting Period Inspection Certificate";
						
                default:
                    return "Unknown";
            }
        }
    }

    /// <summary>
    /// Moves obs by number places, where a negative number moves it earlier, and clamps the target
    /// to the list bounds. Example: five items with obs at index 3 and number 2 give 5, which is
    /// clamped to 4. obs must be in observations: otherwise IndexOf returns -1 and RemoveAt(-1)
    /// throws. Only list positions change; no observation's number field is touched.
    /// </summary>
    public void MoveObservation(int number, observation obs)
    {
        var index = this.observations.IndexOf(obs);
        var newNumber = index + number;
        if (newNumber < 0)
            newNumber = 0;
        else if (newNumber >= observations.Count - 1)
            newNumber = observations.Count - 1;

        // Removal comes before insertion, so newNumber is an index into the shortened list, where
        // Count - 1 from before the removal is the end position. In the example, four items remain
        // and inserting at 4 puts obs last.
        this.observations.RemoveAt(index);
        this.observations.Insert(newNumber, obs);
    }

    /// <summary>
    /// Inserts a copy of obs directly after it. newNumber is the copy's one-based position: with
    /// obs at index 2 it is 4, the copy goes in at index 3 and its number is 4. If obs is not
    /// found, IndexOf gives -1, so newNumber is 1 and the copy goes to the front.
    /// </summary>
    public void CopyObservation(observation obs)
    {
        var newNumber = this.observations.IndexOf(obs) + 2;
        // Only the listed fields are carried over. certificate_id comes from this certificate
        // rather than from obs, any other field keeps its default, and no Save call is made for
        // the copy in this method.
        var copied = new observation
        {
            AllowNote = obs.AllowNote,
            AllowX = obs.AllowX,
            certificate_id = id,
            circuit_id = obs.circuit_id,
            comment = obs.comment,
            image_bytes = obs.image_bytes,
            number = newNumber,
            photo_url = obs.photo_url,
            result = obs.result,
        };

        this.observations.Insert(newNumber - 1, copied);
    }

    /// <summary>
    /// Creates, saves and adds a blank observation. An index below 0 appends it; any other index
    /// inserts it, clamped to the end of the list.
    /// </summary>
    public void AddObservation(int index = -1)
    {
        // A null collection is replaced with an empty one first, so the Count, Add and Insert
        // calls below have a collection to work on.
        if (observations == null)
            observations = new System.Collections.ObjectModel.ObservableCollection<observation>();

        // number is the count before the add, for example 3 when three observations exist,
        // wherever index later places the item.
        var obs = new observation
        {
            certificate_id = id,
            number = this.observations.Count,   
        };

        // The note and X flags are set to the string "true" only when a CertificateShell instance
        // exists and its view model allows note codes; otherwise they keep their defaults.
        if (Views.Generic.CertificateShell.Instance != null)
        {
            if (Views.Generic.CertificateShell.Instance.ViewModel.AllowNoteCode)
            {
                obs.AllowNote = "true";
                obs.AllowX = "true";
            }
        }

        // The observation is saved before it enters the collection, so if Save throws, the
        // collection is left unchanged.
        obs.Save(true, true);

        if (index < 0)
        { 
            this.observations.Add(obs);
        }
        else
        {
            // An index past the end is clamped to Count, so the observation goes in after the
            // last item.
            if (index > observations.Count)
                index = observations.Count;

            this.observations.Insert(index, obs);
        }
    }
}
