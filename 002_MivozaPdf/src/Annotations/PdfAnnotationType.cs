/*
 * Annotation kinds; Unknown is 0, so an unset value is Unknown, and _3D starts with an underscore
 * because an identifier cannot begin with a digit.
 */
namespace Mivoza.Pdf.Annotations
{
    public enum PdfAnnotationType
    {
        Unknown,
        Text,
        FreeText,
        RubberStamp,
        FileAttachment,
        Square,
        Circle,
        Line,
        Link,
        Ink,
        TextMarkup,
        Widget,
        _3D,
        Screen,
        RichMedia,
        Polyline,
        Polygon,
        Sound,
        Redaction
    }
}
