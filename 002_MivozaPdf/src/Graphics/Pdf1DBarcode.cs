/*
 * Provides the shared layout, validation and drawing for one-dimensional barcodes whose characters
 * are looked up in a table of element widths. A derived class fills the symbol table, the start
 * and stop characters and the allowed characters in its Initialize override, which the base
 * constructor calls after setting defaults. To draw, GetBarcodeSymbols builds start + encoded data
 * + check symbols + stop. GetBarcodeWidth sums those symbols' module widths, gaps and quiet zones,
 * and Render scales by xDimension and passes each symbol to DrawSymbol, which draws every
 * even-indexed width as a bar. Derived classes change the output by overriding GetCheckSumSymbols
 * and GetDataToEncode.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Encapsulates all 1D barcodes.
    /// </summary>
    public abstract class Pdf1DBarcode
        : PdfBarcode
    {
        /// <summary>
        /// Maps each character that can appear in the symbol string to its widths and check value.
        /// DrawSymbol and GetSymbolWidth look keys up with the indexer, so every character produced
        /// by GetBarcodeSymbols needs an entry.
        /// </summary>
        internal Dictionary<Char, BarcodeSymbol> symbols;
        /// <summary>
        /// Amount in output units trimmed from every drawn bar. DrawSymbol shifts the bar right by
        /// half of it, so the narrower bar stays centred in its slot.
        /// </summary>
        protected double barWidthReduction;
        protected bool enableCheckSum;
        protected PdfFont font;
        protected PdfBarcodeTextPosition barcodeTextPosition;
        protected bool showCheckSum;
        protected bool showStartStopCharacters;
        /// <summary>
        /// Data lengths accepted by ValidateData; null accepts any length.
        /// </summary>
        protected int[] requiredLength;
        /// <summary>
        /// A '\0' in startSymbol or stopSymbol means GetBarcodeSymbols adds no start or stop
        /// character.
        /// </summary>
        protected Char startSymbol;
        protected Char stopSymbol;
        /// <summary>
        /// Gap between adjacent symbols, in modules; GetBarcodeWidth counts it in modules and
        /// Render scales it by xDimension.
        /// </summary>
        protected double intercharacterGapSize;
        /// <summary>
        /// Every data character must occur in this string for ValidateData to accept the data.
        /// </summary>
        protected string allowedSymbols;

        /// <summary>
        /// Initializes a new instance of Pdf1DBarcode class. 
        /// </summary>
        public Pdf1DBarcode()
            : base()
        {
            // Defaults are assigned before Initialize runs at the end, so a derived Initialize can
            // overwrite any of them and can add entries to the symbols table already created here.
            this.enableCheckSum = false;
            this.xDimension = 0.8640000224113464;
            this.font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            this.barcodeTextPosition = PdfBarcodeTextPosition.Bottom;
            this.showCheckSum = false;
            this.showStartStopCharacters = true;
            this.intercharacterGapSize = 1;
            // Left and right quiet zones of 2 modules; a derived constructor body runs after this
            // and may replace them.
            this.QuietZones.Left = this.QuietZones.Right = 2;
            this.requiredLength = null;
            this.startSymbol = '\0';
            this.stopSymbol = '\0';
            this.allowedSymbols = "";
            this.symbols = new Dictionary<Char, BarcodeSymbol>();
            this.barWidthReduction = 0;

            // Virtual call from the base constructor: the derived override runs before the derived
            // constructor body.
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of Pdf1DBarcode class with the specified data.
        /// </summary>
        public Pdf1DBarcode(string data) : this()
        {
            this.Data = data;
        }

        /// <summary>
        /// Gets or sets a value indicating if check sum data is enebled..
        /// </summary>
        public bool EnableCheckSum
        {
            get { return this.enableCheckSum; }
            set { this.enableCheckSum = value; }
        }

        /// <summary>
        /// Gets or sets the font used to draw barcode text.
        /// </summary>
        public PdfFont Font
        {
            get { return this.font; }
            set { this.font = value; }
        }

        /// <summary>
        /// Gets or sets a value indication where to draw text line (outside, above or below barcode). 
        /// If this value is equal to PdfBarcodeTextPosition.TopEmbedded or PdfBarcodeTextPosition.BottomEmbedded then height of this 1D barcode equals Height property of this object.
        /// </summary>
        public PdfBarcodeTextPosition BarcodeTextPosition
        {
            get { return this.barcodeTextPosition; }
            set { this.barcodeTextPosition = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the check sum symbol(s) will be drawn in the barcode text line.
        /// </summary>
        public bool ShowCheckSum
        {
            get { return this.showCheckSum; }
            set { this.showCheckSum = value; }
        }


        /// <summary>
        /// Reads and writes requiredLength directly; null means ValidateData accepts any length.
        /// </summary>
        internal int[] BatchBuildAssistant
        {
            get { return requiredLength; }
            set { requiredLength = value; }
        }

        internal char StartSymbol
        {
            get { return startSymbol; }
            set { startSymbol = value; }
        }

        internal char StopSymbol
        {
            get { return stopSymbol; }
            set { stopSymbol = value; }
        }

        internal double IntercharacterGapSize
        {
            get { return intercharacterGapSize; }
            set { intercharacterGapSize = value; }
        }

        internal string AllowedSymbols
        {
            get { return allowedSymbols; }
            set { allowedSymbols = value; }
        }

        /// <summary>
        /// Other barcode classes in the assembly reach a set's table through this property;
        /// PdfCode128Barcode copies entries from its A, B and C helpers' tables this way.
        /// </summary>
        internal System.Collections.Generic.Dictionary<char, Mivoza.Pdf.Pcl.BarcodeSymbol> Symbols
        {
            get { return symbols; }
            set { symbols = value; }
        }
        
        /// <summary>
        /// Initializes object in overridden class.
        /// </summary>
        protected override void Initialize()
        {
        }

        /// <summary>
        /// Computes and returns an actual width of barcode.
        /// </summary>
        protected override double GetActualWidth()
        {
            // GetBarcodeWidth counts modules including the left and right quiet zones, so
            // multiplying by xDimension gives the width in output units.
            return this.GetBarcodeWidth() * this.xDimension;
        }

        /// <summary>
        /// Computes and returns an actual height of barcode.
        /// </summary>
        protected override double GetActualHeight()
        {
            // Bar height plus the top and bottom quiet zones; quiet zones are in modules, hence
            // the xDimension factor.
            double actualHeight = this.yDimension + (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;

            // Only text outside the bars adds height; the embedded positions and None add nothing.
            // For example, yDimension 50, no vertical quiet zones and a size-10 font at Bottom
            // give 60.
            if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
                if (this.font != null)
                    actualHeight += this.font.Size;
            }
            return actualHeight;
        }

        /// <summary>
        /// Validates data vs allowed symbols.
        /// </summary>
        protected internal override bool ValidateData(string rawData)
        {
            // Null or empty data passes.
            if (rawData == null || rawData.Length == 0)
                return true;

            // Every character must be in allowedSymbols; the first one that is not fails
            // validation.
            for (int i = 0; i < rawData.Length; i++)
            {
                if (this.allowedSymbols.IndexOf(rawData[i]) == (-1))
                    return false;
            }

            // With a length list, the data length must equal one entry: for {12, 13}, 12
            // characters pass and 14 fail.
            if (this.requiredLength != null)
            {
                for (int i = 0; i < this.requiredLength.Length; i++)
                {
                    if (rawData.Length == this.requiredLength[i])
                        return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renders barcode to graphics.
        /// </summary>
        protected internal override void Render()
        {
            // GetBarcodeWidth builds this same symbol string again internally.
            string barcodeSymbols = this.GetBarcodeSymbols();

            double barcodeWidth = this.GetBarcodeWidth() * this.xDimension;

            // A zero width means nothing is drawn, not even the background.
            if (barcodeWidth == 0)
                return;

            double textWidth = 0;
            double textHeight = 0;

            double height = this.Height;
            double width = this.Width;

            // y1 is the top of the bars: the vertical origin plus the top quiet zone.
            double y1 = this.outputLength + this.QuietZoneTop * this.xDimension;
            string barcodeText = this.GetBarcodeText();

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // Text is measured only when it will be drawn; otherwise its width and height stay
                // zero.
                textWidth = this.font.GetTextWidth(barcodeText);
                textHeight = this.font.Size;
            }

            // The background covers the whole Width by Height box, including the quiet zones.
            if (this.backgroundColor != null)
                this.renderer.DrawBar(this.left, this.outputLength, width, height, this.backgroundColor);

            // From here, height is the space between the vertical quiet zones; y2 starts as that
            // value and becomes the bar height passed to DrawSymbol.
            height -= (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;

            double y2 = height;

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // Text outside the bars takes textHeight plus one unit from the bar height. With
                // Top, the bars also move down by the same amount so the text sits above them.
                // Embedded positions keep full-height bars and draw the text over them.
                if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    y2 = height - textHeight - 1;

                    if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top)
                        y1 = y1 + textHeight + 1;
                }
            }

            // x is relative to left; DrawSymbol adds left itself.
            double x = this.QuietZoneLeft * this.xDimension;

            for (int i = 0; i < barcodeSymbols.Length; i++)
            {
                double symbolWidth = this.DrawSymbol(barcodeSymbols[i], x, y1, y2, this.xDimension);
                // Each step adds the symbol's drawn width plus one gap scaled by xDimension.
                x += symbolWidth + this.intercharacterGapSize * this.xDimension;
            }

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // TopEmbedded aligns like Top; every other position aligns to the bottom.
                PdfStringVerticalAlign verticalAlign =
                    (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

                // Text is centred across barcodeWidth, which includes the quiet zones, within the
                // area that starts below the top quiet zone.
                this.renderer.DrawCenteredText(barcodeText, this.font, this.left, this.outputLength + this.QuietZoneTop * this.xDimension,
                    barcodeWidth, height, textWidth, verticalAlign, this.textColor, this.backgroundColor);
            }
        }

        /// <summary>
        /// Draws one symbol at left + x and returns the distance it covers in output units. Widths
        /// alternate bar and space, starting with a bar at index 0, so only even indices are drawn.
        /// For widths {1, 1, 2, 2, 1} at xDimension 1 with no reduction, bars go at 0 (1 wide), 2
        /// (2 wide) and 6 (1 wide), and 7 is returned.
        /// </summary>
        internal override double DrawSymbol(Char symbol, double x, double y, double height, double xDimension)
        {
            // The dictionary indexer throws KeyNotFoundException for a character with no entry, so
            // the null check below only covers entries stored as null.
            BarcodeSymbol code128 = symbols[symbol];

            double savedLeft = x;

            x = this.left + x;

            if (code128 != null)
            {
                for (int i = 0; i < code128.Widths.Length; i++)
                {
                    // A bar whose width after reduction is zero or less is skipped, but x still
                    // advances by the bar's full width.
                    if (i % 2 == 0 && ((code128.Widths[i] * xDimension) - this.barWidthReduction) > 0)
                    {
                        this.renderer.DrawBar(x + this.barWidthReduction / 2,
                            y, ((code128.Widths[i] * xDimension) - this.barWidthReduction), height, this.barColor);
                    }
                    x += (code128.Widths[i] * xDimension);
                }
            }
            // Subtracting left and the starting x leaves only the distance this symbol covered.
            return x - this.left - savedLeft;
        }

        /// <summary>
        /// Width of one symbol in modules: the plain sum of its widths.
        /// </summary>
        internal virtual double GetSymbolWidth(Char symbol)
        {
            BarcodeSymbol code128 = this.symbols[symbol];

            if (code128 == null)
                return 0;

            return code128.GetWidth(1.0);
        }

        /// <summary>
        /// Computes and returns a width of barcode in bar width units.
        /// </summary>
        protected internal virtual double GetBarcodeWidth()
        {
            // Width in modules: the left quiet zone, each symbol, one gap between neighbours only
            // (n − 1 gaps), then the right quiet zone. For Code 11 data "1", the symbols are
            // "*11*" at 7 modules each, so the result is 2 + 28 + 3 + 2 = 35.
            double barcodeWidth = this.QuietZoneLeft;
            string barcodeSymbols = this.GetBarcodeSymbols();

            for (int i = 0; i < barcodeSymbols.Length; i++)
            {
                barcodeWidth += this.GetSymbolWidth(barcodeSymbols[i]);
                if (i != barcodeSymbols.Length - 1)
                    barcodeWidth += this.intercharacterGapSize;
            }
            barcodeWidth += this.QuietZoneRight;
            return barcodeWidth;
        }

        /// <summary>
        /// Scans the table for an entry whose check value matches and returns its Character, or
        /// '\0' if none matches.
        /// </summary>
        protected char GetSymbolByValue(int checkValue)
        {
            foreach (var symbol in this.symbols)
                if (symbol.Value.CheckSumValue == checkValue)
                    return symbol.Value.Character;
            return '\0';
        }

        /// <summary>
        /// By default there are no check symbols; overrides return the characters to place after
        /// the data.
        /// </summary>
        protected internal virtual char[] GetCheckSumSymbols()
        {
            return null;
        }

        protected virtual string GetBarcodeSymbols()
        {
            char[] checkSymbols = null;
            string checkSymbolsStr = "";

            // Check symbols are fetched before the start and stop fields are read. An override
            // that sets startSymbol or refills the table while computing them has therefore done
            // so before those fields are used below.
            checkSymbols = this.GetCheckSumSymbols();

            if (checkSymbols != null)
            {
                for (int i = 0; i < checkSymbols.Length; i++)
                {
                    checkSymbolsStr += checkSymbols[i];
                }
            }

            // A start or stop character is added only when it is set and showStartStopCharacters
            // is true. Check symbols are added whatever showCheckSum says.
            string startSymbol = this.startSymbol == '\0' || !this.showStartStopCharacters ? "" : new string(this.startSymbol, 1);
            string stopSymbol = this.stopSymbol == '\0' || !this.showStartStopCharacters ? "" : new string(this.stopSymbol, 1);

            string barcodeSymbols = startSymbol + this.GetDataToEncode(this.data) + checkSymbolsStr + stopSymbol;

            return barcodeSymbols;
        }

        protected virtual string GetBarcodeText()
        {
            // The text shows the raw data, not the encoded string; check characters are appended
            // only when showCheckSum is set.
            string barcodeText = this.data;

            char[] checkSymbols = this.GetCheckSumSymbols();

            if (this.showCheckSum && checkSymbols != null)
            {
                for (int i = 0; i < checkSymbols.Length; i++)
                {
                    barcodeText += checkSymbols[i];
                }
            }

            return barcodeText;
        }

        /// <summary>
        /// Hook for turning the data into table keys; the base encodes the data unchanged.
        /// </summary>
        protected virtual string GetDataToEncode(string originalData)
        {
            return originalData;
        }
    }
}
