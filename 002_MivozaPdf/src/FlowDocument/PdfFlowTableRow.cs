/*
 * Holds one table row: its cells, background, minimum height and whether it may split across
 * pages. It also keeps a reference to the owning table, which the row collection sets. MinHeight
 * falls back to the table's MinRowHeight, and CloneRow copies the row cell by cell through each
 * cell's CloneCell.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowTableRow
    {
        /// <summary>
        /// Owning table, assigned by the row collection; null while the row is detached.
        /// </summary>
        PdfFlowTableContent _table;
        PdfFlowTableCellCollection _cells;
        PdfBrush _background;
        double _minHeight = 0;
        bool _enableRowSplit = true;

        public PdfFlowTableRow()
        {
            _cells = new PdfFlowTableCellCollection(this);
        }

        /// <summary>
        /// Each non-null item becomes a string cell from its ToString; null items are skipped, so
        /// later items shift left instead of leaving an empty cell.
        /// </summary>
        public PdfFlowTableRow(params object[] cellContents)
            : this()
        {
            if (cellContents != null)
            {
                for (int i = 0; i < cellContents.Length; i++)
                {
                    if (cellContents[i] != null)
                    {
                        _cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// True when any non-null cell reports AddForm; the image and form XObject cells report
        /// false.
        /// </summary>
        internal bool ContainsFormXObjects
        {
            get
            {
                bool isForm = false;
                for (int i = 0; i < _cells.Count; i++)
                {
                    if (_cells[i] != null)
                    {
                        isForm = isForm || _cells[i].AddForm;
                    }
                }
                return isForm;
            }
        }

        public PdfFlowTableContent Table
        {
            get { return _table; }
            internal set { _table = value; }
        }

        public PdfFlowTableCellCollection Cells
        {
            get { return _cells; }
        }

        public PdfBrush Background
        {
            get { return _background; }
            set { _background = value; }
        }

        /// <summary>
        /// Returns the row's own value when above 0, else the table's MinRowHeight, else 0; setting
        /// 0 makes the row follow the table default again.
        /// </summary>
        public double MinHeight
        {
            get
            {
                if (_minHeight > 0)
                {
                    return _minHeight;
                }
                if (_table != null)
                {
                    return _table.MinRowHeight;
                }
                return _minHeight;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MinHeight");
                }
                _minHeight = value;
            }
        }

        public bool EnableRowSplit
        {
            get { return _enableRowSplit; }
            set { _enableRowSplit = value; }
        }

        /// <summary>
        /// Copies the raw _minHeight so a 0 keeps inheriting, and keeps null cells as null so
        /// columns stay in place; the clone's Table stays unset until a collection adds it.
        /// </summary>
        internal virtual PdfFlowTableRow CloneRow()
        {
            PdfFlowTableRow cloneRow = new PdfFlowTableRow();
            cloneRow.EnableRowSplit = _enableRowSplit;
            cloneRow.MinHeight = _minHeight;
            cloneRow.Background = _background;
            for (int i = 0; i < _cells.Count; i++)
            {
                if (_cells[i] != null)
                {
                    cloneRow.Cells.Add(_cells[i].CloneCell());
                }
                else
                {
                    cloneRow.Cells.Add(null);
                }
            }
            return cloneRow;
        }
    }
}
