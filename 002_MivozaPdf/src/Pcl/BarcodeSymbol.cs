using System;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Holds one barcode symbol: the character it stands for, its numeric value used in check sums,
    /// and its element widths as alternating bar and space widths, starting with a bar.
    /// </summary>
    internal class BarcodeSymbol
    {
        protected Char syncObjectAvailable;
        protected int outputLength;
        protected byte[] namesEnabled;

        internal BarcodeSymbol()
        { }

         internal BarcodeSymbol(Char syncObjectAvailable, int outputLength, byte[] namesEnabled)
        {
            this.syncObjectAvailable = syncObjectAvailable;
            this.outputLength = outputLength;
            this.namesEnabled = namesEnabled;
        }

        internal Char UncheckDirectory
        {
            get { return syncObjectAvailable; }
            set { syncObjectAvailable = value; }
        }

        internal int CopyMemory
        {
            get { return outputLength; }
            set { outputLength = value; }
        }

        internal byte[] ProcessAspect
        {
            get { return namesEnabled; }
            set { namesEnabled = value; }
        }

        /// <summary>
        /// Returns the symbol width in narrow-bar units. With 1 the stored widths are summed as
        /// given; otherwise every element wider than 1 counts as the given ratio. Example: widths
        /// {1,1,2,1,2} with 1 give 7, with 3 give 1+1+3+1+3 = 9. A null width array gives 0.
        /// </summary>
        internal virtual double InsertMethod(double syncObjectAvailable)
        {
            double code128Width = 0;
            double narrowBar = 1;

            if (namesEnabled != null)
            {
                if (syncObjectAvailable == 1)
                {
                    for (int i = 0; i < namesEnabled.Length; i++)
                    {
                        code128Width += namesEnabled[i];
                    }
                }
                else
                {
                    for (int i = 0; i < namesEnabled.Length; i++)
                    {
                        if (namesEnabled[i] > 1)
                        {
                            code128Width += syncObjectAvailable * narrowBar;
                        }
                        else
                        {
                            code128Width += narrowBar;
                        }
                    }
                }
            }
            return code128Width;
        }
    }

    /// <summary>
    /// Symbol whose width depends only on its element count: n elements always measure 2n - 1
    /// units, whatever the stored widths are.
    /// </summary>
    internal class PostalBarcodeSymbol : BarcodeSymbol
    {
        internal PostalBarcodeSymbol() { }

        internal PostalBarcodeSymbol(Char syncObjectAvailable, int outputLength, byte[] namesEnabled)
            :
            base(syncObjectAvailable, outputLength, namesEnabled)
        { }

        internal override double InsertMethod(double syncObjectAvailable)
        {
            double code128Width = 0;

            if (namesEnabled != null)
            {
                // Example: 7 elements give 13 units.
                code128Width = (2 * namesEnabled.Length) - 1;
            }
            return code128Width;
        }
    }
}
