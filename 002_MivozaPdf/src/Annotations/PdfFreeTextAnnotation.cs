/*
 * Builds and reads a PDF free text annotation, whose visible appearance is drawn from its
 * dictionary. The text font and the text colour are kept in the /DA string, which is also where
 * BorderColor is stored, since it reads and writes TextColor. Most setters write the new value
 * into ProcessActivity and then call BuildAppearance. That method draws the border, the optional
 * /C background and the wrapped Contents into a new appearance stream. When an existing dictionary
 * is loaded, LoadAppearance rebuilds the font object from the /Tf operator in /DA and the matching
 * entry in the font resources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;




namespace Mivoza.Pdf.Annotations
{
    // Represents PDF Free Text Annotation.
    public class PdfFreeTextAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Backing store for Font, set by the Font setter or by LoadAppearance. /DA and /DR are
        /// written from this object, so it has to hold the current font before
        /// BuildDefaultAppearance or BuildAppearance runs.
        /// </summary>
        private PdfFont fontcheck;

        #region Constructors

        // Creates a new instance of the Mivoza.Pdf.Annotations.PdfFreeTextAnnotation class.
        public PdfFreeTextAnnotation()
        {
            // The /DA entry is written before any property setter runs because BorderColor, Font
            // and TextColor all read or rewrite this string.
            this.ProcessActivity[PdfNames.Subtype] = (PdfCosObject)PdfNames.FreeText;
            this.ProcessActivity[PdfNames.DA] = (PdfCosObject)new PdfCosString("/Courier 12 Tf 0 0 0 rg");

            // BorderColor writes the colour into /DA through TextColor. It must come before Font,
            // because the Font setter rebuilds /DA from the TextColor it reads back.
            this.BorderColor = new PdfRgbColor(0, 0, 0);
            this.BorderWidth = 1;
            this.Font        = new PdfStandardFont(PdfStandardFontFace.Courier, 12);

            this.annotationType = PdfAnnotationType.FreeText;
        }



        /// <summary>
        /// Wraps a dictionary that already exists without drawing a new appearance. It only sets
        /// the type and then restores the font object from the existing /DA and resources.
        /// </summary>
        internal PdfFreeTextAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            this.annotationType = PdfAnnotationType.FreeText;
            this.LoadAppearance();
        }

        #endregion


        #region Public properties

        // Gets or sets text contents of the annotation. 
        public override string Contents
        {
            get
            {
                return base.Contents;
            }

            set
            {
                // The appearance is rebuilt only when the text actually changes. Setting null
                // removes /Contents.
                if (value != this.Contents)
                {
                    if (value != null)
                    {
                        this.ProcessActivity[PdfNames.Contents] = (PdfCosObject)new PdfCosString(value);
                    }
                    else
                    {
                        this.ProcessActivity[PdfNames.Contents] = (PdfCosObject)null;
                    }

                    this.BuildAppearance();
                }
            }
        }


        // Gets or sets color of the interior of the annotation.
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                // The interior colour lives in the /C array, and the number of entries picks the
                // colour space. A null is returned when /C is absent or holds a count other than
                // 1, 3 or 4.
                PdfCosArray item = this.ProcessActivity[PdfNames.C] as PdfCosArray;
                if (item != null)
                {
                    double[] colorComponents = item.ToDoubleArray();

                    switch (colorComponents.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorComponents[0]);
                            break;
                        case 3:
                            // Each RGB component in the 0 to 1 range is scaled to a byte with
                            // rounding. For example, 0.5 gives 255*0.5+0.5 = 128.
                            color = new PdfRgbColor((Byte)(255 * colorComponents[0] + 0.5), (Byte)(255 * colorComponents[1] + 0.5), (Byte)(255 * colorComponents[2] + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    // Only Gray, RGB and CMYK are accepted, because each maps to a 1, 3 or 4 entry
                    // /C array that the getter can read back.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");

                    double[] colorComponents = value.Components;
                    this.ProcessActivity[PdfNames.C] = (PdfCosObject)new PdfCosArray(colorComponents);
                }
                else
                {
                    // A null value removes /C, so BuildAppearance skips the background fill.
                    this.ProcessActivity[PdfNames.C] = (PdfCosObject)null;
                }

                this.BuildAppearance();
            }
        }



        // Gets or sets color of the border of the annotation.
        public PdfColor BorderColor
        {
            get
            {
                // The border has no colour entry of its own; it uses the text colour parsed from
                // /DA. Changing one changes the other.
                return this.TextColor;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                }

                this.TextColor = value;
            }
        }


        // Gets or sets width of the border for the current instance of the annotation.
        public double BorderWidth
        {
            get
            {
                // Reads /W from the /BS border style dictionary. The result is 1 when /BS or /W is
                // missing.
                double width = 1;
                PdfCosDictionary item = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
                if (item != null)
                {
                    width = item.GetNumber("/W", 1);
                }

                return width;
            }

            set
            {
                // Zero is allowed and makes DrawBorder draw nothing, with all offsets at zero.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // An equal value leaves the dictionary as it is and does not redraw.
                if (value != BorderWidth)
                {
                    PdfCosDictionary item = this.ProcessActivity[PdfNames.BS] as PdfCosDictionary;
                    if (item == null)
                    {
                        // A /BS dictionary is created on the first write.
                        item = new PdfCosDictionary();
                        this.ProcessActivity[PdfNames.BS] = (PdfCosObject)item;
                        item[PdfNames.S]   = (PdfCosObject)PdfNames.S;
                    }

                    item[PdfNames.W] = (PdfCosObject)new PdfCosNumber(value);
                    this.BuildAppearance();
                }
            }
        }


        // Gets or sets the font used for the text of the annotation.
        public PdfFont Font
        {
            get
            {
                return this.fontcheck;
            }

            set
            {
                // The field is set first, because BuildDefaultAppearance and BuildAppearance both
                // read the font from it. /DA is then rewritten with the new font and the colour
                // already held in /DA.
                this.fontcheck = value;
                this.BuildDefaultAppearance(this.fontcheck, this.TextColor);
                this.BuildAppearance();
            }
        }

        // Gets or sets the color of the text, as read from the default appearance string.
        public PdfColor TextColor
        {
            get
            {
                PdfColor color = null;
                // /DA is the only source of the text colour. An empty string yields null.
                string def     = PdfFieldUtility.GetDefaultAppearance(this.ProcessActivity);

                if (def != "")
                {
                    // Tokens are split on spaces and line breaks. The scan runs from the last
                    // token back, so the last colour operator in the string wins and the loop
                    // stops at the first colour it builds.
                    string[] defTokens = def.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int currTokenNumber = defTokens.Length - 1; currTokenNumber >= 0; currTokenNumber--)
                    {
                        switch (defTokens[currTokenNumber])
                        {
                            case "g":
                            {
                                // The operands are read from the tokens just before the operator,
                                // in the order the operator expects them.
                                double a = Double.Parse(defTokens[currTokenNumber - 1], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                color    = new PdfGrayColor(a);
                            }
                            break;

                            case "rg":
                            {
                                // Operands are read backwards: for "1 0.5 0 rg", b=0 (blue), c=0.5
                                // (green) and d=1 (red). This yields RGB bytes 255, 128 and 0.
                                double b = Double.Parse(defTokens[currTokenNumber - 1], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                double c = Double.Parse(defTokens[currTokenNumber - 2], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                double d = Double.Parse(defTokens[currTokenNumber - 3], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                color    = new PdfRgbColor((Byte)(d * 255 + 0.5), (Byte)(c * 255 + 0.5), (Byte)(b * 255 + 0.5));
                            }
                            break;

                            case "k":
                            {
                                double e = Double.Parse(defTokens[currTokenNumber - 1], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                double f = Double.Parse(defTokens[currTokenNumber - 2], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                double g = Double.Parse(defTokens[currTokenNumber - 3], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                double h = Double.Parse(defTokens[currTokenNumber - 4], 
                                    NumberStyles.Float, 
                                    CultureInfo.InvariantCulture);

                                // h, g, f and e are the operands from first to last, so C, M, Y
                                // and K keep their order from the string.
                                color    = new PdfCmykColor(h, g, f, e);
                            }
                            break;

                            case "sc":
                            {
                                // For "sc" the operand count is not fixed. Numbers are gathered
                                // backwards until a token is not a number, and each is inserted at
                                // the front to restore their order. The count of 1, 3 or 4 then
                                // chooses the colour space.
                                List<double> colorValues = new List<double>();

                                for (int j = currTokenNumber - 1; j >= 0; j--)
                                {
                                    double num;
                                    if (Double.TryParse(defTokens[j], NumberStyles.Float, CultureInfo.InvariantCulture, out num) == false)
                                    {
                                        break;
                                    }

                                    colorValues.Insert(0, num);
                                }

                                switch (colorValues.Count)
                                {
                                    case 1:
                                        color = new PdfGrayColor(colorValues[0]);
                                        break;

                                    case 3:
                                        color = new PdfRgbColor((Byte)(colorValues[0] * 255 + 0.5), (Byte)(colorValues[1] * 255 + 0.5), (Byte)(colorValues[2] * 255 + 0.5));
                                        break;

                                    case 4:
                                        color = new PdfCmykColor(colorValues[0], colorValues[1], colorValues[2], colorValues[3]);
                                        break;
                                }
                            }
                            break;
                        }
                        // Once any branch has built a colour, scanning stops; operators earlier in
                        // the string are ignored.
                        if (color != null)
                        {
                            break;
                        }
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
                        throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
                    }
                }

                // A null colour leaves only the font part in /DA, so TextColor and BorderColor
                // then read back as null.
                this.BuildDefaultAppearance(this.fontcheck, value);
                this.BuildAppearance();
            }
        }


        internal override PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }
            set
            {
                // Moving or resizing the annotation redraws the appearance at the new size.
                base.Rectangle = value;
                this.BuildAppearance();
            }
        }

        #endregion                                  


        #region Internal methods

        // Reads the font from the DA string of the annotation.
        internal override void LoadAppearance()
        {
            // The font is rebuilt from the first "/Name size Tf" in /DA together with the font
            // resource that carries that name.
            base.LoadAppearance();

            string fontName = "";
            double fontSize = 0;

            string def      = PdfFieldUtility.GetDefaultAppearance(this.ProcessActivity);

            if(def != "")
            {
                // Splitting on '/' strips the slash from the font name, so it is added back below.
                // For "/Helv 12 Tf 0 g" the tokens are Helv, 12, Tf, 0 and g.
                string[] defTokens = def.Split(new char[]{' ', '/'}, StringSplitOptions.RemoveEmptyEntries);

                // The loop does not break, and it walks down to index 0, so the Tf nearest the
                // start of the string sets the final name and size.
                for(int currTokenNumber = defTokens.Length - 1; currTokenNumber >= 0; currTokenNumber--)
                {
                    if(defTokens[currTokenNumber] == "Tf")
                    {
                        if(currTokenNumber - 2 >= 0)
                        {
                            fontName = "/" + defTokens[currTokenNumber - 2];
                        }

                        // If the size token does not parse, TryParse leaves fontSize at 0 and the
                        // font gets size 0.
                        Double.TryParse(defTokens[currTokenNumber - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
                    }
                }
            }

            if(fontName != "")
            {
                // The name is looked up in the annotation's font resources. The field keeps its
                // current value when the lookup or PdfFont.FromDictionary gives null.
                PdfCosDictionary resourceSubDictionary = PdfFieldUtility.FindFont(this.ProcessActivity, fontName);
                if(resourceSubDictionary != null)
                {
                    this.fontcheck = PdfFont.FromDictionary(resourceSubDictionary);
                    if(this.fontcheck != null)
                    {
                        this.fontcheck.Size = fontSize;
                    }
                }
            }
        }

        // Builds DA string used by Free Text annotations.
        void BuildDefaultAppearance(PdfFont font, PdfColor color)
        {
            // /DA is replaced as a whole, so any other operators it held are dropped.
            string currentTraversalState = this.CreateDefaultAppearanceString(font, color);

            this.ProcessActivity[PdfNames.DA] = (PdfCosObject)new PdfCosString(currentTraversalState);
            if(font != null)
            {
                PdfCosDictionary resourcesDictonary = this.ProcessActivity[PdfNames.DR] as PdfCosDictionary;
                if(resourcesDictonary == null)
                {
                    resourcesDictonary = new PdfCosDictionary();
                    this.ProcessActivity[PdfNames.DR] = (PdfCosObject)resourcesDictonary;
                }

                // A new font subdictionary replaces any earlier /Font entry in /DR, so only this
                // font is listed there.
                PdfCosDictionary resourcesSubdictionary = new PdfCosDictionary();
                resourcesSubdictionary[font.UntaggedBaseFont] = (PdfCosObject)font.FontDictionary;
                resourcesDictonary[PdfNames.Font] = (PdfCosObject)resourcesSubdictionary;
            }
        }

        // Creates the DA string from the font and the text color.
        string CreateDefaultAppearanceString(PdfFont font, PdfColor color)
        {
            string fontAppearance = "";
            if (font != null)
            {
                // Numbers are written with the invariant culture and at most six decimals, so a
                // size of 12 is written as "12" with no trailing zeros.
                fontAppearance = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.UntaggedBaseFont, font.Size);
            }

            string textColorAppearance = "";
            if (color != null)
            {
                double[] colorComponents = color.Components;

                switch (colorComponents.Length)
                {
                    case 1:
                        // A gray level of 0.5 gives "0.5 g ". Each part ends in a space, so the
                        // two parts can be joined directly.
                        textColorAppearance = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", colorComponents[0]);
                        break;

                    case 3:
                        textColorAppearance = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", colorComponents[0], colorComponents[1], colorComponents[2]);
                        break;

                    case 4:
                        textColorAppearance = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
                        break;
                }
            }

            // The result is empty when both font and colour are null, and it ends with a trailing
            // space otherwise.
            return fontAppearance + textColorAppearance;
        }

        // Generates appearance content for Free Text Annotation.
        internal override void BuildAppearance()
        {
            // Returns without drawing anything when the rectangle is empty, so
            // the existing appearance stays as it is.
            if(this.Rectangle.IsEmptyRectangle)
            {
                return;
            }


            // The form box is the annotation rectangle, with width and height swapped for
            // quarter-turn rotations. A 100 by 40 rectangle rotated by 90 gives a 40 by 100 box.
            PdfStandardRectangle currentWindowScreen   = this.Rectangle;

            int                  rotationAngle   = this.Rotation;

            double               annotationWidth = currentWindowScreen.Width;
            double               annotationHeight= currentWindowScreen.Height;

            switch(rotationAngle)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    double temp     = annotationWidth;
                    annotationWidth = annotationHeight;
                    annotationHeight= temp;
                    break;
            }

            // A new appearance object is created on every rebuild, so nothing from the previous
            // stream is kept.
            this.NormalAppearance = new PdfAnnotationAppearance(annotationWidth, annotationHeight);
            this.NormalAppearance.Graphics.ResetContent();

            PdfCosArray currentRotationMatrix = this.HideReference();
            // The array returned by HideReference becomes the form's /Matrix entry.
            this.appearance.ContentStreamContainer[PdfNames.Matrix] = (PdfCosObject)currentRotationMatrix;

            PdfCosDictionary existinResources = this.appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if(existinResources == null)
            {
                existinResources = new PdfCosDictionary();
                this.appearance.ContentStreamContainer[PdfNames.Resources] = (PdfCosObject)existinResources;
            }

            // Declares the procedure sets for the form's resources.
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);

            existinResources[PdfNames.ProcSet] = (PdfCosObject)procSet;

            // An opacity from 0 up to, but not including, 1 adds an ExtGState named /Opacity that
            // sets both the stroke (/CA) and fill (/ca) alpha. The "gs" operator is written before
            // any drawing so it applies to everything drawn after it.
            if(this.Opacity < 1 && this.Opacity >= 0)
            {
                PdfCosDictionaryContainer opacityContainer = new PdfCosDictionaryContainer();

                opacityContainer[PdfNames.Type] = (PdfCosObject)PdfNames.ExtGState;
                opacityContainer[PdfNames.CA]   = (PdfCosObject)new PdfCosNumber(this.Opacity);
                opacityContainer[PdfNames.ca]   = (PdfCosObject)new PdfCosNumber(this.Opacity);

                PdfCosDictionary opacitySubDictionary = new PdfCosDictionary();
                opacitySubDictionary["/Opacity"] = (PdfCosObject)opacityContainer;
                existinResources[PdfNames.ExtGState] = (PdfCosObject)opacitySubDictionary;

                PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "/Opacity gs\r\n");
            }

            // The border is stroked first. The returned offsets shrink the rectangle that is then
            // set as a clip, which bounds the background and text drawn after it. With width 200
            // and border 1, the clip starts at (1,1) and is 198 wide.
            double[] borderOffsets = DrawBorder(this.appearance, false);
            PdfContentStreamUtility.DrawRectangle(this.appearance.Graphics.ContentStream.InternalStream, borderOffsets[0], borderOffsets[1], annotationWidth- borderOffsets[0] - borderOffsets[2], annotationHeight - borderOffsets[1] - borderOffsets[3], 0);
            PdfContentStreamUtility.ClipNonZero(this.appearance.Graphics.ContentStream.InternalStream);

            // A background is drawn only when /C holds a readable colour.
            PdfColor interiorColor = InteriorColor;
            if(interiorColor != null)
            {
                this.DrawBackground(this.appearance, interiorColor);
            }

            // Without a font, only the border and background are drawn.
            if (this.Font == null)
            {
                return;
            }

            PdfCosDictionary resourceDictionary = this.ProcessActivity[PdfNames.DR] as PdfCosDictionary;
            if(resourceDictionary == null)
            {
                resourceDictionary = new PdfCosDictionary();
                this.ProcessActivity[PdfNames.DR] = (PdfCosObject)resourceDictionary;
            }

            // The field's /DR gets a fresh font subdictionary holding only the current font.
            PdfCosDictionary resourceSubdictionary = new PdfCosDictionary();
            resourceDictionary[PdfNames.Font] = (PdfCosObject)resourceSubdictionary;

            resourceSubdictionary[this.Font.UntaggedBaseFont] = (PdfCosObject)this.Font.FontDictionary;

            // /DA is rewritten from the current font and colour, so it stays consistent with what
            // is drawn below.
            string defaultAppearance = this.CreateDefaultAppearanceString(this.Font, this.TextColor);
            this.ProcessActivity[PdfNames.DA] = (PdfCosObject)new PdfCosString(defaultAppearance);


            string contents = this.Contents;
            // GetScriptFont may return a different font object for this text. Only in that case is
            // AddCharsToSubset called with the contents on that font.
            PdfFont fontWithNewSize = PdfFieldUtility.GetScriptFont(this.Font, contents, null);
            if ((object)fontWithNewSize != (object)this.Font)
            {
                fontWithNewSize.AddCharsToSubset(contents);
            }

            PdfCosDictionary resourceSubdictionary2 = existinResources[PdfNames.Font] as PdfCosDictionary;
            if(resourceSubdictionary2 == null)
            {
                resourceSubdictionary2 = new PdfCosDictionary();
                existinResources[PdfNames.Font] = (PdfCosObject)resourceSubdictionary2;
            }

            // The font that is actually drawn is registered in the form's own resources under its
            // UntaggedBaseFont name, so that the Tf operator written below resolves.
            resourceSubdictionary2[fontWithNewSize.UntaggedBaseFont] = (PdfCosObject)fontWithNewSize.FontDictionary;

            // The text is wrapped in a /Tx marked content section and a text object. Its first
            // operators set the font and colour of the text.
            PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

            // The font part uses the font returned by GetScriptFont, which may differ from Font.
            string textColorAppearance = this.CreateDefaultAppearanceString(fontWithNewSize, this.TextColor);
            PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, textColorAppearance);
            PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "\n");

            // Process wrapping
            List<string> lines = null;

            double              verticalStep;

            // This float literal widens to a double of about 1.2000000477, and it sets the line
            // advance. A 12 pt font advances about 14.4 per line.
            double              lineSpacingFactor   = 1.2f;

            PdfStringLayoutOptions currentTextLayout = new PdfStringLayoutOptions();
            // For width 200 and border 1, the wrap width is 200 - max(2, 2) - 1 = 197.
            currentTextLayout.Width = annotationWidth - Math.Max(borderOffsets[0] * 2, 2) - borderOffsets[2];

            // Lines are wrapped to the width between the text's left inset and the right border.
            lines         = TextLayoutUtility.SplitLines(contents, fontWithNewSize, currentTextLayout);
            // The first baseline sits one line height plus 2 below the top edge. With height 50
            // and size 12 that is 50 - 2 - 14.4 = 33.6. If the box is too short for one line, the
            // value becomes 1 so the text still starts inside the box.
            verticalStep  = annotationHeight - 2 - fontWithNewSize.Size * lineSpacingFactor;

            if(verticalStep < 0)
            {
                verticalStep = 1; 
            }

            double textdeltaY        = verticalStep;
            double secondTextOffsetX = borderOffsets[0] * 2;
            double previousOffsetX   = 0;

            PdfFont fontResult = fontWithNewSize;

            // Td moves relative to the start of the previous line. The first line moves to (left
            // inset, verticalStep), and each later line moves by (0, -size*1.2), since
            // previousOffsetX equals the inset from then on.
            for (int lineNumber = 0; lineNumber < lines.Count; lineNumber++)
            {
                secondTextOffsetX = Math.Max(borderOffsets[0] * 2, 2);
                PdfTokenWriter.WriteNumber(this.appearance.Graphics.ContentStream.InternalStream, new double[] { secondTextOffsetX - previousOffsetX, textdeltaY });
                PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "Td\n");

                // Trailing CR and LF characters are trimmed before each line is encoded as a
                // string operand for Tj.
                byte[] line = fontResult.EncodeTextOperand(lines[lineNumber].TrimEnd('\r', '\n'));
                this.appearance.Graphics.ContentStream.InternalStream.Write(line, 0, line.Length);
                PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                previousOffsetX = secondTextOffsetX;
                textdeltaY      = -fontWithNewSize.Size * lineSpacingFactor;
            }

            PdfTokenWriter.WriteText(this.appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
            // Called last, once the text object and the marked content section are closed.
            this.appearance.Graphics.CompressAndClose();
        }

        // Draws the border of the annotation and returns the border offsets.
        double[] DrawBorder(PdfAnnotationAppearance annotationAppearance, bool option)
        {
            // Border colour and width come from TextColor and /BS.
            PdfColor borderColor = BorderColor;
            double   borderWidth = BorderWidth;

            double borderOffsetLeft         = 0;
            double borderOffsetBottom       = 0;
            double borderOffsetRight        = 0;
            double borderOffsetTop          = 0;

            // Nothing is drawn unless there is a colour and a positive width; the offsets then all
            // stay 0.
            if(borderColor != null && borderWidth > 0)
            {
                double annotationrWidth   = annotationAppearance.Width;
                double annotationrHeight  = annotationAppearance.Height;

                // The path is inset by half the line width so the whole stroke stays inside the
                // form box. With width 2 and a 100 by 40 box, the corners are at (1,1) and
                // (99,39).
                PdfContentStreamUtility.MoveTo(annotationAppearance.Graphics.ContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
                PdfContentStreamUtility.LineTo(annotationAppearance.Graphics.ContentStream.InternalStream, annotationrWidth - borderWidth / 2, borderWidth / 2);
                PdfContentStreamUtility.LineTo(annotationAppearance.Graphics.ContentStream.InternalStream, annotationrWidth - borderWidth / 2, annotationrHeight - borderWidth / 2);
                PdfContentStreamUtility.LineTo(annotationAppearance.Graphics.ContentStream.InternalStream, borderWidth / 2, annotationrHeight - borderWidth / 2);
                PdfContentStreamUtility.ClosePath(annotationAppearance.Graphics.ContentStream.InternalStream);

                PdfContentStreamUtility.SetStrokeColorSpace(annotationAppearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace.ResourceName);

                // GetComponents fills the shared buffer and returns how many components it wrote.
                // That count is passed on as the number of operands for the stroke colour.
                int colorOffset = borderColor.GetComponents(doubleBuffer, 0);
                PdfContentStreamUtility.SetStrokeColor(annotationAppearance.Graphics.ContentStream.InternalStream, borderColor.ColorSpace, doubleBuffer, 0, colorOffset);

                PdfContentStreamUtility.SetLineWidth(annotationAppearance.Graphics.ContentStream.InternalStream, borderWidth);
                PdfContentStreamUtility.StrokePath(annotationAppearance.Graphics.ContentStream.InternalStream);

                // The full border width is reported on every side, so the caller clips and lays
                // out text inside the stroke.
                borderOffsetRight        = borderOffsetBottom = borderOffsetTop = borderOffsetLeft = borderWidth;
            }

            return new double[4] { borderOffsetLeft, borderOffsetBottom, borderOffsetRight, borderOffsetTop };
        }

        // Generates appearance content with specified background color.
        void DrawBackground(PdfAnnotationAppearance annotationAppearance, PdfColor backgroundColor)
        {
            // The fill covers the whole form box. The clip set before this call limits it to the
            // area inside the border.
            double backgroundWidth  = annotationAppearance.Width;
            double backgroundHeight = annotationAppearance.Height;

            PdfContentStreamUtility.MoveTo(annotationAppearance.Graphics.ContentStream.InternalStream, 0, 0);
            PdfContentStreamUtility.LineTo(annotationAppearance.Graphics.ContentStream.InternalStream, backgroundWidth, 0);
            PdfContentStreamUtility.LineTo(annotationAppearance.Graphics.ContentStream.InternalStream, backgroundWidth, backgroundHeight);
            PdfContentStreamUtility.LineTo(annotationAppearance.Graphics.ContentStream.InternalStream, 0, backgroundHeight);
            PdfContentStreamUtility.ClosePath(annotationAppearance.Graphics.ContentStream.InternalStream);

            PdfContentStreamUtility.SetFillColorSpace(annotationAppearance.Graphics.ContentStream.InternalStream, backgroundColor.ColorSpace.ResourceName);

            // As in DrawBorder, the returned component count tells SetFillColor how many entries
            // of the buffer to write.
            int colorOffset = backgroundColor.GetComponents(doubleBuffer, 0);
            PdfContentStreamUtility.SetFillColor(annotationAppearance.Graphics.ContentStream.InternalStream, backgroundColor.ColorSpace, doubleBuffer, 0, colorOffset);
            PdfContentStreamUtility.FillPath(annotationAppearance.Graphics.ContentStream.InternalStream);
        }

        #endregion
    }
}
