/*
 * Walks the object graph reachable from the catalog or from one page and returns the numbered
 * objects found, in a dictionary whose values are always true and that serves as a set. Both walks
 * use an explicit stack, so traversal is depth-first without recursion. Direct dictionaries and
 * arrays are opened and their values pushed; dictionary containers are recorded and then opened;
 * indirect objects typed CosContainer are recorded but not opened. SearchDirectory also refuses to
 * enter containers typed /Page or /Pages, and it replaces the page's /Type during the walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl {
    /// <summary>
    /// Represents PDF dictionary that can be fetched from container.
    /// </summary>
    internal class PdfCatalog : PdfCosDictionaryContainer
    {
        internal PdfCatalog() { }

        internal PdfCatalog(PdfCosDictionary dictionary) : base(dictionary) { }

        /// <summary>
        /// This catalog is pushed first. When its Type reads Cos, it is recorded and its entries
        /// are walked like any other container's.
        /// </summary>
        internal Dictionary<IPdfNumberedObject, bool> ProcessActivity()
        {
            Stack<PdfCosObject> pending = new Stack<PdfCosObject>();
            pending.Push(this);

            Dictionary<IPdfNumberedObject, bool> visited = new Dictionary<IPdfNumberedObject, bool>();

            while (pending.Count > 0)
            {
                PdfCosObject current = pending.Pop();
                switch (current.Type)
                {
                    // Indirect objects are recorded, but their contents are not pushed, so nothing
                    // inside them is reached from here.
                    case PdfCosObjectType.CosContainer:
                        PdfCosIndirectObject streamContainer = current as PdfCosIndirectObject;
                        if (!visited.ContainsKey(streamContainer))
                        {
                            visited[streamContainer] = true;
                        }

                        break;

                    case PdfCosObjectType.Cos:
                        PdfCosDictionaryContainer container = current as PdfCosDictionaryContainer;
                        // The visited check on pop is still needed alongside the check on push.
                        // The same container can be pushed twice from different parents before
                        // either copy is popped, and the second pop must not walk its keys again.
                        if (!visited.ContainsKey(container))
                        {
                            visited[container] = true;

                            string[] containerKeys = container.Keys;

                            for (int keyIndex =0;  keyIndex< (containerKeys.Length); keyIndex++)
                            {
                                current = container[containerKeys[keyIndex]];

                                switch (current.Type)
                                {
                                    // Direct arrays, dictionaries and indirect objects are pushed
                                    // without a visited check. Arrays and dictionaries are never
                                    // added to visited, so only containers stop repeated visits.
                                    // Values of any other type, such as names and numbers, are
                                    // dropped.
                                    case PdfCosObjectType.Array:
                                    case PdfCosObjectType.CosContainer:
                                    case PdfCosObjectType.Dictionary:
                                        pending.Push(current);
                                        break;

                                    case PdfCosObjectType.Cos:
                                        if (!visited.ContainsKey(current as PdfCosDictionaryContainer))
                                        {
                                            pending.Push(current);
                                        }
                                        break;

                                    default:
                                        break;
                                }
                            }
                        }

                        break;

                    // A direct dictionary is not recorded itself; only its values are examined,
                    // with the same push rules as for container keys.
                    case PdfCosObjectType.Dictionary:
                        PdfCosDictionary dictionary = current as PdfCosDictionary;
                        string[] dictionaryKeys = dictionary.Keys;

                        for (int entryIndex =0; entryIndex<(dictionaryKeys.Length); entryIndex++)
                        {
                            current = dictionary[dictionaryKeys[entryIndex]];

                            switch (current.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    pending.Push(current);
                                    break;

                                case PdfCosObjectType.Cos:
                                    if (!visited.ContainsKey(current as PdfCosDictionaryContainer))
                                    {
                                        pending.Push(current);
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                        break;

                    // Array items follow the same push rules. For an array holding a dictionary
                    // container, a name and a nested array, the container (if not yet visited) and
                    // the nested array are pushed, and the name is dropped.
                    case PdfCosObjectType.Array:
                        PdfCosArray array = current as PdfCosArray;
                        for (int itemIndex=0 ; itemIndex < (array.Length); itemIndex++)
                        {
                            current = array[itemIndex];

                            switch (current.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    pending.Push(current);
                                    break;

                                case PdfCosObjectType.Cos:
                                    if (!visited.ContainsKey(current as PdfCosDictionaryContainer))
                                    {
                                        pending.Push(current);
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            // Each key maps to true, so callers can treat the result as a set of reachable
            // numbered objects.
            return visited;
        }

        /// <summary>
        /// Example: take a page whose /Contents is an indirect object typed CosContainer, whose
        /// /Resources is a direct dictionary holding a /Font container, and whose /Parent is a
        /// /Pages container. The walk yields the indirect object and the font container. The
        /// /Parent node is popped but, being typed /Pages, is neither recorded nor opened.
        /// </summary>
        internal Dictionary<IPdfNumberedObject, bool> SearchDirectory(PdfCosDictionary page)
        {
            Stack<PdfCosObject> pending = new Stack<PdfCosObject>();
            pending.Push(page);

            // /Type is set to null for the walk so that the /Page and /Pages test below does not
            // halt the walk at the starting page when it is popped as a container.
            page[PdfNames.Type] = null;

            Dictionary<IPdfNumberedObject, bool> visited = new Dictionary<IPdfNumberedObject, bool>();

            while (pending.Count > 0)
            {
                PdfCosObject current = pending.Pop();
                switch (current.Type)
                {
                    case PdfCosObjectType.CosContainer:
                        PdfCosIndirectObject streamContainer = current as PdfCosIndirectObject;
                        if (!visited.ContainsKey(streamContainer))
                        {
                            visited[streamContainer] = true;
                        }

                        break;

                    case PdfCosObjectType.Cos:
                        PdfCosDictionaryContainer container = current as PdfCosDictionaryContainer;
                        // Containers typed /Page or /Pages are skipped whole, which keeps the walk
                        // out of other pages and page tree nodes. A missing /Type reads as the
                        // empty string, and such a container is walked.
                        string type = container.GetString("/Type", "");
                        if (type != "/Page" && type != "/Pages")
                        {
                            if (!visited.ContainsKey(container))
                            {
                                visited[container] = true;

                                string[] containerKeys = container.Keys;
                                int keyCount = containerKeys.Length;
                                int keyIndex = 0;
                                while (keyIndex < keyCount)
                                {
                                    current = container[containerKeys[keyIndex]];
                                    switch (current.Type)
                                    {
                                        case PdfCosObjectType.Array:
                                        case PdfCosObjectType.CosContainer:
                                        case PdfCosObjectType.Dictionary:
                                            pending.Push(current);
                                            break;

                                        case PdfCosObjectType.Cos:
                                            if (!visited.ContainsKey(current as PdfCosDictionaryContainer))
                                            {
                                                pending.Push(current);
                                            }
                                            break;

                                        default:
                                            break;
                                    }

                                    keyIndex = keyIndex + 1;
                                }
                            }
                        }
                        break;

                    case PdfCosObjectType.Dictionary:
                        PdfCosDictionary dictionary = current as PdfCosDictionary;
                        string[] dictionaryKeys = dictionary.Keys;

                        for (int entryIndex = 0; entryIndex < (dictionaryKeys.Length); entryIndex++)
                        {
                            current = dictionary[dictionaryKeys[entryIndex]];

                            switch (current.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    pending.Push(current);
                                    break;

                                case PdfCosObjectType.Cos:
                                    if (!visited.ContainsKey(current as PdfCosDictionaryContainer))
                                    {
                                        pending.Push(current);
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                        break;

                    case PdfCosObjectType.Array:
                        PdfCosArray array = current as PdfCosArray;
                        for (int itemIndex = 0; itemIndex < (array.Length); itemIndex++)
                        {
                            current = array[itemIndex];

                            switch (current.Type)
                            {
                                case PdfCosObjectType.Array:
                                case PdfCosObjectType.CosContainer:
                                case PdfCosObjectType.Dictionary:
                                    pending.Push(current);
                                    break;

                                case PdfCosObjectType.Cos:
                                    if (!visited.ContainsKey(current as PdfCosDictionaryContainer))
                                    {
                                        pending.Push(current);
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            // /Type is set back to /Page afterwards, whatever the page held before the walk.
            page[PdfNames.Type] = PdfNames.Page;

            return visited;
        }

    }
}
