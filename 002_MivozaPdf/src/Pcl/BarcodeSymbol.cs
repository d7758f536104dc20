/*
 * Stores one barcode character's entry, its character, its check-sum value and its element widths
 * in modules, and measures it. GetWidth sums the widths when the ratio is 1; otherwise it counts
 * each element wider than 1 as the ratio and every other element as 1. The postal variant counts
 * 2n − 1 units for n elements, whatever their values.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    internal class BarcodeSymbol
    {
        protected Char character;
        protected int checkSumValue;
        /// <summary>
        /// Alternating element widths; Pdf1DBarcode.DrawSymbol draws the even indices as bars.
        /// </summary>
        protected byte[] widths;

        internal BarcodeSymbol()
        { }

         internal BarcodeSymbol(Char character, int checkSumValue, byte[] widths)
        {
            this.character = character;
            this.checkSumValue = checkSumValue;
            this.widths = widths;
        }

        internal Char Character
        {
            get { return character; }
            set { character = value; }
        }

        internal int CheckSumValue
        {
            get { return checkSumValue; }
            set { checkSumValue = value; }
        }

        internal byte[] Widths
        {
            get { return widths; }
            set { widths = value; }
        }

        internal virtual double GetWidth(double wideToNarrowRatio)
        {
            double code128Width = 0;
            double narrowBar = 1;

            // Null widths measure 0.
            if (widths != null)
            {
                if (wideToNarrowRatio == 1)
                {
                    for (int i = 0; i < widths.Length; i++)
                    {
                        code128Width += widths[i];
                    }
                }
                else
                {
                    // For widths {1, 2, 1} and ratio 3, this gives 1 + 3 + 1 = 5.
                    for (int i = 0; i < widths.Length; i++)
                    {
                        if (widths[i] > 1)
                        {
                            code128Width += wideToNarrowRatio * narrowBar;
                        }
                        else
                        {
                            code128Width += narrowBar;
                        }
                    }
                }
            }
            return code128Width;
        }
    }

    internal class PostalBarcodeSymbol : BarcodeSymbol
    {
        internal PostalBarcodeSymbol() { }

        internal PostalBarcodeSymbol(Char character, int checkSumValue, byte[] widths)
            :
            base(character, checkSumValue, widths)
        { }

        internal override double GetWidth(double wideToNarrowRatio)
        {
            double code128Width = 0;

            if (widths != null)
            {
                // n unit elements with one unit between each pair: 5 elements give 9.
                code128Width = (2 * widths.Length) - 1;
            }
            return code128Width;
        }
    }
}
