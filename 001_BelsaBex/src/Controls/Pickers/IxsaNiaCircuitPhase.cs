using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Circuit phase field; its choices follow the board phase it is given.
    /// </summary>
    public class IxsaNiaCircuitPhase : IxsaNiaAutoEntry
    {
        public IxsaNiaCircuitPhase()
        {
            ItemSource = ListHelper.Phases;
        }

        /// <summary>
        /// "TP" gives the three-phase list and leaves the field editable; any other value becomes
        /// the only item and locks the field.
        /// </summary>
        private static void HandleBoardPhaseChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var value = (string)newValue;
            IxsaNiaCircuitPhase pickerView = (IxsaNiaCircuitPhase)bindable;

            if (value == "TP")
            {
                pickerView.ItemSource = ListHelper.TPPhases;
                pickerView.IsEnabled = true;
            }
            else
            {
                pickerView.ItemSource = ListHelper.SingleItemList(value);
                pickerView.IsEnabled = false;
            }
            // Text is set to the board value in both branches.
            pickerView.Text = value;
        }
    }
}
