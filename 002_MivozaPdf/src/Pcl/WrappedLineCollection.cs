/*
 * Ordered list of wrapped lines; TotalHeight sums natural line heights only, leaving out paragraph
 * spacing and line-spacing modes.
 */
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Pcl
{
    internal class WrappedLineCollection : Collection<WrappedLine>
    {
        #region Constructors

        internal WrappedLineCollection()
        {
        }

        #endregion

        #region Properties

        internal double TotalHeight
        {
            get
            {
                double height = 0;
                for (int i = 0; i < Count; i++)
                {
                    height += this[i].Height;
                }
                return height;
            }
        }

        #endregion
    }
}
