namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public abstract class PdfFormattedBlock
    {
        public PdfFormattedBlock()
        {
        } // ctor

        internal virtual double ShowWindow
        {
            get
            {
                return 0;
            } // get
        } // BaseObjectNumber

        internal virtual double ReduceConfig
        {
            get
            {
                return ShowWindow;
            } // get
        } // IncrementalSave

        internal virtual double FindTreeNode
        {
            get
            {
                return 0;
            } // get
        } // ResizeObjectOffsets

        internal virtual double ClearVector
        {
            get
            {
                return FindTreeNode;
            } // get
            set
            {
            } // set
        } // EncryptDictionary

        internal virtual bool SelectWindow
        {
            get
            {
                return false;
            } // get
        } // Parser

        internal virtual bool ProcessToolbar(PdfFormattedBlock block)
        {
            return false;
        } // Blocks

        internal virtual void ConnectConnection(PdfFormattedBlock block)
        {
        } // ToArray
    } // PdfFormattedBlock
} // Mivoza.Pdf.Graphics.FormattedContent
