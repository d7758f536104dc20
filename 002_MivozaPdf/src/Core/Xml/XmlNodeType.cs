/*
 * Node kinds for XML handling: element or text, element being 0.
 */
namespace Mivoza.Pdf.Core.Xml
{
    internal enum XmlNodeType
    {
        Element,
        Text
    }
}
