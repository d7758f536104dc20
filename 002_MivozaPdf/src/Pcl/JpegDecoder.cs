using System;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
   /// <summary>
   /// JPEG (JFIF/Exif/Adobe) reader. ReadHeader reads the header: size, component count, the
   /// Adobe marker and the Exif orientation. Decode decodes the whole image, baseline or
   /// progressive Huffman coded, into interleaved 8-bit samples.
   /// </summary>
   internal class JpegDecoder
   {
      /// <summary>
      /// Maps a zig-zag index k to its row-major position in the 8 x 8 block. Quantisation tables
      /// and AC positions are indexed by k.
      /// </summary>
      private static readonly int[] ZigZag = new int[]
      {
          0,  1,  8, 16,  9,  2,  3, 10, 17, 24, 32, 25, 18, 11,  4,  5,
         12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13,  6,  7, 14, 21, 28,
         35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
         58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63
      };

      private Stream input;
      private int width;
      private int height;
      private int componentCount;
      private bool adobe;
      /// <summary>
      /// Stays -1 without an Adobe marker. ConvertColor treats 0 as components stored unconverted
      /// and 2 as YCCK.
      /// </summary>
      private int adobeTransform = -1;
      private int orientation = 1;
      private bool isCmyk;
      private bool headerRead;

      private JpegComponent[] components;
      private int maxHorizontal;
      private int maxVertical;
      private int mcusPerLine;
      private int mcusPerColumn;
      private int[] blocksPerLine;
      private int[] blocksPerColumn;
      private short[][] coefficients;
      private int[][] quantizationTables = new int[4][];
      private HuffmanTable[] dcTables = new HuffmanTable[4];
      private HuffmanTable[] acTables = new HuffmanTable[4];
      private byte[][] dcValues = new byte[4][];
      private byte[][] acValues = new byte[4][];
      private int restartInterval;
      private bool progressive;

      // Entropy decoder state.
      private int bitBuffer;
      private int bitCount;
      private bool markerHit;
      private int endOfBandRun;
      private int[] dcPredictors = new int[4];

      internal JpegDecoder(Stream input)
      {
         this.input = input;
      }

      /// <summary>
      /// True when the file carries an Adobe APP14 marker; four-component data is then stored inverted.
      /// </summary>
      internal bool HasAdobeMarker
      {
         get { return adobe; }
      }

      /// <summary>
      /// The number of colour components.
      /// </summary>
      internal int ComponentCount
      {
         get { return componentCount; }
      }

      /// <summary>
      /// The Exif orientation, 1 to 8; 1 when the file has none.
      /// </summary>
      internal int Orientation
      {
         get { return orientation; }
      }

      /// <summary>
      /// The image width in pixels.
      /// </summary>
      internal int Width
      {
         get { return width; }
      }

      /// <summary>
      /// The image height in pixels.
      /// </summary>
      internal int Height
      {
         get { return height; }
      }

      /// <summary>
      /// Tells the decoder that four-component data is CMYK, so Adobe YCCK data is turned into CMYK.
      /// </summary>
      internal void SetCmyk(bool cmyk)
      {
         isCmyk = cmyk;
      }

      /// <summary>
      /// Reads the markers up to the frame header. A seekable stream is left where it was.
      /// </summary>
      internal void ReadHeader()
      {
         // Decode starts again at the start-of-image marker. On a stream that cannot seek, the
         // position is left after the frame header.
         long start = input.CanSeek ? input.Position : 0;
         ReadMarkers(false);
         if (input.CanSeek)
         {
            input.Position = start;
         }
      }

      /// <summary>
      /// Decodes the image and writes its samples, row by row with the components of a pixel side
      /// by side. Three components are turned from YCbCr into RGB unless an Adobe marker says they
      /// are RGB already; Adobe YCCK data in a CMYK image becomes CMYK. With rawComponents true the
      /// components are written as coded.
      /// </summary>
      internal void Decode(PdfStream output, bool rawComponents)
      {
         ReadMarkers(true);
         if (components == null)
         {
            throw new InvalidDataException("The JPEG data has no frame header.");
         }

         byte[][] planes = new byte[componentCount][];
         for (int c = 0; c < componentCount; c++)
         {
            planes[c] = BuildPlane(c);
         }

         byte[] row = new byte[width * componentCount];
         for (int y = 0; y < height; y++)
         {
            for (int x = 0; x < width; x++)
            {
               for (int c = 0; c < componentCount; c++)
               {
                  int planeWidth = blocksPerLine[c] * 8;
                  // Nearest-sample upsampling. With 4:2:0 chroma (sampling 1, maximum 2), x = 5
                  // reads sx = 2. The plane spans whole MCUs, so sx and sy stay inside it.
                  int sx = x * components[c].horizontalSampling / maxHorizontal;
                  int sy = y * components[c].verticalSampling / maxVertical;
                  row[x * componentCount + c] = planes[c][sy * planeWidth + sx];
               }
               if (!rawComponents)
               {
                  ConvertColor(row, x * componentCount);
               }
            }
            output.Write(row, 0, row.Length);
         }
      }

      private void ConvertColor(byte[] row, int offset)
      {
         // -1, no Adobe marker, also falls here, so three components without that marker are taken
         // as YCbCr.
         if (componentCount == 3 && adobeTransform != 0)
         {
            YccToRgb(row, offset, false);
         }
         else if (componentCount == 4 && adobeTransform == 2 && isCmyk)
         {
            // YCCK holds the inverted C, M and Y as YCbCr; K is kept.
            YccToRgb(row, offset, true);
         }
      }

      /// <summary>
      /// Full-range YCbCr to RGB. Y = 128, Cb = 128, Cr = 255 gives R = 128 + 1.402 x 127 = 306,
      /// clamped to 255.
      /// </summary>
      private static void YccToRgb(byte[] row, int offset, bool invert)
      {
         double y = row[offset];
         double cb = row[offset + 1] - 128.0;
         double cr = row[offset + 2] - 128.0;
         int r = Clamp(y + 1.402 * cr);
         int g = Clamp(y - 0.344136 * cb - 0.714136 * cr);
         int b = Clamp(y + 1.772 * cb);
         row[offset] = (byte)(invert ? 255 - r : r);
         row[offset + 1] = (byte)(invert ? 255 - g : g);
         row[offset + 2] = (byte)(invert ? 255 - b : b);
      }

      private static int Clamp(double value)
      {
         int result = (int)Math.Round(value);
         return result < 0 ? 0 : result > 255 ? 255 : result;
      }

      private int ReadByte()
      {
         int value = input.ReadByte();
         if (value < 0)
         {
            throw new EndOfStreamException("The JPEG data ends early.");
         }
         return value;
      }

      private int ReadUInt16()
      {
         int high = ReadByte();
         return (high << 8) | ReadByte();
      }

      private byte[] ReadSegment()
      {
         // The stored length counts its own two bytes. A stored length below 2 gives an empty
         // segment.
         int length = ReadUInt16() - 2;
         byte[] data = new byte[Math.Max(length, 0)];
         int read = 0;
         while (read < data.Length)
         {
            int count = input.Read(data, read, data.Length - read);
            if (count <= 0)
            {
               throw new EndOfStreamException("The JPEG data ends early.");
            }
            read += count;
         }
         return data;
      }

      /// <summary>
      /// Walks the markers. Without decode it stops after the frame header; with decode it reads
      /// the tables and every scan up to the end of image.
      /// </summary>
      private void ReadMarkers(bool decode)
      {
         // The first two bytes must be the start-of-image marker. No leading data is skipped.
         if (ReadByte() != 0xFF || ReadByte() != 0xD8)
         {
            throw new InvalidDataException("The data is not a JPEG image.");
         }

         int marker = NextMarker();
         while (marker != 0xD9)
         {
            switch (marker)
            {
               case 0xC0:
               case 0xC1:
               case 0xC2:
                  // C0 and C1 are Huffman sequential, C2 is Huffman progressive. The flag picks
                  // the block decoding path for every later scan.
                  ReadFrame(ReadSegment(), marker == 0xC2);
                  if (!decode)
                  {
                     return;
                  }
                  break;
               case 0xC3:
               case 0xC5:
               case 0xC6:
               case 0xC7:
               case 0xC9:
               case 0xCA:
               case 0xCB:
               case 0xCD:
               case 0xCE:
               case 0xCF:
                  if (!decode)
                  {
                     // Lossless and arithmetic frames still give the header facts.
                     ReadFrame(ReadSegment(), false);
                     return;
                  }
                  throw new NotSupportedException("Only Huffman coded baseline and progressive JPEG data can be decoded.");
               case 0xC4:
                  ReadHuffmanTables(ReadSegment());
                  break;
               case 0xDB:
                  ReadQuantizationTables(ReadSegment());
                  break;
               case 0xDD:
                  byte[] restart = ReadSegment();
                  // The restart interval counts MCUs; 0 turns restart markers off.
                  restartInterval = (restart[0] << 8) | restart[1];
                  break;
               case 0xDA:
                  if (!decode)
                  {
                     return;
                  }
                  // DecodeScan consumes the entropy-coded data and returns the marker after it, so
                  // the NextMarker call at the loop end is skipped.
                  marker = DecodeScan(ReadSegment());
                  continue;
               case 0xE1:
                  ReadExif(ReadSegment());
                  break;
               case 0xEE:
                  byte[] app14 = ReadSegment();
                  // After "Adobe" come three two-byte fields, so the transform byte is at index
                  // 11.
                  if (app14.Length >= 12 && app14[0] == 'A' && app14[1] == 'd' && app14[2] == 'o' && app14[3] == 'b' && app14[4] == 'e')
                  {
                     adobe = true;
                     adobeTransform = app14[11];
                  }
                  break;
               default:
                  // RST0 to RST7 and TEM carry no length field.
                  if (marker >= 0xD0 && marker <= 0xD7 || marker == 0x01)
                  {
                     // Stand-alone markers carry no length.
                     break;
                  }
                  ReadSegment();
                  break;
            }
            marker = NextMarker();
         }
      }

      private int NextMarker()
      {
         // Skips bytes up to the next 0xFF, then any fill 0xFF bytes, and returns the marker code.
         int value = ReadByte();
         while (value != 0xFF)
         {
            value = ReadByte();
         }
         while (value == 0xFF)
         {
            value = ReadByte();
         }
         return value;
      }

      private void ReadFrame(byte[] data, bool isProgressive)
      {
         progressive = isProgressive;
         // Frame layout: precision, height and width big-endian, component count, then three bytes
         // per component.
         height = (data[1] << 8) | data[2];
         width = (data[3] << 8) | data[4];
         componentCount = data[5];
         components = new JpegComponent[componentCount];
         maxHorizontal = 1;
         maxVertical = 1;
         for (int i = 0; i < componentCount; i++)
         {
            JpegComponent component = new JpegComponent();
            component.componentId = data[6 + i * 3];
            // At least 1, so later divisions by the maximum sampling never divide by zero.
            component.horizontalSampling = Math.Max(1, data[7 + i * 3] >> 4);
            component.verticalSampling = Math.Max(1, data[7 + i * 3] & 15);
            // Only the low two bits are kept, so the index stays within the four table slots.
            component.quantizationTable = data[8 + i * 3] & 3;
            components[i] = component;
            maxHorizontal = Math.Max(maxHorizontal, component.horizontalSampling);
            maxVertical = Math.Max(maxVertical, component.verticalSampling);
         }

         // An MCU spans 8 x maximum sampling pixels. A width of 100 with maximum 2 gives (100 +
         // 15) / 16 = 7 MCUs.
         mcusPerLine = (width + 8 * maxHorizontal - 1) / (8 * maxHorizontal);
         mcusPerColumn = (height + 8 * maxVertical - 1) / (8 * maxVertical);
         blocksPerLine = new int[componentCount];
         blocksPerColumn = new int[componentCount];
         coefficients = new short[componentCount][];
         for (int i = 0; i < componentCount; i++)
         {
            // Room for whole MCUs, so interleaved scans can fill the padding blocks too.
            blocksPerLine[i] = mcusPerLine * components[i].horizontalSampling;
            blocksPerColumn[i] = mcusPerColumn * components[i].verticalSampling;
            coefficients[i] = new short[blocksPerLine[i] * blocksPerColumn[i] * 64];
         }
         headerRead = true;
      }

      private void ReadQuantizationTables(byte[] data)
      {
         int position = 0;
         while (position < data.Length)
         {
            // Precision 0 means 8-bit entries; any other value means 16-bit big-endian entries.
            // Entries stay in zig-zag order.
            int precision = data[position] >> 4;
            int id = data[position] & 3;
            position++;
            int[] table = new int[64];
            for (int i = 0; i < 64; i++)
            {
               table[i] = precision == 0 ? data[position++] : (data[position++] << 8) | data[position++];
            }
            quantizationTables[id] = table;
         }
      }

      private void ReadHuffmanTables(byte[] data)
      {
         int position = 0;
         // Each table starts with one class/id byte and sixteen count bytes.
         while (position + 17 <= data.Length)
         {
            int tableClass = data[position] >> 4;
            int id = data[position] & 3;
            int[] counts = new int[17];
            int total = 0;
            for (int i = 1; i <= 16; i++)
            {
               counts[i] = data[position + i];
               total += counts[i];
            }
            position += 17;
            byte[] values = new byte[total];
            Array.Copy(data, position, values, 0, total);
            position += total;

            // Canonical codes: the codes of each length follow on from the shorter ones.
            HuffmanTable table = new HuffmanTable();
            int code = 0;
            int index = 0;
            for (int length = 1; length <= 16; length++)
            {
               // Per length: the index of its first value, its first code, and its last code (-1
               // when no code has that length). Counts 0, 3 give length 2 codes 0 to 2; length 3
               // then starts at code 6.
               table.valuePointer[length] = (short)index;
               table.minCode[length] = (short)code;
               code += counts[length];
               index += counts[length];
               table.maxCode[length] = counts[length] > 0 ? code - 1 : -1;
               code <<= 1;
            }

            // Class 0 is DC, anything else AC. A later table with the same id replaces the earlier
            // one.
            if (tableClass == 0)
            {
               dcTables[id] = table;
               dcValues[id] = values;
            }
            else
            {
               acTables[id] = table;
               acValues[id] = values;
            }
         }
      }

      private void ReadExif(byte[] data)
      {
         if (data.Length < 14 || data[0] != 'E' || data[1] != 'x' || data[2] != 'i' || data[3] != 'f')
         {
            return;
         }

         // A TIFF structure follows "Exif\0\0"; IFD0 may hold the orientation tag 0112h.
         const int tiff = 6;
         // "II" marks little-endian TIFF data; anything else is read big-endian.
         bool little = data[tiff] == 'I';
         Func<int, int> u16 = p => little ? data[p] | (data[p + 1] << 8) : (data[p] << 8) | data[p + 1];
         Func<int, int> u32 = p => little ? u16(p) | (u16(p + 2) << 16) : (u16(p) << 16) | u16(p + 2);
         // The IFD0 offset counts from the TIFF header, not from the segment start.
         int ifd = tiff + u32(tiff + 4);
         if (ifd + 2 > data.Length)
         {
            return;
         }
         int entries = u16(ifd);
         for (int i = 0; i < entries; i++)
         {
            int entry = ifd + 2 + i * 12;
            if (entry + 12 > data.Length)
            {
               return;
            }
            if (u16(entry) == 0x0112)
            {
               // A SHORT value sits in the first two bytes of the entry's four-byte value field.
               int value = u16(entry + 8);
               if (value >= 1 && value <= 8)
               {
                  orientation = value;
               }
               return;
            }
         }
      }

      /// <summary>
      /// Decodes one scan into the coefficient buffers and returns the marker that follows it.
      /// </summary>
      private int DecodeScan(byte[] header)
      {
         if (!headerRead)
         {
            throw new InvalidDataException("The JPEG scan comes before the frame header.");
         }

         JpegScanState scan = new JpegScanState();
         scan.componentCount = header[0];
         int[] scanComponents = new int[scan.componentCount];
         for (int i = 0; i < scan.componentCount; i++)
         {
            int id = header[1 + i * 2];
            int selectors = header[2 + i * 2];
            int index = Array.FindIndex(components, c => c.componentId == id);
            scanComponents[i] = index;
            scan.componentUsed[index] = true;
            scan.dcTables[index] = selectors >> 4;
            scan.acTables[index] = selectors & 15;
         }
         int position = 1 + scan.componentCount * 2;
         scan.spectralStart = header[position];
         scan.spectralEnd = header[position + 1];
         scan.approximationHigh = header[position + 2] >> 4;
         scan.approximationLow = header[position + 2] & 15;

         ResetDecoder();
         int mcuCount = 0;
         // A single-component scan covers only the component's own blocks, not the MCU padding.
         // Luma at width 100 with 4:2:0 has 13 blocks per line, while its buffer holds 14.
         int total = scan.componentCount == 1
            ? ScanBlocksPerLine(scanComponents[0]) * ((ComponentSize(height, components[scanComponents[0]].verticalSampling, maxVertical) + 7) / 8)
            : mcusPerLine * mcusPerColumn;

         while (mcuCount < total)
         {
            // In a single-component scan each block counts as one MCU toward the restart interval.
            int count = restartInterval > 0 ? Math.Min(restartInterval, total - mcuCount) : total - mcuCount;
            for (int n = 0; n < count; n++, mcuCount++)
            {
               if (scan.componentCount == 1)
               {
                  int c = scanComponents[0];
                  DecodeBlock(scan, c, mcuCount / ScanBlocksPerLine(c), mcuCount % ScanBlocksPerLine(c));
               }
               else
               {
                  int mcuRow = mcuCount / mcusPerLine;
                  int mcuColumn = mcuCount % mcusPerLine;
                  foreach (int c in scanComponents)
                  {
                     for (int v = 0; v < components[c].verticalSampling; v++)
                     {
                        for (int h = 0; h < components[c].horizontalSampling; h++)
                        {
                           DecodeBlock(scan, c, mcuRow * components[c].verticalSampling + v, mcuColumn * components[c].horizontalSampling + h);
                        }
                     }
                  }
               }
            }

            if (mcuCount < total)
            {
               // A restart marker follows each interval; the decoder starts afresh after it.
               int marker = FindMarker();
               // Any marker other than RST0 to RST7 ends the scan early and is handed back to
               // ReadMarkers.
               if (marker < 0xD0 || marker > 0xD7)
               {
                  return marker;
               }
               ResetDecoder();
            }
         }

         return FindMarker();
      }

      /// <summary>
      /// A component's size in samples: ceil(size x sampling / maximum sampling).
      /// </summary>
      private static int ComponentSize(int size, int sampling, int maxSampling)
      {
         return (size * sampling + maxSampling - 1) / maxSampling;
      }

      /// <summary>
      /// Blocks across a component in a scan of that component alone, which covers no padding.
      /// </summary>
      private int ScanBlocksPerLine(int c)
      {
         return (ComponentSize(width, components[c].horizontalSampling, maxHorizontal) + 7) / 8;
      }

      private void ResetDecoder()
      {
         // Restart markers are byte-aligned. Leftover bits, the DC predictors and any band-end run
         // are dropped at each one.
         bitBuffer = 0;
         bitCount = 0;
         markerHit = false;
         endOfBandRun = 0;
         Array.Clear(dcPredictors, 0, dcPredictors.Length);
      }

      /// <summary>
      /// Skips to the next marker after entropy-coded data and returns it.
      /// </summary>
      private int FindMarker()
      {
         // ReadBit may already have consumed the marker's bytes while fetching data.
         if (markerHit)
         {
            markerHit = false;
            return pendingMarker;
         }
         return NextMarker();
      }

      private int pendingMarker;

      private int ReadBit()
      {
         if (bitCount == 0)
         {
            if (markerHit)
            {
               // Past a marker the data is taken as zero bits.
               return 0;
            }
            int value = ReadByte();
            // 0xFF followed by 0x00 is a stuffed 0xFF data byte, and the 0x00 is dropped. Any
            // other code is a marker, which stops the bit supply.
            if (value == 0xFF)
            {
               int next = ReadByte();
               while (next == 0xFF)
               {
                  next = ReadByte();
               }
               if (next != 0)
               {
                  markerHit = true;
                  pendingMarker = next;
                  return 0;
               }
            }
            bitBuffer = value;
            bitCount = 8;
         }
         bitCount--;
         return (bitBuffer >> bitCount) & 1;
      }

      private int ReceiveBits(int length)
      {
         int value = 0;
         for (int i = 0; i < length; i++)
         {
            value = (value << 1) | ReadBit();
         }
         return value;
      }

      private int ReceiveExtend(int length)
      {
         if (length == 0)
         {
            return 0;
         }
         int value = ReceiveBits(length);
         // Values with the top bit clear are negative. For length 3, 0 to 3 become -7 to -4, and 4
         // to 7 stay as they are.
         return value < 1 << (length - 1) ? value - (1 << length) + 1 : value;
      }

      private int DecodeHuffman(HuffmanTable table, byte[] values)
      {
         int code = ReadBit();
         int length = 1;
         // A code is complete once it is no greater than the last code of its length. A maxCode of
         // -1 lets no code end at that length.
         while (length <= 16 && code > table.maxCode[length])
         {
            code = (code << 1) | ReadBit();
            length++;
         }
         if (length > 16)
         {
            throw new InvalidDataException("The JPEG data holds an invalid Huffman code.");
         }
         // Codes of 16 bits pass 32767, so the stored first code is read back unsigned.
         return values[table.valuePointer[length] + code - (ushort)table.minCode[length]];
      }

      private void DecodeBlock(JpegScanState scan, int c, int blockRow, int blockColumn)
      {
         if (blockRow >= blocksPerColumn[c] || blockColumn >= blocksPerLine[c])
         {
            return;
         }

         short[] block = coefficients[c];
         int offset = (blockRow * blocksPerLine[c] + blockColumn) * 64;
         if (!progressive)
         {
            // Baseline DC is coded as a difference from the previous block of the same component.
            int t = DecodeHuffman(dcTables[scan.dcTables[c]], dcValues[scan.dcTables[c]]);
            dcPredictors[c] += ReceiveExtend(t);
            block[offset] = (short)dcPredictors[c];
            for (int k = 1; k < 64;)
            {
               int rs = DecodeHuffman(acTables[scan.acTables[c]], acValues[scan.acTables[c]]);
               int s = rs & 15;
               int r = rs >> 4;
               // With s = 0, r = 15 skips sixteen zeros; any other r ends the block.
               if (s == 0)
               {
                  if (r < 15)
                  {
                     break;
                  }
                  k += 16;
                  continue;
               }
               k += r;
               if (k > 63)
               {
                  break;
               }
               block[offset + ZigZag[k]] = (short)ReceiveExtend(s);
               k++;
            }
         }
         else if (scan.spectralStart == 0)
         {
            // The first DC scan stores the value shifted up by Al. Refinement scans add one bit at
            // Al.
            if (scan.approximationHigh == 0)
            {
               int t = DecodeHuffman(dcTables[scan.dcTables[c]], dcValues[scan.dcTables[c]]);
               dcPredictors[c] += ReceiveExtend(t);
               block[offset] = (short)(dcPredictors[c] << scan.approximationLow);
            }
            else if (ReadBit() != 0)
            {
               block[offset] |= (short)(1 << scan.approximationLow);
            }
         }
         else if (scan.approximationHigh == 0)
         {
            DecodeAcFirst(scan, c, block, offset);
         }
         else
         {
            DecodeAcRefine(scan, c, block, offset);
         }
      }

      private void DecodeAcFirst(JpegScanState scan, int c, short[] block, int offset)
      {
         if (endOfBandRun > 0)
         {
            endOfBandRun--;
            return;
         }
         for (int k = scan.spectralStart; k <= scan.spectralEnd;)
         {
            int rs = DecodeHuffman(acTables[scan.acTables[c]], acValues[scan.acTables[c]]);
            int s = rs & 15;
            int r = rs >> 4;
            if (s == 0)
            {
               if (r < 15)
               {
                  // The end-of-band run covers 2^r plus r extra bits blocks, less the current one.
                  // r = 2 with bits 3 leaves 4 + 3 - 1 = 6 blocks to skip.
                  endOfBandRun = ReceiveBits(r) + (1 << r) - 1;
                  break;
               }
               k += 16;
               continue;
            }
            k += r;
            if (k > 63)
            {
               break;
            }
            // Scaled by 2^Al so that later refinement bits fill the lower positions.
            block[offset + ZigZag[k]] = (short)(ReceiveExtend(s) * (1 << scan.approximationLow));
            k++;
         }
      }

      private void DecodeAcRefine(JpegScanState scan, int c, short[] block, int offset)
      {
         // A newly nonzero coefficient gets magnitude 2^Al with the sign taken from one bit.
         int positive = 1 << scan.approximationLow;
         int negative = -1 << scan.approximationLow;
         int k = scan.spectralStart;

         if (endOfBandRun <= 0)
         {
            for (; k <= scan.spectralEnd;)
            {
               int rs = DecodeHuffman(acTables[scan.acTables[c]], acValues[scan.acTables[c]]);
               int s = rs & 15;
               int r = rs >> 4;
               int value = 0;
               if (s == 0)
               {
                  if (r < 15)
                  {
                     // No minus one here, because the decrement at the end also counts the current
                     // block.
                     endOfBandRun = (1 << r) + ReceiveBits(r);
                     break;
                  }
               }
               else
               {
                  value = ReadBit() != 0 ? positive : negative;
               }

               // Skip r zero-history coefficients, refining the non-zero ones passed on the way.
               while (k <= scan.spectralEnd)
               {
                  int z = offset + ZigZag[k];
                  if (block[z] != 0)
                  {
                     RefineCoefficient(block, z, positive);
                  }
                  else
                  {
                     // r counts only coefficients that are still zero. After a 15/0 code the
                     // sixteenth zero one is passed without a value.
                     if (r == 0)
                     {
                        if (value != 0)
                        {
                           block[z] = (short)value;
                        }
                        k++;
                        break;
                     }
                     r--;
                  }
                  k++;
               }
            }
         }

         if (endOfBandRun > 0)
         {
            // In a band-end run only the correction bits of non-zero coefficients remain.
            for (; k <= scan.spectralEnd; k++)
            {
               int z = offset + ZigZag[k];
               if (block[z] != 0)
               {
                  RefineCoefficient(block, z, positive);
               }
            }
            endOfBandRun--;
         }
      }

      private void RefineCoefficient(short[] block, int index, int bit)
      {
         // The correction bit adds 2^Al away from zero, and only if that bit is not already set.
         if (ReadBit() != 0 && (block[index] & bit) == 0)
         {
            block[index] = (short)(block[index] >= 0 ? block[index] + bit : block[index] - bit);
         }
      }

      /// <summary>
      /// Dequantises and inverse-transforms every block of a component into a plane of samples.
      /// </summary>
      private byte[] BuildPlane(int c)
      {
         // The plane covers the padded MCU area, so it can be wider and taller than the image.
         int planeWidth = blocksPerLine[c] * 8;
         byte[] plane = new byte[planeWidth * blocksPerColumn[c] * 8];
         // Without a quantisation table every coefficient becomes 0, so every block decodes to
         // flat 128.
         int[] quantization = quantizationTables[components[c].quantizationTable] ?? new int[64];
         double[] natural = new double[64];
         double[] temp = new double[64];

         for (int row = 0; row < blocksPerColumn[c]; row++)
         {
            for (int column = 0; column < blocksPerLine[c]; column++)
            {
               int offset = (row * blocksPerLine[c] + column) * 64;
               for (int k = 0; k < 64; k++)
               {
                  // The table is stored in zig-zag order, the coefficients in natural order.
                  natural[ZigZag[k]] = coefficients[c][offset + ZigZag[k]] * quantization[k];
               }
               InverseDct(natural, temp);
               for (int y = 0; y < 8; y++)
               {
                  for (int x = 0; x < 8; x++)
                  {
                     // Adds back the 128 level shift; results outside 0 to 255 are clamped.
                     plane[(row * 8 + y) * planeWidth + column * 8 + x] = (byte)Clamp(natural[y * 8 + x] + 128);
                  }
               }
            }
         }
         return plane;
      }

      private static readonly double[] CosineTable = BuildCosineTable();

      private static double[] BuildCosineTable()
      {
         double[] table = new double[64];
         for (int x = 0; x < 8; x++)
         {
            for (int u = 0; u < 8; u++)
            {
               // The u = 0 basis term is scaled by 1/sqrt(2).
               double cu = u == 0 ? Math.Sqrt(0.5) : 1.0;
               table[x * 8 + u] = cu * Math.Cos((2 * x + 1) * u * Math.PI / 16);
            }
         }
         return table;
      }

      /// <summary>
      /// Separable 8 x 8 inverse DCT, rows then columns, in place on data.
      /// </summary>
      private static void InverseDct(double[] data, double[] temp)
      {
         for (int y = 0; y < 8; y++)
         {
            for (int x = 0; x < 8; x++)
            {
               double sum = 0;
               for (int u = 0; u < 8; u++)
               {
                  sum += CosineTable[x * 8 + u] * data[y * 8 + u];
               }
               // Halving in each pass gives the 1/4 factor of the 2-D inverse transform.
               temp[y * 8 + x] = sum / 2;
            }
         }
         for (int x = 0; x < 8; x++)
         {
            for (int y = 0; y < 8; y++)
            {
               double sum = 0;
               for (int v = 0; v < 8; v++)
               {
                  sum += CosineTable[y * 8 + v] * temp[v * 8 + x];
               }
               data[y * 8 + x] = sum / 2;
            }
         }
      }
   }
}
