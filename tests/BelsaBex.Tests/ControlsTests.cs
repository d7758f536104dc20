using BelsaBex.Controls;
using BelsaBex.Enums;
using BelsaBex.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Xunit;

namespace BelsaBex.Tests
{
    // The rules the form controls hold: which answers a tick box gives, which outcome codes a
    // certificate type offers, and how a unit field carries its bound text.
    // MAUI's dispatcher provider is global, and the screens' tests set it too; so these run in the AppDatabase
    // collection, one at a time with the screens.
    [Collection("AppDatabase")]
    public class ControlsTests
    {
        public ControlsTests()
        {
            // Bindings pass changes through the dispatcher; these run on the test's thread.
            DispatcherProvider.SetCurrent(new TestUi.Inline());
        }

        [Fact]
        public void RingResistanceButtonTakesOnlyYesAndNaAndNaFillsTheReadings()
        {
            // As on the minor works test page: Yes and N/A allowed, No and LIM not.
            var works = new minor_works();
            var button = new IxsaNiaValueButton { AllowsYes = true, AllowsNa = true, BindingContext = works };
            button.SetBinding(IxsaNiaValueButton.ValueProperty, nameof(minor_works.ResistanceOnOff));

            button.Tap();
            Assert.Equal("Yes", works.ResistanceOnOff);
            button.Tap();
            Assert.Equal("NA", works.ResistanceOnOff);
            Assert.Equal("N/A", works.ResistanceR1R1);
            button.Tap();
            Assert.Equal("", works.ResistanceOnOff);

            button.Enabled = false;
            button.Tap();
            Assert.Equal("", works.ResistanceOnOff);
        }

        [Fact]
        public void RadioButtonTogglesItsOneAnswer()
        {
            var radio = new IxsaNiaValueButton { AllowsNa = true, IsRadio = true };
            radio.Tap();
            Assert.Equal("NA", radio.Value);
            radio.Tap();
            Assert.Equal("", radio.Value);
        }

        [Fact]
        public void OutcomeChoicesFollowTheCertificateType()
        {
            var picker = new IxsaNiaOutcomePicker();
            // An observation: the four classification codes.
            Assert.Equal(new[] { ScheduleResult.Blank, ScheduleResult.C1, ScheduleResult.C2, ScheduleResult.C3, ScheduleResult.FI }, picker.Choices);

            picker.CertType = CertificateType.EICR;
            Assert.Contains(ScheduleResult.C2, picker.Choices);
            Assert.Contains(ScheduleResult.NV, picker.Choices);
            Assert.DoesNotContain(ScheduleResult.Fail, picker.Choices);

            picker.CertType = CertificateType.EIC;
            Assert.Equal(new[] { ScheduleResult.Blank, ScheduleResult.Pass, ScheduleResult.Fail, ScheduleResult.LIM, ScheduleResult.NA }, picker.Choices);

            picker.AllowX = true;
            picker.AllowNote = true;
            Assert.Equal(new[] { ScheduleResult.X, ScheduleResult.Note }, picker.Choices.Skip(5));
        }

        [Fact]
        public void OnlyAUsersPickRaisesOutcomeSelected()
        {
            var picker = new IxsaNiaOutcomePicker { CertType = CertificateType.DEICR };
            int selected = 0;
            picker.OnPickerSelected += (s, e) => selected++;

            picker.Value = ScheduleResult.C3;
            var list = (Picker)picker.Content;
            Assert.Equal("C3", list.SelectedItem);
            Assert.Equal(0, selected);

            list.SelectedIndex = picker.Choices.ToList().IndexOf(ScheduleResult.FI);
            Assert.Equal(ScheduleResult.FI, picker.Value);
            Assert.Equal(1, selected);
        }

        [Fact]
        public void UnitEntryCarriesItsBoundTextBothWays()
        {
            // R1+R2 and R2 as the minor works page binds them: a reading in one makes the other N/A.
            var works = new minor_works();
            var r1r2 = new IxsaNiaUnitEntry { MaxLength = 7, Unit = "Ω", BindingContext = works };
            r1r2.SetBinding(IxsaNiaUnitEntry.TextProperty, nameof(minor_works.ResistanceR1R2));
            var r2 = new IxsaNiaUnitEntry { MaxLength = 7, Unit = "Ω", BindingContext = works };
            r2.SetBinding(IxsaNiaUnitEntry.TextProperty, nameof(minor_works.ResistanceR2));

            r1r2.Entry.Text = "0.45";
            Assert.Equal("0.45", works.ResistanceR1R2);
            Assert.Equal("N/A", r2.Entry.Text);

            // A bound value longer than the field is cut to MaxLength.
            works.ResistanceR1R2 = "1.234567890";
            Assert.Equal("1.23456", r1r2.Entry.Text);
            Assert.Equal("1.23456", works.ResistanceR1R2);
        }

        [Fact]
        public void AutoEntryTurnedSelectOnlyTakesTapsOverItsText()
        {
            // Auto entries take typed text; one set to select-only gets the tap layer that opens its list.
            var entry = new IxsaNiaAutoEntry();
            Assert.DoesNotContain(entry.Children.OfType<StackLayout>(), s => s.GestureRecognizers.Any());
            entry.SelectOnly = true;
            Assert.Contains(entry.Children.OfType<StackLayout>(), s => s.GestureRecognizers.Any());
        }

        [Fact]
        public void AutoEntryTurnedSelectOnlyHoldsEachOfItsViewsOnce()
        {
            var entry = new IxsaNiaAutoEntry();
            entry.SelectOnly = true;
            Assert.Equal(entry.Children.Count, entry.Children.Distinct().Count());
        }

        [Fact]
        public void SupplyOfTheWrongPhaseIsRefused()
        {
            var supplyPicker = new IxsaNiaSupplyCircuit { BindingContext = new board { phase = "TP" } };
            int phaseWarnings = 0;
            supplyPicker.OnChangePhase += (s, e) => phaseWarnings++;

            Assert.False(supplyPicker.Select(new circuit { phase = "L1", custom_ref = "Cooker" }));
            Assert.Null(supplyPicker.SupplyCircuit);
            Assert.Equal(1, phaseWarnings);

            Assert.True(supplyPicker.Select(new circuit { phase = "TP", custom_ref = "Sub main" }));
            Assert.Equal("Sub main", supplyPicker.Entry.Text);
        }
    }
}
