/*
 * Decodes DCT image data by handing the input to a JpegDecoder, after first working out from the
 * decode-parameter dictionary whether the image is CMYK. The colour space check runs once, in the
 * constructor, and its result is passed to the decoder on every Decode call. With null parameters
 * the flag stays false.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
   internal class DctFilter
   {   
      internal DctFilter(PdfCosDictionary parameters)
      {      
         this.parameters = parameters; 
         if (this.parameters != null)
         {
            this.parameters.GetString("/ColorSpace", "");
            isCmyk = IsCmykColorSpace(this.parameters);
         }
      }

      /// <summary>
      /// The data counts as CMYK when /ColorSpace is the name /DeviceCMYK or /CMYK. It also counts
      /// when /ColorSpace is an array whose first entry is /ICCBased and whose second entry is a
      /// stream with /N equal to 4. Any other form, or a missing entry, gives false.
      /// </summary>
      private bool IsCmykColorSpace(PdfCosDictionary parameters)
      {
         bool isCmyk = false;
         PdfCosName colorSpaceName = parameters[PdfNames.ColorSpace] as PdfCosName;
         if (colorSpaceName != null)
         {
            isCmyk = colorSpaceName.Value == "/DeviceCMYK" || colorSpaceName.Value == "/CMYK";
         }
         else
         {
            PdfCosArray colorSpaceArray = parameters[PdfNames.ColorSpace] as PdfCosArray;
            if (colorSpaceArray != null && colorSpaceArray.Length > 0)
            {
               colorSpaceName = colorSpaceArray[0] as PdfCosName;
               if (colorSpaceName != null && colorSpaceName.Value == "/ICCBased")
               {
                  PdfCosStream profile = colorSpaceArray[1] as PdfCosStream;
                  if (profile != null)
                  {
                     isCmyk = (profile.GetKeyValueAsInt(PdfNames.N, 0) == 4);
                  }
               }
            }
         }
         return isCmyk;
      }

      internal void Decode(Stream input, PdfStream output, bool option)
      {         
         JpegDecoder decoder = new JpegDecoder(input);
         decoder.SetCmyk(this.isCmyk);
         decoder.Decode(output, option);
      }

      private PdfCosDictionary parameters;
      private bool inlineImage;
      private bool isCmyk;
      internal bool InlineImage
      {
         get
         {
            return inlineImage;
         }
         set
         {
            inlineImage = value;
         }
      }
   }
}
