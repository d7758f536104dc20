namespace Mivoza.Pdf.Graphics.OptionalContent;

using Mivoza.Pdf.Core.Cos;

/// <summary>
/// Root of the tree that tells viewers how to list and label the optional content groups.
/// </summary>
public class PdfOptionalContentDisplayTree
{
    private PdfOptionalContentDisplayTreeNodeCollection nodes;

    public PdfOptionalContentDisplayTree()
    {
        nodes = new PdfOptionalContentDisplayTreeNodeCollection();
    }

    internal PdfOptionalContentDisplayTree(PdfCosArray array, PdfOptionalContentGroupList groups) : this()
    {
        // Holds the last group or label node added, so that a following array becomes its
        // children.
        PdfOptionalContentDisplayTreeNode parent = null;

        for (int a = 0; a < array.Length; a++)
        {
            // Get dictionary that represents optional content group.
            PdfCosDictionaryContainer container = array[a] as PdfCosDictionaryContainer;
            if (container != null)
            {
                // Get optional content group with specified dictionary.
                PdfOptionalContentGroup group = groups.GetOptionalContentGroupForCosObject(container);
                // Dictionaries that match no known group are dropped, and parent keeps its
                // previous value.
                if (group != null)
                {
                    parent = new PdfOptionalContentDisplayTreeNode(group);
                    this.nodes.Add(parent);
                }
            }

            // Get node label string.
            PdfCosString s = array[a] as PdfCosString;
            if (s != null)
            {
                parent = new PdfOptionalContentDisplayTreeNode(s.Value);
                this.nodes.Add(parent);
            }

            // Get child nodes array.
            PdfCosArray children = array[a] as PdfCosArray;
            if (children != null)
            {
                // An array that comes before any group or label has no node to attach to.
                if (parent != null)
                {
                    // If parent exist assign child nodes.
                    parent.Nodes = new PdfOptionalContentDisplayTreeNodeCollection(children, groups);
                }
                else
                {
                    // If parent doesn't exist create child nodes and if at least one child created assign to root.
                    var orphanNodes = new PdfOptionalContentDisplayTreeNodeCollection(children, groups);
                    if (orphanNodes.Count > 0)
                    {
                        // Only the first node built from an orphan array is kept; any others are
                        // discarded.
                        this.nodes.Add(orphanNodes[0]);
                    }
                }
            }
        }
    }

    public PdfOptionalContentDisplayTreeNodeCollection Nodes => nodes;

    /// <summary>
    /// The root nodes are flattened into a single array, with no wrapper around them.
    /// </summary>
    internal PdfCosArray ToCosArray()
    {
        return nodes.ToCosArray();
    }
}
