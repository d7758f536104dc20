/*
 * Produces a copy of a page dictionary that can be changed without touching the source's top-level
 * entries or its Annots and Contents arrays. CopyPage first shallow-copies the dictionary, then
 * puts fresh Annots and Contents arrays into that copy. The values inside are shared with the
 * source rather than duplicated.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    internal class PageDictionaryCopier
    {
        public PageDictionaryCopier()
        {
        }

        /// <summary>
        /// Order matters here: the copy must be made before the two array steps, because they write
        /// the new arrays back into the dictionary they are given, which would otherwise be the
        /// caller's.
        /// </summary>
        internal static PdfCosDictionary CopyPage(PdfCosDictionary contentStreamContainer)
        {
            contentStreamContainer = CopyDictionary(contentStreamContainer);
            CopyAnnotations(contentStreamContainer);
            CopyContents(contentStreamContainer);
            return contentStreamContainer;
        }

        internal static PdfCosDictionary CopyDictionary(PdfCosDictionary entity)
        {
            // The copy keeps the container subtype, so it is still a PdfCosDictionaryContainer
            // when the source is one, and entries are assigned by reference, not cloned.
            PdfCosDictionary d = entity is PdfCosDictionaryContainer ? new PdfCosDictionaryContainer() : new PdfCosDictionary();
            foreach (KeyValuePair<PdfCosName, PdfCosObject> i in entity.Items)
            {
                d[i.Key] = i.Value;
            }
            return d;
        }

        internal static void CopyAnnotations(PdfCosDictionary containerEntity)
        {
            PdfCosArray arrayEntity = containerEntity[PdfNames.Annots] as PdfCosArray;

            // Entries that are neither a dictionary nor a PdfCosIndirectReference reference are dropped from
            // the new array.
            if(arrayEntity!=null)
            {
                PdfCosArray array = new PdfCosArray();
                for (int i = 0; i < arrayEntity.Length; i++)
                {
                    PdfCosDictionary entity = arrayEntity[i] as PdfCosDictionary;
                    if (entity != null)
                    {
                        // Direct annotation dictionaries get their own shallow copy, while
                        // indirect references are kept as the same reference and so still point at
                        // the shared object.
                        entity = CopyDictionary(entity);
                        array.Add(entity);
                    }
                    else
                    {
                        PdfCosIndirectReference entityReference= arrayEntity[i] as PdfCosIndirectReference;
                        if (entityReference != null)
                        {
                            array.Add(entityReference);
                        }
                    }
                }
                containerEntity[PdfNames.Annots] = array;
            }
        }

        internal static void CopyContents(PdfCosDictionary containerEntity)
        {
            // Only the array form is replaced, so a single stream value stays shared with the
            // source, and the new array holds the same stream objects.
            PdfCosArray arrayEntity = containerEntity[PdfNames.Contents] as PdfCosArray;

            if (arrayEntity != null)
            {
                PdfCosArray array = new PdfCosArray();
                for (int i = 0; i < arrayEntity.Length; i++)
                {
                     array.Add(arrayEntity[i]);
                }
                containerEntity[PdfNames.Contents] = array;
            }
        }
    }
}
