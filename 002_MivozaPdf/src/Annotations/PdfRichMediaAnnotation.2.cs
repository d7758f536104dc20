/*
 * Rich media content kinds plus activation and deactivation conditions; here the explicit
 * conditions come first at 0, unlike in Pdf3DActivationMode and Pdf3DDeactivationMode.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum PdfRichMediaType
    {
        ThreeD,
        Flash,
        Sound,
        Video,
        Unknown
    }

    public enum PdfRichMediaActivationCondition
    {
        ExplicitActivation, PageOpen, PageVisible
    }

    public enum PdfRichMediaDeactivationCondition
    {
        ExplicitDeactivation, PageClose, PageInvisible
    }
}
