/*
 * Event data holding a circuit id, phase text and number, all settable after construction.
 */
using System;

namespace BelsaBex.Models
{
    public class SplitCircuitEventArgs : EventArgs
    {
        public int circuit_id { get; set; }
        public string Phase { get; set; }
        public int Number { get; set; }

        public SplitCircuitEventArgs() { }

        /// <summary>
        /// Leaves circuit_id at its default of zero, so callers must set it separately.
        /// </summary>
        public SplitCircuitEventArgs(int number, string phase)
        {
            Number = number;
            Phase = phase;
        }
    }
}
