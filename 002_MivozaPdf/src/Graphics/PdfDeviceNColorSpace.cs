using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes a DeviceN colorspace.
    /// </summary>
    public class PdfDeviceNColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Reads an existing DeviceN array laid out as name, colorant names, alternate space, tint
        /// transform and an optional attributes dictionary at index 4.
        /// </summary>
        internal PdfDeviceNColorSpace(PdfCosArray instance) : base(instance)
        {
            var names = this.CosArray[1] as PdfCosArray;
            this.colorantNames = new PdfDeviceNColorantNameCollection(names);

            // The alternate entry is read through GetElement rather than the indexer, so it is
            // handled differently from the other entries here.
            var value = this.CosArray.GetElement(2);
            this.alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(value);

            // A stream function is a dictionary too, so every function form loads here; only a
            // missing or malformed entry leaves tintTransform null.
            var function = this.CosArray[3] as PdfCosDictionary;
            if (function != null)
            {
                this.tintTransform = PdfFunction.CreateFromCosFunction(function);
            }

            if (this.CosArray.Length > 4)
            {
                var attributes = this.CosArray[4] as PdfCosDictionary;
                if (attributes != null)
                {
                    this.attributes = new PdfDeviceNAttributes(attributes);
                }
            }

            this.type = PdfColorSpaceType.DeviceN;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";

            // Cache of RGB results keyed by the single tint value, filled only by ConvertToRgb
            // when there is one component.
            this.outputMap = new Dictionary<double, byte[]>();
        }

        /// <summary>
        /// Creates new instance of PdfDeviceNColorSpace.
        /// </summary>
        public PdfDeviceNColorSpace() : base(new PdfCosArray())
        {
            // The entries are added in array order, so index 1 is the names, 2 the alternate and 3
            // the function, which the setters below write by index.
            this.CosArray.Add(new PdfCosName(@"/DeviceN"));

            var names = new PdfCosArray();
            this.CosArray.Add(names);
            this.colorantNames = new PdfDeviceNColorantNameCollection(names);

            // The default alternate is CMYK, so the tint transform must produce four outputs,
            // which matches the four pairs in Range.
            this.alternateColorSpace = new PdfCmykColorSpace();
            this.CosArray.Add(this.alternateColorSpace.CosColorSpace);

            this.tintTransform = new PdfPostScriptFunction();
            this.tintTransform.Domain = new double[] { 0, 1 };
            this.tintTransform.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };

            (this.tintTransform as PdfPostScriptFunction).PostScript = new byte[] { 0x7B, 0x64, 0x75, 0x70, 0x20, 0x64, 0x75, 0x70, 0x20, 0x64, 0x75, 0x70, 0x7D };
            // The function goes into the array as CosDictionary, so later changes to tintTransform
            // itself may not reach the array.
            this.CosArray.Add(this.tintTransform.CosDictionary);

            this.type = PdfColorSpaceType.DeviceN;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";

            this.outputMap = new Dictionary<double, byte[]>();
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return this.CosColorSpace as PdfCosArray;
            }
        }

        /// <summary>
        /// Function.
        /// </summary>
        public PdfFunction TintTransform
        {
            get
            {
                return this.tintTransform;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
                }
                this.tintTransform = value;
                // The setter replaces index 3 in place, so the array must already hold at least
                // four entries.
                this.CosArray[3] = this.tintTransform.CosDictionary;
                // Cached RGB values were computed with the old function, so they are dropped.
                this.outputMap.Clear();
            }
        }

        /// <summary>
        /// Named color components.
        /// </summary>
        public PdfDeviceNColorantNameCollection ColorantNames
        {
            get
            {
                return colorantNames;
            }
        }

        /// <summary>
        /// Alternative color space.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return alternateColorSpace;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
                }
                this.alternateColorSpace = value;
                this.CosArray[2] = alternateColorSpace.CosColorSpace;
                // Cached RGB values depend on the alternate space, so they are dropped too.
                this.outputMap.Clear();
            }
        }

        /// <summary>
        /// Gets or sets DeviceN attributes.
        /// </summary>
        public PdfDeviceNAttributes Attributes
        {
            get
            {
                return this.attributes;
            }
            set
            {
                // Index 4 is dropped only when the array has exactly five entries. Setting null on
                // a shorter array just clears the field.
                if (value == null && this.CosArray.Length == 5)
                {
                    this.CosArray.RemoveAt(4);
                }
                this.attributes = value;
                if (this.attributes != null && this.CosArray.Length > 4)
                {
                    this.CosArray[4] = this.attributes.Dictionary;
                }
                else if (this.attributes != null)
                {
                    // An array of four entries has no index 4 yet, so the attributes are appended.
                    this.CosArray.Add(this.attributes.Dictionary);
                }
            }
        }

        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                // The component count comes from the colorant names, not from the domain of the
                // tint transform.
                return this.colorantNames.Count;
            }
        }

        internal override PdfColorSpaceType BaseType
        {
            get
            {
                return this.alternateColorSpace.BaseType;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Several components skip the cache because the cache key is only the first tint.
            // The tints start at colorOffset, so only this colour's components go to the function.
            var tints = new double[this.ColorComponentCount];
            Array.Copy(color, colorOffset, tints, 0, tints.Length);
            color = tints;
            if (color.Length > 1)
            {
                var names = this.tintTransform.Calculate(color);
                this.alternateColorSpace.ConvertToRgb(names, 0, rgb, rgbOffset);
            }
            else
            {
                // With one component the same tint always gives the same RGB, so a cached triple
                // is copied instead of calling the function again.
                if (this.outputMap.ContainsKey(color[0]))
                {
                    var prev = this.outputMap[color[0]];
                    for (int i = 0; i < 3; i++)
                    {
                        rgb[rgbOffset + i] = prev[i];
                    }               
                }
                else
                {
                    var output = this.tintTransform.Calculate(color);
                    this.alternateColorSpace.ConvertToRgb(output, 0, rgb, rgbOffset);

                    byte[] prev = new byte[3];
                    for (int i = 0; i < 3; i++)
                    {
                        prev[i] = rgb[rgbOffset + i];
                    }
                    // This stores a copy of the three bytes, so later writes to rgb do not change
                    // the cached entry.
                    this.outputMap[color[0]] = prev;
                }
            }
        }

        internal override void NormalizeComponents(double[] input, int inputOffset, double[] output, int outputOffset)
        {
            // Gives the colour in the alternate space's components, not in DeviceN tints.
            var names = this.tintTransform.Calculate(input);
            this.alternateColorSpace.NormalizeComponents(names, 0, output, outputOffset);
        }

        internal override PdfColor CreateColor(double[] components)
        {
            var color = new PdfDeviceNColor(this);
            color.ColorComponents = new double[ColorComponentCount];
            Array.Copy(components, color.ColorComponents, color.ColorComponents.Length);

            return color;
        }

        private PdfFunction tintTransform;
        private PdfDeviceNColorantNameCollection colorantNames;
        private PdfColorSpace alternateColorSpace;
        private PdfDeviceNAttributes attributes;
        private Dictionary<double, byte[]> outputMap;
    }
}
