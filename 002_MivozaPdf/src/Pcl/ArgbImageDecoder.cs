using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reads the samples of an 8-bit DeviceRGB or DeviceCMYK image XObject through its filters and
    /// writes them as ARGB pixels, for images decoded for rendering.
    /// </summary>
    internal class ArgbImageDecoder
    {
        private PdfCosStream image;

        /// <summary>
        /// True when the CMYK samples are stored inverted (as Adobe writes CMYK JPEGs).
        /// </summary>
        internal bool InvertedCmyk;

        internal ArgbImageDecoder(PdfCosStream image)
        {
            this.image = image;
        }

        /// <summary>
        /// Decodes the image (whose encoded data is input, the XObject's own stream) into output,
        /// one ARGB int per pixel. With opaque set, alpha is 255; else it is left at 0.
        /// </summary>
        internal void Decode(PdfStream input, PdfArgbStream output, bool opaque)
        {
            long position = input.Position;
            PdfStream samples = image.DecodedStream;
            input.Position = position;

            bool cmyk = image.GetKeyValueAsString(PdfNames.ColorSpace, "") == "/DeviceCMYK";
            int components = cmyk ? 4 : 3;
            int alpha = opaque ? unchecked((int)0xFF000000) : 0;
            int[] pixels = output.Buffer;
            byte[] sample = new byte[components];

            samples.Position = 0;
            for (int p = 0; p < pixels.Length; p++)
            {
                int read = 0;
                while (read < components)
                {
                    int n = samples.Read(sample, read, components - read);
                    if (n <= 0)
                    {
                        return;
                    }
                    read += n;
                }

                int r, g, b;
                if (cmyk)
                {
                    int c = sample[0], m = sample[1], y = sample[2], k = sample[3];
                    if (InvertedCmyk)
                    {
                        c = 255 - c; m = 255 - m; y = 255 - y; k = 255 - k;
                    }
                    r = (255 - c) * (255 - k) / 255;
                    g = (255 - m) * (255 - k) / 255;
                    b = (255 - y) * (255 - k) / 255;
                }
                else
                {
                    r = sample[0];
                    g = sample[1];
                    b = sample[2];
                }
                pixels[p] = alpha | (r << 16) | (g << 8) | b;
            }
        }
    }
}
