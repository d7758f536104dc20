/*
 * Axis-aligned rectangle given by its Left and Top edges plus a width and height. It offers
 * inclusive tests for overlap and point containment and an invariant-culture text form.
 */
using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
public class PdfVisualRectangle
{
private double left;private double top;private double width;private double height;
public PdfVisualRectangle(){}
/// <summary>
/// Width and Height refuse negatives, and the four-value constructor routes through them, while the
/// empty constructor starts at all zeros. Edges count as inside: (0,0,10,10) intersects (10,5,2,2)
/// since 10 &lt;= 0+10, and a null rectangle gives false. ToString prints up to six decimals, e.g.
/// [L:0 T:0 W:10 H:0.333333].
/// </summary>
public PdfVisualRectangle(double left,double top,double width,double height){this.left=left;this.top=top;Width=width;Height=height;}public PdfVisualRectangle(PdfVisualRectangle source){if(source==null){throw new ArgumentNullException("source");}left=source.left;top=source.top;width=source.width;height=source.height;}public double Left{get{return left;}set{left=value;}}public double Top{get{return top;}set{top=value;}}public double Width{get{return width;}set{if(value<0){throw new ArgumentOutOfRangeException("Width cannot be less than zero.");}width=value;}}public double Height{get{return height;}set{if(value<0){throw new ArgumentOutOfRangeException("Height cannot be less than zero.");}height=value;}}public bool IntersectsWith(PdfVisualRectangle visualRectangle){bool intersects=false;if(visualRectangle!=null){intersects=(visualRectangle.Left<=Left+Width)&&(visualRectangle.Left+visualRectangle.Width>=Left)&&(visualRectangle.Top<=Top+Height)&&(visualRectangle.Top+visualRectangle.Height>=Top);}return intersects;}public bool IsPointInRectangle(PdfPoint point){if(point==null){throw new ArgumentNullException("point");}return IsPointInRectangle(point.X,point.Y);}public bool IsPointInRectangle(double x,double y){return x>=left&&x<=(left+width)&&y>=top&&y<=(top+height);}public override string ToString(){IFormatProvider cultureInvariantFormatting = CultureInfo.InvariantCulture;string format = "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]";object[] formatArgs = new object[4] { left, top, width, height};return String.Format(cultureInvariantFormatting, format, formatArgs);}}
}
