/*
 * Holds display tree nodes and builds them from a PDF array of group dictionaries, label strings
 * and nested arrays. ToCosArray writes them back out as a flat array, and it mirrors the parsing.
 * A group followed by an array becomes a group with children, and a label string in first position
 * collects the items that follow it.
 */
namespace Mivoza.Pdf.Graphics.OptionalContent;

using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

public class PdfOptionalContentDisplayTreeNodeCollection : Collection<PdfOptionalContentDisplayTreeNode>
{
    public PdfOptionalContentDisplayTreeNodeCollection() { }

    internal PdfOptionalContentDisplayTreeNodeCollection(PdfCosArray array, PdfOptionalContentGroupList groups)
    {
        // This is where new nodes go. It starts as this collection and switches to a label node's
        // children when that label comes first.
        var parentCollection = this;
        PdfOptionalContentDisplayTreeNode parent = null;

        for (int a = 0; a < array.Length; a++)
        {
            // create optional content display structue node from group dictionary
            PdfCosDictionaryContainer container = array[a] as PdfCosDictionaryContainer;
            // A dictionary with no matching group is dropped and leaves parent unchanged.
            if (container != null)
            {
                PdfOptionalContentGroup group = groups.GetOptionalContentGroupForCosObject(container);
                if (group != null)
                {
                    parent = new PdfOptionalContentDisplayTreeNode(group);
                    parentCollection.Add(parent);
                }
            }

            // Create optional content display structure node from label.
            PdfCosString s = array[a] as PdfCosString;
            if (s != null)
            {
                parent = new PdfOptionalContentDisplayTreeNode(s.Value);
                parentCollection.Add(parent);

                // Set added parent to parent container.
                if (a == 0)
                {
                    parentCollection = parent.Nodes;
                }
            }

            // Create optional content display structure child nodes from child nodes arrays.
            PdfCosArray children = array[a] as PdfCosArray;
            // An array attaches to the node created most recently and replaces that node's
            // children. If no node has been created yet, the array is ignored. The array [G1 [G2
            // G3]] gives G1 with children G2 and G3.
            if (children != null && parent != null)
            {
                parent.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(children, groups);
            }
        }
    }

    protected override void InsertItem(int index, PdfOptionalContentDisplayTreeNode newItem)
    {
        // Inserting a node that is already present is silently ignored. The node class does not
        // override Equals, so IndexOf compares by reference.
        if (IndexOf(newItem) == -1)
        {
            base.InsertItem(index, newItem);
        }
    }

    protected override void SetItem(int index, PdfOptionalContentDisplayTreeNode newItem)
    {
        // Only insertion filters out duplicates, and replacing an item by index goes straight to
        // the base.
        base.SetItem(index, newItem);
    }

    protected override void RemoveItem(int index)
    {
        base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
        base.ClearItems();
    }

    internal PdfCosArray ToCosArray()
    {
        PdfCosArray result = new PdfCosArray();
        // Splices each node's items into one array. A group node therefore adds its dictionary and
        // then its child array at the same level.
        for (int i = 0; i < Count; i++)
        {
            PdfCosArray arr = this[i].ToCosItems();
            for (int j = 0; j < arr.Length; j++)
            {
                result.Add(arr[j]);
            }
        }
        return result;
    }
}
