/*
 * Supplies a contractor editor with the contractor being edited and whether it is new (a null
 * contractor or id 0). It also supplies a fixed list of governing body names to choose from.
 */
using System.Collections.Generic;

namespace BelsaBex.ViewModels.Settings
{
    public class ContractorEditorViewModel : NotifyBase
    {
        public Models.contractor Contractor { get; set; } = new Models.contractor();

        public bool IsAdding => (Contractor == null) || Contractor.id == 0;
        public bool ISEditing => !IsAdding;

        // Add list of governing bodies
        public List<string> GoverningBodies { get; set; } = new List<string>
        {
            "NICEIC Approved Contractor",
            "NICEIC Domestic Installer",
            "NAPIT",
            "ECA",
            "ELECSA",
            "Stroma",
            "BSI",
            "SELECT",
            "N/A"
        };
    }
}
