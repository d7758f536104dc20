/*
 * Builds and stores the appearance of a pushbutton widget and keeps its settings in the widget's
 * COS dictionary. Rollover and down appearances go under the AP entry. Caption, icon and icon
 * layout go in the MK dictionary, highlight mode in H and alignment in Q. LoadAppearance fills the
 * cached appearance, icon and icon size from an existing dictionary. BuildAppearance regenerates
 * only the normal (N) appearance stream through WriteAppearance. WriteAppearance paints a
 * margin-inset background, then places the icon and a single caption line according to Align and
 * IconLayout. The Caption, Icon, IconSize, IconLayout and Align setters call BuildAppearance, so
 * changing one of them redraws the normal state.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a pushbutton field's widget annotation.
    /// </summary>
    public class PdfPushButtonWidget : PdfFieldWidget
    {
        #region Private members

        /// <summary>
        /// Cached rollover and down appearances, mirrored into the R and D entries of the AP
        /// dictionary by their setters and read back by LoadAppearance.
        /// </summary>
        private PdfAnnotationAppearance _rollover;
        private PdfAnnotationAppearance _down;
        private PdfFormXObject _icon;
        private PdfSize _iconSize = null;

        #endregion

        /// <summary>
        /// Create new instance of PdfPushButtonWidget class.
        /// </summary>
        public PdfPushButtonWidget()
            : base()
        {

        }

        internal PdfPushButtonWidget(PdfCosDictionary dictionary)
            : base(dictionary)
        {

        }

        internal PdfPushButtonField PdfPushButtonField
        {
            get { return this.Field as PdfPushButtonField; }
        }

        /// <summary>
        /// Gets or sets the the annotation’s rollover appearance when the action is triggered.
        /// </summary>
        public PdfAnnotationAppearance RolloverAppearance
        {
            get { return _rollover; }

            set
            {
                // An unchanged value returns without touching the dictionary.
                if (_rollover != value)
                {
                    _rollover = value;

                    PdfCosDictionary apDictionary;

                    if (_rollover != null)
                    {
                        // AP is created on demand, so a widget without appearances carries no AP
                        // entry until one is assigned.
                        apDictionary = ProcessActivity[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary == null)
                        {
                            apDictionary = new PdfCosDictionary();
                            ProcessActivity[PdfNames.AP] = apDictionary;
                        }

                        apDictionary[PdfNames.R] = _rollover.ContentStreamContainer;
                    }
                    else
                    {
                        apDictionary = ProcessActivity[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary != null)
                        {
                            // Clearing the rollover removes only R; an AP dictionary left with no
                            // entries is then dropped from the widget as well.
                            apDictionary[PdfNames.R] = null;

                            if (apDictionary.Count == 0)
                            {
                                ProcessActivity[PdfNames.AP] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the the annotation’s down appearance when the action is triggered.
        /// </summary>
        public PdfAnnotationAppearance DownAppearance
        {
            get { return _down; }

            set
            {
                if (_down != value)
                {
                    _down = value;

                    PdfCosDictionary apDictionary;

                    if (_down != null)
                    {
                        // Same scheme as RolloverAppearance, but under the D key.
                        apDictionary = ProcessActivity[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary == null)
                        {
                            apDictionary = new PdfCosDictionary();
                            ProcessActivity[PdfNames.AP] = apDictionary;
                        }

                        apDictionary[PdfNames.D] = _down.ContentStreamContainer;
                    }
                    else
                    {
                        apDictionary = ProcessActivity[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary != null)
                        {
                            // Clearing the down state removes only D; an AP dictionary left with
                            // no entries is dropped entirely.
                            apDictionary[PdfNames.D] = null;

                            if (apDictionary.Count == 0)
                            {
                                ProcessActivity[PdfNames.AP] = null;
                            }
                        }
                    }
                }
            }
        }

        ///<summary>
        /// Gets or sets a name specifying the highlight mode for this widget.
        /// </summary>
        public PdfPushButtonHighlightMode HighlightMode
        {
            get
            {
                var result = PdfPushButtonHighlightMode.None;
                
                // The stored value is compared with its leading slash, so H is expected to read
                // back as a name such as "/P"; an absent key yields "" and thus None.
                var modeCode = this.ProcessActivity.GetKeyValueAsString(PdfNames.H, "");

                switch (modeCode)
                {
                    case "/I":
                        result = PdfPushButtonHighlightMode.Invert;
                        break;
                    case "/O":
                        result = PdfPushButtonHighlightMode.Outline;
                        break;
                    case "/P":
                        result = PdfPushButtonHighlightMode.Push;
                        break;
                }

                // Any code without a case, including "/N", ends as None.
                return result;
                        
            }
            set
            {
                // The name is "/" plus the first letter of the enum member's name: Invert gives
                // "/I", Outline "/O", Push "/P" and None "/N", which the getter maps back to None.
                this.ProcessActivity[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
            }
        }

        /// <summary>
        /// Gets or sets the text used to draw the widget's caption in normal state.
        /// </summary>
        public string Caption
        {
            get
            {
                // With no MK dictionary or no CA entry the caption is an empty string, never null.
                var result = "";

                var characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;
                
                if (characteristicDictionary != null)
                {
                    result = characteristicDictionary.GetKeyValueAsString(PdfNames.CA, "");
                }

                return result;
            }
            set
            {
                // A null or empty caption removes CA instead of storing an empty string, and MK is
                // dropped if it ends up empty.
                if (!string.IsNullOrEmpty(value))
                {
                    var characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

                    if (characteristicDictionary == null)
                    {
                        characteristicDictionary = new PdfCosDictionary();
                        this.ProcessActivity[PdfNames.MK] = characteristicDictionary;
                    }

                    characteristicDictionary[PdfNames.CA] = new PdfCosString(value);
                }
                else
                {
                    var characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

                    if (characteristicDictionary != null)
                    {
                        characteristicDictionary[PdfNames.CA] = null;

                        if (characteristicDictionary.Count == 0)
                        {
                            this.ProcessActivity[PdfNames.MK] = null;
                        }
                    }
                }

                // Unlike the other setters, this redraws even when the caption did not change.
                BuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the form XObject used to draw the widget's icon.
        /// </summary>
        public PdfFormXObject Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                if (_icon != value)
                {
                    _icon = value;

                    if (_icon != null)
                    {
                        PdfCosDictionary characteristicDictionary;

                        // The icon's natural size is taken only when no size was set or the size
                        // is 0 x 0, so an IconSize chosen earlier survives a new icon.
                        if (_iconSize == null || (_iconSize.Height == 0d && _iconSize.Width == 0d))
                        {
                            _iconSize = new PdfSize(_icon.Width, _icon.Height);
                        }
                        
                        characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

                        if (characteristicDictionary == null)
                        {   
                            characteristicDictionary = new PdfCosDictionary();
                            this.ProcessActivity[PdfNames.MK] = characteristicDictionary;
                        }

                        // The icon's content stream is stored in MK under I, creating MK if it is
                        // missing.
                        characteristicDictionary[PdfNames.I] = value.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary characteristicDictionary;

                        characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

                        if (characteristicDictionary != null)
                        {
                            characteristicDictionary[PdfNames.I] = null;

                            if (characteristicDictionary.Count == 0)
                            {
                                this.ProcessActivity[PdfNames.MK] = null;
                            }
                        }
                    }

                    // Runs only when the icon really changed, because it sits inside the
                    // inequality check.
                    BuildAppearance();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets size of the icon.
        /// </summary>
        public PdfSize IconSize
        {
            get
            {
                return _iconSize;
            }
            set
            {
                // The comparison uses the type's != operator, so a new size equal in value may or
                // may not trigger a redraw, depending on how PdfSize defines equality.
                if (_iconSize != value)
                {
                    _iconSize = value;
                    BuildAppearance();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets layout of the icon and caption.
        /// </summary>
        public PdfPushButtonIconLayout IconLayout
        {
            get
            {
                // Without an MK dictionary the layout is NoIcon; with MK but no TP entry, the
                // number 0 is cast to the enum.
                var result = PdfPushButtonIconLayout.NoIcon;

                var characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

                if (characteristicDictionary != null)
                {
                    result = (PdfPushButtonIconLayout)characteristicDictionary.GetKeyValueAsInt(PdfNames.TP, 0);
                }

                return result;
            }

            set
            {
                // Comparing with the current value avoids creating MK and redrawing when nothing
                // changes.
                if (this.IconLayout != value)
                {
                    var characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

                    if (characteristicDictionary == null)
                    {
                        characteristicDictionary = new PdfCosDictionary();
                        this.ProcessActivity[PdfNames.MK] = characteristicDictionary;
                    }

                    characteristicDictionary[PdfNames.TP] = new PdfCosNumber((int)value);

                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment to be applied in the layout of variable text.
        /// </summary>
        public PdfStringHorizontalAlign Align
        {
            get
            {
                // Q is read as an integer and cast directly; when Q is absent, 1 is used.
                return (PdfStringHorizontalAlign)this.ProcessActivity.GetKeyValueAsInt(PdfNames.Q, 1);
            }

            set
            {
                if (value != this.Align)
                {
                    // The number written is the enum's integer value, which is the same form the
                    // getter casts back.
                    this.ProcessActivity[PdfNames.Q] = new PdfCosNumber((int)value);

                    BuildAppearance();
                }
            }
        }

        /// <summary>
        /// Load annotation appearance.
        /// </summary>
        internal override void LoadAppearance()
        {
            // The base loading runs first, then the pushbutton's own states are read on top of it.
            base.LoadAppearance();

            var apDictionary = this.ProcessActivity[PdfNames.AP] as PdfCosDictionary;

            if (apDictionary != null)
            {
                // The normal, rollover and down states are taken only when their entries are
                // streams; other entry types leave the fields as they were.
                var normal = apDictionary[PdfNames.N] as PdfCosStream;

                if (normal != null)
                {
                    appearance = new PdfAnnotationAppearance(normal);
                }
                
                var rollover = apDictionary[PdfNames.R] as PdfCosStream;
                
                if (rollover != null)
                {
                    // Fields are assigned directly rather than through the setters, so loading
                    // neither rewrites the dictionary nor calls BuildAppearance.
                    _rollover = new PdfAnnotationAppearance(rollover);
                }
                
                var down = apDictionary[PdfNames.D] as PdfCosStream;
                
                if (down != null)
                {
                    _down = new PdfAnnotationAppearance(down);
                }
            }

            var characteristicDictionary = this.ProcessActivity[PdfNames.MK] as PdfCosDictionary;

            if (characteristicDictionary != null)
            {
                var icon = characteristicDictionary[PdfNames.I] as PdfCosStream;

                if (icon != null)
                {
                    _icon = new PdfFormXObject(icon);
                    // A loaded icon always resets the icon size to the icon's own width and
                    // height.
                    _iconSize = new PdfSize(_icon.Width, _icon.Height);
                }
            }
        }

        /// <summary>
        /// Regenerates the normal appearance from the current caption, icon and alignment; rollover
        /// and down streams are left untouched.
        /// </summary>
        internal override void BuildAppearance()
        {
            // An empty rectangle leaves the existing appearance in place.
            if (this.Rectangle.IsEmptyRectangle == false)
            {
                var refSize = this.Rectangle;
                
                double width, height;

                // For quarter-turn rotations the box's width and height are swapped, so the
                // appearance is built in the widget's unrotated space. The matrix from HideReference
                // then maps it back.
                if (this.Rotation == 90 || this.Rotation == 270 || this.Rotation == -90 || this.Rotation == -270)
                {
                    // Example: a 100 x 20 rectangle rotated 90 gives a 20 wide, 100 high
                    // appearance.
                    width = refSize.Height;
                    height = refSize.Width;
                }
                else
                {
                    width = refSize.Width;
                    height = refSize.Height;
                }

                // A fresh appearance replaces the previous normal one, and its content is reset
                // before anything is drawn.
                this.NormalAppearance = new PdfAnnotationAppearance(width, height);
                
                this.NormalAppearance.Graphics.ResetContent();

                var matrix = HideReference();

                this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

                // The N state name is passed, so WriteAppearance asks UpdateEventHandler for the
                // non-down margins.
                WriteAppearance(this.appearance, PdfNames.N.Value);
            }
        }

        /// <summary>
        /// Updates push button appearance.
        /// </summary>
        private void WriteAppearance(PdfAnnotationAppearance appearance, string apState)
        {
            // Drawing uses the appearance's own size, which BuildAppearance has already swapped
            // for rotation.
            double width = appearance.Width;
            double height = appearance.Height;

            // The fill rectangle is inset by the margins from UpdateEventHandler; the down state asks for
            // different margins so the pressed look can differ from the normal one.
            LoadDirectory(appearance);

            double[] margin = UpdateEventHandler(appearance, apState == PdfNames.D.Value);
            // The margins are read as left, bottom, right and top. Example: a 100 x 20 box with
            // every margin 1 fills a 98 x 18 rectangle at (1, 1).
            PdfContentStreamUtility.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, margin[0], margin[1], width - margin[0] - margin[2], height - margin[1] - margin[3], 0d);
            PdfContentStreamUtility.FillPath(appearance.Graphics.ContentStream.InternalStream);

            var text = Caption;

            // Without a font or a caption no text is drawn: only the background and the icon,
            // which then sits in the middle of the box.
            if (this.Font == null || String.IsNullOrEmpty(text))
            {
                // The icon is drawn only with a positive size and a layout other than NoIcon.
                if (_icon != null && _iconSize != null && _iconSize.Width > 0 && _iconSize.Height > 0 && this.IconLayout != PdfPushButtonIconLayout.NoIcon)
                {
                    appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, (appearance.Height - _iconSize.Height) / 2, _iconSize.Width, _iconSize.Height);
                }

                // The stream is finished on this early path too, since the method returns before
                // the common close at its end.
                appearance.Graphics.CompressAndClose();
                return;
            }

            PdfFont currendFont;

            // A set appearanceFont takes priority over Font for the caption's glyphs and
            // resources.
            if (this.appearanceFont != null)
            {
                currendFont = this.appearanceFont;
            }
            else
            {
                currendFont = this.Font;
            }

            // The caption's characters are added to the font subset before encoding, so every
            // glyph it uses is available.
            currendFont.AddCharsToSubset(text);

            var resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            var fonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // The font is registered in the appearance's Font resources under its UntaggedBaseFont
            // name; Resources and Font dictionaries are created when missing.
            fonts[currendFont.UntaggedBaseFont] = currendFont.FontDictionary;

            // The ProcSet array is rebuilt and replaced on each call instead of being merged with
            // an existing one.
            var procsets = new PdfCosArray();
            procsets.Add(PdfNames.PDF);
            procsets.Add(PdfNames.Text);
            procsets.Add(PdfNames.ImageC);
            procsets.Add(PdfNames.ImageB);
            procsets.Add(PdfNames.ImageI);

            resources[PdfNames.ProcSet] = procsets;

            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "BT\n");

            // The string from RegisterVector is written on its own inside a separate BT/ET pair
            // before any caption text.
            var colorOperator = RegisterVector(currendFont, TextColor);

            if (currendFont.Size == 0)
            {
                // A font size of 0 is replaced by 10 on the font object itself, so the change
                // persists after this call, and RegisterVector is called again so the operator
                // reflects the new size.
                currendFont.Size = 10;
                colorOperator = RegisterVector(currendFont, TextColor);
            }

            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, colorOperator + "\n");
            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\n");
            
            // Centres one text line vertically. Example: height 20 and line height 12 give 4; a
            // line taller than the box falls back to 1.
            var textOffsetY = (height - Font.LineHeight) / 2;

            if (textOffsetY < 0)
            {
                textOffsetY = 1;
            }
            
            // This value is kept only for an alignment without a case below.
            var textOffsetX = (width - (margin[0] + 2) - (margin[1] + 2) - Font.GetTextWidth(text))/2;

            switch (this.Align)
            {
                case PdfStringHorizontalAlign.Center:
                    // Example: width 100 and text width 40 give 30.
                    textOffsetX = (width - Font.GetTextWidth(text)) / 2;
                    break;
                
                case PdfStringHorizontalAlign.Left:
                case PdfStringHorizontalAlign.Justified:
                    // Example: a left margin of 1 gives 2, and a left margin of 3 gives 6.
                    textOffsetX = Math.Max(margin[0]*2, 2);
                    break;

                case PdfStringHorizontalAlign.Right:
                    // Example: width 100, right margin 1 and text width 40 give 100 - 3 - 40 = 57.
                    textOffsetX = width - (margin[2] + 2) - Font.GetTextWidth(text);
                    break;
            }

            // Icon placement here may also move the text offsets; NoIcon and any unlisted layout
            // match no case and draw nothing.
            if (_icon != null && _iconSize != null && _iconSize.Width > 0 && _iconSize.Height > 0)
            {
                double x, y;

                switch (this.IconLayout)
                {
                    case PdfPushButtonIconLayout.IconTop:

                        // The icon and one text line are centred together. Example: height 60,
                        // line height 12, icon height 30 give y = 9 and a text y of 9 + 30 + 12 +
                        // 1 = 52.
                        y = (height - Font.LineHeight - _iconSize.Height) / 2;
                        appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, y, _iconSize.Width, _iconSize.Height);
                        textOffsetY = y + _iconSize.Height + Font.LineHeight + 1;

                        break;

                    case PdfPushButtonIconLayout.IconBottom:
                        // Example with the same numbers: y = 9 + 12 + 1 = 22, and the text y is 22
                        // - 12 = 10.
                        y = (height - Font.LineHeight - _iconSize.Height) / 2 + Font.LineHeight + 1;
                        appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, y, _iconSize.Width, _iconSize.Height);
                        textOffsetY = y - Font.LineHeight;

                        break;

                    case PdfPushButtonIconLayout.IconLeft:
                        y = (height - _iconSize.Height) / 2;
                        
                        switch(this.Align)
                        {
                            case PdfStringHorizontalAlign.Center:
                                // The icon straddles the centred text start and the text moves
                                // right by half the icon plus 1. Example: offset 30 and icon width
                                // 20 put the icon at 20 and the text at 41.
                                appearance.Graphics.DrawFormXObject(_icon, textOffsetX - _iconSize.Width / 2, y, _iconSize.Width, _iconSize.Height);
                                textOffsetX = textOffsetX + _iconSize.Width / 2 + 1;
                                break;

                            case PdfStringHorizontalAlign.Justified:
                            case PdfStringHorizontalAlign.Left:
                                // The icon takes the left text position and the text follows 1
                                // unit after it.
                                appearance.Graphics.DrawFormXObject(_icon, textOffsetX, y, _iconSize.Width, _iconSize.Height);
                                textOffsetX = textOffsetX + _iconSize.Width + 1;
                                break;

                            case PdfStringHorizontalAlign.Right:
                                // The text keeps its right-aligned position and the icon sits 1
                                // unit to its left.
                                appearance.Graphics.DrawFormXObject(_icon, textOffsetX - _iconSize.Width - 1, y, _iconSize.Width, _iconSize.Height);
                                break;
                        }
                        break;

                    case PdfPushButtonIconLayout.IconRight:
                        y = (height - _iconSize.Height) / 2;

                        switch (this.Align)
                        {
                            case PdfStringHorizontalAlign.Center:
                                // The text shifts left by half the icon width, and the icon starts
                                // 1 unit after the text's end.
                                textOffsetX = textOffsetX - _iconSize.Width / 2;
                                appearance.Graphics.DrawFormXObject(_icon, textOffsetX + Font.GetTextWidth(text) + 1, y, _iconSize.Width, _iconSize.Height);
                                break;

                            case PdfStringHorizontalAlign.Justified:
                            case PdfStringHorizontalAlign.Left:
                                appearance.Graphics.DrawFormXObject(_icon, textOffsetX + Font.GetTextWidth(text) + 1, y, _iconSize.Width, _iconSize.Height);
                                break;

                            case PdfStringHorizontalAlign.Right:
                                // The text moves left by the full icon width so that text and icon
                                // together keep the right-aligned end.
                                textOffsetX = textOffsetX - _iconSize.Width;
                                appearance.Graphics.DrawFormXObject(_icon, textOffsetX + Font.GetTextWidth(text) + 1, y, _iconSize.Width, _iconSize.Height);
                                break;
                        }
                        break;

                    case PdfPushButtonIconLayout.IconOnly:
                    case PdfPushButtonIconLayout.IconOverlay:
                        // Both layouts centre the icon in the box; only IconOverlay also writes
                        // the caption over it below.
                        appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, (appearance.Height - _iconSize.Height) / 2, _iconSize.Width, _iconSize.Height);
                        break;
                }
            }

            // Nothing is written for IconOnly. The caption is a text object of its own, so the icon
            // above is drawn outside BT and ET.
            if (this.IconLayout != PdfPushButtonIconLayout.IconOnly)
            {
                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "BT\n");
                // Td moves the text position to the computed offsets, and the caption is then
                // shown from there.
                PdfTokenWriter.WriteNumber(appearance.Graphics.ContentStream.InternalStream, new double[] { textOffsetX, textOffsetY });
                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                var stringBytes = currendFont.EncodeTextOperand(text);

                // The encoded operand bytes are written to the stream as they come, with no
                // further escaping here.
                appearance.Graphics.ContentStream.InternalStream.Write(stringBytes, 0, stringBytes.Length);

                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\n");
            }

            appearance.Graphics.CompressAndClose();
        }
    }
}
