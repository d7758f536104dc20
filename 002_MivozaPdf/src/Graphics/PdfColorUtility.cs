/*
 * Converts between CMYK and RGB colour values in the [0..1] range without keeping any state.
 * ConvertCmykToRgb adds up fixed RGB weights for corners of the CMYK unit hypercube, each weighted
 * by a product of the components or their complements. RgbToCmyk takes K from the largest input
 * and scales the other three against it.
 */
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Provides some utility methods for colors represented using Cmyk color space.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class PdfColorUtility
    {
        /// <summary>Initializes a new instance of the <see cref="PdfColorUtility"/> class.</summary>
        public PdfColorUtility()
        {
        }

        /// <summary>
        /// Convert a CMYK color to RGB. All values [0..1].
        /// </summary>
        /// <param name="cmyk">CMYK array.</param>
        /// <param name="cmykOffset">CMYK offset.</param>
        /// <param name="r">Red output color coordinate [0..1].</param>
        /// <param name="g">Green output color coordinate [0..1].</param>
        /// <param name="b">Blue output color coordinate [0..1].</param>
        public static void ConvertCmykToRgb(double[] cmyk, int cmykOffset, ref double r, ref double g, ref double b)
        {
            // These are the complements of the inputs. Each term below multiplies four factors,
            // one per component, taken as either the value or its complement. For inputs in [0..1]
            // all such products together sum to 1, so the result is a weighted blend of the corner
            // colours.
            double nCyan = 1 - cmyk[cmykOffset];
            double nMagenta = 1 - cmyk[cmykOffset + 1];
            double nYellow = 1 - cmyk[cmykOffset + 2];
            double nBlack = 1 - cmyk[cmykOffset + 3];
            double tmp1 = nCyan * nMagenta * nYellow * nBlack;
            // The all-zero corner is white: for cmyk (0,0,0,0) this product is 1 and every later
            // product has a zero factor, so r = g = b = 1.
            r = g = b = tmp1;

            // This is the black-only corner: cmyk (0,0,0,1) gives r = 0.1373, g = 0.1216, b =
            // 0.1255. A channel that is not updated for a corner gets nothing from that corner.
            tmp1 = nCyan * nMagenta * nYellow * cmyk[cmykOffset + 3];
            r += 1373.0 / 10000 * tmp1;
            g += 1216.0 / 10000 * tmp1;
            b += 1255.0 / 10000 * tmp1;

            tmp1 = nCyan * nMagenta * cmyk[cmykOffset + 2] * nBlack;
            r += tmp1;
            g += 949.0 / 1000 * tmp1;
            tmp1 = nCyan * nMagenta * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
            r += 1098.0 / 10000 * tmp1;
            g += 102.0 / 1000 * tmp1;

            tmp1 = nCyan * cmyk[cmykOffset + 1] * nYellow * nBlack;
            r += 9255.0 / 10000 * tmp1;
            b += 549.0 / 1000 * tmp1;
            tmp1 = nCyan * cmyk[cmykOffset + 1] * nYellow * cmyk[cmykOffset + 3];
            r += 1412.0 / 10000 * tmp1;
            tmp1 = nCyan * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * nBlack;
            r += 9294.0 / 10000 * tmp1;
            g += 1098.0 / 10000 * tmp1;
            b += 1412.0 / 10000 * tmp1;
            tmp1 = nCyan * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
            r += 1333.0 / 10000 * tmp1;

            tmp1 = cmyk[cmykOffset] * nMagenta * nYellow * nBlack;
            g += 6784.0 / 10000 * tmp1;
            b += 9373.0 / 10000 * tmp1;
            tmp1 = cmyk[cmykOffset] * nMagenta * nYellow * cmyk[cmykOffset + 3];
            g += 588.0 / 10000 * tmp1;
            b += 1412.0 / 10000 * tmp1;
            tmp1 = cmyk[cmykOffset] * nMagenta * cmyk[cmykOffset + 2] * nBlack;
            g += 651.0 / 1000 * tmp1;
            b += 3137.0 / 10000 * tmp1;
            tmp1 = cmyk[cmykOffset] * nMagenta * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
            g += 745.0 / 10000 * tmp1;

            tmp1 = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * nYellow * nBlack;
            r += 1804.0 / 10000 * tmp1;
            g += 1922.0 / 10000 * tmp1;
            b += 5725.0 / 10000 * tmp1;
            tmp1 = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * nYellow * cmyk[cmykOffset + 3];
            b += 78.0 / 10000 * tmp1;
            tmp1 = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * nBlack;
            r += 2118.0 / 10000 * tmp1;
            g += 2119.0 / 10000 * tmp1;
            b += 2235.0 / 10000 * tmp1;
        }

        internal static void RgbToCmyk(double cyan, double magenta, double yellow, out double c, out double m, out double y, out double k)
        {
            // All-zero input is handled first because k would be 1 and each division below would
            // divide by zero. It returns k = 1 with c, m and y at 0.
            if (cyan == 0 && magenta == 0 && yellow == 0)
            {
                c = m = y = 0;
                k = 1;

                return;
            }

            // Example: inputs (0.5, 0.25, 0) give k = 0.5, c = (1 - 0.5 - 0.5) / 0.5 = 0, m = 0.5
            // and y = 1.
            k = 1 - Math.Max(cyan, Math.Max(magenta, yellow));
            c = (1 - cyan - k) / (1 - k);
            m = (1 - magenta - k) / (1 - k);
            y = (1 - yellow - k) / (1 - k);
        }
    }
}
