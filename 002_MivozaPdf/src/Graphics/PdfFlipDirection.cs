/*
 * Flip flags that can be combined; VerticalFlip | HorizontalFlip gives 3, a flip on both axes.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
    [Flags]
    public enum PdfFlipDirection
    {
        NoFlip = 0,
        VerticalFlip = 1,
        HorizontalFlip = 2
    }
}
