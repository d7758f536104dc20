/*
 * Holds plain field records for JPEG decoding: per-component sampling and table choices, per-scan
 * table selection with spectral and approximation bounds, and 17- and 256-entry lookup tables.
 * FlateCompressor feeds every chunk that Compress reads into one ZlibCodec writing to the output
 * stream. It uses the same codec mode as FlateEncode, and Finish must come after the last Compress
 * call.
 */
using System.IO;

namespace Mivoza.Pdf.Pcl
{
   internal class JpegComponent
   {   
      internal int
      componentId,
      horizontalSampling,
      verticalSampling,
      quantizationTable,
      tableSelector;
   }  
   internal class JpegScanState
   {      
      internal bool[] componentUsed = new bool[4];
      internal int[] dcTables = new int[4];
      internal int[] acTables = new int[4];
      internal int componentCount, spectralStart, spectralEnd, approximationHigh, approximationLow;
   }
   internal class HuffmanTable
   {      
      internal int[] maxCode = new int[17];
      internal short[] valuePointer = new short[17];
      internal short[] minCode = new short[17];
      internal int[] lookup = new int[256];
   }
   internal class FlateCompressor
   {
      internal FlateCompressor(Stream output)
      {         
         this.output = output;
         deflater = new ZlibCodec(output, ZlibCodecMode.syncObjectAvailable, ZlibCompressionLevel.versionInstance);
      }
      internal void Compress(Stream input)
      {         
         int read = input.Read(buffer, 0, buffer.Length);
         while (read > 0)
         {
            this.deflater.Process(buffer, 0, read);
            read = input.Read(buffer, 0, buffer.Length);
         }
      }
      internal void Finish()
      {         
         // Flush then Finish completes the compressed data. The rewind lets the caller read the
         // output from its start, so the output must be seekable.
         deflater.Flush();
         deflater.Finish();
         output.Position = 0;
      }

      private Stream output;
      private ZlibCodec deflater;
      private byte[] buffer = new byte[16384];
   }
}
