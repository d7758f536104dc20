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

        internal int TestToolbox
        {
            get
            {
                return symbolRows;
            }
        }

		internal int ShowFunction
        {
            get
            {
                return symbolColumns;
            }
        }

        internal int ShowWindow
        {
            get
            {
                return (symbolRows - 2 * verticalRegions) / verticalRegions;
            }
        }

        internal int ReduceConfig
        {
            get
            {
                return (symbolColumns - 2 * horizontalRegions) / horizontalRegions;
            }
        }

        internal int FindTreeNode
        {
            get
            {
                return horizontalRegions;
            }
        }

        internal int ClearVector
        {
            get
            {
                return verticalRegions;
            }
        }

        internal int SelectWindow
        {
            get
            {
                return ShowWindow * verticalRegions;
            }
        }

        internal int ProcessToolbar
        {
            get
            {
                return ReduceConfig * horizontalRegions;
            }
        }

        internal int ConnectConnection
        {
            get
            {
                return dataCodewords;
            }
        }

        internal int BuildOutline
        {
            get
            {
                return errorCodewords;
            }
        }

        internal int QuoteOptions
        {
            get
            {
                return dataBlockSize;
            }
        }

        internal int ConnectResource
        {
            get
            {
                return errorBlockSize;
            }
        }
    }
}
