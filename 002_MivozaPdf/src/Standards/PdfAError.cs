/*
 * Lists the PDF/A validation errors as a plain enum with explicit values from 0 through 49 and no
 * gaps. InvalidPdfADocument sits at 0, and the later members are grouped by document, form field,
 * annotation, graphics state, image, XObject, font and color checks. No members carry
 * documentation comments.
 */
namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents PDF/A validation errors.
    /// </summary>
    public enum PdfAError
    {
        /// <summary>
        /// Being 0, this is also default(PdfAError), so an unassigned field or a failed
        /// Enum.TryParse result reads as this value.
        /// </summary>
        InvalidPdfADocument = 0,
        /// <summary>
        /// Values 1 to 6 cover document-level entries such as attachments, optional content,
        /// actions and metadata.
        /// </summary>
        DocumentAttachmentsAreNotAllowed = 1,
        OptionalContentIsNotAllowed = 2,
        DocumentAdditionalActionsAreNotAllowed = 3,
        DocumentOpenActionTypeIsNotAllowed = 4,
        DocumentMetadataIsMissing = 5,
        DocumentAcroFormNeedAppearancesKeyIsNotAllowed = 6,
        /// <summary>
        /// Values 7 to 10 cover form fields and their widgets.
        /// </summary>
        FieldWidgetActionIsNotAllowed = 7,
        FieldWidgetAdditionalActionsAreNotAllowed = 8,
        FieldWidgetAppearanceIsMissing = 9,
        FieldAdditionalActionsAreNotAllowed = 10,
        /// <summary>
        /// Values 11 to 25 cover annotation checks, from allowed types through flags, colors and
        /// appearances to actions.
        /// </summary>
        AnnotationTypeIsNotAllowed = 11,
        AnnotationAdditionalActionsAreNotAllowed = 12,
        AnnotationOpacityIsNotAllowed = 13,
        AnnotationFKeyIsMissing = 14,
        AnnotationIsNotVisible = 15,
        AnnotationIsHidden = 16,
        AnnotationIsNotPrintable = 17,
        TextAnnotationCanBeZoomed = 18,
        TextAnnotationCanBeRotated = 19,
        AnnotationColorIsNotRgb = 20,
        AnnotationInteriorColorIsNotRgb = 21,
        AnnotationNormalAppearanceIsMissing = 22,
        AnnotationAppearancesAreNotAllowed = 23,
        AnnotationAppearanceIsInvalid = 24,
        AnnotationActionTypeIsNotAllowed = 25,
        /// <summary>
        /// Values 26 to 33 cover XObject soft masks, transparency groups and extended graphics
        /// state keys.
        /// </summary>
        XObjectSoftMaskIsNotAllowed = 26,
        XObjectTransparencyGroupIsNotAllowed = 27,
        ExtendedGraphicStateSoftMaskIsNotAllowed = 28,
        ExtendedGraphicStateBlendModeIsNotAllowed = 29,
        ExtendedGraphicStateAlphaChannelIsNotAllowed = 30,
        ExtendedGraphicStateTRKeyIsNotAllowed = 31,
        ExtendedGraphicStateTR2KeyIsNotAllowed = 32,
        ExtendedGraphicStateRenderingIntentIsNotAllowed = 33,
        /// <summary>
        /// Values 34 to 37 cover image dictionary keys and rendering intent.
        /// </summary>
        ImageAlternatesKeyIsNotAllowed = 34,
        ImageOPIKeyIsNotAllowed = 35,
        ImageInterpolateKeyIsNotAllowed = 36,
        ImageRenderingIntentIsNotAllowed = 37,
        XObjectOPIKeyIsNotAllowed = 38,
        XObjectSubtype2KeyIsNotAllowed = 39,
        XObjectPSKeyIsNotAllowed = 40,
        XObjectRefKeyIsNotAllowed = 41,
        PostScriptFormXObjectIsNotAllowed = 42,
        /// <summary>
        /// Values 43 to 46 cover fonts, starting with standard fonts and then fonts that are not
        /// embedded, by font type.
        /// </summary>
        StandardPdfFontIsNotAllowed = 43,
        Type1FontIsNotEmbedded = 44,
        TrueTypeFontIsNotEmbedded = 45,
        Type0FontIsNotEmbedded = 46,
        /// <summary>
        /// Values 47 to 49, the highest, cover color space mixing and mismatches with the output
        /// profile.
        /// </summary>
        RgbCmykMixIsNotAllowed = 47,
        RgbOutputProfileDoesNotMatchDocumentContent = 48,
        CmykOutputProfileDoesNotMatchDocumentContent = 49,
    }
}
