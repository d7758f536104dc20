/*
 * Reads and reshapes PDF form-field dictionaries and turns them into field objects. AddFields
 * walks a field array recursively and hands each terminal field dictionary to CreateField, which
 * picks a field class from /FT and the /Ff flag bits through GetFieldType. GetFullField flattens a
 * field by pulling missing attributes and name parts from its ancestors, while SplitFullName does
 * the reverse and builds a parent chain from a dotted name. SplitWidget separates a merged
 * field/widget dictionary into a field and a child widget. GetDefaultAppearance, FindFont and
 * GetScriptFont resolve inherited appearance text and fonts, with GetScriptFont using a
 * caller-supplied dictionary as a font cache keyed "Font:" plus a name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Forms;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Every helper is static and no member keeps instance state, so the public constructor creates
    /// an object with nothing to use.
    /// </summary>
    internal class PdfFieldUtility
    {
        #region Contructors
        public PdfFieldUtility()
        {
        }
        #endregion


        #region Internal methods
        /// <summary>
        /// Returns the widget annotation for a field dictionary. A dictionary with no /Kids,
        /// /Subtype /Widget and no /FT is returned as is. Any other dictionary gets a new /Widget
        /// annotation as the only entry of a fresh /Kids array, which replaces any earlier /Kids,
        /// and the widget keys are moved from the field to it.
        /// </summary>
        internal static PdfCosDictionary SplitWidget(PdfCosDictionary lineArray)
        {
            // Widget annotation dictionary cannot contain field dictionary keys (some annotations may contain the same keys - e.g. FT key for signature field - need to move them first)
            string startLine = lineArray.GetString("/Subtype", "");
            // Both values are read before any key is moved, so the test below sees the dictionary
            // as the caller passed it.
            string cosFunction = lineArray.GetString("/FT", "");

            PdfCosDictionaryContainer widgetAnnot = null;
            PdfCosArray kidsArray = lineArray[PdfNames.Kids] as PdfCosArray;

            // it means that widget annotation dictionary has already been reordered
            if (kidsArray == null && startLine == "/Widget" && cosFunction == "")
            {
                widgetAnnot = lineArray as PdfCosDictionaryContainer;
            }
            else
            {
                kidsArray = new PdfCosArray();
                lineArray[PdfNames.Kids] = kidsArray;

                widgetAnnot = new PdfCosDictionaryContainer();
                widgetAnnot[PdfNames.Type] = PdfNames.Annot;
                widgetAnnot[PdfNames.Subtype] = PdfNames.Widget;
                // The back link lets inherited lookups such as GetDefaultAppearance and FindFont
                // climb from the widget to the field.
                widgetAnnot[PdfNames.Parent] = lineArray;
                kidsArray.Add(widgetAnnot);

                // MoveKey overwrites on the destination, so a /Type or /Subtype already on the
                // field replaces the /Annot and /Widget values set just above.
                MoveKey("/Type", lineArray, widgetAnnot);
                MoveKey("/Subtype", lineArray, widgetAnnot);
                MoveKey("/Rect", lineArray, widgetAnnot);
                MoveKey("/AP", lineArray, widgetAnnot);
                MoveKey("/AA", lineArray, widgetAnnot);
                MoveKey("/AS", lineArray, widgetAnnot);
                MoveKey("/F", lineArray, widgetAnnot);
                MoveKey("/MK", lineArray, widgetAnnot);
                MoveKey("/BS", lineArray, widgetAnnot);
                // Keys not in this list, such as /FT, /T, /V or /DA, stay on the field dictionary.
                MoveKey("/P", lineArray, widgetAnnot);
            }

            return widgetAnnot;
        }

        /// <summary>
        /// Moves one entry from the source to the destination by assigning null on the source. When
        /// the key is absent nothing changes, and any value the destination already holds is kept.
        /// </summary>
        private static void MoveKey(string valueModel, PdfCosDictionary part, PdfCosDictionary recreateTabPage)
        {
            PdfCosObject shortKeyWindow = part[valueModel];
            if (shortKeyWindow != null)
            {
                part[valueModel] = null;
                recreateTabPage[valueModel] = shortKeyWindow;
            }
        }


        /// <summary>
        /// Returns the first non-empty /DA found on the dictionary or its ancestors, or "" when
        /// none has one. For example, a widget without /DA whose parent field has "/Helv 0 Tf 0 g"
        /// returns that parent string.
        /// </summary>
        internal static string GetDefaultAppearance(PdfCosDictionary lineArray)
        {
            PdfCosDictionary parent = lineArray[PdfNames.Parent] as PdfCosDictionary;
            string revertClipboard = lineArray.GetString("/DA", "");

            // The loop ends at the first non-empty value, so a nearer /DA always wins over one
            // higher in the tree.
            while (revertClipboard == "" && parent != null)
            {
                revertClipboard = parent.GetString("/DA", "");
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }

            return revertClipboard;
        }


        /// <summary>
        /// Resolves a font dictionary for a resource name in three stages. First comes the widget's
        /// normal appearance resources. Next, for the name, then "/Helv", then "/Helvetica", it
        /// searches /DR font resources up the parent chain. Last, it builds a standard Type1 font
        /// dictionary for a few known names. Returns null when all three stages fail.
        /// </summary>
        internal static PdfCosDictionary FindFont(PdfCosDictionary lineArray, string containersAssembly)
        {
            PdfCosDictionary newBackgroundWindow = null;

            // first look at widget annotation
            PdfCosDictionary ap = lineArray[PdfNames.AP] as PdfCosDictionary;
            if (ap != null)
            {
                PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;

                if (n != null)
                {
                    PdfCosDictionary resources = n[PdfNames.Resources] as PdfCosDictionary;

                    if (resources != null)
                    {
                        PdfCosDictionary font = resources[PdfNames.Font] as PdfCosDictionary;

                        if (font != null)
                        {
                            // Only the exact requested name is tried here; the substitute names
                            // apply only to the /DR search below.
                            newBackgroundWindow = font[containersAssembly] as PdfCosDictionary;
                        }
                    }
                }
            }


            // Order matters: the requested name is searched through every ancestor before "/Helv"
            // is tried at all, and "/Helvetica" is tried last.
            string[] namePartIndex = new string[] { containersAssembly, "/Helv", "/Helvetica" };

            for (int i = 0; i != namePartIndex.Length; i++)
            {
                // Each candidate name restarts the climb at the dictionary itself.
                PdfCosDictionary current = lineArray;

                // Once a font is found, this guard and the break below skip every remaining
                // candidate name.
                if (newBackgroundWindow == null)
                {
                    while (current != null)
                    {
                        PdfCosDictionary reason = current[PdfNames.DR] as PdfCosDictionary;
                        if (reason != null)
                        {
                            PdfCosDictionary font = reason[PdfNames.Font] as PdfCosDictionary;

                            if (font != null)
                            {
                                // A later ancestor with /DR replaces a null result but never a
                                // found font, because the inner loop breaks as soon as one is set.
                                newBackgroundWindow = font.GetContainer(namePartIndex[i], null);
                            }
                        }

                        if (newBackgroundWindow != null)
                        {
                            break;
                        }

                        current = current[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (newBackgroundWindow != null)
                {
                    break;
                }
            }


            // The fallback looks only at the requested name. For example, an unresolved "/Cour"
            // becomes a Courier Type1 font, while "/ZaDb" or any name not listed returns null.
            if (newBackgroundWindow == null)
            {
                switch (containersAssembly)
                {
                    case "/Arial":
                    case "/ArialMT":
                    case "/Helv":
                    case "/Helvetica":
                        // The created dictionary is returned without being added to any resource
                        // dictionary.
                        newBackgroundWindow = new PdfCosDictionaryContainer();
                        newBackgroundWindow[PdfNames.Type] = PdfNames.Font;
                        newBackgroundWindow[PdfNames.Subtype] = PdfNames.Type1;
                        newBackgroundWindow[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        newBackgroundWindow[PdfNames.BaseFont] = PdfNames.Helvetica;
                        break;

                    case "/Courier":
                    case "/Cour":
                        newBackgroundWindow = new PdfCosDictionaryContainer();
                        newBackgroundWindow[PdfNames.Type] = PdfNames.Font;
                        newBackgroundWindow[PdfNames.Subtype] = PdfNames.Type1;
                        newBackgroundWindow[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        newBackgroundWindow[PdfNames.BaseFont] = PdfNames.Courier;
                        break;
                }
            }


            return newBackgroundWindow;
        }


        /// <summary>
        /// Builds a detached copy of a field with inherited attributes filled in and /T set to the
        /// full dotted name. For a widget with /T "city" under "address" under "form", the copy's
        /// /T is "form.address.city". Returns null for null input or when no /FT is found on the
        /// field or on any ancestor it visits.
        /// </summary>
        internal static PdfCosDictionary GetFullField(PdfCosDictionary lineArray)
        {
            if (lineArray == null)
            {
                return null;
            }


            // merge all field attributes

            PdfCosDictionaryContainer lineArraySave = new PdfCosDictionaryContainer(lineArray);
            // The copy gets no /Parent, so the merged result does not lead back into the original
            // hierarchy.
            lineArraySave[PdfNames.Parent] = null;

            string sectionEnd = lineArray.GetString("/T", "");
            string positionInBytes = lineArray.GetString("/FT", "");

            PdfCosDictionary parent = lineArray[PdfNames.Parent] as PdfCosDictionary;
            while (parent != null)
            {
                // Read Field type from parent
                if (positionInBytes == "")
                {
                    // /FT is read before the /T check, so a nameless ancestor can still supply the
                    // type even though the walk stops there.
                    positionInBytes = parent.GetString("/FT", "");
                }

                string sIndexStr = parent.GetString("/T", "");
                if (sIndexStr == "")
                {
                    // An ancestor without /T ends the walk, so neither its other attributes nor
                    // anything above it are merged.
                    break;
                }

                // Read Field type from parent
                if (positionInBytes == "")
                {
                    positionInBytes = parent.GetString("/FT", "");
                }

                // Each ancestor's name is prepended. A child with an empty /T takes the parent's
                // name alone, so "" under "name" gives "name", not "name.".
                sectionEnd = sectionEnd != "" ? (sIndexStr + "." + sectionEnd) : sIndexStr;

                // /Kids and /Parent are skipped so the copy does not take on the ancestor's place
                // in the tree.
                string[] copyKeys = parent.Keys;
                foreach (string key in copyKeys)
                {
                    if (key != "/Kids" &&
                        key != "/Parent")
                    {
                        // Only missing keys are filled, so the nearest definition of an attribute
                        // wins as the walk moves upward.
                        if (lineArraySave[key] == null)
                        {
                            // Copy only missing attributes into the child (because the child can contain its own properties which we can't override by parent)
                            lineArraySave[key] = parent[key].Clone();
                        }
                        else if (key == "/AA" || parent[PdfNames.AA] != null) // this case is really special - AA key can be contained in both child and parent and we need to 'merge' them ...
                        {
                            // The merge writes the parent's action entries into the copy's /AA,
                            // and entries with the same name are replaced by the parent's clone.
                            // Unlike other keys, a higher ancestor's /AA entry therefore overrides
                            // a nearer one.
                            PdfCosDictionary aa = lineArraySave[PdfNames.AA] as PdfCosDictionary;

                            if (aa == null)
                            {
                                aa = new PdfCosDictionary();
                            }

                            PdfCosDictionary aaParent = parent[PdfNames.AA] as PdfCosDictionary;
                            string[] aaKeys = aaParent.Keys;

                            foreach (string aaKey in aaKeys)
                            {
                                aa[aaKey] = aaParent[aaKey].Clone();
                            }

                            // An empty merged /AA is not written back.
                            if (aa.Count > 0)
                            {
                                lineArraySave[PdfNames.AA] = aa;
                            }
                        }
                    }
                }

                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }


            // Only a dictionary with a resolved field type is returned, with /T replaced by the
            // dotted name built above.
            if (positionInBytes != "")
            {
                string genId = sectionEnd.ToString();
                lineArraySave[PdfNames.T] = new PdfCosString(genId);
            }
            else
            {
                lineArraySave = null;
            }

            return lineArraySave;
        }


        /// <summary>
        /// Walks a /Fields or /Kids array and adds one field object per terminal field dictionary.
        /// Entries that are not dictionaries are ignored. A dictionary is terminal when it has no
        /// kids, or when its first kid is a /Widget without /T, meaning its kids are widgets of the
        /// same field rather than child fields.
        /// </summary>
        internal static void AddFields(PdfCosArray leftPattern, PdfFieldCollection rightPattern)
        {
            for (int i = 0; i < leftPattern.Length; i++)
            {
                PdfCosDictionary part = leftPattern[i] as PdfCosDictionary;

                if (part != null)
                {
                    PdfCosArray cc = part[PdfNames.Kids] as PdfCosArray;

                    // Is the child? - test if the child is widget dictionary of 'hybrid' field
                    bool containsChildByte = cc != null && cc.Length > 0;
                    if (containsChildByte)
                    {
                        // Only the first kid is examined; the remaining kids are assumed to be of
                        // the same kind.
                        PdfCosDictionary describeContext = cc[0] as PdfCosDictionary;
                        string subtype = describeContext.GetString("/Subtype", "");
                        string sInfoType = describeContext.GetString("/T", "");

                        if (subtype == "/Widget" && sInfoType.Length == 0)
                        {
                            containsChildByte = false;
                        }
                    }

                    // Children are fields - process them recursively
                    if (containsChildByte)
                    {
                        // Child fields are added through recursion into the same collection, so a
                        // nested tree ends up as one flat list of terminal fields.
                        AddFields(cc, rightPattern);
                    }
                    else
                    {
                        // Create the field from this single dictionary
                        PdfField template = CreateField(part, false);

                        rightPattern.AddInternal(template);
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds a field hierarchy from a dotted /T. For "a.b.c" the dictionary keeps /T "c",
        /// gets a new parent with /T "b", which gets a new parent with /T "a", and the top "a"
        /// dictionary is returned. The new dictionaries hold only /T and /Kids.
        /// </summary>
        internal static PdfCosDictionary SplitFullName(PdfCosDictionary lineArray)
        {
            string positionInBytes = lineArray.GetString("/T", "");


            // create parent fields from the parts of the dotted name
            string[] localIndex = positionInBytes.Split(new char[] { '.' });

            PdfCosDictionary movedLineArray = lineArray;
            // With no dot, Split yields one element, so /T is rewritten with the same value, the
            // loop does not run, and the dictionary itself is returned.
            lineArray[PdfNames.T] = new PdfCosString(localIndex[localIndex.Length - 1]);

            for (int i = localIndex.Length - 2; i >= 0; i--)
            {
                PdfCosDictionaryContainer newPartArray = new PdfCosDictionaryContainer();
                newPartArray[PdfNames.T] = new PdfCosString(localIndex[i]);

                // Any earlier /Parent on the dictionary is overwritten when the name contains a
                // dot.
                movedLineArray[PdfNames.Parent] = newPartArray;

                PdfCosArray kidsArray = new PdfCosArray();
                kidsArray.Add(movedLineArray);
                newPartArray[PdfNames.Kids] = kidsArray;

                movedLineArray = newPartArray;
            }


            return movedLineArray;
        }


        /// <summary>
        /// Creates the field object that matches the dictionary's /FT and /Ff. The name passed in
        /// is the dictionary's own /T, so callers get a dotted name only if /T already holds one,
        /// as in the output of GetFullField. isBody is passed unchanged to each typed constructor.
        /// </summary>
        internal static PdfField CreateField(PdfCosDictionary lineArray, bool isBody)
        {
            string cosFunction = lineArray.GetString("/FT", "");
            int fillingInBytes = lineArray.GetInt("/Ff", 0);
            PdfFieldType fieldType = GetFieldType(cosFunction, fillingInBytes);

            string positionInBytes = lineArray.GetString("/T", "");
            PdfField field = null;

            switch (fieldType)
            {
                case PdfFieldType.TextBox:
                    field = new PdfTextBoxField(positionInBytes, lineArray, isBody);
                    break;

                case PdfFieldType.PushButton:
                    field = new PdfPushButtonField(positionInBytes, lineArray, isBody);
                    break;

                case PdfFieldType.CheckBox:
                    field = new PdfCheckBoxField(positionInBytes, lineArray, isBody);
                    break;

                case PdfFieldType.RadioButton:
                    field = new PdfRadioButtonField(positionInBytes, lineArray, isBody);
                    break;

                case PdfFieldType.ComboBox:
                    field = new PdfComboBoxField(positionInBytes, lineArray, isBody);
                    break;

                case PdfFieldType.ListBox:
                    field = new PdfListBoxField(positionInBytes, lineArray, isBody);
                    break;

                case PdfFieldType.Signature:
                    field = new PdfSignatureField(positionInBytes, lineArray, isBody);
                    break;

                case PdfFieldType.Unknown:
                    // An unrecognised or missing /FT yields a bare PdfField built from the name
                    // alone; the dictionary is not passed on.
                    field = new PdfField(positionInBytes);
                    break;
            }


            return field;
        }


        /// <summary>
        /// Maps /FT plus /Ff flag bits to a field kind. The tests for one /FT value exclude each
        /// other, so at most one assignment happens and the order of the checks does not affect the
        /// result.
        /// </summary>
        private static PdfFieldType GetFieldType(string cosFunction, int fillingInBytes)
        {
            PdfFieldType fieldType = PdfFieldType.Unknown;

            if (cosFunction == "/Tx")
            {
                fieldType = PdfFieldType.TextBox;
            }

            // For /Btn, Ff 65536 (1 << 16) gives PushButton. Ff 98304 (both 1 << 16 and 1 << 15)
            // also gives PushButton, because the radio test requires the push bit to be clear.
            if (cosFunction == "/Btn" && (fillingInBytes & (1 << 16)) == 1 << 16)
            {
                fieldType = PdfFieldType.PushButton;
            }

            // For /Btn, Ff 0 gives CheckBox and Ff 32768 (1 << 15 alone) gives RadioButton.
            if (cosFunction == "/Btn" && (fillingInBytes & (1 << 16)) != 1 << 16 && (fillingInBytes & (1 << 15)) != 1 << 15)
            {
                fieldType = PdfFieldType.CheckBox;
            }

            if (cosFunction == "/Btn" && (fillingInBytes & (1 << 16)) != 1 << 16 && (fillingInBytes & (1 << 15)) == 1 << 15)
            {
                fieldType = PdfFieldType.RadioButton;
            }

            // For /Ch, Ff 131072 (1 << 17) gives ComboBox and any value without that bit gives
            // ListBox.
            if (cosFunction == "/Ch" && (fillingInBytes & (1 << 17)) == 1 << 17)
            {
                fieldType = PdfFieldType.ComboBox;
            }

            if (cosFunction == "/Ch" && (fillingInBytes & (1 << 17)) != 1 << 17)
            {
                fieldType = PdfFieldType.ListBox;
            }

            if (cosFunction == "/Sig")
            {
                fieldType = PdfFieldType.Signature;
            }

            return fieldType;
        }


        /// <summary>
        /// Returns a font that can show the given text, choosing by the script class
        /// TextLayoutUtility reports for it. Empty text, or a class not handled below, returns the
        /// input font unchanged. Substitute fonts are stored in the supplied dictionary so later
        /// calls sharing the same dictionary reuse them.
        /// </summary>
        internal static PdfFont GetScriptFont(PdfFont radialPattern, string designSettings, Dictionary<string, object> ariaText)
        {
            PdfFont font = radialPattern;

            // mapping from standard fonts to TrueType fonts for Japanese/Korean/etc. languages
            if (!string.IsNullOrEmpty(designSettings))
            {
                int buildLayoutModel = TextLayoutUtility.GetScriptClass(designSettings);

                switch (buildLayoutModel)
                {
                    case 1:
                        if (radialPattern is PdfStandardFont standardFont)
                        {
                            // Standard faces not listed below default to Arial.
                            string fontName = "Arial";

                            switch (standardFont.FontFace)
                            {
                                case PdfStandardFontFace.Helvetica:
                                    fontName = "Arial";
                                    break;

                                case PdfStandardFontFace.Courier:
                                    fontName = "Courier New";
                                    break;

                                case PdfStandardFontFace.TimesRoman:
                                    fontName = "Times New Roman";
                                    break;
                            }

                            // check the cache first		
                            if (ariaText.ContainsKey("Font:" + fontName))
                            {
                                font = ariaText["Font:" + fontName] as PdfTrueTypeFont;
                            }
                            else
                            {
                                // If the TrueType font is not installed, nothing is cached and the
                                // input font is returned.
                                Stream fontStream = TrueTypeFontProgram.FindInstalledFont(fontName, 0);
                                if (fontStream != null)
                                {
                                    font = new PdfTrueTypeFont(fontStream, 10, true, true);
                                    // The size is copied only when the font is created; a later
                                    // cache hit returns the stored font at the size it was created
                                    // with.
                                    font.Size = radialPattern.Size;

                                    // add to the cache
                                    fontStream = null;
                                    ariaText["Font:" + fontName] = font;
                                }
                            }
                        }
                        else
                        {
                            PdfTrueTypeFont trueTypeFont = radialPattern as PdfTrueTypeFont;
                            // TrueType fonts that are not simple, and font types other than
                            // standard and TrueType, are returned unchanged for this class.
                            if (trueTypeFont != null && trueTypeFont.IsSimpleFont)
                            {
                                // check the cache first
                                if (ariaText.ContainsKey("Font:" + trueTypeFont.UntaggedBaseFont))
                                {
                                    font = ariaText["Font:" + trueTypeFont.UntaggedBaseFont] as PdfTrueTypeFont;
                                    // This break leaves the switch, so no composite copy is made
                                    // when one is already cached for the base font name.
                                    break;
                                }

                                font = trueTypeFont.ToCompositeFont(); // make a copy - we don't want to change originals

                                // add to the cache
                                ariaText["Font:" + trueTypeFont.UntaggedBaseFont] = font;
                            }
                        }
                        break;

                    case 2:
                        // check the cache first
                        if (radialPattern.Encoding != null && radialPattern.Encoding is PdfIdentityHEncoding)
                        {
                            font = radialPattern;
                        }
                        else
                        {
                            if (ariaText.ContainsKey("Font:HanyangSystemsGothicMedium"))
                            {
                                font = ariaText["Font:HanyangSystemsGothicMedium"] as CjkStandardFont;
                            }
                            else
                            {
                                // The CJK font takes the input font's size only on creation; cache
                                // hits keep that first size.
                                font = new CjkStandardFont(CjkFontFace.parentSession, radialPattern.Size);

                                // add to the cache
                                ariaText["Font:HanyangSystemsGothicMedium"] = font;
                            }
                        }

                        break;

                    case 4:
                        // check the cache first
                        if (radialPattern.Encoding != null && radialPattern.Encoding is PdfIdentityHEncoding)
                        {
                            font = radialPattern;
                        }
                        else
                        {
                            if (ariaText.ContainsKey("Font:KozMinProVIRegular"))
                            {
                                font = ariaText["Font:KozMinProVIRegular"] as CjkStandardFont;
                            }
                            else
                            {
                                // Uses the same pattern as the case above with a different face
                                // and cache key, so each of these cases keeps its own single
                                // cached font.
                                font = new CjkStandardFont(CjkFontFace.versionInstance, radialPattern.Size);

                                // add to the cache
                                ariaText["Font:KozMinProVIRegular"] = font;
                            }
                        }
                        break;

                    case 3:
                        // check the cache first
                        if (radialPattern.Encoding != null && radialPattern.Encoding is PdfIdentityHEncoding)
                        {
                            font = radialPattern;
                        }
                        else
                        {
                            if (ariaText.ContainsKey("Font:SinoTypeSongLight"))
                            {
                                font = ariaText["Font:SinoTypeSongLight"] as CjkStandardFont;
                            }
                            else
                            {
                                // As in the other CJK cases, one font per cache key is created and
                                // then reused for every later call that shares the dictionary.
                                font = new CjkStandardFont(CjkFontFace.activeWindow, radialPattern.Size);

                                // add to the cache
                                ariaText["Font:SinoTypeSongLight"] = font;
                            }
                        }
                        break;
                }
            }

            return font;
        }
        #endregion
    }
}
