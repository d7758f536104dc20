/*
 * Wraps a 3D view dictionary and exposes its names, camera matrix, U3D path, orbit centre and
 * reset flag as properties that read and write the dictionary directly. Projection, background,
 * render mode and lighting scheme are cached in fields. The internal constructor wraps whichever
 * of their sub-dictionaries are present, and each setter stores the wrapper and writes its
 * dictionary, or removes the entry on null. The cross-section and node collections are built over
 * this same dictionary. CameraToWorldMatrix and U3DPath both set MS, so the one assigned last
 * decides its value.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Internal;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DView
    {
        private PdfCosDictionary dictionary;
        private Pdf3DProjection projection;
        private Pdf3DBackground background;
        private Pdf3DRendering renderMode;
        private Pdf3DLightingScheme lightingScheme;
        private Pdf3DCrossSectionCollection crossSections;
        private Pdf3DNodeCollection nodes;

        public Pdf3DView()
        {
            dictionary = new PdfCosDictionaryContainer();
            dictionary[Mivoza.Pdf.Core.PdfNames.Type] = Mivoza.Pdf.Core.PdfNames._3DView;
            // Both collections receive the view dictionary itself, so they read and write their
            // entries on it.
            crossSections = new Pdf3DCrossSectionCollection(dictionary);
            nodes = new Pdf3DNodeCollection(dictionary);
        }

        internal Pdf3DView(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            crossSections = new Pdf3DCrossSectionCollection(dictionary);
            nodes = new Pdf3DNodeCollection(dictionary);
            // Each sub-object is wrapped only when its entry holds a dictionary. Otherwise the
            // field stays null and the getter returns null until a value is assigned.
            PdfCosDictionary tempDictionary = dictionary[PdfNames.P] as PdfCosDictionary;
            if (tempDictionary != null)
            {
                projection = new Pdf3DProjection(tempDictionary);
            }
            PdfCosDictionary tempDictionary2 = dictionary[PdfNames.BG] as PdfCosDictionary;
            if (tempDictionary2 != null)
            {
                background = new Pdf3DBackground(tempDictionary2);
            }
            PdfCosDictionary tempDictionary3 = dictionary[PdfNames.RM] as PdfCosDictionary;
            if (tempDictionary3 != null)
            {
                renderMode = new Pdf3DRendering(tempDictionary3);
            }
            PdfCosDictionary tempDictionary4 = dictionary[PdfNames.LS] as PdfCosDictionary;
            if (tempDictionary4 != null)
            {
                lightingScheme = new Pdf3DLightingScheme(tempDictionary4);
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        public string ExternalName
        {
            get
            {
                return dictionary.GetString("/XN", (string)null);
            }
            set
            {
                // Null and the empty string are both rejected with ArgumentNullException, so XN
                // cannot be removed through this setter.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("ExternalName", (string)"ExternalName cannot be null or empty.");
                }
                dictionary[PdfNames.XN] = new PdfCosString(value);
            }
        }

        public string InternalName
        {
            get
            {
                return dictionary.GetString("/IN", (string)null);
            }
            set
            {
                // Same rule as ExternalName: IN can be set here but not cleared.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("InternalName", (string)"InternalName cannot be null or empty.");
                }
                dictionary[PdfNames.IN] = new PdfCosString(value);
            }
        }

        public double[] CameraToWorldMatrix
        {
            get
            {
                double[] result = null;
                PdfCosArray tempDictionary = dictionary[PdfNames.C2W] as PdfCosArray;
                if (tempDictionary != null)
                {
                    result = tempDictionary.ToDoubleArray();
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Exactly 12 numbers are required, e.g. a 16-element array throws
                    // ArgumentOutOfRangeException. Accepted values are stored in the given order.
                    if (value.Length != 12)
                    {
                        throw new ArgumentOutOfRangeException("CameraToWorldMatrix", (string)"CameraToWorldMatrix array must have 12 elements.");
                    }
                    PdfCosArray tempDictionary = new PdfCosArray(value);
                    dictionary[PdfNames.C2W] = tempDictionary;
                    // Sets MS to M alongside the matrix, replacing a U3D value written by U3DPath.
                    dictionary[PdfNames.MS] = PdfNames.M;
                }
                else
                {
                    // Null removes both C2W and MS, even if MS was last set by U3DPath.
                    dictionary[PdfNames.C2W] = null;
                    dictionary[PdfNames.MS] = null;
                }
            }
        }

        public string U3DPath
        {
            get
            {
                return dictionary.GetString("/U3DPath", (string)null);
            }
            set
            {
                // Null or empty removes U3DPath and MS together, which also drops an M value set
                // by CameraToWorldMatrix while C2W stays.
                if (string.IsNullOrEmpty(value))
                {
                    dictionary[PdfNames.U3DPath] = null;
                    dictionary[PdfNames.MS] = null;
                }
                else
                {
                    dictionary[PdfNames.U3DPath] = new PdfCosString(value);
                    // Sets MS to U3D, replacing an M value from CameraToWorldMatrix.
                    dictionary[PdfNames.MS] = PdfNames.U3D;
                }
            }
        }

        public double CenterOfOrbit
        {
            get
            {
                // Returns 0.0 when CO is absent.
                return dictionary.GetNumber("/CO", 0.0);
            }
            set
            {
                dictionary[PdfNames.CO] = new PdfCosNumber(value);
            }
        }

        public Pdf3DProjection Projection
        {
            get
            {
                return projection;
            }
            set
            {
                projection = value;
                if (projection != null)
                {
                    // The view now refers to the projection's own dictionary object, so later
                    // changes made through the projection show up here.
                    dictionary[PdfNames.P] = projection.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.P] = null;
                }
            }
        }

        public Pdf3DBackground Background
        {
            get
            {
                return background;
            }
            set
            {
                background = value;
                if (background != null)
                {
                    dictionary[PdfNames.BG] = background.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.BG] = null;
                }
            }
        }

        public Pdf3DRendering RenderMode
        {
            get
            {
                return renderMode;
            }
            set
            {
                renderMode = value;
                if (renderMode != null)
                {
                    dictionary[PdfNames.RM] = renderMode.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.RM] = null;
                }
            }
        }

        public Pdf3DLightingScheme LightingScheme
        {
            get
            {
                return lightingScheme;
            }
            set
            {
                lightingScheme = value;
                if (lightingScheme != null)
                {
                    dictionary[PdfNames.LS] = lightingScheme.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.LS] = null;
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and has no setter, so callers edit the collection in
        /// place.
        /// </summary>
        public Pdf3DCrossSectionCollection CrossSections
        {
            get
            {
                return crossSections;
            }
        }

        public Pdf3DNodeCollection Nodes
        {
            get
            {
                return nodes;
            }
        }

        public bool ResetNodes
        {
            get
            {
                // Returns false when NR is absent. The setter always writes an explicit boolean,
                // even false.
                return dictionary.GetBool("/NR", false);
            }
            set
            {
                dictionary[PdfNames.NR] = new PdfCosBoolean(value);
            }
        }
    }
}
