/*
 * Decodes PDF stream data through the chain of filters listed in a /Filter array, each step
 * reading one PdfBlockStream and writing another. ApplyFilters dispatches on the full or
 * abbreviated filter name to the text, run-length and flate decoders here or to the image filter
 * classes. It routes flate output through ApplyPredictor when its decode parameters are a
 * dictionary. Two working buffers trade roles between steps, so a long chain does not allocate one
 * stream per filter. The filter helpers rewind their output to position 0, which the next step
 * relies on to read from the start.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
   internal class StreamFilters
   {      
      /// <summary>
      /// Runs the chain without inline-image handling. The result can be the input itself when no
      /// listed filter is recognised. It is null when filters is null or empty and the input is not
      /// a PdfBlockStream.
      /// </summary>
      internal static PdfBlockStream DecodeStream(Stream input, PdfCosArray filters, PdfCosArray decodeParameters)
      {         
         PdfBlockStream output = new PdfBlockStream();
         ApplyFilters(input, filters, decodeParameters, false, ref output);
         return output;
      }      
      /// <summary>
      /// On return, output holds the last decoded stream, rewound to 0 whenever a filter array was
      /// given. decodeParameters is read at the same index as each filter, so its entries must line
      /// up with filters.
      /// </summary>
      internal static void ApplyFilters(System.IO.Stream input, PdfCosArray filters, PdfCosArray decodeParameters, bool inlineImage, ref PdfBlockStream output)
      {
         System.IO.Stream result = input;

         if (filters != null && filters.Length > 0)
         {
            // The first filter reads straight from the input; target is the first working buffer.
            PdfBlockStream source = input as PdfBlockStream;
            PdfBlockStream target = new PdfBlockStream();
            PdfBlockStream swap = null;
            bool swapNeeded = true;
            bool decoded = false;
            for (int i = 0; i < filters.Length; i++)
            {
               if (i > 0)
               {
                  // After each recognised filter, its output becomes the next source, and the old
                  // source is emptied to receive the next output. The caller's input is never
                  // emptied: while source is still the input, a fresh stream is swapped in
                  // instead.
                  if (swapNeeded)
                  {
                     if ((object)source == (object)input)
                     {
                        source = new PdfBlockStream();
                     }
                     swap = source;
                     source = target;
                     target = swap;
                     target.SetLength(0, false);
                  }
               }

               // An unrecognised name clears this, so the next filter skips the swap and reads the
               // same source the unknown one was given.
               swapNeeded = true;

               // Names are compared with their leading slash, as ToString yields them.
               string filterName = filters[i].ToString();

               if (filterName == "/ASCIIHexDecode" || filterName == "/AHx")
               {
                  AsciiHexDecode(source, target);
                  decoded = true;
               }
               else if (filterName == "/ASCII85Decode" || filterName == "/A85")
               {
                  Ascii85Decode(source, target);
                  decoded = true;
               }
               else if (filterName == "/RunLengthDecode" || filterName == "/RL")
               {
                  RunLengthDecode(source, target);
                  decoded = true;
               }
               else if (filterName == "/FlateDecode" || filterName == "/Fl")
               {
                  // Inline image data is followed by more content in the same input. InflateInline
                  // therefore stops at the end of the compressed data and steps the input back to
                  // just after it.
                  if (inlineImage)
                  {
                     InflateInline(source, target);
                  }
                  else
                  {
                     FlateDecodeTo(source, target);
                  }

                  // Only a dictionary entry triggers the predictor. The inflated data is swapped
                  // into source and the predictor writes into the emptied buffer, so the result
                  // ends up in target like every other branch.
                  PdfCosDictionary parameters = decodeParameters[i] as PdfCosDictionary;

                  if (parameters != null)
                  {
                     if ((object)source == (object)input)
                     {
                        source = new PdfBlockStream();
                     }
                     swap = source;
                     source = target;
                     target = swap;
                     target.SetLength(0, false);

                     ApplyPredictor(source, parameters, target);
                  }

                  decoded = true;
               }
               else if (filterName == "/CCITTFaxDecode" || filterName == "/CCF")
               {
                  // The matching parameters entry is passed as a dictionary and may be null.
                  CcittFaxDecoder _ccitt = new CcittFaxDecoder(decodeParameters[i] as PdfCosDictionary);
                  _ccitt.Decode(source, target);

                  decoded = true;
               }
               else if (filterName == "/JBIG2Decode" || filterName == "/JBIG2")
               {
                  // A JBIG2 failure leaves target empty rather than partly written. decoded is
                  // still set, so later filters and the caller see an empty stream.
                  try
                  {
                     Jbig2Filter _jbig2 = new Jbig2Filter(decodeParameters[i] as PdfCosDictionary);
                     _jbig2.Decode(source, target);
                  }
                  catch
                  {
                        target.SetLength(0, false);
                  }

                  decoded = true;
               }
               else if (filterName == "/DCTDecode" || filterName == "/DCT")
               {
                  // The parameters dictionary may be null; DctFilter then treats the data as
                  // non-CMYK.
                  DctFilter _dct = new DctFilter(decodeParameters[i] as PdfCosDictionary);
                  _dct.InlineImage = inlineImage;
                  _dct.Decode(source, target, false);
                  decoded = true;
               }
               else if (filterName == "/JPXDecode" || filterName == "/JPX")
               {
                  // As with JBIG2, any exception empties the target and the chain carries on.
                  try
                  {
                     JpxFilter _jpx = new JpxFilter();
                     _jpx.Decode(source, target);
                  }
                  catch (Exception)
                  {
                     target.SetLength(0, false);
                  }

                  decoded = true;
               }
               else if (filterName == "/LZWDecode" || filterName == "/LZW")
               {
                  LzwDecoder _lzw = new LzwDecoder(decodeParameters[i] as PdfCosDictionary);
                  // Must run before Decode; decode errors are swallowed and whatever was
                  // written before the failure is kept.
                  _lzw.LoadState();
                  try
                  {
                     _lzw.Decode(source, target);
                  }
                  catch
                  {
                  }
                  decoded = true;
               }
               else
               {
                  // Nothing is written for an unknown name, so target keeps its contents.
                  swapNeeded = false;
               }
            }

            // When no filter was recognised, for example a chain made only of unknown names, the
            // input itself is returned unchanged. Otherwise the last target holds the data.
            if ((object)source == (object)input && !decoded)
            {
               result = source;
            }
            else
            {
               result = target;
            }
         }
         else
         {
            // With no filters, the input is passed through only if it already is a PdfBlockStream;
            // otherwise output becomes null.
            result = input as PdfBlockStream;
         }

         // The pass-through case keeps the caller's position, while a decoded result is rewound
         // for reading.
         if ((object)result != null && filters != null && filters.Length > 0)
         {
            result.Position = 0;
         }
         output = result as PdfBlockStream;
      }
      /// <summary>
      /// A length byte n from 0 to 127 copies the next n+1 bytes, and 129 to 255 repeats the next
      /// byte 257-n times. A byte of 128, or end of input, stops decoding. Example: bytes 254, 65
      /// write three 65s. The 128-byte buffer fits the longest literal run.
      /// </summary>
      internal static void RunLengthDecode(System.IO.Stream input, PdfBlockStream output)
      {         
         byte[] buffer = new byte[128];
         int length = 0;
         int value = 0;
         while (true)
         {
            length = input.ReadByte();
            if (length == 128 || length == -1)
            {
               break;
            }
            if (length < 128)
            {
               value = input.Read(buffer, 0, length + 1);
               output.Write(buffer, 0, value);
               // A short literal run means the input ran out. The bytes that were read are kept
               // and decoding ends.
               if (value != length + 1)
               {
                  break;
               }
            }
            else
            {
               value = input.ReadByte();
               if (value == -1) 
               {
                  break;
               }
               for (int i = 0; i < 257 - length; i++)
               {
                  output.WriteByte((byte)value);
               }
            }
         }
         output.Position = 0;
      }
      /// <summary>
      /// Reads pairs of hex digits into bytes, skipping whitespace. '&gt;' (62) ends the data, and
      /// a dangling first digit is written with a zero low nibble, so A&gt; gives 0xA0. Any other
      /// character stops decoding and keeps what was already written.
      /// </summary>
      internal static void AsciiHexDecode(System.IO.Stream input, PdfBlockStream output)
      {         
         int highNibble = 0;
         int value = 0;
         int character;
         bool hasHighNibble = false;
         while (true)
         {
            character = input.ReadByte();
            if (character < 0)
            {
               break;
            }
            if (PdfTokenizer.IsHexDigit(character))
            {
               if (!hasHighNibble)
               {
                  highNibble = PdfTokenizer.HexDigitValue(character);
                  hasHighNibble = true;
               }
               else
               {
                  value = PdfTokenizer.HexDigitValue(character);
                  value = (highNibble << 4) | value;
                  output.WriteByte((byte)value);
                  hasHighNibble = false;
               }
            }
            else if (character == 62) 
            {
               if (!hasHighNibble)
               {
                  break;
               }
               value = highNibble << 4;
               output.WriteByte((byte)value);
               break;
            }
            else if (!PdfByteUtility.IsWhitespace(character))
            {
               break; 
            }
         }
         output.Position = 0;
      }
      /// <summary>
      /// Five characters from '!' to 'u' (33 to 117) each give a digit c-33, and the base-85 value
      /// of the five digits becomes four bytes. 'z' (122) at the start of a group writes four zero
      /// bytes. '~' (126) ends the data; the character after it is read but not checked.
      /// </summary>
      internal static void Ascii85Decode(Stream input, PdfBlockStream output)
      {
         int count = 0;
         int tuple = 0;
         int character;
         while (true)
         {
            character = input.ReadByte();
            if (character < 0)
            {
               break;
            }
            if (character >= 33 && character <= 117)
            {
               // The fifth digit completes the group. Its bytes are written most significant first
               // and the accumulator restarts.
               if (count == 4)
               {
                  tuple = (tuple * 85) + (character - 33);
                  output.WriteByte((byte)((tuple >> 24) & 0xFF));
                  output.WriteByte((byte)((tuple >> 16) & 0xFF));
                  output.WriteByte((byte)((tuple >> 8) & 0xFF));
                  output.WriteByte((byte)((tuple) & 0xFF));
                  tuple = 0;
                  count = 0;
               }
               else
               {
                  tuple = (tuple * 85) + (character - 33);
                  count++;
               }
            }
            else if (character == 122 && count == 0)
            {
               output.WriteByte(0);
               output.WriteByte(0);
               output.WriteByte(0);
               output.WriteByte(0);
            }
            else if (character == 126)
            {
               // A partial group of n characters is scaled by the power of 85 its missing digits
               // stand for (614125 is 85^3, 7225 is 85^2), all bits below the kept bytes are set,
               // and n-1 bytes are written. A single leftover character writes nothing.
               character = input.ReadByte();
               switch (count)
               {
                  case 2:
                     tuple = tuple * 614125 + 16777215;
                     output.WriteByte((byte)((tuple >> 24) & 0xFF));
                     break;
                  case 3:
                     tuple = tuple * 7225 + 65535;
                     output.WriteByte((byte)((tuple >> 24) & 0xFF));
                     output.WriteByte((byte)((tuple >> 16) & 0xFF));
                     break;
                  case 4:
                     tuple = tuple * 85 + 255;
                     output.WriteByte((byte)((tuple >> 24) & 0xFF));
                     output.WriteByte((byte)((tuple >> 16) & 0xFF));
                     output.WriteByte((byte)((tuple >> 8) & 0xFF));
                     break;
               }
               break;
            }

            else if (!PdfByteUtility.IsWhitespace(character))
            {
               break; 
            }
         }
         output.Position = 0;
      }
      /// <summary>
      /// Pushes the whole input through one ZlibCodec in 4 KB reads. FlateDecode passes the mode
      /// used for decoding and FlateEncode the mode used for encoding. Any exception is swallowed,
      /// so output keeps what was written before the failure, and it is rewound either way.
      /// </summary>
      private static void RunFlate(System.IO.Stream input, PdfBlockStream output, ZlibCodecMode mode)
      {         
         int bufferSize = 4096;
         byte[] buffer = new byte[bufferSize];
         ZlibCodec flate = new ZlibCodec(output, mode, ZlibCompressionLevel.versionInstance);
         try
         {
            int read = input.Read(buffer, 0, bufferSize);
            while (read > 0)
            {
               flate.Process(buffer, 0, read);
               read = input.Read(buffer, 0, bufferSize);
            }
            flate.Flush();
            flate.Finish();
         }
         catch
         {
         }
         output.Position = 0;
      }
      /// <summary>
      /// Unlike RunFlate, errors are not caught here, and the input must be seekable.
      /// </summary>
      private static void InflateInline(System.IO.Stream input, PdfBlockStream output)
      {
         int bufferSize = 4096;
         int remaining = 0;
         byte[] buffer = new byte[bufferSize];
         ZlibCodec inflater = new ZlibCodec(output, ZlibCodecMode.outputLength, ZlibCompressionLevel.versionInstance);
         int read = input.Read(buffer, 0, bufferSize);
         while (read > 0)
         {
            // The returned count is the part of this chunk left unused; a positive count means the
            // compressed data ended inside it. Example: 4096 bytes read and 100 left over moves
            // the position back 100 bytes, to the first byte after the data.
            remaining = inflater.Process(buffer, 0, read);
            if (remaining > 0)
            {
               input.Position = input.Position - remaining;
               break;
            }
            read = input.Read(buffer, 0, bufferSize);
         }
         inflater.Flush();
         inflater.Finish();
         output.Position = 0;
      }
      internal static PdfBlockStream FlateDecode(Stream input)
      {
         PdfBlockStream output = new PdfBlockStream();
         RunFlate(input, output, ZlibCodecMode.outputLength);
         return output;
      }
      internal static void FlateDecodeTo(Stream input, PdfBlockStream output)
      {
         RunFlate(input, output, ZlibCodecMode.outputLength);
      }
      internal static PdfBlockStream FlateEncode(Stream input)
      {
         // The whole stream is compressed from its start, whatever its current position.
         input.Position = 0;
         PdfBlockStream output = new PdfBlockStream();
         RunFlate(input, output, ZlibCodecMode.syncObjectAvailable);
         return output;
      }
      internal static void FlateEncodeTo(Stream input, PdfBlockStream output)
      {
         input.Position = 0;
         RunFlate(input, output, ZlibCodecMode.syncObjectAvailable);
      }
      /// <summary>
      /// Undoes TIFF (2) or PNG (10 to 15) prediction after inflation. /Predictor 0 and 1 copy the
      /// data unchanged, and any other value writes nothing. For 2 and up, the row length is the
      /// bits per row rounded up to whole bytes. Example: 8 bits, 3 colours and 100 columns give
      /// 300 bytes and 3 bytes per pixel, while 1 bit, 1 colour and 10 columns give 2 bytes and 1.
      /// </summary>
      internal static void ApplyPredictor(Stream input, PdfCosDictionary parameters, PdfBlockStream output)
      {         
         int predictor = parameters.GetInt("/Predictor", 0);
         int bitsPerComponent = parameters.GetInt("/BitsPerComponent", 8);
         int colors = parameters.GetInt("/Colors", 1);
         int columns = parameters.GetInt("/Columns", 1);
         int rowLength = 0;
         int bytesPerPixel = 0;
         if (predictor >= 2)
         {
            long bitsPerPixel = (long)bitsPerComponent * colors;
            // Non-positive parameters, a pixel wider than int, or a row longer than the whole
            // input leave output empty.
            if (bitsPerComponent < 1 || colors < 1 || columns < 1 || bitsPerPixel > int.MaxValue)
            {
               output.Position = 0;
               return;
            }
            long rowBytes = (bitsPerPixel * columns + 7) / 8;
            if (rowBytes > input.Length)
            {
               output.Position = 0;
               return;
            }
            rowLength = (int)rowBytes;
            bytesPerPixel = (int)((bitsPerPixel + 7) / 8);
         }
         byte[] buffer;
         int read;
         switch (predictor)
         {
            // Predictor 0 is the default when /Predictor is absent, and this path relies on the
            // input being a PdfBlockStream.
            case 0:
               (input as PdfBlockStream).WriteTo(output);
               break;
            case 1:
               buffer = new byte[65536];
               while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
               {
                  output.Write(buffer, 0, read);
               }
               break;
            case 2:
               TiffPredictor(input, rowLength, columns, colors, bitsPerComponent, output);
               break;
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
               // All of 10 to 15 share one path: each row's own tag byte picks the PNG filter, not
               // the predictor value.
               PngPredictor(input, rowLength, bytesPerPixel, output);
               break;
         }
         output.Position = 0;
      }
      /// <summary>
      /// Each sample is stored as the difference from the previous sample of the same colour
      /// component in its row. Example with 8 bits and 1 colour: stored 10, 5, 250 decode to 10,
      /// 15, 9, since 265 mod 256 is 9. A short final row is dropped and ends the call.
      /// </summary>
      private static void TiffPredictor(Stream input, int rowLength, int columns, int colors, int bitsPerComponent, PdfBlockStream output)
      {         
         byte[] row = new byte[rowLength];
         byte[] decodedRow = new byte[rowLength];
         int read = 0;
         int[] previous = new int[colors];
         int column;
         int component;
         for (component = 0; component < colors; component++)
         {
            previous[component] = 0;
         }
         while (true)
         {
            read = input.Read(row, 0, row.Length);
            if (read < row.Length)
            {
               return;
            }
            // Sub-byte samples are ORed into place, so the row must start at zero.
            System.Array.Clear(decodedRow, 0, decodedRow.Length);
            for (column = 0; column < columns; column++)
            {
               for (component = 0; component < colors; component++)
               {
                  int value = 0;
                  int index = column * colors + component;
                  int sum;
                  int result;
                  switch (bitsPerComponent)
                  {
                     case 1:
                        // Samples are packed most significant bits first. For 2 bits, sample 5
                        // sits in byte 1 at shift (3-1)*2 = 4.
                        value = row[index >> 3] >> (7 - (index & 7)) & 1;
                        break;
                     case 2:
                        value = row[index >> 2] >> ((3 - (index & 3)) << 1) & 3;
                        break;
                     case 4:
                        value = row[index >> 1] >> ((1 - (index & 1)) << 2) & 0xf;
                        break;
                     case 8:
                        value = row[index];
                        break;
                  }
                  sum = value + previous[component];
                  result = sum % (1 << bitsPerComponent);
                  switch (bitsPerComponent)
                  {
                     case 1:
                        decodedRow[index >> 3] = (byte)(decodedRow[index >> 3] | (result << (7 - (index & 7))));
                        break;
                     case 2:
                        decodedRow[index >> 2] = (byte)(decodedRow[index >> 2] | (result << ((3 - (index & 3)) << 1)));
                        break;
                     case 4:
                        decodedRow[index >> 1] = (byte)(decodedRow[index >> 1] | (result << ((1 - (index & 1)) << 2)));
                        break;
                     case 8:
                        decodedRow[index] = (byte)result;
                        break;
                  }
                  previous[component] = result;
               }
            }
            output.Write(decodedRow, 0, decodedRow.Length);
            // Prediction restarts from zero at the start of every row.
            System.Array.Clear(previous, 0, previous.Length);
         }
      }
      /// <summary>
      /// Rewinds the input and decodes rows of one filter-tag byte followed by rowLength bytes.
      /// previousRow starts as zeros, so Up, Average and Paeth on the first row see an empty row
      /// above. Sums are done in int and cast to byte, which keeps them modulo 256.
      /// </summary>
      private static void PngPredictor(Stream input, int rowLength, int bytesPerPixel, PdfBlockStream output)
      {         
         byte[] row = new byte[rowLength];
         byte[] decodedRow = new byte[rowLength];
         byte[] previousRow = new byte[rowLength];
         input.Position = 0;

         int filterType = 0;

         bool readMore = true;
         while (readMore)
         {
            // A tag outside 0 to 4, including the -1 returned at end of input, clears readMore, so
            // the loop stops after the write below.
            filterType = input.ReadByte();
            int read = input.Read(row, 0, rowLength);
            int i;
            int j;
            switch (filterType)
            {
               case 0:
                  Buffer.BlockCopy(row, 0, decodedRow, 0, rowLength);
                  Buffer.BlockCopy(decodedRow, 0, previousRow, 0, rowLength);
                  break;
               case 1:
                  for (i = 0; i < bytesPerPixel; i++)
                  {
                     decodedRow[i] = row[i];
                  }
                  for (j = bytesPerPixel; j < rowLength; j++)
                  {
                     decodedRow[j] = (byte)(row[j] + decodedRow[j - bytesPerPixel]);
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               case 2:
                  for (i = 0; i < rowLength; i++)
                  {
                     decodedRow[i] = (byte)(row[i] + previousRow[i]);
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               case 3:
                  for (i = 0; i < bytesPerPixel; i++)
                  {
                     decodedRow[i] = (byte)(row[i] + previousRow[i] / 2);
                  }
                  for (j = bytesPerPixel; j < rowLength; j++)
                  {
                     // Average adds the floor of the mean of the left and above bytes. For
                     // example, left 10 and above 21 add 15.
                     decodedRow[j] = (byte)(row[j] + (decodedRow[j - bytesPerPixel] + previousRow[j]) / 2);
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               case 4:
                  for (i = 0; i < bytesPerPixel; i++)
                  {
                     // The first pixel has no left or upper-left neighbour, so zeros are passed
                     // and Paeth returns the byte above.
                     decodedRow[i] = (byte)(row[i] + Paeth(0, previousRow[i], 0));
                  }
                  for (j = bytesPerPixel; j < rowLength; j++)
                  {
                     decodedRow[j] = (byte)(row[j] + Paeth(decodedRow[j - bytesPerPixel], previousRow[j], previousRow[j - bytesPerPixel]));
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               default:
                  readMore = false;
                  break;
            }
            output.Write(decodedRow, 0, rowLength);
            if (read < rowLength)
            {
               readMore = false;
            }
         }
      }
      /// <summary>
      /// Undoes Adam7 interlacing. The input holds seven passes of PNG-filtered rows, each pass
      /// with its own zeroed previous row, and passes of zero width or height contribute no rows or
      /// tag bytes. Decoded passes are buffered in passData, then each pixel is written to its
      /// place in the full image. The output is returned positioned after the last pixel written,
      /// not rewound.
      /// </summary>
      internal static PdfBlockStream Deinterlace(Stream input, int width, int height, int bytesPerPixel, PdfBlockStream output)
      {         
         int[] passWidth = new int[7];
         int[] passHeight = new int[7];
         // Pass sizes count the pixels that fall on each pass grid; a width of 3 gives pass 1
         // (starts at column 4) a width of (3+3)/8 = 0, so that pass holds no pixels.
         passWidth[0] = (width - 1) / 8 + 1;
         passHeight[0] = (height - 1) / 8 + 1;
         passWidth[1] = (width + 3) / 8;
         passHeight[1] = (height - 1) / 8 + 1;
         passWidth[2] = (width - 1) / 4 + 1;
         // A height of 5 gives one row for the third pass (row 4); the last pass gets (5/2) = 2
         // rows (rows 1 and 3).
         passHeight[2] = (height + 3) / 8;
         passWidth[3] = (width + 1) / 4;
         passHeight[3] = (height - 1) / 4 + 1;
         passWidth[4] = (width - 1) / 2 + 1;
         passHeight[4] = (height + 1) / 4;
         passWidth[5] = width / 2;
         passHeight[5] = (height - 1) / 2 + 1;
         passWidth[6] = width;
         passHeight[6] = height / 2;
         PdfBlockStream passData = new PdfBlockStream();
         for (int pass = 0; pass < 7; pass++)
         {
            int rowLength = passWidth[pass] * bytesPerPixel;
            byte[] rowData = new byte[rowLength];
            byte[] decodedRow = new byte[rowLength];
            byte[] previousRow = new byte[rowLength];
            int rowIndex = 0;
            int filterType = 0;
            int i;
            int j;
            while (rowIndex < passHeight[pass] && rowLength > 0)
            {
               filterType = input.ReadByte();
               input.Read(rowData, 0, rowLength);
               rowIndex++;
               switch (filterType)
               {
               case 0:
                  Buffer.BlockCopy(rowData, 0, decodedRow, 0, rowLength);
                  Buffer.BlockCopy(decodedRow, 0, previousRow, 0, rowLength);
                  break;
               case 1:
                  for (i = 0; i < bytesPerPixel; i++)
                  {
                     decodedRow[i] = rowData[i];
                  }
                  for (j = bytesPerPixel; j < rowLength; j++)
                  {
                     decodedRow[j] = (byte)(rowData[j] + decodedRow[j - bytesPerPixel]);
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               case 2:
                  for (i = 0; i < rowLength; i++)
                  {
                     decodedRow[i] = (byte)(rowData[i] + previousRow[i]);
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               case 3:
                  for (i = 0; i < bytesPerPixel; i++)
                  {
                     decodedRow[i] = (byte)(rowData[i] + previousRow[i] / 2);
                  }
                  for (j = bytesPerPixel; j < rowLength; j++)
                  {
                     decodedRow[j] = (byte)(rowData[j] + (decodedRow[j - bytesPerPixel] + previousRow[j]) / 2);
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               case 4:
                  for (i = 0; i < bytesPerPixel; i++)
                  {
                     decodedRow[i] = (byte)(rowData[i] + Paeth(0, previousRow[i], 0));
                  }
                  for (j = bytesPerPixel; j < rowLength; j++)
                  {
                     decodedRow[j] = (byte)(rowData[j] + Paeth(decodedRow[j - bytesPerPixel], previousRow[j], previousRow[j - bytesPerPixel]));
                  }
                  Array.Copy(decodedRow, previousRow, rowLength);
                  break;
               }
               passData.Write(decodedRow, 0, rowLength);
            }
         }
         passData.Position = 0;
         // The output is sized to the full image before pixels are placed at absolute positions.
         output.SetLength(width * height * bytesPerPixel);
         byte[] pixel = new byte[bytesPerPixel];
         int x = 0;
         int y = 0;
         for (int pass = 0; pass < 7; pass++)
         {
            for (int row = 0; row < passHeight[pass]; row++)
            {
               for (int column = 0; column < passWidth[pass]; column++)
               {
                  passData.Read(pixel, 0, pixel.Length);
                  // Each pass maps its grid back to image coordinates. For the second pass, column
                  // c and row r land at x = 8c+4 and y = 8r, so with width 10 its single column is
                  // x = 4.
                  switch (pass)
                  {
                  case 0:
                     x = 8 * column;
                     y = 8 * row;
                     break;
                  case 1:
                     x = 8 * column + 4;
                     y = 8 * row;
                     break;
                  case 2:
                     x = 4 * column;
                     y = 8 * row + 4;
                     break;
                  case 3:
                     x = 4 * column + 2;
                     y = 4 * row;
                     break;
                  case 4:
                     x = 2 * column;
                     y = 4 * row + 2;
                     break;
                  case 5:
                     x = 2 * column + 1;
                     y = 2 * row;
                     break;
                  case 6:
                     x = column;
                     y = 2 * row + 1;
                     break;
                  }
                  output.Position = (y * width + x) * bytesPerPixel;
                  output.Write(pixel, 0, pixel.Length);
               }
            }
         }
         return output;
      }
      /// <summary>
      /// Picks whichever neighbour is closest to the estimate left + above - upperLeft. leftDelta
      /// and aboveDelta are the estimate's distances from left and above, and sumDelta its distance
      /// from upperLeft. Ties go to left, then above. Example: left 10, above 20 and upperLeft 15
      /// give estimate 15 and distances 5, 5 and 0, so upperLeft is chosen.
      /// </summary>
      private static int Paeth(int left, int above, int upperLeft)
      {         
         int leftDelta = above - upperLeft;
         int aboveDelta = left - upperLeft;
         int sumDelta = leftDelta + aboveDelta;
         int leftDistance = leftDelta < 0 ? -leftDelta : leftDelta;
         int aboveDistance = aboveDelta < 0 ? -aboveDelta : aboveDelta;
         int upperLeftDistance = sumDelta < 0 ? -sumDelta : sumDelta;
         if ((leftDistance > aboveDistance) || (leftDistance > upperLeftDistance))
         {
            if (aboveDistance > upperLeftDistance)
            {
               return upperLeft;
            }
            return above;
         }
         return left;
      }
   }
}
