/*
 * Holds a table's rows and keeps each row's Table reference pointing at that table. Add, Insert
 * and the indexer setter all go through InsertItem or SetItem, which assign the table, and
 * RemoveItem clears it. AddRowWithCells turns loose values into cells of the matching type and
 * uses the table's default cell when its type matches.
 */
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowTableRowCollection : Collection<PdfFlowTableRow>
    {
        PdfFlowTableContent _table;

        internal PdfFlowTableRowCollection(PdfFlowTableContent table)
        {
            _table = table;
        }

        /// <summary>
        /// Runs for Add and Insert, so each row added through them gets this table.
        /// </summary>
        protected override void InsertItem(int index, PdfFlowTableRow newItem)
        {
            newItem.Table = _table;
            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// The row being replaced is not detached and keeps its Table.
        /// </summary>
        protected override void SetItem(int index, PdfFlowTableRow newItem)
        {
            newItem.Table = _table;
            base.SetItem(index, newItem);
        }

        protected override void RemoveItem(int index)
        {
            base[index].Table = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Rows removed by Clear keep their Table reference.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }

        /// <summary>
        /// base.Add goes through InsertItem, which assigns Table again.
        /// </summary>
        public PdfFlowTableRow Add()
        {
            PdfFlowTableRow row = new PdfFlowTableRow();
            row.Table = _table;
            base.Add(row);
            return row;
        }

        /// <summary>
        /// Each value is checked in this order and the first match wins. Null becomes an empty
        /// string cell, so column positions are kept. An existing cell is added as the same
        /// instance, without a copy. Other flow content is wrapped in a composite cell, and
        /// anything unmatched becomes a string cell.
        /// </summary>
        public PdfFlowTableRow AddRowWithCells(params object[] cellContents)
        {
            PdfFlowTableRow row = Add();
            if (cellContents != null)
            {
                // The default cell's type decides whether a value of that kind goes to the table's
                // CreateCell or into a new cell of its own type.
                bool stringDefault = _table.DefaultCell is PdfFlowTableStringCell;
                bool imageDefault = _table.DefaultCell is PdfFlowTableImageCell;
                bool formXObjectDefault = _table.DefaultCell is PdfFlowTableFormXObjectCell;
                for (int i = 0; i < cellContents.Length; i++)
                {
                    if (cellContents[i] == null)
                    {
                        row.Cells.Add(new PdfFlowTableStringCell());
                    }
                    else if (cellContents[i] is Mivoza.Pdf.Graphics.PdfImage)
                    {
                        if (imageDefault)
                        {
                            row.Cells.Add(_table.CreateCell(cellContents[i]));
                        }
                        else
                        {
                            row.Cells.Add(new PdfFlowTableImageCell(cellContents[i] as Mivoza.Pdf.Graphics.PdfImage));
                        }
                    }
                    else if (cellContents[i] is Mivoza.Pdf.Graphics.PdfFormXObject)
                    {
                        if (formXObjectDefault)
                        {
                            row.Cells.Add(_table.CreateCell(cellContents[i]));
                        }
                        else
                        {
                            row.Cells.Add(new PdfFlowTableFormXObjectCell(cellContents[i] as Mivoza.Pdf.Graphics.PdfFormXObject));
                        }
                    }
                    else if (cellContents[i] is PdfFlowTableCell)
                    {
                        row.Cells.Add(cellContents[i] as PdfFlowTableCell);
                    }
                    else if (cellContents[i] is PdfFlowContent)
                    {
                        PdfFlowTableCompositeCell composite = new PdfFlowTableCompositeCell();
                        composite.Content.Add(cellContents[i] as PdfFlowContent);
                        row.Cells.Add(composite);
                    }
                    else
                    {
                        if (stringDefault)
                        {
                            row.Cells.Add(_table.CreateCell(cellContents[i]));
                        }
                        else
                        {
                            row.Cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
                        }
                    }
                }
            }
            return row;
        }
    }
}
