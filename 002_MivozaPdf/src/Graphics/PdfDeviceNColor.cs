using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color in the PdfDeviceN color space.
    /// </summary>
    public class PdfDeviceNColor : PdfColor
    {
        private double[] colorComponents;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDeviceNColor"/> class with the specified PdfDeviceN color space.
        /// </summary>
        /// <param name="colorSpace">PdfDeviceN color space.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="colorSpace"/> is null.</exception>
        public PdfDeviceNColor(PdfDeviceNColorSpace colorSpace)
            : base(colorSpace)
        {
            if (colorSpace == null)
                throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");

            // Starts with a single component; set ColorComponents to match the number of colorant
            // names.
            this.colorComponents = new double[1];
        }

        /// <summary>
        /// Gets or sets array of color component values.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="value"/> length not equal to PdfDeviceN ColorantNames count.</exception>
        public double[] ColorComponents
        {
            get { return this.colorComponents; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");

                PdfDeviceNColorSpace colorSpace = this.ColorSpace as PdfDeviceNColorSpace;
                // The length must equal the number of colorant names at the moment of assignment;
                // renaming colorants later is not checked here.
                if (value.Length != colorSpace.ColorantNames.Count)
                    throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to the number of DeviceN colorant names.");

                // Stores the caller's array by reference, so later edits by the caller change this
                // color.
                this.colorComponents = value;
            }
        }

        /// <summary> Determines whether the specified Object is equal to the current Object.</summary>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfDeviceNColor other = obj as PdfDeviceNColor;
            if (other == null)
            {
                return false;
            }

            if (!this.ColorSpace.Equals(other.ColorSpace))
            {
                return false;
            }

            if (this.ColorComponents.Length != other.ColorComponents.Length)
            {
                return false;
            }

            bool result = true;
            for (int i = 0; i < this.ColorComponents.Length; i++)
            {
                if (this.ColorComponents[i] != other.ColorComponents[i])
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>Serves as a hash function for a particular type. GetHashCode is suitable for use in hashing
        /// algorithms and data structures such as a hash table.</summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            int factor = 1;
            double hash = 0;
            for (int i = 0; i < this.colorComponents.Length; i++)
            {
                hash += this.colorComponents[i] * factor;
                // Powers of ten weight each position, so component order changes the hash; equal
                // colors always hash alike.
                factor *= 10;
            }

            return hash.GetHashCode();
        }

        internal override int GetComponents(double[] values, int valuesOffset)
        {
            int colorComponensSize = this.colorComponents.Length;
            // The values array must have room for all components from valuesOffset.
            Array.Copy(this.colorComponents, 0, values, valuesOffset, colorComponensSize);

            return colorComponensSize;
        }

        public override PdfColor Copy()
        {
            PdfDeviceNColor result = new PdfDeviceNColor(this.ColorSpace as PdfDeviceNColorSpace);

            // A new array is allocated so the copy does not share storage with this color.
            result.ColorComponents = new double[this.colorComponents.Length];
            Array.Copy(this.colorComponents, result.ColorComponents, this.colorComponents.Length);

            return result;
        }
    }
}
