using System.IO;
using Sdcb.SimdCodecs.Jpeg2000;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The JPXDecode filter, handed on to the Sdcb.SimdCodecs.Jpeg2000 decoder: the output is the
    /// image's components interleaved, 8 bits each.
    /// </summary>
    internal class JpxFilter
    {
        internal JpxFilter()
        {
        }

        internal void Decode(Stream input, Stream output)
        {
            MemoryStream buffer = new MemoryStream();
            input.CopyTo(buffer);

            Jpeg2000Image image = Jpeg2000Decoder.Decode(buffer.ToArray(), default);
            byte[] samples = image.To8Bit();
            output.Write(samples, 0, samples.Length);
        }
    }
}
