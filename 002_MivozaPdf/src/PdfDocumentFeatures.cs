namespace Mivoza.Pdf
{
    /// <summary>
    /// Contains values that indicate whether particular features of PDF document are enabled.
    /// </summary>
    public class PdfDocumentFeatures
    {
        /// <summary>
        /// Each flag is independent; nothing here checks combinations, so graphics or annotations
        /// may be enabled while pages are disabled.
        /// </summary>
        private bool enablePages;
        private bool enablePageGraphics;
        private bool enablePageAnnotations;
        private bool enableDocumentOutline;
        private bool enableDocumentFormFields;
        private bool enableDocumentJavaScriptFragments;
        private bool enableDocumentFileAttachments;
        private bool enableDocumentNamedDestinations;
        private bool showWindow;
        private bool reduceConfig;
        /// <summary>
        /// Initializes new instance of the PdfDocumentFeatures class. Only pages are enabled.
        /// </summary>
        public PdfDocumentFeatures()
        {
            // The parameterless constructor leaves every other feature at the bool default false,
            // so a new public instance writes pages only; the two internal options are also off.
            showWindow = false;
            reduceConfig = false;
            enablePages = true;
        }
        /// <summary>
        /// Initializes new instance of the PdfDocumentFeatures class. Sets all features enabled or disabled.
        /// </summary>
        /// <param name="enableAll">Indicates whether all features are enabled (true) or disabled (false).</param>
        internal PdfDocumentFeatures(bool enableAll)
        {
            // With enableAll false this produces an instance with everything off, including pages,
            // which differs from the public constructor where pages stay on.
            enableDocumentFileAttachments = enableAll;
            enableDocumentFormFields = enableAll;
            enableDocumentJavaScriptFragments = enableAll;
            enableDocumentNamedDestinations = enableAll;
            enableDocumentOutline = enableAll;
            // The internal display options follow enableAll as well, so passing true turns on
            // ShowWindow and ReduceConfig along with every document feature.
            reduceConfig = enableAll;
            showWindow = enableAll;
            enablePageAnnotations = enableAll;
            enablePageGraphics = enableAll;
            this.enablePages = enableAll;
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains pages.
        /// </summary>
        public bool EnablePages
        {
            get { return enablePages; }
            set { enablePages = value; }
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains pages with graphics content.
        /// </summary>
        public bool EnablePageGraphics
        {
            get { return enablePageGraphics; }
            set { enablePageGraphics = value; }
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains pages with annotations.
        /// This contains links, form fields, etc.
        /// </summary>
        public bool EnablePageAnnotations
        {
            // Per the summary, annotations cover links and page-level form fields, separate from
            // the document-wide form fields flag.
            get { return enablePageAnnotations; }
            set { enablePageAnnotations = value; }
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains document outline (bookmarks).
        /// </summary>
        public bool EnableDocumentOutline
        {
            get { return enableDocumentOutline; }
            set { enableDocumentOutline = value; }
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains document-wide form fields.
        /// </summary>
        public bool EnableDocumentFormFields
        {
            get { return enableDocumentFormFields; }
            set { enableDocumentFormFields = value; }
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains document-wide JavaScript code.
        /// </summary>
        public bool EnableDocumentJavaScriptFragments
        {
            get { return enableDocumentJavaScriptFragments; }
            set { enableDocumentJavaScriptFragments = value; }
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains document-wide file attachments.
        /// </summary>
        public bool EnableDocumentFileAttachments
        {
            get { return enableDocumentFileAttachments; }
            set { enableDocumentFileAttachments = value; }
        }
        /// <summary>
        /// Gets sets a value indicating whether generated PDF document contains document-wide named destinations.
        /// </summary>
        public bool EnableDocumentNamedDestinations
        {
            get { return enableDocumentNamedDestinations; }
            set { enableDocumentNamedDestinations = value; }
        }
        /// <summary>
        /// Internal display option, set only by the internal constructor or by code inside this
        /// assembly; callers of the public API cannot change it.
        /// </summary>
        internal bool ShowWindow
        {
            get { return showWindow; }
            set { showWindow = value; }
        }
        /// <summary>
        /// Internal option with the same reach as ShowWindow; it is false after the public
        /// constructor and follows enableAll after the internal one.
        /// </summary>
        internal bool ReduceConfig
        {
            get { return reduceConfig; }
            set { reduceConfig = value; }
        }
    }
}
