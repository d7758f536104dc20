/*
 * Holds the settings for laying out a string: horizontal and vertical alignment, a box given by X,
 * Y, Width and Height, a rotation, a line spacing adjustment and whether long words are forced to
 * wrap. None of the properties validate their values.
 */
namespace Mivoza.Pdf.Graphics
{
public class PdfStringLayoutOptions
{
private PdfStringHorizontalAlign horizontalAlign; private PdfStringVerticalAlign verticalAlign;
/// <summary>
/// The default constructor never assigns lineSpacingAdjustment, so it stays 0 like the other
/// numbers. The copy constructor reads all nine values through the source's properties and throws
/// NullReferenceException on a null source.
/// </summary>
private double x; private double y; private double width; private double height; private double rotation; private double lineSpacingAdjustment;private bool forceLongWordsWrap;public PdfStringLayoutOptions(){horizontalAlign=PdfStringHorizontalAlign.Left;verticalAlign=PdfStringVerticalAlign.Top;x=0d;y=0d;width=0d;height=0d;rotation=0d;forceLongWordsWrap=false;}public PdfStringLayoutOptions(PdfStringLayoutOptions source){horizontalAlign=source.HorizontalAlign;verticalAlign=source.VerticalAlign;x=source.X;y=source.Y;width=source.Width;height=source.Height;rotation=source.Rotation;lineSpacingAdjustment=source.LineSpacingAdjustment;forceLongWordsWrap=source.ForceLongWordsWrap;}public PdfStringHorizontalAlign HorizontalAlign{get{return horizontalAlign;}set{horizontalAlign=value;}}public PdfStringVerticalAlign VerticalAlign{get{return verticalAlign;}set{verticalAlign=value;}}public double X{get{return x;}set{x=value;}}public double Y{get{return y;}set{y=value;}}public double Width{get{return width;}set{width=value;}}public double Height{get{return height;}set{height=value;}}public double Rotation{get{return rotation;}set{rotation=value;}}public double LineSpacingAdjustment{get{return lineSpacingAdjustment;}set{lineSpacingAdjustment=value;}}public bool ForceLongWordsWrap{get{return forceLongWordsWrap;}set{forceLongWordsWrap=value;}}}
}
