namespace BelsaBex.Helpers
{
    /// <summary>The result marks that the 18.2 schedules add (blank placeholder PNGs, as in PDFTemplates).</summary>
    public static class PDFTemplates_18_2
    {
        public const string X = PDFTemplates.BlankPng;
        public const string Note = PDFTemplates.BlankPng;
    }
}
