/*
 * Button controls that show a chosen record, plus an auto-complete entry for serial numbers.
 * IxsaNiaSelectButton sets a shared look and a BGImage name. Each button subclass adds a Value
 * bindable property whose change callback rewrites the button Text from fields of the new record.
 * IxsaNiaSerialAutoEntry fills its ItemSource from one serial column of the engineer table, picked
 * by its Type. Setting Type builds the list once, and RefreshNow rebuilds it later for the type
 * last set.
 */
using BelsaBex.Helpers;
using BelsaBex.Models;
using System;
using System.Linq;
using Microsoft.Maui.Converters;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace BelsaBex.Controls
{
    public class IxsaNiaSelectButton :  Button
	{
        /// <summary>
        /// Plain auto-property rather than a bindable property, so it cannot be a binding target
        /// and raises no change notification.
        /// </summary>
        public AdminType AdminType { get; set; }


        /// <summary>
        /// The default is an empty string and binding is two-way by default, but the constructor
        /// replaces the value with "arrow_right", so that name stays unless XAML or a binding sets
        /// another.
        /// </summary>
        public static readonly BindableProperty BGImageProperty = BindableProperty.Create(
          nameof(BGImage),
          typeof(string),
          typeof(IxsaNiaSelectButton),
          string.Empty,
          BindingMode.TwoWay
          );
        public string BGImage
        {

            get => (string)GetValue(BGImageProperty);
            set => SetValue(BGImageProperty, value);
        }


		public IxsaNiaSelectButton()
		{
            // Integer components on a 0 to 255 scale give a pale blue-grey; IxsaNiaClientButton
            // sets the same colour again after this runs.
            this.BackgroundColor = new Color(233, 238, 245);
            HeightRequest = 30;
            this.BGImage = "arrow_right";
            this.TextColor = Colors.Black;
            FontSize = 12;
        }
    }


    public class IxsaNiaClientButton : IxsaNiaSelectButton
    {

        /// <summary>
        /// One-way by default, so a bound source pushes a record in and the button only reflects
        /// it; HandleValueChanged turns each new record into the label.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: nameof(Value),
            returnType: typeof(client),
            declaringType: typeof(IxsaNiaClientButton),
            propertyChanged: HandleValueChanged,
            defaultBindingMode: BindingMode.OneWay);

        public client Value
        {
            get => (client)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Builds the label from name, address1 and postcode, e.g. name "Main", address1 "1 Road",
        /// postcode "X1" gives "Main (1 Road, X1)". A null value skips the branch, so the previous
        /// label stays; contractor and engineer buttons show "Please select" instead.
        /// </summary>
        static void HandleValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var value = (client)newValue;
            if (value is not null)
            {
                ((IxsaNiaClientButton)bindable).Value = (client)newValue;
                ((IxsaNiaClientButton)bindable).Text = value.name + " (" + value.address1 + ", " + value.postcode + ")";
            }

        }


        /// <summary>
        /// Runs after the base constructor, so the height, image, text colour and font size from
        /// IxsaNiaSelectButton are already set.
        /// </summary>
        public IxsaNiaClientButton()
        {
            this.BackgroundColor = new Color(233, 238, 245);
        }
    }

    public class IxsaNiaInstallationButton : IxsaNiaSelectButton
    {

        /// <summary>
        /// Same pattern as the client button, typed to installation.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: nameof(Value),
            returnType: typeof(installation),
            declaringType: typeof(IxsaNiaInstallationButton),
            propertyChanged: HandleValueChanged,
            defaultBindingMode: BindingMode.OneWay);

        public installation Value
        {
            get => (installation)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// The label uses occupiers, then address1 and postcode in brackets; a null value leaves
        /// the existing Text untouched.
        /// </summary>
        static void HandleValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var value = (installation)newValue;
            if (value is not null)
            {
                ((IxsaNiaInstallationButton)bindable).Value = value;
                ((IxsaNiaInstallationButton)bindable).Text = value.occupiers + " (" + value.address1 + ", " + value.postcode + ")";
            }
        }
    }

    public class IxsaNiaContractorButton : IxsaNiaSelectButton
    {

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: nameof(Value),
            returnType: typeof(contractor),
            declaringType: typeof(IxsaNiaContractorButton),
            propertyChanged: HandleValueChanged,
            defaultBindingMode: BindingMode.OneWay);

        public contractor Value
        {
            get => (contractor)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Unlike the client and installation buttons, null is handled: Text resets to "Please
        /// select", so clearing the bound value clears the label. A null field inside a non-null
        /// record joins as an empty string, e.g. a null postcode gives "Main (1 Road, )".
        /// </summary>
        static void HandleValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var value = (contractor)newValue;
            ((IxsaNiaContractorButton)bindable).Value = value;
            if (value is not null)
                ((IxsaNiaContractorButton)bindable).Text = value.name + " (" + value.address1 + ", " + value.postcode + ")";
            else
                ((IxsaNiaContractorButton)bindable).Text = "Please select";
        }
    }

    public class IxsaNiaEngineerButton : IxsaNiaSelectButton
    {

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: nameof(Value),
            returnType: typeof(engineer),
            declaringType: typeof(IxsaNiaEngineerButton),
            propertyChanged: HandleValueChanged,
            defaultBindingMode: BindingMode.OneWay);

        public engineer Value
        {
            get => (engineer)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// The label uses name and position rather than an address, e.g. "Main (Lead)"; null resets
        /// it to "Please select" as for contractors.
        /// </summary>
        static void HandleValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var value = (engineer)newValue;
            ((IxsaNiaEngineerButton)bindable).Value = value;
            if (value is not null)
                ((IxsaNiaEngineerButton)bindable).Text = value.name + " (" + value.position + ")";
            else
                ((IxsaNiaEngineerButton)bindable).Text = "Please select";
        }
    }


    /// <summary>
    /// Auto-complete entry whose suggestions are serial numbers stored on engineer records, one
    /// column per SerialNoTypes value.
    /// </summary>
    public class IxsaNiaSerialAutoEntry : IxsaNiaAutoEntry
    {
        /// <summary>
        /// Backing field that RefreshNow reads; only the Type setter writes it.
        /// </summary>
        SerialNoTypes serialtype;
        public SerialNoTypes Type
        {
            get => serialtype;
            set
            {
                serialtype = value;
                // Each case loads the whole engineer table into memory with ToList. It then trims
                // each value, keeps strings longer than one character, removes duplicates and
                // sorts by default string order. For example, " A12 ", "A12", "x" and null yield
                // just ["A12"]. A Type value with no case leaves ItemSource as it was.
                switch (serialtype)
                {
                    case SerialNoTypes.Continuity:
                        ItemSource = AppSettings.Database.Table<engineer>().ToList().Where(e => e.serial_continuity is not null && e.serial_continuity.Trim().Length > 1).Select(e => e.serial_continuity.Trim()).Distinct().OrderBy(e => e).ToList();
                        break;
                    case SerialNoTypes.EarthFault:
                        ItemSource = AppSettings.Database.Table<engineer>().ToList().Where(e => e.serial_earth_fault is not null && e.serial_earth_fault.Trim().Length > 1).Select(e => e.serial_earth_fault.Trim()).Distinct().OrderBy(e => e).ToList();
                        break;
                    case SerialNoTypes.InsulationResistance:
                        ItemSource = AppSettings.Database.Table<engineer>().ToList().Where(e => e.serial_resistance is not null && e.serial_resistance.Trim().Length > 1).Select(e => e.serial_resistance.Trim()).Distinct().OrderBy(e => e).ToList();
                        break;
                    case SerialNoTypes.Multifunctional:
                        ItemSource = AppSettings.Database.Table<engineer>().ToList().Where(e => e.serial_multifunction is not null && e.serial_multifunction.Trim().Length > 1).Select(e => e.serial_multifunction.Trim()).Distinct().OrderBy(e => e).ToList();
                        break;
                    case SerialNoTypes.Other:
                        ItemSource = AppSettings.Database.Table<engineer>().ToList().Where(e => e.serial_other is not null && e.serial_other.Trim().Length > 1).Select(e => e.serial_other.Trim()).Distinct().OrderBy(e => e).ToList();
                        break;
                    case SerialNoTypes.RCD:
                        ItemSource = AppSettings.Database.Table<engineer>().ToList().Where(e => e.serial_rcd is not null && e.serial_rcd.Trim().Length > 1).Select(e => e.serial_rcd.Trim()).Distinct().OrderBy(e => e).ToList();
                        break;
                }
            }
        }

        /// <summary>
        /// The serial number shown, the same as Text.
        /// </summary>
        public string Value
        {
            get => Text;
            set => Text = value;
        }

        public IxsaNiaSerialAutoEntry()
        {
            // Entry comes from IxsaNiaAutoEntry; this caps typed serial numbers at 25 characters.
            this.Entry.MaxLength = 25;
        }

        /// <summary>
        /// The signature matches EventHandler, so this can be attached to an event directly; sender
        /// and ev are not read. It rebuilds the suggestions from the current table contents for the
        /// type last given to Type.
        /// </summary>
        public void RefreshNow(object sender, EventArgs ev)
        {
            switch (serialtype)
            {

                case SerialNoTypes.Continuity:
                    // Unlike the Type setter, this path drops only nulls; it neither trims nor
                    // filters blanks and keeps duplicates, so the list can differ from the one
                    // built when Type was set.
                    ItemSource = AppSettings.Database.Table<engineer>().Select(e => e.serial_continuity).Where(s => s is not null).OrderBy(e => e).ToList();
                    break;
                case SerialNoTypes.EarthFault:
                    ItemSource = AppSettings.Database.Table<engineer>().Select(e => e.serial_earth_fault).Where(s => s is not null).OrderBy(e => e).ToList();
                    break;
                case SerialNoTypes.InsulationResistance:
                    ItemSource = AppSettings.Database.Table<engineer>().Select(e => e.serial_resistance).Where(s => s is not null).OrderBy(e => e).ToList();
                    break;
                case SerialNoTypes.Multifunctional:
                    ItemSource = AppSettings.Database.Table<engineer>().Select(e => e.serial_multifunction).Where(s => s is not null).OrderBy(e => e).ToList();
                    break;
                case SerialNoTypes.Other:
                    ItemSource = AppSettings.Database.Table<engineer>().Select(e => e.serial_other).Where(s => s is not null).OrderBy(e => e).ToList();
                    break;
                case SerialNoTypes.RCD:
                    // As in the other cases, the list is sorted but may contain blank strings and
                    // repeats.
                    ItemSource = AppSettings.Database.Table<engineer>().Select(e => e.serial_rcd).Where(s => s is not null).OrderBy(e => e).ToList();
                    break;
            }
        }
    }
}
