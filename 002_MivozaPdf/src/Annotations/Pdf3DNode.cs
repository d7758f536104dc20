using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a 3D node.
    /// </summary>
    public class Pdf3DNode
    {
        #region Fields

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DNode class that specified cosDictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        /// <param name="cosDictionary">Dictionary.</param>
        internal Pdf3DNode(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        #endregion internal and protected constructors

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DNode class.
        /// </summary>
        public Pdf3DNode()
        {
            cosDictionary = new PdfCosDictionaryContainer();
            // Opacity is clamped to the range [0, 1], so 100 is stored as 1, which is fully
            // opaque.
            Opacity = 100;
        }

        #endregion public constructors

        #endregion Constructors

        #region Interfaces

        #region internal interface

        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
            set { cosDictionary = value; }
        }

        #endregion internal interface

        #endregion Interfaces


        #region Properties

        #region public interface

        /// <summary>
        /// Gets or sets the name of the node. The name cannot be null or empty.
        /// </summary>
        public string Name
        {
            get
            {
                // Returns null when N is absent, even though the setter never allows a null or
                // empty name.
                return cosDictionary.GetString("/N", null);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name", "Name cannot be null or empty.");
                }
                cosDictionary[PdfNames.N] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity, clamped to the range [0, 1].
        /// </summary>
        public double Opacity
        {
            get
            {
                // A missing O entry reads as 1.0, which is fully opaque.
                return cosDictionary.GetNumber("/O", 1.0);
            }
            set
            {
                // Out-of-range values are clamped rather than rejected, so 100 becomes 1 and -3
                // becomes 0.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1;
                }
                cosDictionary[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the node is visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                // A missing V entry reads as true, so nodes are visible unless they are explicitly
                // hidden.
                return cosDictionary.GetBool("/V", true);
            }
            set
            {
                cosDictionary[PdfNames.V] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the matrix that maps the co-ordinate space of 
        /// the parent 3D node into the co-ordinate space of the node.
        /// </summary>
        public double[] Matrix
        {
            get
            {
                double[] matrix = null;
                PdfCosArray cosMatrix = cosDictionary[PdfNames.M] as PdfCosArray;
                if (cosMatrix != null)
                {
                    // The matrix is returned without checking its length, so a stored M array that
                    // is not 12 long comes back unchanged.
                    matrix = cosMatrix.ToDoubleArray();
                }
                return matrix;
            }
            set
            {
                if (value != null)
                {
                    // Exactly twelve values are required; any other length throws before M is
                    // written.
                    if (value.Length != 12)
                    {
                        throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 12 elements.");
                    }
                    PdfCosArray matrix = new PdfCosArray(value);
                    cosDictionary[PdfNames.M] = matrix;
                }
                else
                {
                    cosDictionary[PdfNames.M] = null;
                }
            }
        }

        #endregion public interface

        #endregion Properties
    }
}
