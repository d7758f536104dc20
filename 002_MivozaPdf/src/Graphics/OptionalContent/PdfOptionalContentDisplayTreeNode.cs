/*
 * A display tree node is either a label or an optional content group, never both, and it owns a
 * collection of child nodes. ToCosItems turns a node into array items that the parent collection
 * splices into its own array. The nesting of the output therefore depends on which kind of node it
 * is.
 */
namespace Mivoza.Pdf.Graphics.OptionalContent;

using System;
using Mivoza.Pdf.Core.Cos;

public class PdfOptionalContentDisplayTreeNode
{
    private string label;
    private PdfOptionalContentGroup group;
    private PdfOptionalContentDisplayTreeNodeCollection nodes;

    public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group)
    {
        // Assigning through the setter means a null group throws ArgumentNullException.
        Group = group;
        label = null;
        nodes = new PdfOptionalContentDisplayTreeNodeCollection();
    }

    public PdfOptionalContentDisplayTreeNode(string label)
    {
        Label = label;
        group = null;
        nodes = new PdfOptionalContentDisplayTreeNodeCollection();
    }

    public string Label
    {
        get { return label; }
        set
        {
            // Setting a label clears the group, so the node stays a single kind.
            if (value == null)
            {
                throw new ArgumentNullException("Label");
            }
            label = value;
            group = null;
        }
    }

    public PdfOptionalContentGroup Group
    {
        get { return group; }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("Group");
            }
            // Assigning a group drops any label that was set.
            group = value;
            label = null;

        }
    }

    public PdfOptionalContentDisplayTreeNodeCollection Nodes
    {
        get { return nodes; }
        // The internal setter lets parsing replace the whole child collection at once.
        internal set { nodes = value; }
    }

    /// <summary>
    /// Returns items rather than one element. A group node yields its dictionary, then one array of
    /// its children if it has any. A label with children yields one array that starts with the
    /// label string, followed by the children's items. A childless label yields only the string.
    /// For example, group G with child group C gives G followed by [C].
    /// </summary>
    internal PdfCosArray ToCosItems()
    {
        PdfCosArray result = new PdfCosArray();

        if (group != null)
        {
            // If group set use it.
            result.Add(group.CosDictionary);

            if (nodes.Count > 0)
            {
                result.Add(nodes.ToCosArray());
            }
        }
        else if (nodes.Count > 0)
        {
            // Create unnamed node.
            PdfCosArray node = new PdfCosArray();
            node.Add(new PdfCosString(label));

            // Add child nodes.
            var children = nodes.ToCosArray();
            for (int a = 0; a < children.Length; a++)
            {
                node.Add(children[a]);
            }
            result.Add(node);
        }
        else
        {
            result.Add(new PdfCosString(label));
        }

        return result;
    }
}
