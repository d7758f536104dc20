/*
 * Circuit picker for earth-fault values that raises MaxZsExceeded when an edit leaves the bound
 * circuit outside its max Zs range. Focus clears a textchanged flag, any differing text change
 * sets it, and unfocus checks it. Only after an edit, with Circuit.MaxZsInRange() false, does the
 * event fire with that circuit, and then the flag resets.
 */
using IxsaNia.Controls;
using BelsaBex.Helpers;
using BelsaBex.Models;
using System;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaCircuitMaxMeasuresEarthFault : PCCircuitPicker
    {
        /// <summary>
        /// Set only by real edits since the last focus, so tabbing through without typing never
        /// raises the event.
        /// </summary>
        private bool textchanged = false;

        public IxsaNiaCircuitMaxMeasuresEarthFault()
        {
            ItemSource = ListHelper.MaxMeasureEarthFault;
            Entry.Keyboard = Keyboard.Numeric;
            Entry.MaxLength = 6;
            Entry.KeyboardType = KeyboardTypes.CapitalizeAll;
            Entry.TextChanged += TextChangedEvent;
            Entry.Focused += FocusedEvent;
            Entry.Unfocused += UnfocusedEvent;
        }

        private void TextChangedEvent(object sender, TextChangedEventArgs e)
        {
            if (e?.OldTextValue != e?.NewTextValue)
            {
                textchanged = true;
            }
        }

        private void FocusedEvent(object sender, EventArgs e)
        {
            textchanged = false;
        }

        private void UnfocusedEvent(object sender, EventArgs eventArgs)
        {
            if (Circuit != null && !Circuit.MaxZsInRange() && textchanged == true)
            {
                if (MaxZsExceeded != null)
                {
                    MaxZsExceeded(this, new MaxZsExceededEventArgs() { Circuit = Circuit });
                }
                textchanged = false;
            }
        }

        public event MaxZsExceededHandler MaxZsExceeded;

        public delegate void MaxZsExceededHandler(object sender, MaxZsExceededEventArgs e);
    }

    public class MaxZsExceededEventArgs : EventArgs
    {
        public circuit Circuit { get; set; }
    }
}
