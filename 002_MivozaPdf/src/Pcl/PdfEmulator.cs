using System;
using System.Collections.Generic;
using System.IO;
using Xml = Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// One node of the form data: a name and value, or child fields when it is a group.
    /// </summary>
    internal class AssemblyInfo
    {
        private string da;

        private string defaultValue;

        private ComponentSettings kids;

        internal AssemblyInfo(string fieldName, string value)
        {
            this.da = fieldName;
            this.defaultValue = value;
        }

        public string InsertMethod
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

        public string UncheckDirectory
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

        internal ComponentSettings Fields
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

    /// <summary>
    /// The form argument is ignored; instances are built with null.
    /// </summary>
    internal sealed class ComponentSettings : List<AssemblyInfo>
    {
        internal ComponentSettings(PluginFactory form) :
            base()
        {
        }
    }

    internal class PluginFactory
    {
        private string da;

        private string href;

        private ComponentSettings kids;

        private bool trim = true;

        internal PluginFactory()
        {
            da = "";
        }

        /// <summary>
        /// Loads fields at once; the stream is left open for the caller.
        /// </summary>
        internal PluginFactory(Stream stream)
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

        internal ComponentSettings ProcessAspect
        {
            get
            {
                return kids;
            }
        }

        internal static PluginFactory ListDirectory(Stream stream)
        {
            return ListDirectory("", stream);
        }

        internal static PluginFactory ListDirectory(string path, Stream stream)
        {
            PluginFactory factory = new PluginFactory();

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
                // Callers of ListDirectory always pass a non-null path, so the stream is always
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

        /// <summary>
        /// Fields and href stay null when the document has no matching element.
        /// </summary>
        protected void PopulateFields(Stream stream)
        {
            Xml.XmlDocument xmlDocument = new Xml.XmlDocument();
            xmlDocument.Load(stream);

            FormDataParser configInfo = new FormDataParser(xmlDocument);
            configInfo.TryParse();

            this.kids = configInfo.Fields;
            this.href = configInfo.Href;

            xmlDocument = null;
        }
    }

    internal class FormDataParser
    {
        private Xml.XmlDocument xmlDocument;

        private ComponentSettings fields;

        private string href;

        internal FormDataParser(Xml.XmlDocument xmlDocument)
        {
            this.xmlDocument = xmlDocument;
        }

        internal ComponentSettings Fields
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
                // href is read from the first "f" element under the root, trimmed.
                this.href = element.Attributes[href].Trim();
            }

            Xml.XmlNode topNode = xdp.SelectSingleNode(new string[] { "fields" });

            if (topNode != null)
            {
                this.fields = BuildTree(topNode.ChildNodes);
            }
        }

        private ComponentSettings BuildTree(List<Xml.XmlNode> targetElements)
        {
            ComponentSettings tmpFields = TreeWalk(targetElements);
            tmpFields = BuildMap(tmpFields);
            return tmpFields;
        }

        /// <summary>
        /// Elements with no name or only whitespace in it are skipped together with their children,
        /// and field values start as empty strings.
        /// </summary>
        private ComponentSettings TreeWalk(List<Xml.XmlNode> targetElements)
        {
            ComponentSettings list = new ComponentSettings(null);

            Xml.XmlName nameAttribute = new Xml.XmlName("name");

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
                    AssemblyInfo nextField = new AssemblyInfo(fieldName, fieldValue);
                    list.Add(nextField);

                    List<Xml.XmlNode> childElements;
                    childElements = nextElement.SelectNodes(new string[] { "field" });

                    // A field with child "field" elements is a group; any "value" of its own is
                    // not read.
                    if (childElements.Count > 0)
                    {
                        nextField.Fields = TreeWalk(childElements);
                    }
                    else
                    {
                        Xml.XmlNode nextSubElement = nextElement.SelectSingleNode(new string[] { "value" });

                        if (nextSubElement != null)
                        {
                            nextField.UncheckDirectory = nextSubElement.Content;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Flattens the tree into leaf pairs named by dotted paths, so a field b inside a gives
        /// "a.b"; duplicate paths are kept as separate entries.
        /// </summary>
        private ComponentSettings BuildMap(ComponentSettings fields)
        {
            ComponentSettings list = new ComponentSettings(null);

            for (int i = 0; i < fields.Count; i++)
            {
                PopulateElement(list, fields[i].InsertMethod, fields[i]);
            }

            return list;
        }

        private void PopulateElement(ComponentSettings list, string key, AssemblyInfo value)
        {
            // An empty child collection counts as a leaf and keeps the node's own value.
            if (value.Fields != null && value.Fields.Count > 0)
            {
                for (int i = 0; i < value.Fields.Count; i++)
                {
                    PopulateElement(list, key + "." + value.Fields[i].InsertMethod, value.Fields[i]);
                }
            }
            else
            {
                AssemblyInfo pair = new AssemblyInfo(key, value.UncheckDirectory);
                list.Add(pair);
            }
        }
    }
}
