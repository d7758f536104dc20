/*
 * Turns SVG element trees into PDF drawing objects. It resolves url(#id) references, builds axial
 * and radial shading pattern colors from gradient elements, and builds pens and brushes from
 * cascaded paint properties. It also parses colors, lengths, style lists, transforms and
 * elliptical arcs. Reference lookups walk up from the referencing node's parent, checking each
 * ancestor's direct children and its defs children, so the nearest ancestor that holds a match
 * wins. FindGradient follows xlink:href chains through FollowGradientLinks with a shared visited
 * list, merging each referencing gradient's geometry onto a fresh copy of the linked one.
 * GetStyleValue is the shared property resolver: GetPenAndBrush reads every paint property through
 * it, and so does the first step of a gradient lookup, while every method stays static and keeps
 * no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Helper methods for reading SVG content.
    /// </summary>
    internal class SvgHelper
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SvgHelper class.
        /// </summary>
        public SvgHelper()
        {
        }

        #endregion

        /// <summary>
        /// Finds the definition referenced by the given attribute.
        /// </summary>
        /// <returns>The referenced node or null.</returns>
        internal static XmlNode FindDefinition(XmlNode source, XmlName name)
        {
            // Holds the match. It stays null when the attribute is missing or when no ancestor's
            // defs holds an element with that id, and null is then what the caller gets.
            XmlNode queue = null;
            XmlName queueAttrName = new XmlName("id");
            string queueId = null;

            // Only the node's own attribute is read here, not inline style or CSS. After
            // unwrapping, the id is compared exactly as written, case included.
            if (source.Attributes.TryGetValue(name, out queueId))
            {
                // Unwraps the functional form: Substring(4, Length - 5) drops "url(" and the last
                // character. For "url(#grad1)" (11 characters) it takes 6 characters from index 4,
                // giving "#grad1".
                if (queueId.StartsWith("url("))
                {
                       queueId = queueId.Substring(4, queueId.Length - 5);
                }

                // Strips the fragment marker, so both "#grad1" and a bare "grad1" end up as the id
                // "grad1".
                if (queueId.StartsWith("#"))
                {
                    queueId = queueId.Substring(1);
                }

                // Climbs from the parent, not from the source itself, so a defs placed inside the
                // referencing element is not searched. Each step moves one level closer to the
                // root, and the loop ends after the root.
                for (XmlNode currentParent = source.ParentNode; currentParent != null; currentParent = currentParent.ParentNode)
                {
                    // All children of this ancestor are scanned, but only elements named exactly
                    // "defs" are looked into. The element type of the match inside defs is not
                    // checked, so any element with the id counts.
                    for (int i = 0; i < currentParent.ChildNodes.Count; i++)
                    {
                        if (currentParent.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode definitions = currentParent.ChildNodes[i];

                            // Within one defs the first child with a matching id wins, because the
                            // break leaves only this inner loop. The outer loop then goes on, so a
                            // later defs of the same ancestor that also matches replaces the
                            // result.
                            for (int j = 0; j < definitions.ChildNodes.Count; j++)
                            {
                                string defId = null;
                                // A child without an id leaves defId null. Null never equals the
                                // non-null id read from the attribute, so such children are
                                // skipped.
                                definitions.ChildNodes[j].Attributes.TryGetValue(queueAttrName, out defId);

                                if (defId == queueId)
                                {
                                    queue = definitions.ChildNodes[j];
                                    break;
                                }
                            }
                        }
                    }

                    // A match at this level stops the climb, so a nearer ancestor's definition
                    // hides one with the same id further up.
                    if (queue != null)
                    {
                        break;
                    }
                }
            }

            return queue;
        }

        /// <summary>
        /// Finds the clip path referenced by the given attribute.
        /// </summary>
        /// <returns>The clip path node or null.</returns>
        internal static XmlNode FindClipPath(XmlNode source, XmlName name)
        {
            // Same id lookup as FindDefinition, but only "clipPath" elements count. It accepts both
            // clipPath elements placed directly under an ancestor and clipPath elements inside
            // that ancestor's defs.
            XmlNode queue = null;
            XmlName queueAttrName = new XmlName("id");
            string queueId = null;

            // As in FindDefinition, only the node's own attribute is read, so a clip path named
            // only through style or CSS is not found here.
            if (source.Attributes.TryGetValue(name, out queueId))
            {
                if (queueId.StartsWith("url("))
                {
                    // Same "url(#id)" unwrapping as FindDefinition. A value like "url(#c)" becomes
                    // "c" after both steps.
                    queueId = queueId.Substring(4, queueId.Length - 5);
                }

                if (queueId.StartsWith("#"))
                {
                    queueId = queueId.Substring(1);
                }

                for (XmlNode currentParent = source.ParentNode; currentParent != null; currentParent = currentParent.ParentNode)
                {
                    for (int i = 0; i < currentParent.ChildNodes.Count; i++)
                    {
                        // A direct clipPath child with the matching id ends the scan of this
                        // ancestor at once, because this break leaves the child loop.
                        if (currentParent.ChildNodes[i].Name.Value == "clipPath")
                        {
                            string defId = null;
                            currentParent.ChildNodes[i].Attributes.TryGetValue(queueAttrName, out defId);

                            if (defId == queueId)
                            {
                                queue = currentParent.ChildNodes[i];
                                break;
                            }
                        }

                        if (currentParent.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode definitions = currentParent.ChildNodes[i];

                            for (int j = 0; j < definitions.ChildNodes.Count; j++)
                            {
                                string defId = null;
                                definitions.ChildNodes[j].Attributes.TryGetValue(queueAttrName, out defId);

                                // Inside defs both the element name and the id must match, so
                                // another element sharing the id is passed over. The break leaves
                                // only the defs loop; the ancestor's remaining children are still
                                // scanned, and a later direct clipPath or defs match replaces this
                                // one.
                                if (definitions.ChildNodes[j].Name.Value == "clipPath" && defId == queueId)
                                {
                                    queue = definitions.ChildNodes[j];
                                    break;
                                }
                            }
                        }
                    }

                    // Any match at this ancestor ends the climb toward the root.
                    if (queue != null)
                    {
                        break;
                    }
                }
            }

            return queue;
        }

        /// <summary>
        /// Finds the gradient referenced by the given attribute, following linked gradients.
        /// </summary>
        /// <returns>The gradient node or null.</returns>
        internal static XmlNode FindGradient(XmlNode source, XmlName name)
        {
            // Each top-level lookup starts with its own empty visited list. An empty list is also
            // what tells FollowGradientLinks that this is the first step, so the property is
            // resolved through GetStyleValue.
            return FollowGradientLinks(source, name, new List<XmlNode>());
        }

        /// <summary>
        /// Finds the gradient referenced by the given attribute, following linked gradients
        /// that have not been visited yet.
        /// </summary>
        /// <returns>The gradient node or null.</returns>
        private static XmlNode FollowGradientLinks(XmlNode source, XmlName name, List<XmlNode> visited)
        {
            // The gradient found for this step. It may later be replaced by a merged copy of the
            // gradient it links to, or by null.
            XmlNode bookmark = null;
            XmlName bookmarkAttrName = new XmlName("id");
            string bookmarkId = null;

            // The first lookup resolves the property like any style value, so inline style, CSS
            // and inherited values are found. Linked lookups read the node's own attribute.
            bookmarkId = visited.Count == 0 ? GetStyleValue(source, name) : null;
            // GetStyleValue returns an empty string, never null, when nothing is set, so the
            // length test decides whether to fall back to the node's own attribute. On linked
            // steps bookmarkId starts null, and the attribute, here xlink:href, is the only
            // source.
            if ((bookmarkId != null && bookmarkId.Length > 0) || source.Attributes.TryGetValue(name, out bookmarkId))
            {
                // Same url(...) unwrapping as FindDefinition. An xlink:href such as "#base" skips
                // this step and only loses the "#".
                if (bookmarkId.StartsWith("url("))
                {
                    bookmarkId = bookmarkId.Substring(4, bookmarkId.Length - 5);
                }

                if (bookmarkId.StartsWith("#"))
                {
                    bookmarkId = bookmarkId.Substring(1);
                }

                // On linked steps the source is the gradient itself, so the search starts at that
                // gradient's own parent. That parent is usually a defs element, whose direct
                // gradient children are checked before the climb reaches outer defs.
                for (XmlNode currentParent = source.ParentNode; currentParent != null; currentParent = currentParent.ParentNode)
                {
                    for (int i = 0; i < currentParent.ChildNodes.Count; i++)
                    {
                        // Direct linearGradient or radialGradient children match by id. The break
                        // ends the scan of this ancestor, so an earlier direct match at one level
                        // wins.
                        if (currentParent.ChildNodes[i].Name.Value == "linearGradient" || currentParent.ChildNodes[i].Name.Value == "radialGradient")
                        {
                            string defId = null;
                            currentParent.ChildNodes[i].Attributes.TryGetValue(bookmarkAttrName, out defId);

                            if (defId == bookmarkId)
                            {
                                bookmark = currentParent.ChildNodes[i];
                                break;
                            }
                        }

                        if (currentParent.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode definitions = currentParent.ChildNodes[i];

                            for (int j = 0; j < definitions.ChildNodes.Count; j++)
                            {
                                string defId = null;
                                definitions.ChildNodes[j].Attributes.TryGetValue(bookmarkAttrName, out defId);

                                // Inside defs only gradient elements count. The break leaves just
                                // this loop, so later children of the same ancestor can still
                                // replace the match.
                                if (definitions.ChildNodes[j].Name.Value == "linearGradient" || definitions.ChildNodes[j].Name.Value == "radialGradient")
                                {
                                    if (defId == bookmarkId)
                                    {
                                        bookmark = definitions.ChildNodes[j];
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // The nearest ancestor with a match ends the climb.
                    if (bookmark != null)
                    {
                        break;
                    }
                }
            }

            // The visited list stops cycles: a gradient already seen in this chain is returned as
            // found, without following its link again. For A linking to B and B linking back to A,
            // the third step ends at A, and then B's and A's attributes merge onto copies of it.
            if (bookmark != null && !visited.Contains(bookmark))
            {
                visited.Add(bookmark);
                // The attribute name is matched with its literal "xlink:" prefix.
                XmlName linkAttrName = new XmlName("xlink:href");
                // With a link present, the method returns a copy of the linked gradient, not this
                // one. Its stops are those of the nearest gradient in the chain that has any.
                if (bookmark.Attributes.ContainsKey(linkAttrName))
                {
                    // Recursion resolves the rest of the chain first. The innermost gradient
                    // therefore comes back fully merged before this level adds its own attributes.
                    XmlNode linkedBookmark = FollowGradientLinks(bookmark, linkAttrName, visited);

                    // When the link cannot be resolved, linkedBookmark is null. The assignment
                    // after this block then makes the whole result null, so GetGradientColor falls
                    // back to its default color.
                    if (linkedBookmark != null)
                    {
                        // Geometry attributes set on the referencing gradient are written onto a
                        // copy of the linked node, so they override the linked node's values. For a
                        // chain A -> B -> C, B's attributes are copied onto a copy of C first, then
                        // A's onto a copy of that, so A has the final say. The linked node itself
                        // is left as it is, and the referencing gradient's own stops, if it has
                        // any, replace the linked ones.
                        XmlNode merged = new XmlNode(linkedBookmark.Name);
                        // The copy takes the linked node's document and parent, so later style and
                        // id lookups on it behave as they would for the linked node.
                        merged.Document = linkedBookmark.Document;
                        merged.ParentNode = linkedBookmark.ParentNode;
                        // A new dictionary is built from the linked attributes, so the writes
                        // below never reach the linked node.
                        merged.Attributes = new Dictionary<XmlName, string>(linkedBookmark.Attributes);
                        // The chosen child list is assigned by reference, not copied. The copy
                        // shares its stop nodes with whichever gradient supplied them.
                        merged.ChildNodes = bookmark.ChildNodes.Count > 0 ? bookmark.ChildNodes : linkedBookmark.ChildNodes;
                        // Only these unit and geometry attributes move across. Every other
                        // attribute of the copy comes from the linked gradient.
                        CopyAttributes(bookmark, merged, "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy");
                        linkedBookmark = merged;
                    }

                    // For a resolved link the merged copy replaces this gradient. Its Name is the
                    // linked gradient's, so a linearGradient that links to a radialGradient is
                    // drawn as radial.
                    bookmark = linkedBookmark;
                }
            }

            return bookmark;
        }

        /// <summary>
        /// Copies the named attributes from the source node to the destination node.
        /// </summary>
        private static void CopyAttributes(XmlNode source, XmlNode destination, params string[] names)
        {
            // Each name is wrapped in an XmlName and copied only when the source has it,
            // overwriting the destination's value. Names the source lacks leave the destination's
            // value in place.
            for (int i = 0; i < names.Length; i++)
            {
                XmlName name = new XmlName(names[i]);
                if (source.Attributes.ContainsKey(name))
                {
                    destination.Attributes[name] = source.Attributes[name];
                }
            }
        }

        /// <summary>
        /// Builds the gradient color referenced by the given attribute.
        /// </summary>
        /// <returns>The gradient color or the default color.</returns>
        internal static PdfColor GetGradientColor(XmlNode source, XmlName name, PdfVisualRectangle bounds, PdfColor defaultColor)
        {
            // The default covers three cases: no matching gradient, no paint reference at all, or
            // an unresolved link in the chain.
            PdfColor result = defaultColor;
            XmlNode queue = FindGradient(source, name);

            if (queue != null)
            {
                // The element name picks the shading type. FindGradient only returns
                // linearGradient or radialGradient nodes, merged copies included, so one of the
                // two branches runs whenever a node is found.
                if (queue.Name.Value == "linearGradient")
                {
                    result = CreateLinearGradientColor(queue, bounds);
                }

                if (queue.Name.Value == "radialGradient")
                {
                    result = CreateRadialGradientColor(queue, bounds);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a linear gradient color.
        /// </summary>
        private static PdfColor CreateLinearGradientColor(XmlNode source, PdfVisualRectangle destination)
        {
            // The defaults run the axis from the top-left to the bottom-right corner of the box,
            // (0,0) to (1,1).
            double x1 = GetLength(source, new XmlName("x1"), 0);
            double y1 = GetLength(source, new XmlName("y1"), 0);
            double x2 = GetLength(source, new XmlName("x2"), 1);
            double y2 = GetLength(source, new XmlName("y2"), 1);

            string gradientUnits;
            // Without gradientUnits the coordinates count as fractions of the bounds. Any other
            // value, such as userSpaceOnUse, keeps them as absolute coordinates.
            if (!source.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits))
            {
                gradientUnits = "objectBoundingBox";
            }

            if (gradientUnits == "objectBoundingBox")
            {
                // Example: bounds with Left 10, Top 20, Width 200 and Height 100, and the default
                // x2 = 1, y2 = 1, give an end point of (210, 120).
                x1 = destination.Left + destination.Width * x1;
                y1 = destination.Top + destination.Height * y1;
                x2 = destination.Left + destination.Width * x2;
                y2 = destination.Top + destination.Height * y2;
            }

            // Stops are read from the gradient's children. For a merged copy these are the stops
            // of the nearest gradient in the chain that has any.
            Mivoza.Pdf.PdfFunctions.PdfFunction function = CreateGradientFunction(source);

            PdfAxialShading shading = new PdfAxialShading();
            // Extending both ends paints the area before the start with the first stop color and
            // the area past the end with the last.
            shading.ExtendStart = true;
            shading.ExtendEnd = true;
            // Stop colors come from ParseColor as RGB colors, so each stop supplies three
            // components to the function output.
            shading.ColorSpace = new PdfRgbColorSpace();
            shading.Function = function;
            shading.StartPoint = new PdfPoint(x1, y1);
            shading.EndPoint = new PdfPoint(x2, y2);

            // The shading is wrapped as pattern -> pattern color space -> pattern color. This
            // yields a PdfColor whose color space type is Pattern, which GetPenAndBrush checks to
            // choose pattern pens and brushes.
            PdfShadingPattern pattern = new PdfShadingPattern(shading);
            PdfPatternColorSpace patternColorSpace = new PdfPatternColorSpace(pattern);
            PdfPatternColor patternColor = new PdfPatternColor(patternColorSpace);

            // Returned through the PdfColor base type; callers tell it apart by its Pattern color
            // space type.
            return patternColor;
        }

        /// <summary>
        /// Builds a radial gradient color.
        /// </summary>
        private static PdfColor CreateRadialGradientColor(XmlNode source, PdfVisualRectangle destination)
        {
            // The defaults put the center in the middle of the box, with a radius of half the box
            // width.
            double cx = GetLength(source, new XmlName("cx"), 0.5);
            double cy = GetLength(source, new XmlName("cy"), 0.5);
            // In the box case, the radius is scaled by the box width, and the focus goes through
            // the same left-plus-width-times-fraction mapping as the coordinates.
            double r = GetLength(source, new XmlName("r"), 0.5);
            // Without fx or fy the focus takes the raw center values, read before the box mapping
            // below. In box mode the focus therefore maps to the same point as the center.
            double fx = GetLength(source, new XmlName("fx"), cx);
            double fy = GetLength(source, new XmlName("fy"), cy);

            string gradientUnits;
            if (!source.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits))
            {
                gradientUnits = "objectBoundingBox";
            }

            if (gradientUnits == "objectBoundingBox")
            {
                // Example: bounds with Left 0, Top 0, Width 200 and Height 100, and the defaults,
                // give center (100, 50) and radius 100. The circle is as wide as the box and
                // reaches past it vertically.
                cx = destination.Left + destination.Width * cx;
                cy = destination.Top + destination.Height * cy;
                r = destination.Width * r;
                fx = destination.Left + destination.Width * fx;
                fy = destination.Top + destination.Height * fy;
            }

            Mivoza.Pdf.PdfFunctions.PdfFunction function = CreateGradientFunction(source);

            PdfRadialShading shading = new PdfRadialShading();
            shading.ExtendStart = true;
            shading.ExtendEnd = true;
            shading.ColorSpace = new PdfRgbColorSpace();
            shading.Function = function;
            // The start circle is a point at the focus and the end circle is the full circle.
            // Offset 0 therefore lies at the focus and offset 1 on the outer edge.
            shading.StartCircleCenter = new PdfPoint(fx, fy);
            shading.StartCircleRadius = 0;
            shading.EndCircleCenter = new PdfPoint(cx, cy);
            shading.EndCircleRadius = r;

            PdfShadingPattern pattern = new PdfShadingPattern(shading);
            PdfPatternColorSpace patternColorSpace = new PdfPatternColorSpace(pattern);
            PdfPatternColor patternColor = new PdfPatternColor(patternColorSpace);

            return patternColor;
        }

        /// <summary>
        /// Builds the color function from the gradient stops.
        /// </summary>
        /// <returns>The gradient function.</returns>
        private static Mivoza.Pdf.PdfFunctions.PdfFunction CreateGradientFunction(XmlNode source)
        {
            Mivoza.Pdf.PdfFunctions.PdfFunction function = null;

            // bounds collects one offset per stop and colors the matching stop color. The two
            // lists keep the same length through the padding below, which the stitching loop
            // relies on.
            List<double> bounds = new List<double>();
            List<PdfColor> colors = new List<PdfColor>();
            bool isPercentage = false;

            // Every child node is read as a stop; its element name is not checked.
            for (int i = 0; i < source.ChildNodes.Count; i++)
            {
                XmlNode stop = source.ChildNodes[i];

                // A missing offset reads as 0. A percentage becomes a fraction: "40%" parses to 40
                // and becomes 0.4, while "0.4" is used as it is.
                double bound = GetLengthOrPercentage(stop, new XmlName("offset"), 0, out isPercentage);
                if (isPercentage)
                {
                    bound = bound / 100d;
                }

                bounds.Add(bound);

                // The stop color goes through GetStyleValue, so a stop-color given in style, in
                // CSS or on an ancestor applies. An empty or unknown value gives black.
                PdfColor color = ParseColor(GetStyleValue(stop, new XmlName("stop-color")), PdfRgbColor.Black);
                colors.Add(color);
            }

            // Reads the first entry, so at least one stop is required; with no child nodes the
            // list is empty and this index throws. A first offset above 0 gets a copy of its color
            // at 0, so the function covers its whole domain.
            if (bounds[0] > 0)
            {
                bounds.Insert(0, 0);
                colors.Insert(0, colors[0]);
            }

            // In the same way, a last offset below 1 is closed with a copy of the last color at 1.
            // Example: offsets 0.2 and 0.8 become 0, 0.2, 0.8, 1 with colors c1, c1, c2, c2.
            if (bounds[bounds.Count - 1] < 1)
            {
                bounds.Add(1);
                colors.Add(colors[colors.Count - 1]);
            }

            // Exactly two entries need only one interpolation. A lone stop at 0, padded to 0 and
            // 1, lands here and draws a single flat color.
            if (bounds.Count == 2)
            {
                Mivoza.Pdf.PdfFunctions.PdfExponentialFunction interpolation = new Mivoza.Pdf.PdfFunctions.PdfExponentialFunction();
                // Exponent 1 makes the interpolation linear, from C0 at 0 to C1 at 1.
                interpolation.Exponent = 1;
                interpolation.Domain = new double[] { 0, 1 };
                interpolation.C0 = colors[0].Components;
                interpolation.C1 = colors[1].Components;

                function = interpolation;
            }
            else
            {
                // Three or more entries get a stitching function with one linear piece per gap
                // between neighboring offsets.
                Mivoza.Pdf.PdfFunctions.PdfStitchingFunction stitching = new Mivoza.Pdf.PdfFunctions.PdfStitchingFunction();
                stitching.Domain = new double[] { 0, 1 };

                List<double> encode = new List<double>();

                // There are colors.Count - 1 pieces. For offsets 0, 0.2, 0.8, 1 that is three
                // pieces: c1 to c1, c1 to c2, and c2 to c2.
                for (int i = 0; i < colors.Count - 1; i++)
                {
                    Mivoza.Pdf.PdfFunctions.PdfExponentialFunction interpolation = new Mivoza.Pdf.PdfFunctions.PdfExponentialFunction();
                    interpolation.Exponent = 1;
                    interpolation.Domain = new double[] { 0, 1 };
                    interpolation.C0 = colors[i].Components;
                    interpolation.C1 = colors[i + 1].Components;
                    stitching.Functions.Add(interpolation);
                    // Each piece gets the encode pair 0, 1, so its stretch of the domain is mapped
                    // onto the piece's own 0 to 1 domain.
                    encode.Add(0);
                    encode.Add(1);
                }

                stitching.Encode = encode.ToArray();

                // Stitching bounds list only the inner split points, since k pieces need k - 1 of
                // them. Removing the outer two turns 0, 0.2, 0.8, 1 into 0.2, 0.8 for the three
                // pieces.
                bounds.RemoveAt(bounds.Count - 1);
                bounds.RemoveAt(0);
                stitching.Bounds = bounds.ToArray();

                function = stitching;
            }

            return function;
        }

        /// <summary>
        /// Builds the pen and the brush from the node's stroke and fill properties.
        /// </summary>
        internal static void GetPenAndBrush(XmlNode source, XmlName name, XmlName brushName, PdfVisualRectangle bounds, out PdfPen pen, out PdfBrush brush)
        {
            // The color for the "name" property becomes the pen, and the color for brushName
            // becomes the brush. Every property goes through GetStyleValue, so inherited values and
            // CSS apply.
            PdfColor fillColor = null;
            // The first property decides the pen's color. A value starting with "url" is treated
            // as a paint reference.
            string fillValue = GetStyleValue(source, name);

            // An unresolved gradient yields null here, which leaves no pen.
            if (fillValue.StartsWith("url"))
            {
                fillColor = GetGradientColor(source, name, bounds, null);
            }
            else
            {
                // The default is null, so an empty or unknown value, like "none", leaves the pen
                // out entirely.
                fillColor = ParseColor(fillValue, null);
            }

            string strokeWidthValue = GetStyleValue(source, new XmlName("stroke-width"));
            // The width defaults to 1 when the property is empty. A value that does not parse
            // comes back from ParseLength as 0, and a width of 0 suppresses the pen below.
            double strokeWidth = 1;

            if (strokeWidthValue.Length > 0)
            {
                strokeWidth = ParseLength(strokeWidthValue, strokeWidth);
            }

            string strokeCapValue = GetStyleValue(source, new XmlName("stroke-linecap"));
            // Cap and join start from Flat and Miter. The parsers keep these for "butt", "miter"
            // and any unrecognized text.
            PdfLineCap lineCap = PdfLineCap.Flat;

            if (strokeCapValue.Length > 0)
            {
                lineCap = ParseLineCap(strokeCapValue, lineCap);
            }

            string strokeJoinValue = GetStyleValue(source, new XmlName("stroke-linejoin"));
            PdfLineJoin lineJoin = PdfLineJoin.Miter;

            if (strokeJoinValue.Length > 0)
            {
                lineJoin = ParseLineJoin(strokeJoinValue, lineJoin);
            }

            string strokeOffsetValue = GetStyleValue(source, new XmlName("stroke-dashoffset"));
            // The offset is parsed as a plain number without unit handling. A value with a unit,
            // such as "2px", fails, and TryParse then sets the offset to 0.
            double dashOffset = 0;

            if (strokeOffsetValue.Length > 0)
            {
                double.TryParse(strokeOffsetValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dashOffset);
            }

            string strokeDashValue = GetStyleValue(source, new XmlName("stroke-dasharray"));
            double[] dashPattern = null;

            if (strokeDashValue.Length > 0)
            {
                // Entries are split on commas only, and parts that fail to parse are dropped.
                // "5,3" gives [5, 3], while "5 3" is a single part that fails and leaves an empty
                // array, as does "none".
                List<double> dashPatternList = new List<double>(8);
                string[] parts = strokeDashValue.Split(new char[] { ',' });

                double command = 0;
                for (int i = 0; i < parts.Length; i++)
                {
                    if (double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out command))
                    {
                        dashPatternList.Add(command);
                    }
                }

                dashPattern = dashPatternList.ToArray();
            }

            // The second property decides the brush's color. Unlike the pen, its default is black,
            // so an empty or unknown value still fills black; only "none" or an unresolved
            // gradient yields null.
            PdfColor strokeColor = Mivoza.Pdf.Graphics.PdfRgbColor.Black;
            string strokeValue = GetStyleValue(source, brushName);

            if (strokeValue.StartsWith("url"))
            {
                strokeColor = GetGradientColor(source, brushName, bounds, null);
            }
            else
            {
                strokeColor = ParseColor(strokeValue, Mivoza.Pdf.Graphics.PdfRgbColor.Black);
            }

            string fillOpacityValue = GetStyleValue(source, new XmlName("fill-opacity"));
            // fill-opacity defaults to 1. On a failed parse TryParse has already set 0, so the
            // value is reset to 1, which keeps unreadable text from removing the brush.
            double fillOpacity = 1;

            if (fillOpacityValue.Length > 0)
            {
                if (!double.TryParse(fillOpacityValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fillOpacity))
                {
                    fillOpacity = 1;
                }
            }

            // Only an opacity of exactly 0 matters here: it removes the brush. Other values are
            // not applied to the pen or the brush by this method.
            if (fillOpacity == 0)
            {
                strokeColor = null;
            }

            // A pattern color, as built by GetGradientColor, needs a PdfPatternBrush. Any other
            // color gets a plain PdfBrush, and a null color gives no brush.
            brush = strokeColor != null ? strokeColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(strokeColor) : new PdfPatternBrush(strokeColor as PdfPatternColor) : null;
            // A pen needs both a color and a nonzero width. Pattern colors get a PdfPatternPen in
            // the same way.
            pen = fillColor != null && strokeWidth != 0 ? fillColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(fillColor, strokeWidth) : new PdfPatternPen(fillColor as PdfPatternColor, strokeWidth) : null;

            // Cap, join and dash settings apply only to the pen; with no pen they are dropped.
            if (pen != null)
            {
                pen.LineCap = lineCap;
                pen.LineJoin = lineJoin;
                pen.DashOffset = dashOffset;
                pen.DashPattern = dashPattern;
            }
        }

        /// <summary>
        /// Parses a line cap value.
        /// </summary>
        /// <returns>PdfLineCap.</returns>
        internal static PdfLineCap ParseLineCap(string source, PdfLineCap destination)
        {
            // Matching is exact and case-sensitive, with no trimming. "butt" and every unknown
            // value return the caller's default unchanged.
            switch (source)
            {
                case "round":
                    destination = PdfLineCap.Round;
                    break;
                case "square":
                    destination = PdfLineCap.Square;
                    break;
                case "butt":
                default:
                    break;
            }

            return destination;
        }

        /// <summary>
        /// Parses a line join value.
        /// </summary>
        /// <returns>PdfLineJoin.</returns>
        internal static PdfLineJoin ParseLineJoin(string source, PdfLineJoin destination)
        {
            // Same rule as ParseLineCap: only "round" and "bevel" change the default.
            switch (source)
            {
                case "round":
                    destination = PdfLineJoin.Round;
                    break;
                case "bevel":
                    destination = PdfLineJoin.Bevel;
                    break;
                case "miter":
                default:
                    break;
            }

            return destination;
        }

        /// <summary>
        /// Parses a length value.
        /// </summary>
        /// <returns>Double.</returns>
        internal static double ParseLength(string source, double destination)
        {
            bool isPercentage;
            // The percentage flag is dropped, so "50%" returns 50, not 0.5. Text that does not
            // parse returns 0.
            return ParseLengthOrPercentage(source, 0, out isPercentage);
        }

        /// <summary>
        /// Parses a length value.
        /// </summary>
        /// <returns>Double.</returns>
        internal static double ParseLengthOrPercentage(string source, double destination, out bool isPercentage)
        {
            // The flag reports whether a trailing "%" was removed. The number itself is not
            // divided by 100; callers such as CreateGradientFunction do that.
            isPercentage = false;
            double result = destination;
            double factor = 1;

            // Trimming first lets surrounding spaces through. The "%" is removed before the unit
            // suffix is checked.
            source = source.Trim();
            if (source.EndsWith("%"))
            {
                isPercentage = true;
                source = source.Substring(0, source.Length - 1);
            }

            //converting units to points
            if (source.EndsWith("cm"))
            {
                // Units become points at 72 per inch, so "2.54cm" gives 2.54 × 72 / 2.54 = 72.
                factor = 72 / 2.54;
                source = source.Substring(0, source.Length - 2);
            }
            else if (source.EndsWith("mm"))
            {
                // 25.4 millimetres make one inch, so "25.4mm" gives 72.
                factor = 72 / 25.4;
                source = source.Substring(0, source.Length - 2);
            }
            else if (source.EndsWith("in"))
            {
                factor = 72;
                source = source.Substring(0, source.Length - 2);
            }
            else if (source.EndsWith("pt") || source.EndsWith("px") || source.EndsWith("em"))
            {
                // pt, px and em only lose their suffix and keep factor 1. "12px" and "12pt" both
                // give 12, and "2em" gives 2.
                source = source.Substring(0, source.Length - 2);
            }

            // On a failed parse TryParse sets result to 0, so unreadable text returns 0 times the
            // factor, which is 0.
            double.TryParse(source, NumberStyles.Float, CultureInfo.InvariantCulture, out result);

            return result * factor;
        }

        /// <summary>
        /// Reads a length attribute.
        /// </summary>
        /// <returns>Double.</returns>
        internal static double GetLength(XmlNode source, XmlName name, double destination)
        {
            // The percentage flag is discarded, as in ParseLength.
            bool isPercentage = false;
            return GetLengthOrPercentage(source, name, destination, out isPercentage);
        }

        /// <summary>
        /// Reads a length attribute.
        /// </summary>
        /// <returns>Double.</returns>
        internal static double GetLengthOrPercentage(XmlNode source, XmlName name, double destination, out bool isPercentage)
        {
            isPercentage = false;
            double result = destination;

            string value = null;
            // The default comes back only when the attribute is absent; a present but unreadable
            // value gives 0. Only the attribute itself is read, not style or CSS.
            if (source.Attributes.TryGetValue(name, out value))
            {
                result = ParseLengthOrPercentage(value, destination, out isPercentage);
            }

            return result;
        }

        /// <summary>
        /// Reads a color attribute.
        /// </summary>
        /// <returns>PdfColor.</returns>
        internal static PdfColor GetColor(XmlNode source, XmlName name, PdfColor destination)
        {
            // Returns the default when the attribute is missing. A present attribute goes through
            // ParseColor, so "none" can still turn the result into null.
            PdfColor result = destination;

            string value = null;
            if (source.Attributes.TryGetValue(name, out value))
            {
                result = ParseColor(value, destination);
            }

            return result;
        }

        /// <summary>
        /// Parses a color value.
        /// </summary>
        /// <returns>The parsed color, null for none, or the default color.</returns>
        internal static PdfColor ParseColor(string source, PdfColor destination)
        {
            // Starts as the caller's default. The default is returned for an empty string, for an
            // rgb form without exactly three parts, and for any unknown keyword.
            PdfColor selectWindow = destination;
            // Matching below is case-sensitive after trimming, so "Red" is unknown and returns the
            // default.
            source = source.Trim();
            if (source == "none")
            {
                // Null means no paint; GetPenAndBrush turns it into a missing pen or brush.
                selectWindow = null;
            }
            else
            {
                if (source != "")
                {
                    if (source.StartsWith("#"))
                    {
                        int r = 0;
                        int g = 0;
                        int b = 0;

                        //#RRGGBB vs #RGB
                        int offset = source.Length == 7 ? 2 : 1;
                        // A channel that fails to parse stays 0, because TryParse sets its output
                        // to 0.
                        int.TryParse(source.Substring(1, offset), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
                        int.TryParse(source.Substring(1 + offset, offset), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
                        int.TryParse(source.Substring(1 + (2 * offset), offset), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);

                        if (offset == 1)
                        {
                            // The short form doubles each digit as x * 16 + x, so "f" (15) becomes
                            // 255 and "8" becomes 136. "#f80" gives (255, 136, 0), the same as
                            // "#ff8800".
                            r = r * 16 + r;
                            g = g * 16 + g;
                            b = b * 16 + b;
                        }

                        selectWindow = new PdfRgbColor((byte)r, (byte)g, (byte)b);
                    }
                    else if (source.StartsWith("rgb"))
                    {
                        // Removes "rgb" and every parenthesis, then splits on commas. "rgb(255, 0,
                        // 10)" becomes "255", " 0" and " 10", and Integer parsing accepts the
                        // leading spaces.
                        source = source.Substring(3);
                        source = source.Replace("(", "");
                        source = source.Replace(")", "");

                        string[] parts = source.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Exactly three parts are required, otherwise the default stays. A part
                        // such as "50%" fails to parse and gives 0.
                        if (parts.Length == 3)
                        {
                            int r = 0;
                            int g = 0;
                            int b = 0;

                            int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out r);
                            int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out g);
                            int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out b);

                            // Each value is cast to byte, so only values from 0 to 255 keep their
                            // value.
                            selectWindow = new PdfRgbColor((byte)r, (byte)g, (byte)b);
                        }
                    }
                    else if (source == "aliceblue")
                    {
                        // The keyword branches match lowercase color names exactly, and each
                        // builds a new RGB color from its byte triple. The gray and grey spellings
                        // share values, as do aqua and cyan, and fuchsia and magenta.
                        selectWindow = new PdfRgbColor((byte)240, (byte)248, (byte)255);
                    }
                    else if (source == "antiquewhite")
                    {
                        selectWindow = new PdfRgbColor((byte)250, (byte)235, (byte)215);
                    }
                    else if (source == "aqua")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)255, (byte)255);
                    }
                    else if (source == "aquamarine")
                    {
                        selectWindow = new PdfRgbColor((byte)127, (byte)255, (byte)212);
                    }
                    else if (source == "azure")
                    {
                        selectWindow = new PdfRgbColor((byte)240, (byte)255, (byte)255);
                    }
                    else if (source == "beige")
                    {
                        selectWindow = new PdfRgbColor((byte)245, (byte)245, (byte)220);
                    }
                    else if (source == "bisque")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)228, (byte)196);
                    }
                    else if (source == "black")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)0, (byte)0);
                    }
                    else if (source == "blanchedalmond")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)235, (byte)205);
                    }
                    else if (source == "blue")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)0, (byte)255);
                    }
                    else if (source == "blueviolet")
                    {
                        selectWindow = new PdfRgbColor((byte)138, (byte)43, (byte)226);
                    }
                    else if (source == "brown")
                    {
                        selectWindow = new PdfRgbColor((byte)165, (byte)42, (byte)42);
                    }
                    else if (source == "burlywood")
                    {
                        selectWindow = new PdfRgbColor((byte)222, (byte)184, (byte)135);
                    }
                    else if (source == "cadetblue")
                    {
                        selectWindow = new PdfRgbColor((byte)95, (byte)158, (byte)160);
                    }
                    else if (source == "chartreuse")
                    {
                        selectWindow = new PdfRgbColor((byte)127, (byte)255, (byte)0);
                    }
                    else if (source == "chocolate")
                    {
                        selectWindow = new PdfRgbColor((byte)210, (byte)105, (byte)30);
                    }
                    else if (source == "coral")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)127, (byte)80);
                    }
                    else if (source == "cornflowerblue")
                    {
                        selectWindow = new PdfRgbColor((byte)100, (byte)149, (byte)237);
                    }
                    else if (source == "cornsilk")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)248, (byte)220);
                    }
                    else if (source == "crimson")
                    {
                        selectWindow = new PdfRgbColor((byte)220, (byte)20, (byte)60);
                    }
                    else if (source == "cyan")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)255, (byte)255);
                    }
                    else if (source == "darkblue")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)0, (byte)139);
                    }
                    else if (source == "darkcyan")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)139, (byte)139);
                    }
                    else if (source == "darkgoldenrod")
                    {
                        selectWindow = new PdfRgbColor((byte)184, (byte)134, (byte)11);
                    }
                    else if (source == "darkgray")
                    {
                        selectWindow = new PdfRgbColor((byte)169, (byte)169, (byte)169);
                    }
                    else if (source == "darkgreen")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)100, (byte)0);
                    }
                    else if (source == "darkgrey")
                    {
                        selectWindow = new PdfRgbColor((byte)169, (byte)169, (byte)169);
                    }
                    else if (source == "darkkhaki")
                    {
                        selectWindow = new PdfRgbColor((byte)189, (byte)183, (byte)107);
                    }
                    else if (source == "darkmagenta")
                    {
                        selectWindow = new PdfRgbColor((byte)139, (byte)0, (byte)139);
                    }
                    else if (source == "darkolivegreen")
                    {
                        selectWindow = new PdfRgbColor((byte)85, (byte)107, (byte)47);
                    }
                    else if (source == "darkorange")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)140, (byte)0);
                    }
                    else if (source == "darkorchid")
                    {
                        selectWindow = new PdfRgbColor((byte)153, (byte)50, (byte)204);
                    }
                    else if (source == "darkred")
                    {
                        selectWindow = new PdfRgbColor((byte)139, (byte)0, (byte)0);
                    }
                    else if (source == "darksalmon")
                    {
                        selectWindow = new PdfRgbColor((byte)233, (byte)150, (byte)122);
                    }
                    else if (source == "darkseagreen")
                    {
                        selectWindow = new PdfRgbColor((byte)143, (byte)188, (byte)143);
                    }
                    else if (source == "darkslateblue")
                    {
                        selectWindow = new PdfRgbColor((byte)72, (byte)61, (byte)139);
                    }
                    else if (source == "darkslategray")
                    {
                        selectWindow = new PdfRgbColor((byte)47, (byte)79, (byte)79);
                    }
                    else if (source == "darkslategrey")
                    {
                        selectWindow = new PdfRgbColor((byte)47, (byte)79, (byte)79);
                    }
                    else if (source == "darkturquoise")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)206, (byte)209);
                    }
                    else if (source == "darkviolet")
                    {
                        selectWindow = new PdfRgbColor((byte)148, (byte)0, (byte)211);
                    }
                    else if (source == "deeppink")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)20, (byte)147);
                    }
                    else if (source == "deepskyblue")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)191, (byte)255);
                    }
                    else if (source == "dimgray")
                    {
                        selectWindow = new PdfRgbColor((byte)105, (byte)105, (byte)105);
                    }
                    else if (source == "dimgrey")
                    {
                        selectWindow = new PdfRgbColor((byte)105, (byte)105, (byte)105);
                    }
                    else if (source == "dodgerblue")
                    {
                        selectWindow = new PdfRgbColor((byte)30, (byte)144, (byte)255);
                    }
                    else if (source == "firebrick")
                    {
                        selectWindow = new PdfRgbColor((byte)178, (byte)34, (byte)34);
                    }
                    else if (source == "floralwhite")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)250, (byte)240);
                    }
                    else if (source == "forestgreen")
                    {
                        selectWindow = new PdfRgbColor((byte)34, (byte)139, (byte)34);
                    }
                    else if (source == "fuchsia")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)0, (byte)255);
                    }
                    else if (source == "gainsboro")
                    {
                        selectWindow = new PdfRgbColor((byte)220, (byte)220, (byte)220);
                    }
                    else if (source == "ghostwhite")
                    {
                        selectWindow = new PdfRgbColor((byte)248, (byte)248, (byte)255);
                    }
                    else if (source == "gold")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)215, (byte)0);
                    }
                    else if (source == "goldenrod")
                    {
                        selectWindow = new PdfRgbColor((byte)218, (byte)165, (byte)32);
                    }
                    else if (source == "gray")
                    {
                        selectWindow = new PdfRgbColor((byte)128, (byte)128, (byte)128);
                    }
                    else if (source == "green")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)128, (byte)0);
                    }
                    else if (source == "greenyellow")
                    {
                        selectWindow = new PdfRgbColor((byte)173, (byte)255, (byte)47);
                    }
                    else if (source == "grey")
                    {
                        selectWindow = new PdfRgbColor((byte)128, (byte)128, (byte)128);
                    }
                    else if (source == "honeydew")
                    {
                        selectWindow = new PdfRgbColor((byte)240, (byte)255, (byte)240);
                    }
                    else if (source == "hotpink")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)105, (byte)180);
                    }
                    else if (source == "indianred")
                    {
                        selectWindow = new PdfRgbColor((byte)205, (byte)92, (byte)92);
                    }
                    else if (source == "indigo")
                    {
                        selectWindow = new PdfRgbColor((byte)75, (byte)0, (byte)130);
                    }
                    else if (source == "ivory")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)255, (byte)240);
                    }
                    else if (source == "khaki")
                    {
                        selectWindow = new PdfRgbColor((byte)240, (byte)230, (byte)140);
                    }
                    else if (source == "lavender")
                    {
                        selectWindow = new PdfRgbColor((byte)230, (byte)230, (byte)250);
                    }
                    else if (source == "lavenderblush")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)240, (byte)245);
                    }
                    else if (source == "lawngreen")
                    {
                        selectWindow = new PdfRgbColor((byte)124, (byte)252, (byte)0);
                    }
                    else if (source == "lemonchiffon")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)250, (byte)205);
                    }
                    else if (source == "lightblue")
                    {
                        selectWindow = new PdfRgbColor((byte)173, (byte)216, (byte)230);
                    }
                    else if (source == "lightcoral")
                    {
                        selectWindow = new PdfRgbColor((byte)240, (byte)128, (byte)128);
                    }
                    else if (source == "lightcyan")
                    {
                        selectWindow = new PdfRgbColor((byte)224, (byte)255, (byte)255);
                    }
                    else if (source == "lightgoldenrodyellow")
                    {
                        selectWindow = new PdfRgbColor((byte)250, (byte)250, (byte)210);
                    }
                    else if (source == "lightgray")
                    {
                        selectWindow = new PdfRgbColor((byte)211, (byte)211, (byte)211);
                    }
                    else if (source == "lightgreen")
                    {
                        selectWindow = new PdfRgbColor((byte)144, (byte)238, (byte)144);
                    }
                    else if (source == "lightgrey")
                    {
                        selectWindow = new PdfRgbColor((byte)211, (byte)211, (byte)211);
                    }
                    else if (source == "lightpink")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)182, (byte)193);
                    }
                    else if (source == "lightsalmon")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)160, (byte)122);
                    }
                    else if (source == "lightseagreen")
                    {
                        selectWindow = new PdfRgbColor((byte)32, (byte)178, (byte)170);
                    }
                    else if (source == "lightskyblue")
                    {
                        selectWindow = new PdfRgbColor((byte)135, (byte)206, (byte)250);
                    }
                    else if (source == "lightslategray")
                    {
                        selectWindow = new PdfRgbColor((byte)119, (byte)136, (byte)153);
                    }
                    else if (source == "lightslategrey")
                    {
                        selectWindow = new PdfRgbColor((byte)119, (byte)136, (byte)153);
                    }
                    else if (source == "lightsteelblue")
                    {
                        selectWindow = new PdfRgbColor((byte)176, (byte)196, (byte)222);
                    }
                    else if (source == "lightyellow")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)255, (byte)224);
                    }
                    else if (source == "lime")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)255, (byte)0);
                    }
                    else if (source == "limegreen")
                    {
                        selectWindow = new PdfRgbColor((byte)50, (byte)205, (byte)50);
                    }
                    else if (source == "linen")
                    {
                        selectWindow = new PdfRgbColor((byte)250, (byte)240, (byte)230);
                    }
                    else if (source == "magenta")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)0, (byte)255);
                    }
                    else if (source == "maroon")
                    {
                        selectWindow = new PdfRgbColor((byte)128, (byte)0, (byte)0);
                    }
                    else if (source == "mediumaquamarine")
                    {
                        selectWindow = new PdfRgbColor((byte)102, (byte)205, (byte)170);
                    }
                    else if (source == "mediumblue")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)0, (byte)205);
                    }
                    else if (source == "mediumorchid")
                    {
                        selectWindow = new PdfRgbColor((byte)186, (byte)85, (byte)211);
                    }
                    else if (source == "mediumpurple")
                    {
                        selectWindow = new PdfRgbColor((byte)147, (byte)112, (byte)219);
                    }
                    else if (source == "mediumseagreen")
                    {
                        selectWindow = new PdfRgbColor((byte)60, (byte)179, (byte)113);
                    }
                    else if (source == "mediumslateblue")
                    {
                        selectWindow = new PdfRgbColor((byte)123, (byte)104, (byte)238);
                    }
                    else if (source == "mediumspringgreen")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)250, (byte)154);
                    }
                    else if (source == "mediumturquoise")
                    {
                        selectWindow = new PdfRgbColor((byte)72, (byte)209, (byte)204);
                    }
                    else if (source == "mediumvioletred")
                    {
                        selectWindow = new PdfRgbColor((byte)199, (byte)21, (byte)133);
                    }
                    else if (source == "midnightblue")
                    {
                        selectWindow = new PdfRgbColor((byte)25, (byte)25, (byte)112);
                    }
                    else if (source == "mintcream")
                    {
                        selectWindow = new PdfRgbColor((byte)245, (byte)255, (byte)250);
                    }
                    else if (source == "mistyrose")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)228, (byte)225);
                    }
                    else if (source == "moccasin")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)228, (byte)181);
                    }
                    else if (source == "navajowhite")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)222, (byte)173);
                    }
                    else if (source == "navy")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)0, (byte)128);
                    }
                    else if (source == "oldlace")
                    {
                        selectWindow = new PdfRgbColor((byte)253, (byte)245, (byte)230);
                    }
                    else if (source == "olive")
                    {
                        selectWindow = new PdfRgbColor((byte)128, (byte)128, (byte)0);
                    }
                    else if (source == "olivedrab")
                    {
                        selectWindow = new PdfRgbColor((byte)107, (byte)142, (byte)35);
                    }
                    else if (source == "orange")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)165, (byte)0);
                    }
                    else if (source == "orangered")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)69, (byte)0);
                    }
                    else if (source == "orchid")
                    {
                        selectWindow = new PdfRgbColor((byte)218, (byte)112, (byte)214);
                    }
                    else if (source == "palegoldenrod")
                    {
                        selectWindow = new PdfRgbColor((byte)238, (byte)232, (byte)170);
                    }
                    else if (source == "palegreen")
                    {
                        selectWindow = new PdfRgbColor((byte)152, (byte)251, (byte)152);
                    }
                    else if (source == "paleturquoise")
                    {
                        selectWindow = new PdfRgbColor((byte)175, (byte)238, (byte)238);
                    }
                    else if (source == "palevioletred")
                    {
                        selectWindow = new PdfRgbColor((byte)219, (byte)112, (byte)147);
                    }
                    else if (source == "papayawhip")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)239, (byte)213);
                    }
                    else if (source == "peachpuff")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)218, (byte)185);
                    }
                    else if (source == "peru")
                    {
                        selectWindow = new PdfRgbColor((byte)205, (byte)133, (byte)63);
                    }
                    else if (source == "pink")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)192, (byte)203);
                    }
                    else if (source == "plum")
                    {
                        selectWindow = new PdfRgbColor((byte)221, (byte)160, (byte)221);
                    }
                    else if (source == "powderblue")
                    {
                        selectWindow = new PdfRgbColor((byte)176, (byte)224, (byte)230);
                    }
                    else if (source == "purple")
                    {
                        selectWindow = new PdfRgbColor((byte)128, (byte)0, (byte)128);
                    }
                    else if (source == "red")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)0, (byte)0);
                    }
                    else if (source == "rosybrown")
                    {
                        selectWindow = new PdfRgbColor((byte)188, (byte)143, (byte)143);
                    }
                    else if (source == "royalblue")
                    {
                        selectWindow = new PdfRgbColor((byte)65, (byte)105, (byte)225);
                    }
                    else if (source == "saddlebrown")
                    {
                        selectWindow = new PdfRgbColor((byte)139, (byte)69, (byte)19);
                    }
                    else if (source == "salmon")
                    {
                        selectWindow = new PdfRgbColor((byte)250, (byte)128, (byte)114);
                    }
                    else if (source == "sandybrown")
                    {
                        selectWindow = new PdfRgbColor((byte)244, (byte)164, (byte)96);
                    }
                    else if (source == "seagreen")
                    {
                        selectWindow = new PdfRgbColor((byte)46, (byte)139, (byte)87);
                    }
                    else if (source == "seashell")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)245, (byte)238);
                    }
                    else if (source == "sienna")
                    {
                        selectWindow = new PdfRgbColor((byte)160, (byte)82, (byte)45);
                    }
                    else if (source == "silver")
                    {
                        selectWindow = new PdfRgbColor((byte)192, (byte)192, (byte)192);
                    }
                    else if (source == "skyblue")
                    {
                        selectWindow = new PdfRgbColor((byte)135, (byte)206, (byte)235);
                    }
                    else if (source == "slateblue")
                    {
                        selectWindow = new PdfRgbColor((byte)106, (byte)90, (byte)205);
                    }
                    else if (source == "slategray")
                    {
                        selectWindow = new PdfRgbColor((byte)112, (byte)128, (byte)144);
                    }
                    else if (source == "slategrey")
                    {
                        selectWindow = new PdfRgbColor((byte)112, (byte)128, (byte)144);
                    }
                    else if (source == "snow")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)250, (byte)250);
                    }
                    else if (source == "springgreen")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)255, (byte)127);
                    }
                    else if (source == "steelblue")
                    {
                        selectWindow = new PdfRgbColor((byte)70, (byte)130, (byte)180);
                    }
                    else if (source == "tan")
                    {
                        selectWindow = new PdfRgbColor((byte)210, (byte)180, (byte)140);
                    }
                    else if (source == "teal")
                    {
                        selectWindow = new PdfRgbColor((byte)0, (byte)128, (byte)128);
                    }
                    else if (source == "thistle")
                    {
                        selectWindow = new PdfRgbColor((byte)216, (byte)191, (byte)216);
                    }
                    else if (source == "tomato")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)99, (byte)71);
                    }
                    else if (source == "turquoise")
                    {
                        selectWindow = new PdfRgbColor((byte)64, (byte)224, (byte)208);
                    }
                    else if (source == "violet")
                    {
                        selectWindow = new PdfRgbColor((byte)238, (byte)130, (byte)238);
                    }
                    else if (source == "wheat")
                    {
                        selectWindow = new PdfRgbColor((byte)245, (byte)222, (byte)179);
                    }
                    else if (source == "white")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)255, (byte)255);
                    }
                    else if (source == "whitesmoke")
                    {
                        selectWindow = new PdfRgbColor((byte)245, (byte)245, (byte)245);
                    }
                    else if (source == "yellow")
                    {
                        selectWindow = new PdfRgbColor((byte)255, (byte)255, (byte)0);
                    }
                    else if (source == "yellowgreen")
                    {
                        selectWindow = new PdfRgbColor((byte)154, (byte)205, (byte)50);
                    }
                }
            }

            // A fresh color object is built on every successful parse; the default and null pass
            // through as given.
            return selectWindow;
        }

        /// <summary>
        /// Parses a style declaration list into name/value pairs.
        /// </summary>
        internal static Dictionary<string, string> ParseStyle(string source)
        {
            // An empty source yields an empty dictionary, because its single empty segment is
            // skipped.
            Dictionary<string, string> destination = new Dictionary<string, string>();
            // Declarations are split on ';'. A trailing semicolon or a doubled ';' leaves an empty
            // segment, which the empty-key check skips.
            string[] commands = source.Split(new char[] { ';' });
            string keyName = "";

            for (int i = 0; i < commands.Length; i++)
            {
                // Splits on every ':', and only the part right after the first colon becomes the
                // value, so a value that itself contains a colon is cut at that colon. A non-empty
                // segment with no colon has no second part, and indexing it throws.
                string[] commandParts = commands[i].Split(new char[] { ':' });
                // Keys and values are trimmed, so "fill : red" and "fill:red" give the same entry.
                // Property names keep their case.
                keyName = commandParts[0].Trim();
                if (keyName != "")
                {
                    // A repeated property overwrites the earlier one, so the last declaration
                    // wins.
                    destination[keyName] = commandParts[1].Trim();
                }
            }

            return destination;
        }

        /// <summary>
        /// Parses a transform attribute into a matrix.
        /// </summary>
        internal static Mivoza.Pdf.Graphics.PdfMatrix GetTransform(XmlNode source, XmlName name)
        {
            // Null when the attribute is absent. Otherwise the result starts as a new matrix, and
            // each recognized command is applied to it in source order.
            Mivoza.Pdf.Graphics.PdfMatrix transform = null;

            string value = null;
            if (source.Attributes.TryGetValue(name, out value))
            {
                transform = new Mivoza.Pdf.Graphics.PdfMatrix();

                // Splitting on both parentheses alternates names and argument lists.
                // "translate(10,20) scale(2)" gives "translate", "10,20", " scale", "2"; the names
                // are trimmed below.
                string[] commands = value.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);

                // Steps through the entries in pairs, and a trailing name with no argument list is
                // ignored. Unrecognized names, such as skewX, skip their pair.
                for (int i = 0; i < commands.Length - 1; i += 2)
                {
                    string command = commands[i].Trim();

                    if (command == "translate")
                    {
                        string[] parameters = commands[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

                        double param0 = 0;
                        double.TryParse(parameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out param0);

                        // A missing second value leaves ty at 0, so "translate(5)" moves by 5
                        // along x only.
                        double param1 = 0;
                        if (parameters.Length > 1)
                        {
                            double.TryParse(parameters[1], NumberStyles.Float, CultureInfo.InvariantCulture, out param1);
                        }

                        transform.Translate(param0, param1);
                    }
                    else if (command == "rotate")
                    {
                        double angle = 0;
                        // The whole argument text is parsed as one number. "rotate(45)" gives 45,
                        // while "rotate(45 10 10)" fails and gives 0.
                        double.TryParse(commands[i + 1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out angle);

                        transform.Rotate(angle);
                    }
                    else if (command == "scale")
                    {
                        string[] parameters = commands[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

                        double param0 = 0;
                        double.TryParse(parameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out param0);

                        // A single value scales both axes, so "scale(2)" acts as scale(2, 2).
                        double param1 = param0;
                        if (parameters.Length > 1)
                        {
                            double.TryParse(parameters[1], NumberStyles.Float, CultureInfo.InvariantCulture, out param1);
                        }

                        transform.Scale(param0, param1);
                    }
                    else if (command == "matrix")
                    {
                        // Six values are read in the order a, b, c, d, e, f and passed as m11,
                        // m12, m21, m22, offsetX, offsetY. With fewer than six values the indexing
                        // throws.
                        string[] parameters = commands[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

                        double m11 = 0;
                        double.TryParse(parameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m11);

                        double m12 = 0;
                        double.TryParse(parameters[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m12);

                        double m21 = 0;
                        double.TryParse(parameters[2], NumberStyles.Float, CultureInfo.InvariantCulture, out m21);

                        double m22 = 0;
                        double.TryParse(parameters[3], NumberStyles.Float, CultureInfo.InvariantCulture, out m22);

                        double offsetX = 0;
                        double.TryParse(parameters[4], NumberStyles.Float, CultureInfo.InvariantCulture, out offsetX);

                        double offsetY = 0;
                        double.TryParse(parameters[5], NumberStyles.Float, CultureInfo.InvariantCulture, out offsetY);

                        transform.Multiply(new Mivoza.Pdf.Graphics.PdfMatrix(m11, m12, m21, m22, offsetX, offsetY));
                    }
                }
            }

            return transform;
        }

        /// <summary>
        /// Gets the style property value, inherited from the parent nodes when not set.
        /// </summary>
        internal static string GetStyleValue(XmlNode source, XmlName name)
        {
            //inherited value
            string value = "";
            // Collects properties from the node and its ancestors. Style and CSS entries are only
            // added when missing, so the nearest node that supplies a key wins.
            Dictionary<string, string> style = new Dictionary<string, string>();
            XmlName classAttrName = new XmlName("class");

            // Starts at the node itself, unlike the id lookups, which start at the parent.
            for (XmlNode currentNode = source; currentNode != null; currentNode = currentNode.ParentNode)
            {
                // The presentation attribute is written first and unconditionally, so on the same
                // node it beats inline style and CSS values, which only fill in missing keys. A
                // failed lookup sets value to null.
                if (currentNode.Attributes.TryGetValue(name, out value))
                {
                    style[name.Value] = value;
                }

                // For each node the order is the attribute, then the inline Style, then the class
                // rule, then the rule for the element name.
                Dictionary<string, string> nodeStyle = currentNode.Style;
                if (nodeStyle != null)
                {
                    foreach (string key in nodeStyle.Keys)
                    {
                        if (!style.ContainsKey(key))
                        {
                            style[key] = nodeStyle[key];
                        }
                    }
                }

                if (currentNode.Document.Css != null)
                {
                    //predefined values based on element class
                    string className = null;
                    // The document's Css map is keyed by ".class" and by element name. The whole
                    // class attribute is used as one key, so class="a b" looks up ".a b" rather
                    // than each class in turn.
                    if (currentNode.Attributes.TryGetValue(classAttrName, out className) && currentNode.Document.Css.ContainsKey("." + className))
                    {
                        Dictionary<string, string> classValues = currentNode.Document.Css["." + className];

                        foreach (string key in classValues.Keys)
                        {
                            if (!style.ContainsKey(key))
                            {
                                style[key] = classValues[key];
                            }
                        }
                    }

                    //predefined values based on element type
                    if (currentNode.Document.Css.ContainsKey(currentNode.Name.Value))
                    {
                        Dictionary<string, string> masterValues = currentNode.Document.Css[currentNode.Name.Value];

                        foreach (string key in masterValues.Keys)
                        {
                            if (!style.ContainsKey(key))
                            {
                                style[key] = masterValues[key];
                            }
                        }
                    }
                }

                // The walk stops at the first node where the property is known. Example: for a
                // path with style "stroke:blue" inside a group with fill="red", asking for fill
                // finds nothing on the path and returns "red" from the group.
                if (style.TryGetValue(name.Value, out value))
                {
                    break;
                }
            }

            // When no node supplies the property, the last failed lookup has left value null. It
            // becomes "", so callers can test Length or StartsWith without a null check.
            if (value == null)
            {
                value = "";
            }

            return value;
        }

        /// <summary>
        /// Converts an endpoint arc into radii, center, start angle and sweep angle.
        /// </summary>
        internal static double[] ConvertArcToCenter(Mivoza.Pdf.Graphics.PdfPoint startPoint, Mivoza.Pdf.Graphics.PdfPoint endPoint, double radiusX, double radiusY, double angle, bool largeArcFlag, bool sweepFlag)
        {
            // Result layout: radius X, radius Y, center X, center Y, start angle and sweep angle,
            // with both angles in degrees.
            var result = new double[6];
            double x1 = startPoint.X;
            double y1 = startPoint.Y;
            double x2 = endPoint.X;
            double y2 = endPoint.Y;
            // Half the start-to-end difference, rotated by the negative angle below, gives the
            // start point in a frame centered on the chord midpoint and aligned with the ellipse
            // axes.
            double half_dx = (x1 - x2) / 2.0;
            double half_dy = (y1 - y2) / 2.0;
            // The rotation angle arrives in degrees and is converted to radians for Math.Cos and
            // Math.Sin.
            double formulaAngle = angle * Math.PI / 180.0;
            double cos_phi = Math.Cos(formulaAngle);
            double sin_phi = Math.Sin(formulaAngle);

            double x1p = cos_phi * half_dx + sin_phi * half_dy;
            double y1p = -sin_phi * half_dx + cos_phi * half_dy;

            // Negative radii are taken by magnitude.
            radiusX = Math.Abs(radiusX);
            radiusY = Math.Abs(radiusY);

            double rxs = radiusX * radiusX;
            double rys = radiusY * radiusY;
            double x1ps = x1p * x1p;
            double y1ps = y1p * y1p;

            // A value above 1 means the ellipse is too small to reach both points, so both radii
            // grow by its square root until the ellipse just fits and the center lands on the
            // chord midpoint. Example: start (0,0), end (10,0), radii 2 and angle 0 give x1p = -5,
            // a check value of 6.25 and radii of 5.
            double radiiCheck = (x1ps / rxs) + (y1ps / rys);
            if (radiiCheck > 1)
            {
                radiusX = Math.Sqrt(radiiCheck) * radiusX;
                radiusY = Math.Sqrt(radiiCheck) * radiusY;
                rxs = radiusX * radiusX;
                rys = radiusY * radiusY;
            }

            // Equal flags take the negative root, which chooses which of the two possible centers
            // is used.
            double sign = (largeArcFlag == sweepFlag) ? -1 : 1;
            // Rounding after the radius scaling can push the numerator slightly below zero, so
            // negative values are clamped to 0 before the square root. In the example the
            // numerator is 625 - 0 - 625 = 0, so coef is 0.
            double coef = (rxs * rys - rxs * y1ps - rys * x1ps) / (rxs * y1ps + rys * x1ps);
            coef = coef < 0 ? 0 : coef;
            coef = sign * Math.Sqrt(coef);

            // This is the center in the rotated frame. Rotated back by the angle and shifted by
            // the chord midpoint, it becomes the returned center (tx, ty), which is (5, 0) in the
            // example.
            double cxp = coef * ((radiusX * y1p) / radiusY);
            double cyp = coef * (-(radiusY * x1p) / radiusX);
            double cx = (x1 + x2) / 2.0;
            double cy = (y1 + y2) / 2.0;
            double cxt = cxp * cos_phi - cyp * sin_phi;
            double cyt = cxp * sin_phi + cyp * cos_phi;
            double tx = cx + cxt;
            double ty = cy + cyt;

            // Vectors from the rotated center to the start and end points, not divided by the
            // radii. Their angles give the start angle and the sweep.
            double u1 = x1p - cxp;
            double u2 = y1p - cyp;
            double v1 = -x1p - cxp;
            double v2 = -y1p - cyp;

            double n = u1;
            double p = Math.Sqrt(u1 * u1 + u2 * u2);
            // Acos yields 0 to 180 degrees, and the sign of u2 picks the half, so the start angle
            // lies between -180 and 180. In the example u = (-5, 0), giving 180.
            double startAngle = (u2 < 0 ? -1.0 : 1.0) * (Math.Acos(n / p));
            startAngle = startAngle * 180.0 / Math.PI;

            n = Math.Sqrt((u1 * u1 + u2 * u2) * (v1 * v1 + v2 * v2));
            p = u1 * v1 + u2 * v2;

            // The sign of the cross product gives the turning direction. In the example v = (5,
            // 0), the dot product is -25 and the cross product 0, giving 180.
            double sweepAngle = ((u1 * v2 - u2 * v1) < 0 ? -1.0 : 1.0) * (Math.Acos(p / n));
            sweepAngle = sweepAngle * 180.0 / Math.PI;

            // The sweep flag fixes the direction. Without the flag a positive sweep is made
            // negative, so the example's 180 becomes -180; with the flag a negative sweep is made
            // positive.
            if (!sweepFlag && sweepAngle > 0)
            {
                sweepAngle -= 360.0;
            }
            else if (sweepFlag && sweepAngle < 0)
            {
                sweepAngle += 360;
            }

            // C# % keeps the sign of the left operand, so negative angles stay negative; -400
            // would become -40.
            sweepAngle %= 360;
            startAngle %= 360;

            result[0] = radiusX;
            result[1] = radiusY;
            result[2] = tx;
            result[3] = ty;
            result[4] = startAngle;
            result[5] = sweepAngle;

            return result;
        }
    }
}
