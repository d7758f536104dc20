/*
 * Builds the Data Matrix module layout for a rows-by-columns mapping area. Place walks the grid on
 * diagonals and drops each codeword's eight bits as a Utah-shaped block or, at certain start
 * positions, as one of four corner patterns. Every filled cell holds 10 * codeword + bit, with
 * codewords numbered from 1 and bits from 1 to 8, so 0 means unfilled and 11 is the lowest
 * assigned value. PlaceModule writes through the rows, columns and placement fields that Place
 * sets, so Place must run first.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class DataMatrixPlacement
    {
        private int rows;
        private int columns;
        private int [] placement;

		internal DataMatrixPlacement()
        {
        }

        /// <summary>
        /// Coordinates that fall off the top or left wrap to the opposite edge with a shift: for 10
        /// rows, row -1 becomes 9 and the column moves by 4 - (14 % 8) = -2.
        /// </summary>
        private void PlaceModule(int row, int column, int codeword, int bit)
        {
            if(row < 0)
            {
                row += this.rows;
                column = column + 4 - ((this.rows + 4) % 8);
            }

            if(column < 0)
            {
                column += this.columns;
                row = row + 4 - ((this.columns + 4) % 8);
            }

            this.placement[row * this.columns + column] = 10 * codeword + bit;
        }

        /// <summary>
        /// Writes bits 1 to 8 of a codeword into the block ending at (row, column): two cells in
        /// the row two above, three in the row above and three in the row itself.
        /// </summary>
        private void PlaceUtah(int row, int column, int codeword)
        {
            PlaceModule(row - 2, column - 2, codeword, 1);
            PlaceModule(row - 2, column - 1, codeword, 2);
            PlaceModule(row - 1, column - 2, codeword, 3);
            PlaceModule(row - 1, column - 1, codeword, 4);
            PlaceModule(row - 1, column    , codeword, 5);
            PlaceModule(row    , column - 2, codeword, 6);
            PlaceModule(row    , column - 1, codeword, 7);
            PlaceModule(row    , column    , codeword, 8);
        }

        private void PlaceCorner1(int codeword)
        {
            PlaceModule(rows - 1, 0          , codeword, 1);
            PlaceModule(rows - 1, 1          , codeword, 2);
            PlaceModule(rows - 1, 2          , codeword, 3);
            PlaceModule(0       , columns - 2, codeword, 4);
            PlaceModule(0       , columns - 1, codeword, 5);
            PlaceModule(1       , columns - 1, codeword, 6);
            PlaceModule(2       , columns - 1, codeword, 7);
            PlaceModule(3       , columns - 1, codeword, 8);
        }

        private void PlaceCorner2(int codeword)
        {
            PlaceModule(rows - 3, 0          , codeword, 1);
            PlaceModule(rows - 2, 0          , codeword, 2);
            PlaceModule(rows - 1, 0          , codeword, 3);
            PlaceModule(0       , columns - 4, codeword, 4);
            PlaceModule(0       , columns - 3, codeword, 5);
            PlaceModule(0       , columns - 2, codeword, 6);
            PlaceModule(0       , columns - 1, codeword, 7);
            PlaceModule(1       , columns - 1, codeword, 8);
        }

        private void PlaceCorner3(int codeword)
        {
            PlaceModule(rows - 3, 0          , codeword, 1);
            PlaceModule(rows - 2, 0          , codeword, 2);
            PlaceModule(rows - 1, 0          , codeword, 3);
            PlaceModule(0       , columns - 2, codeword, 4);
            PlaceModule(0       , columns - 1, codeword, 5);
            PlaceModule(1       , columns - 1, codeword, 6);
            PlaceModule(2       , columns - 1, codeword, 7);
            PlaceModule(3       , columns - 1, codeword, 8);
        }

        private void PlaceCorner4(int codeword)
        {
            PlaceModule(rows - 1, 0          , codeword, 1);
            PlaceModule(rows - 1, columns - 1, codeword, 2);
            PlaceModule(0       , columns - 3, codeword, 3);
            PlaceModule(0       , columns - 2, codeword, 4);
            PlaceModule(0       , columns - 1, codeword, 5);
            PlaceModule(1       , columns - 3, codeword, 6);
            PlaceModule(1       , columns - 2, codeword, 7);
            PlaceModule(1       , columns - 1, codeword, 8);
        }

        internal int[] Place(int rows, int columns)
		{
            this.rows = rows;
            this.columns = columns;

            placement = new int [rows * columns];

            for(int i = 0; i < rows; i++)
            {
                for(int j = 0; j < columns; j++)
                {
                    placement[i * columns + j] = 0;
                }
            }

            int serial = 1;
            int row = 4;
            int column = 0;

            // Each pass first checks the corner cases for the current start, then sweeps up-right
            // and down-left, placing a Utah block at each in-range unfilled position; serial
            // numbers the codewords in placement order.
            do
            {
                if (row == rows && column == 0)
                {
                    PlaceCorner1(serial++);
                }

                // Corner 2 needs a column count not divisible by 4 and corner 3 needs columns % 8
                // == 4, so at most one of them fires.
                if (row == rows - 2 && column == 0 && columns % 4 != 0)
                {
                    PlaceCorner2(serial++);
                }

                if (row == rows - 2 && column == 0 && columns % 8 == 4)
                {
                    PlaceCorner3(serial++);
                }

                if (row == rows + 4 && column == 2 && columns % 8 == 0)
                {
                    PlaceCorner4(serial++);
                }

                do
                {
                    // The sweep steps through out-of-range positions too, so the diagonal keeps
                    // moving; the zero check keeps cells already claimed by a corner pattern or a
                    // wrapped module.
                    if (row < rows && column >= 0 && placement[row * columns + column] == 0)
                    {
                        PlaceUtah(row, column, serial++);
                    }
                    row -= 2;
                    column += 2;
                } while (row >= 0 && column < columns);

                row++;
                column += 3;

                do
                {
                    if (row >= 0 && column < columns && placement[row * columns + column] == 0)
                    {
                        PlaceUtah(row, column, serial++);
                    }
                    row += 2;
                    column -= 2;
                } while (row < rows && column >= 0);

                row += 3;
                column++;

            } while (row < rows || column < columns);

            // If the sweep leaves the bottom-right cell empty, it and the cell at row rows - 2,
            // column columns - 2 get the value 1, which no codeword cell can hold.
            if (placement[rows * columns - 1] == 0)
            {
                placement[rows * columns - 1] = 1;
                placement[rows * columns - columns - 2] = 1;
            }

            return placement;
        }
    }
}
