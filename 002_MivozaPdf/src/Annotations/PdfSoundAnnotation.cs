using System;
using System.Text;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Drawing;
using Mivoza.Pdf.Resources;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// The sound annotation holds a sound stream that can be played.
    /// </summary>
    public class PdfSoundAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// The /Sound stream that holds sample data and its R, C, B and E entries; never null after
        /// construction.
        /// </summary>
        PdfCosStream activeWindow;

        /// <summary>
        /// Creates new instance of PdfSoundAnnotation class.
        /// </summary>
        public PdfSoundAnnotation()
        {
            ProcessActivity[PdfNames.Subtype] = PdfNames.Sound;
            // set default sound icon
            ProcessActivity[PdfNames.Name] = PdfNames.Note;
            // set default rectangle
            ProcessActivity[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
            // set default color (black)
            ProcessActivity[PdfNames.C] = new PdfCosArray(new double[] { 0, 0, 0 });

            // create the sound stream
            activeWindow = new PdfCosStream();
            ProcessActivity[PdfNames.Sound] = activeWindow;
            activeWindow[PdfNames.Type] = PdfNames.Sound;

            // annotationType must be set before BuildAppearance so the appearance is built for a
            // sound annotation.
            annotationType = PdfAnnotationType.Sound;

            // set default flags
            NoZoom = true;
            NoRotate = true;
            Print = true;

            // Builds the initial appearance from the defaults set above, so all entries and flags
            // must be in place first.
            BuildAppearance();
        }

        internal PdfSoundAnnotation(PdfCosDictionary dict)
            : base(dict)
        {
            annotationType = PdfAnnotationType.Sound;

            // A loaded dictionary may lack a sound stream, or hold something other than a stream
            // under /Sound; either way a fresh stream is attached so the sampling properties
            // always have a target.
            activeWindow = ProcessActivity[PdfNames.Sound] as PdfCosStream;
            if (activeWindow == null)
            {
                activeWindow = new PdfCosStream();
                ProcessActivity[PdfNames.Sound] = activeWindow;
            }

            // /Type is forced to Sound on every stream, loaded or new.
            activeWindow[PdfNames.Type] = PdfNames.Sound;
        }

        public string IconName
        {
            get
            {
                // The stored value keeps its leading slash, so Substring(1) drops it; "/Note"
                // becomes "Note".
                string name = ProcessActivity.GetString("/Name", "/").Substring(1);

                return PdfByteUtility.UnescapeName(name); 
            }
            set
            {
                if (value == null || value == "")
                {
                    throw new ArgumentNullException("Name");
                }

                // Skipping an unchanged name avoids rewriting the entry and rebuilding the
                // appearance.
                if (value != IconName)
                {
                    // Only Speaker and Microphone take the branch that rebuilds the appearance;
                    // any other name is written after passing through
                    // PdfByteUtility.EscapeName and leaves the appearance as it was.
                    if (PdfSoundAnnotationName.RebuildQueue(value) == true)
                    {
                        ProcessActivity[PdfNames.Name] = new PdfCosName("/" + value);

                        BuildAppearance();
                    }
                    else
                    {
                        ProcessActivity[PdfNames.Name] = new PdfCosName("/" + PdfByteUtility.EscapeName(value));
                    }
                }
            }
        }

        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;

                PdfCosArray colorArray = ProcessActivity[PdfNames.C] as PdfCosArray;

                if (colorArray != null)
                {
                    // Only 1, 3 or 4 components map to Gray, RGB or CMYK; any other length,
                    // including an empty array, gives null.
                    switch (colorArray.ToDoubleArray().Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorArray.ToDoubleArray()[0]); break;

                        case 3:
                            // Components are stored in the 0..1 range; scaling by 255 and adding
                            // 0.5 rounds to the nearest byte, so 0.5 becomes 128.
                            color = new PdfRgbColor(
                                    (byte)((255.0 * colorArray.ToDoubleArray()[0]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[1]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(
                                colorArray.ToDoubleArray()[0], colorArray.ToDoubleArray()[1], colorArray.ToDoubleArray()[2], colorArray.ToDoubleArray()[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                    }

                    double[] colorArray = value.Components;

                    ProcessActivity[PdfNames.C] = new PdfCosArray(colorArray);
                }
                else
                {
                    // Assigning null removes the C entry, so the getter then returns null.
                    ProcessActivity[PdfNames.C] = null;
                }

                BuildAppearance();
            }
        }

        /// <summary>
        /// Specifies the outline color used to rebuild an annotation. The OutlineColor will be used to apply default appearance to annotation if NormalAppearance is null.
        /// This property is nonstandard PDF entry, Acrobat may not extract match color. 
        /// Acrobat unlikely change appearance stream for sound annotation, because entry does not support specified color.
        /// Use this property if you need save information about used  outline color, if annotation was constructed using default appearance).
        /// By default the property is black.
        /// </summary>
        public PdfColor OutlineColor
        {
            get
            {
                // With no stored array, or one of unsupported length, the getter falls back to
                // black.
                PdfColor color = new PdfRgbColor(0, 0, 0);

                // "/XFPDF:OC" is a custom key outside the standard annotation entries, and readers
                // that do not know it ignore it.
                PdfCosArray colorArray = ProcessActivity["/XFPDF:OC"] as PdfCosArray;

                if (colorArray != null)
                {
                    switch (colorArray.ToDoubleArray().Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorArray.ToDoubleArray()[0]); break;

                        case 3:
                            color = new PdfRgbColor(
                                    (byte)((255.0 * colorArray.ToDoubleArray()[0]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[1]) + 0.5),
                                    (byte)((255.0 * colorArray.ToDoubleArray()[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(
                                colorArray.ToDoubleArray()[0], colorArray.ToDoubleArray()[1], colorArray.ToDoubleArray()[2], colorArray.ToDoubleArray()[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("OutlineColor");
                }

                if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                    value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                    value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                {
                    throw new ArgumentOutOfRangeException("OutlineColor", "OutlineColor must be Gray, RGB or CMYK.");
                }

                double[] colorArray = value.Components;

                ProcessActivity["/XFPDF:OC"] = new PdfCosArray(colorArray);

                BuildAppearance();
            }
        }

        public override PdfAnnotationAppearance NormalAppearance
        {
            get
            {
                return appearance;
            }

            set
            {
                // Reference comparison: assigning the same appearance object again does nothing.
                if (appearance != value)
                {
                    appearance = value;

                    if (appearance != null)
                    {
                        PdfCosDictionary dict = new PdfCosDictionary();
                        dict[PdfNames.N] = appearance.ContentStreamContainer;
                        ProcessActivity[PdfNames.AP] = dict;

                        // Once a custom appearance is set, it is no longer treated as the
                        // generated standard one.
                        isStandardAppearance = false;

                        PdfVisualRectangle visualRectangle = VisualRectangle;

                        // Rect is resized to the appearance's size, but is only written back when
                        // the annotation is on a page, because converting coordinates needs that
                        // page.
                        if (visualRectangle != null)
                        {
                            visualRectangle.Width = appearance.Width;
                            visualRectangle.Height = appearance.Height;

                            if (page != null)
                            {
                                PdfStandardRectangle rect = PdfPageUtility.ToStandardRectangle(visualRectangle, page);

                                ProcessActivity[PdfNames.Rect] = rect.CosArray;
                            }
                        }
                    }
                    else
                    {
                        // Setting null removes /AP but leaves Rect at its last size.
                        ProcessActivity[PdfNames.AP] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the frequency, in hertz (cycles per second), at which the sound
        /// sample is to be played. If this property is ignored, the frequency is determined
        /// by the F entry in the sound stream, which itself has a default value of 44,100 Hz.
        /// SamplingRate must be greater than or equal to zero.
        /// </summary>
        public double SamplingRate
        {
            get
            {
                // A missing /R reads as 0 here, not as a default rate; 0 is also accepted by the
                // setter.
                return activeWindow.GetNumber("/R", 0);
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("SamplingRate", "SamplingRate cannot be less than zero.");
                }

                activeWindow[PdfNames.R] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the number of sound channels. Used for more than one channel,
        /// the sound stream data must be a single stream containing samples for all channels to be played simultaneously.
        /// The samples must be interleaved in normal playback order; that is, the first
        /// sample for each channel, followed by the second sample for each channel, and
        /// so forth. SoundChannels can take values of 1 for monophonic and 2 for stereophonic
        /// sound. SoundChannels must be greater than or equal to 1.
        /// </summary>
        public int SoundChannels
        {
            get
            {
                // A missing /C reads as 0, a value the setter itself rejects, so 0 means "not
                // set".
                return activeWindow.GetInt("/C", 0);
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("SoundChannels", "SoundChannels cannot be less than 1.");
                }

                activeWindow[PdfNames.C] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the number of bits per sound sample. 
        /// BitsPerSample must be greater than or equal to 1.
        /// </summary>
        public int BitsPerSample
        {
            get
            {
                // A missing /B reads as 0, which the setter rejects, so 0 means "not set".
                return activeWindow.GetInt("/B", 0);
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("BitsPerSample", "BitsPerSample cannot be less than 1.");
                }

                activeWindow[PdfNames.B] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the encoding format for sound sample data.
        /// </summary>
        public PdfSoundAnnotationDataEncoding SoundEncoding
        {
            get
            {
                PdfSoundAnnotationDataEncoding encoding = PdfSoundAnnotationDataEncoding.Raw;

                // Any missing or unrecognised /E value falls through to Raw, so the getter never
                // fails on an unknown encoding name.
                string value = activeWindow.GetString("/E", "");

                switch (value)
                {
                    case "/Raw":
                        encoding = PdfSoundAnnotationDataEncoding.Raw;
                        break;

                    case "/Signed":
                        encoding = PdfSoundAnnotationDataEncoding.Signed;
                        break;

                    // The name is case-sensitive: "/muLaw" with a lowercase m, unlike "/ALaw", and
                    // the setter writes the same spelling so values round-trip.
                    case "/muLaw":
                        encoding = PdfSoundAnnotationDataEncoding.MuLaw;
                        break;

                    case "/ALaw":
                        encoding = PdfSoundAnnotationDataEncoding.ALaw;
                        break;
                }

                return encoding;
            }

            set
            {
                // Raw is the fallback, so any enum value not listed below is written as /Raw.
                string encoding = "/Raw";

                switch (value)
                {
                    case PdfSoundAnnotationDataEncoding.ALaw:
                        encoding = "/ALaw";
                        break;

                    case PdfSoundAnnotationDataEncoding.Signed:
                        encoding = "/Signed";
                        break;

                    case PdfSoundAnnotationDataEncoding.MuLaw:
                        encoding = "/muLaw";
                        break;
                }

                activeWindow[PdfNames.E] = new PdfCosName(encoding);
            }
        }
        
        /// <summary>
        /// Gets or sets the sound sample data.
        /// The entries will be encoded in accordance with the format specified by the Encoding key. 
        /// The sampling rate, number of sound channels, and number of bits per sound sample are specified
        /// by the SamplingRate, SoundChannels, and BitsPerSample properties.
        /// </summary>
        public byte[] SoundPayload
        {
            get
            {
                // DecodedStream gives the data after the Filter is undone; the cast yields null if
                // it is not a PdfBlockStream.
                PdfBlockStream soundBlcStrm = activeWindow.DecodedStream as PdfBlockStream;

                return soundBlcStrm.ToArray();
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("SoundPayload", "SoundPayload cannot be null.");
                }

                MemoryStream stream = new MemoryStream(value);

                activeWindow.InternalStream = StreamFilters.FlateEncode(stream);

                activeWindow[PdfNames.Filter] = PdfNames.FlateDecode;

                stream.Dispose();

                stream = null;
            }
        }
    }

    /// <summary>
    /// A standard value for Microphone and Speaker icons.
    /// </summary>
    public class PdfSoundAnnotationName
    {
        public const string Speaker = "Speaker";

        public const string Microphone = "Microphone";

        public PdfSoundAnnotationName()
        {

        }

        /// <summary>
        /// Ordinal and case-sensitive: "speaker" is not a standard name.
        /// </summary>
        internal static bool RebuildQueue(string name)
        {
            return name == Speaker || name == Microphone;
        }
    }
}
