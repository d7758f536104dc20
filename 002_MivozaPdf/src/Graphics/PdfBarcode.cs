namespace Mivoza.Pdf.Graphics
{
    #region Namespaces

    using System;

    using Mivoza.Pdf;
    using Mivoza.Pdf.Pcl;

    #endregion Namespaces

    /// <summary>
    /// Barcode base class.
    /// </summary>
    public abstract class PdfBarcode
    {
        #region Internal Fields

        /// <summary>
        /// Barcode renderer.
        /// </summary>
        internal BarcodeRenderer renderer;

        /// <summary>
        /// Barcode output left.
        /// </summary>
        protected double left;

        /// <summary>
        /// Barcode output length.
        /// </summary>
        internal double outputLength;

        #endregion Internal Fields

        #region Protected Fields

        /// <summary>
        /// Background color.
        /// </summary>
        protected PdfColor backgroundColor;

        /// <summary>
        /// Bar color.
        /// </summary>
        protected PdfColor barColor;

        /// <summary>
        /// Text color.
        /// </summary>
        protected PdfColor textColor;

        /// <summary>
        /// Barcode encoded data.
        /// </summary>
        protected string data;

        /// <summary>
        /// Quiet zones.
        /// </summary>
        private PdfBarcodeQuietZones quietZones;

        /// <summary>
        /// XDimension in points.
        /// </summary>
        protected double xDimension;

        /// <summary>
        /// YDimension in points.
        /// </summary>
        protected double yDimension;

        #endregion Protected Fields

        #region Public Constructors

        /// <summary>
        /// Creates a new instance of PdfBarcode class.
        /// </summary>
        public PdfBarcode()
        {
            // These defaults are white background, black bars and black text. Subclass
            // constructors run after this one and may replace the size values.
            this.backgroundColor = new PdfRgbColor(255, 255, 255);
            this.barColor = new PdfRgbColor(0, 0, 0);
            this.textColor = new PdfRgbColor(0, 0, 0);
            this.renderer = new BarcodeRenderer();
            // 0.864pt is 0.3048mm at 72 points per inch, which is 0.012 inch.
            this.xDimension = 0.864;
            this.yDimension = 50;
            this.quietZones = new PdfBarcodeQuietZones();
            // All four quiet zones start at 3. The QuietZones getter returns this same object, so
            // callers change the margins in place.
            this.quietZones.Left = this.quietZones.Right = this.quietZones.Top = this.quietZones.Bottom = 3;
        }

        #endregion Public Constructors

        #region Internal Properties

        /// <summary>
        /// Gets or sets the graphics used for barcode output.
        /// </summary>
        internal PdfGraphics OutputGraphics
        {
            get
            {
                return this.renderer.Graphics;
            }

            set
            {
                this.renderer.Graphics = value;
            }
        }

        /// <summary>
        /// Gets quiet zone left space.
        /// </summary>
        internal double QuietZoneLeft
        {
            get
            {
                return this.quietZones.Left;
            }
        }

        /// <summary>
        /// Gets quiet zone right space.
        /// </summary>
        internal double QuietZoneRight
        {
            get
            {
                return this.quietZones.Right;
            }
        }

        /// <summary>
        /// Gets quiet zone top space.
        /// </summary>
        internal double QuietZoneTop
        {
            get
            {
                return this.quietZones.Top;
            }
        }

        /// <summary>
        /// Gets quiet zone bottom space.
        /// </summary>
        internal double QuietZoneBottom
        {
            get
            {
                return this.quietZones.Bottom;
            }
        }

        /// <summary>
        /// Gets or sets barcode output left.
        /// </summary>
        internal double OutputLeft
        {
            get
            {
                return this.left;
            }

            set
            {
                this.left = value;
            }
        }

        /// <summary>
        /// Gets or sets barcode output length.
        /// </summary>
        internal double OutputLength
        {
            get
            {
                return this.outputLength;
            }

            set
            {
                this.outputLength = value;
            }
        }

        #endregion Internal Properties

        #region Public Properties

        /// <summary>
        /// Gets barcode width.
        /// </summary>
        public double Width
        {
            get
            {
                return this.GetActualWidth();
            }
        }

        /// <summary>
        /// Gets barcode height.
        /// </summary>
        public double Height
        {
            get
            {
                return this.GetActualHeight();
            }
        }

        /// <summary>
        /// Gets or sets barcode background color. Default is White.
        /// </summary>
        public PdfColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }

            set
            {
                this.backgroundColor = value;
            }
        }

        /// <summary>
        /// Gets or sets barcode bars color. Default is Black.
        /// </summary>
        public PdfColor BarColor
        {
            get
            {
                return this.barColor;
            }

            set
            {
                this.barColor = value;
            }
        }

        /// <summary>
        /// Gets or sets barcode text color. Default is Black.
        /// </summary>
        public PdfColor TextColor
        {
            get
            {
                return this.textColor;
            }

            set
            {
                this.textColor = value;
            }
        }

        /// <summary>
        /// Gets or sets barcode data to encode.
        /// </summary>
        public string Data
        {
            get
            {
                return this.data;
            }

            set
            {
                // Each subclass's ValidateData is called before the value is stored, so a rejected
                // value leaves the previous data unchanged.
                if (!this.ValidateData(value))
                {
                    throw new ArgumentOutOfRangeException("Data", "Unsupported characters in barcode data or invalid data length.");
                }

                this.data = value;
            }
        }

        /// <summary>
        /// Gets quiet zone settings.
        /// </summary>
        public PdfBarcodeQuietZones QuietZones
        {
            get
            {
                return this.quietZones;
            }
        }

        /// <summary>
        /// Gets or sets X dimension in points of a barcode. Defines the width of a narrow module in points. A module is the basic element used to build barcode symbol. Default is 0.864pt (0.3048mm)
        /// </summary>
        public double XDimension
        {
            get
            {
                return this.xDimension;
            }

            set
            {
                // Zero or a negative value would give bars with no width or a reversed width, so
                // it is rejected here.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("XDimension", "XDimension cannot be less than or equal to zero.");
                }

                this.xDimension = value;
            }
        }

        /// <summary>
        /// Gets or sets Y dimension in points of a barcode. Defines the height of a barcode | 2D Matrix. Default is 50pt (17.639mm).
        /// </summary>
        public virtual double YDimension
        {
            get
            {
                return this.yDimension;
            }

            set
            {
                // Zero or a negative value would give bars with no height or a reversed height, so
                // it is rejected here.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("YDimension", "YDimension cannot be less than or equal to zero.");
                }

                this.yDimension = value;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Initializes base barcode properties and sizes.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Returns barcode width in points.
        /// </summary>
        /// <returns>Barcode width in points.</returns>
        protected virtual double GetActualWidth()
        {
            // Both base size methods return 0, so Width and Height are 0 unless a subclass
            // overrides them.
            return 0;
        }

        /// <summary>
        /// Returns barcode height in points.
        /// </summary>
        /// <returns>Barcode height in points.</returns>
        protected virtual double GetActualHeight()
        {
            return 0;
        }

        /// <summary>
        /// Internal barcode data validation method. Override to implement barcode specific data validation.
        /// </summary>
        /// <param name="rawData">Barcode data to validate.</param>
        /// <returns>Returns true if barcode data is valid.</returns>
        protected internal virtual bool ValidateData(string rawData)
        {
            return true;
        }

        /// <summary>
        /// Internal unimplemented barcode render method. Override for barcode specific rendering.
        /// </summary>
        protected internal virtual void Render()
        {
        }

        /// <summary>
        /// Character output hook. Base implementation returns zero.
        /// </summary>
        internal virtual double DrawSymbol(char character, double x, double y, double width, double height)
        {
            return 0;
        }

        /// <summary>
        /// Method for rendering 1D barcode style bars.
        /// </summary>
        /// <param name="bars">Bars array.</param>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="barWidth">Bar width.</param>
        /// <param name="barHeight">Bar height.</param>
        /// <param name="evenIsBar">True if even parameters in array are bars.</param>
        /// <returns>Width of output bars.</returns>
        protected internal double RenderBars(byte[] bars, double left, double top, double barWidth, double barHeight, bool evenIsBar)
        {
            // bars holds run widths in modules and is drawn left to right, alternating between bar
            // and space.
            double startLeft = left;
            bool evenBar = evenIsBar;

            for (int i = 0; i < bars.Length; i++)
            {
                // Spaces are only skipped over, never filled, so the background must already be
                // painted under the bars.
                if (evenBar == true)
                {
                    // Bars are drawn only in barColor. Text and background colours are not used
                    // here.
                    this.renderer.DrawBar(left, top, bars[i] * barWidth, barHeight, this.barColor);
                }

                // The position always advances, bar or space, so the returned width covers the
                // spaces as well. For example, {1, 2, 1} at barWidth 0.864 gives 3.456.
                left += bars[i] * barWidth;
                evenBar = !evenBar;
            }

            return left - startLeft;
        }

        /// <summary>
        /// Generates bars array based on code.
        /// </summary>
        /// <param name="bitCode">Bit code.</param>
        /// <param name="bitCount">Bit count.</param>
        /// <param name="barCount">Bar count.</param>
        /// <param name="stopBarWidth">Stop bar width. Pass 0 for symbology which do not generate stop bar.</param>
        /// <returns>Bars array.</returns>
        protected internal byte[] GetBarsArray(int bitCode, byte bitCount, int barCount, byte stopBarWidth)
        {
            // When a stop bar is requested it takes one extra slot at the end of the array, so
            // barCount must count only the bars produced from bitCode.
            byte[] bars = new byte[stopBarWidth > 0 ? barCount + 1 : barCount];
            // The array is filled from the end backwards, because bits are read from the least
            // significant upward, so the lowest bits become the rightmost bars.
            int arrayIndex = bars.Length - 1;

            if (stopBarWidth > 0)
            {
                bars[arrayIndex] = stopBarWidth;
                arrayIndex--;
            }

            byte barWidth = 0;
            // Seeding the run with bit 0 means the first loop pass only extends the run and never
            // writes an empty width.
            int b = bitCode & 1;

            for (int i = 0; i < bitCount; ++i)
            {
                // Each change of bit value closes a run. For example, bitCode 0b0011 with bitCount
                // 4 yields runs of 2 and 2, stored as {2, 2}.
                int current = (bitCode >> i) & 1;

                if (current == b)
                {
                    barWidth++;
                }
                else
                {
                    // If bitCode holds more runs than barCount allows, the index goes below zero
                    // and the write throws IndexOutOfRangeException.
                    bars[arrayIndex] = barWidth;
                    arrayIndex--;
                    barWidth = 1;
                }

                b = current;
            }

            // The last run is never closed inside the loop, so it is written here into the
            // leftmost remaining slot. Slots left over when there are fewer runs than barCount
            // stay zero.
            bars[arrayIndex] = barWidth;
            return bars;
        }

        #endregion Protected Methods
    }
}
