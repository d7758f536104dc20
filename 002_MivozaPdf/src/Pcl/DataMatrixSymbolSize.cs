/*
 * Holds one Data Matrix symbol size's fixed parameters and derives the size of each data region
 * and of the whole mapping area from them. horizontalRegions splits the columns and
 * verticalRegions splits the rows. Both must be at least 1, because the derived values divide by
 * them and an int division by zero throws.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class DataMatrixSymbolSize
    {
        private int symbolRows;
        private int symbolColumns;
        private int horizontalRegions;
        private int verticalRegions;
        private int dataCodewords;
        private int errorCodewords;
        private int dataBlockSize;
        private int errorBlockSize;

		/// <summary>
		/// Stores the arguments as given without checking them.
		/// </summary>
		internal DataMatrixSymbolSize(int symbolRows, int symbolColumns, int horizontalRegions, int verticalRegions, int dataCodewords, int errorCodewords, int dataBlockSize, int errorBlockSize)
        {
            this.symbolRows = symbolRows;
            this.symbolColumns = symbolColumns;
            this.horizontalRegions = horizontalRegions;
            this.verticalRegions = verticalRegions;
            this.dataCodewords = dataCodewords;
            this.errorCodewords = errorCodewords;
            this.dataBlockSize = dataBlockSize;
            this.errorBlockSize = errorBlockSize;
        }

        internal int SymbolRows
        {
            get
            {
                return symbolRows;
            }
        }

		internal int SymbolColumns
        {
            get
            {
                return symbolColumns;
            }
        }

        /// <summary>
        /// Each region loses two rows to its border: a 32-row symbol with 2 vertical regions gives
        /// (32 - 4) / 2 = 14.
        /// </summary>
        internal int RegionRows
        {
            get
            {
                return (symbolRows - 2 * verticalRegions) / verticalRegions;
            }
        }

        /// <summary>
        /// Same rule for columns, using horizontalRegions: 32 columns in 2 regions give 14.
        /// </summary>
        internal int RegionColumns
        {
            get
            {
                return (symbolColumns - 2 * horizontalRegions) / horizontalRegions;
            }
        }

        internal int HorizontalRegions
        {
            get
            {
                return horizontalRegions;
            }
        }

        internal int VerticalRegions
        {
            get
            {
                return verticalRegions;
            }
        }

        /// <summary>
        /// The mapping area joins the regions without their borders, so the same symbol maps 14 * 2
        /// = 28 rows.
        /// </summary>
        internal int MappingRows
        {
            get
            {
                return RegionRows * verticalRegions;
            }
        }

        internal int MappingColumns
        {
            get
            {
                return RegionColumns * horizontalRegions;
            }
        }

        internal int DataCodewords
        {
            get
            {
                return dataCodewords;
            }
        }

        internal int ErrorCodewords
        {
            get
            {
                return errorCodewords;
            }
        }

        internal int DataBlockSize
        {
            get
            {
                return dataBlockSize;
            }
        }

        internal int ErrorBlockSize
        {
            get
            {
                return errorBlockSize;
            }
        }
    }
}
