/*
 * Bindable state for showing one validation outcome, raising notifications through Changed only
 * when a value really differs.
 */
using Microsoft.Maui.Controls;
using BelsaBex.ViewModels;

namespace IxsaNia.ViewModels.Generic
{
    public class ValidationDisplayModel : NotifyBase
    {
        string validationMessage;
        string validationImage;
        string validationDate;
        bool validationPassed;

        public string ValidationMessage
        {
            get { return validationMessage; }
            set { if (validationMessage != value) { validationMessage = value; Changed("ValidationMessage"); } }
        }

        public string ValidationImage
        {
            get
            {
                // The image comes from validationPassed alone: false, which is the default, gives
                // the fail image, and true gives the pass image.
                if (!validationPassed) return "code_fail.png";
                return "code_pass.png";
            }
        }

        public string ValidationDate
        {
            get { return validationDate; }
            set { if (validationDate != value) { validationDate = value; Changed("ValidationDate"); } }
        }

        public bool ValidationPassed
        {
            get { return validationPassed; }
            // ValidationImage has no setter, so it is announced here whenever the pass flag flips,
            // keeping bound images in step.
            set { if (validationPassed != value) { validationPassed = value; Changed("ValidationPassed"); Changed("ValidationImage"); } }
        }


        public int PageNo { get; set; }

    }
}
