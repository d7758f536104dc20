/*
 * PDF417 compaction modes: text, numeric or byte, with Text as the default.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum Pdf417DataCompactionMode
    {
        Text,
        Numeric,
        Byte
    }
}
