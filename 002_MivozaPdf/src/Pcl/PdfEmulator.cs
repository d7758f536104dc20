/*
 * Loads XFDF-style form data from an XML stream as a flat list of name/value pairs. LoadFromFile
 * creates an empty XfdfFile and runs PopulateFields, which parses the XML and hands it to
 * FormDataParser. TryParse reads the href attribute of the root's "f" node and the children of its
 * "fields" node. TreeWalk turns nested named elements into a tree of XfdfField, and BuildMap
 * flattens that tree into dotted names that carry the leaf values. The resulting collection and
 * href are then copied onto the XfdfFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xml = Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The name is kept in the da field; during parsing an entry holds either child Fields or a
    /// Value, and after flattening only leaf entries remain, with Fields left null.
    /// </summary>
    internal class XfdfField
    {
        private string da;

        private string defaultValue;

        private XfdfFieldCollection kids;

        internal XfdfField(string fieldName, string value)
        {
            this.da = fieldName;
            this.defaultValue = value;
        }

        public string Name
        {
            get
            {
                return da;
            }
            internal set
            {
                da = value;
            }
        }

        public string Value
        {
            get
            {
                return defaultValue;
            }
            internal set
            {
                defaultValue = value;
            }
        }

        internal XfdfFieldCollection Fields
        {
            get
            {
                return kids;
            }
            set
            {
                kids = value;
            }
        }
    }

    internal sealed class XfdfFieldCollection : List<XfdfField>
    {
        /// <summary>
        /// The form argument is not stored, and every shown caller passes null.
        /// </summary>
        internal XfdfFieldCollection(XfdfFile form) :
            base()
        {
        }
    }

    internal class XfdfFile
    {
        private string da;

        private string href;

        private XfdfFieldCollection kids;

        private bool trim = true;

        /// <summary>
        /// Fields and Href stay null until PopulateFields runs.
        /// </summary>
        internal XfdfFile()
        {
            da = "";
        }

        /// <summary>
        /// Parsing runs inside the constructor, so any parse exception escapes from construction
        /// itself.
        /// </summary>
        internal XfdfFile(Stream stream)
        {
            this.da = "";
            PopulateFields(stream);
        }

        internal string Da
        {
            get
            {
                return da;
            }
            set
            {
                da = value;
            }
        }

        internal string Href
        {
            get
            {
                return this.href;
            }
        }

        internal XfdfFieldCollection Fields
        {
            get
            {
                return kids;
            }
        }

        internal static XfdfFile Load(Stream stream)
        {
            // An empty path is still non-null, so the stream is disposed once loading finishes.
            return LoadFromFile("", stream);
        }

        /// <summary>
        /// The path is never opened; it only decides, through its null check, whether the stream is
        /// disposed.
        /// </summary>
        internal static XfdfFile LoadFromFile(string path, Stream stream)
        {
            XfdfFile factory = new XfdfFile();

            try
            {
                factory.PopulateFields(stream);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Callers of LoadFromFile always pass a non-null path, so the stream is always
                // disposed, even when parsing throws.
                if (path != null)
                {
                    stream.Dispose();
                }
            }

            return factory;
        }

        public void SetDaTrimString()
        {
            Trim(true);
        }

        protected void Trim(bool trim)
        {
            if (!this.trim && da != "")
            {
                this.trim = true;
            }
        }

        protected void PopulateFields(Stream stream)
        {
            Xml.XmlDocument xmlDocument = new Xml.XmlDocument();
            xmlDocument.Load(stream);

            FormDataParser configInfo = new FormDataParser(xmlDocument);
            configInfo.TryParse();

            // Fields stays null when the document has no "fields" node, and Href stays null when
            // "f" or its href is missing.
            this.kids = configInfo.Fields;
            this.href = configInfo.Href;

            xmlDocument = null;
        }
    }

    internal class FormDataParser
    {
        private Xml.XmlDocument xmlDocument;

        private XfdfFieldCollection fields;

        private string href;

        internal FormDataParser(Xml.XmlDocument xmlDocument)
        {
            this.xmlDocument = xmlDocument;
        }

        internal XfdfFieldCollection Fields
        {
            get
            {
                return fields;
            }
        }

        internal string Href
        {
            get
            {
                return href;
            }
        }

        internal void TryParse()
        {
            Xml.XmlNode xdp = xmlDocument.Root;

            Xml.XmlNode element = xdp.SelectSingleNode(new string[] { "f" });

            Xml.XmlName href = new Xml.XmlName("href");

            if (element != null && element.Attributes[href] != null)
            {
                this.href = element.Attributes[href].Trim();
            }

            Xml.XmlNode topNode = xdp.SelectSingleNode(new string[] { "fields" });

            if (topNode != null)
            {
                // Every child node is passed on; TreeWalk keeps only those whose name attribute is
                // non-empty after trimming.
                this.fields = BuildTree(topNode.ChildNodes);
            }
        }

        private XfdfFieldCollection BuildTree(List<Xml.XmlNode> targetElements)
        {
            XfdfFieldCollection tmpFields = TreeWalk(targetElements);
            tmpFields = BuildMap(tmpFields);
            return tmpFields;
        }

        private XfdfFieldCollection TreeWalk(List<Xml.XmlNode> targetElements)
        {
            XfdfFieldCollection list = new XfdfFieldCollection(null);

            Xml.XmlName nameAttribute = new Xml.XmlName("name");

            // An element without a name, or with a whitespace-only name, is skipped together with
            // everything beneath it.
            for (int i = 0; i < targetElements.Count; i++)
            {
                string fieldName = "";
                string fieldValue = "";

                Xml.XmlNode nextElement = targetElements[i];

                if (nextElement.Attributes[nameAttribute] != null)
                {
                    fieldName = nextElement.Attributes[nameAttribute].Trim();
                }

                if (fieldName.Length > 0)
                {
                    XfdfField nextField = new XfdfField(fieldName, fieldValue);
                    list.Add(nextField);

                    List<Xml.XmlNode> childElements;
                    childElements = nextElement.SelectNodes(new string[] { "field" });

                    // When an element has "field" children, any "value" of its own is ignored; a
                    // leaf with no "value" keeps the empty string.
                    if (childElements.Count > 0)
                    {
                        nextField.Fields = TreeWalk(childElements);
                    }
                    else
                    {
                        Xml.XmlNode nextSubElement = nextElement.SelectSingleNode(new string[] { "value" });

                        if (nextSubElement != null)
                        {
                            nextField.Value = nextSubElement.Content;
                        }
                    }
                }
            }

            return list;
        }

        private XfdfFieldCollection BuildMap(XfdfFieldCollection fields)
        {
            // For example a field "a" holding "b" with value 1 and an empty "c" becomes the two
            // entries "a.b" = "1" and "a.c" = "".
            XfdfFieldCollection list = new XfdfFieldCollection(null);

            for (int i = 0; i < fields.Count; i++)
            {
                PopulateElement(list, fields[i].Name, fields[i]);
            }

            return list;
        }

        private void PopulateElement(XfdfFieldCollection list, string key, XfdfField value)
        {
            // A field with an empty child collection is treated as a leaf; duplicate names are
            // kept as separate entries, and dots inside names are not escaped.
            if (value.Fields != null && value.Fields.Count > 0)
            {
                for (int i = 0; i < value.Fields.Count; i++)
                {
                    PopulateElement(list, key + "." + value.Fields[i].Name, value.Fields[i]);
                }
            }
            else
            {
                XfdfField pair = new XfdfField(key, value.Value);
                list.Add(pair);
            }
        }
    }
}
