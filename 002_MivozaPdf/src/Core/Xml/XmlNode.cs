/*
 * Represents an element or text node with its attributes, children and parent link. An element's
 * text lives in text children, read and written through the first one. Nodes are found by matching
 * child names level by level. Save writes the subtree recursively, taking a prefixed element's
 * namespace URI from its own declaration, located by UpdateNamespace, or else from the nearest
 * ancestor declaring that prefix.
 */
namespace Mivoza.Pdf.Core.Xml
{
	using System.Collections.Generic;
	using System.Xml;

	internal class XmlNode
	{
		private XmlDocument document;
		private XmlName name;
		private XmlNodeType type;
		private string content;
		/// <summary>
		/// Key of this node's own xmlns:prefix attribute matching its element prefix, or null; the
		/// attribute's value is the namespace URI.
		/// </summary>
		private XmlName xmlNamespace;

		private Dictionary<XmlName, string> attributes;
		private Dictionary<string, string> style;

		private XmlNode parentNode;
		private List<XmlNode> childNodes;

		internal XmlNode(XmlName name)
		{
			this.Name = name;
			this.childNodes = new List<XmlNode>();
			this.type = XmlNodeType.Element;
		}

		internal XmlDocument Document
		{
			get
			{
				return this.document;
			}

			set
			{
				this.document = value;
			}
		}

		internal XmlName Name
		{
			get
			{
				return this.name;
			}

			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("Name");
				}

				this.name = value;
			}
		}

		internal XmlNodeType Type
		{
			get
			{
				return this.type;
			}

			set
			{
				this.type = value;
			}
		}

		internal string Content
		{
			get
			{
				if (this.type == XmlNodeType.Text)
				{
					return this.content;
				}

				// An element's text is that of its first text child; with no text child, the
				// result is empty.
				string content = "";
				for (int i = 0; i < this.childNodes.Count; i++)
				{
					if (this.childNodes[i].Type == XmlNodeType.Text)
					{
						content = this.childNodes[i].Content;
						break;
					}
				}

				return content;
			}

			set
			{
				if (this.type == XmlNodeType.Text)
				{
					this.content = value;
				}
				else
				{
					// The first text child is overwritten, or a new one is appended when there is
					// none; any further text children are left alone.
					XmlNode textNode = null;
					for (int i = 0; i < this.childNodes.Count; i++)
					{
						if (this.childNodes[i].Type == XmlNodeType.Text)
						{
							textNode = this.childNodes[i];
							break;
						}
					}

					if (textNode == null)
					{
						textNode = new XmlNode(new XmlName("text"));
						textNode.Type = XmlNodeType.Text;
						textNode.Document = this.document;
						this.childNodes.Add(textNode);
					}

					textNode.Content = value;
				}
			}
		}

		internal XmlName XmlNamespace
		{
			get
			{
				return this.xmlNamespace;
			}

			set
			{
				this.xmlNamespace = value;
			}
		}

		internal Dictionary<XmlName, string> Attributes
		{
			get
			{
				if (this.attributes == null)
				{
					this.attributes = new Dictionary<XmlName, string>();
				}

				return this.attributes;
			}

			set
			{
				this.attributes = value;
			}
		}

		internal Dictionary<string, string> Style
		{
			get
			{
				// Parsed once from the style attribute, e.g. "color: red; margin:0" gives {color:
				// red, margin: 0}, and cached after that; it stays null without a style attribute.
				// Reading the field avoids creating an empty attribute table.
				if (this.style == null && this.attributes != null)
				{
					string s = null;
					if (this.attributes.TryGetValue(new XmlName("style"), out s))
					{
						this.style = new Dictionary<string, string>();
						string[] values = s.Split(new char[] { ';' });
						string key = "";
						for (int j = 0; j < values.Length; j++)
						{
							string[] keyValue = values[j].Split(new char[] { ':' });
							key = keyValue[0].Trim();
							if (key != "")
							{
								this.style[key] = keyValue[1].Trim();
							}
						}
					}
				}

				return this.style;
			}
		}

		internal XmlNode ParentNode
		{
			get
			{
				return this.parentNode;
			}

			set
			{
				this.parentNode = value;
			}
		}

		internal List<XmlNode> ChildNodes
		{
			get
			{
				return this.childNodes;
			}

			set
			{
				this.childNodes = value;
			}
		}

		internal void UpdateNamespace()
		{
			// Only prefixed declarations match: for element "w:p" with attribute "xmlns:w", that
			// key is recorded. A plain "xmlns" has Prefix "", so unprefixed elements record
			// nothing, and declarations on ancestors are not looked at here.
			string prefix = this.name.Prefix;
			if (this.attributes != null)
			{
				foreach (KeyValuePair<XmlName, string> item in this.attributes)
				{
					if (item.Key.Prefix == "xmlns" && item.Key.LocalName == prefix)
					{
						this.xmlNamespace = item.Key;
						break;
					}
				}
			}
		}

		internal XmlNode SelectSingleNode(params string[] nodePath)
		{
			List<XmlNode> nodes = this.SelectNodes(nodePath);
			if (nodes.Count > 0)
			{
				return nodes[0];
			}

			return null;
		}

		internal XmlNode SelectSingleNode(string path, string attributeName, string attributeValue)
		{
			XmlNode node = null;

			// The path gives one name per level; a null attribute value accepts any node that has
			// the attribute, and the first match in document order wins.
			string[] paths = path.Split(new char[] { '/' });
			List<XmlNode> nodes = this.SelectNodes(paths);

			if (attributeName == null)
			{
				node = nodes.Count > 0 ? nodes[0] : null;
			}
			else
			{
				XmlName attrName = new XmlName(attributeName);
				for (int k = 0; k < nodes.Count; k++)
				{
					if (nodes[k].Attributes != null && nodes[k].Attributes.ContainsKey(attrName))
					{
						if (attributeValue == null || (nodes[k].Attributes[attrName] == attributeValue))
						{
							node = nodes[k];
							break;
						}
					}
				}
			}

			return node;
		}

		/// <summary>
		/// Each entry is matched against the full name, prefix included, of the children of every
		/// node kept from the level before; for ("a","b") the result is each b under each a child.
		/// An empty path or a level with no match gives an empty list.
		/// </summary>
		internal List<XmlNode> SelectNodes(params string[] nodePath)
		{
			List<XmlNode> nodes = new List<XmlNode>();
			nodes.Add(this);

			List<XmlNode> subNodes = new List<XmlNode>();
			for (int i = 0; i < nodePath.Length; i++)
			{
				for (int j = 0; j < nodes.Count; j++)
				{
					for (int k = 0; k < nodes[j].ChildNodes.Count; k++)
					{
						if (nodes[j].ChildNodes[k].Name.Value == nodePath[i])
						{
							subNodes.Add(nodes[j].ChildNodes[k]);
						}
					}
				}

				if (subNodes.Count == 0)
				{
					break;
				}

				if (i != nodePath.Length - 1)
				{
					nodes = subNodes;
					subNodes = new List<XmlNode>();
				}
			}

			return subNodes;
		}

		internal virtual void Save(XmlWriter xtw)
		{
			if (this.type == XmlNodeType.Element)
			{
				int index = this.name.Value.IndexOf(':');
				if (index != -1)
				{
					string prefix = this.name.Prefix;
					string localName = this.name.LocalName;
					// The writer emits the declaration itself from this call, which is why the
					// attribute loop below skips that key.
					if (this.xmlNamespace != null)
					{
						string value = this.attributes[this.xmlNamespace];
						xtw.WriteStartElement(prefix, localName, value);
					}
					else
					{
						// The nearest ancestor holding xmlns:prefix supplies the URI; if none
						// does, an empty URI is passed.
						string nsValue = "";
						XmlName prefixAttrName = new XmlName("xmlns:" + prefix);
						for (XmlNode parent = this.parentNode; parent != null; parent = parent.parentNode)
						{
							if (parent.Attributes != null && parent.Attributes.ContainsKey(prefixAttrName))
							{
								nsValue = parent.Attributes[prefixAttrName];
								break;
							}
						}

						xtw.WriteStartElement(prefix, localName, nsValue);
					}
				}
				else
				{
					xtw.WriteStartElement(this.name.Value);
				}

				if (this.attributes != null)
				{
					foreach (KeyValuePair<XmlName, string> item in this.attributes)
					{
						if (this.xmlNamespace != null && item.Key == this.xmlNamespace)
						{
							continue;
						}

						index = item.Key.Value.IndexOf(':');
						if (index != -1)
						{
							string prefix = item.Key.Value.Substring(0, index);
							string localName = item.Key.Value.Substring(index + 1);
							// A null namespace lets the writer resolve the prefix from
							// declarations in scope; xmlns declarations also take this path.
							xtw.WriteAttributeString(prefix, localName, null, item.Value);
						}
						else
						{
							xtw.WriteAttributeString(item.Key.Value, item.Value);
						}
					}
				}
			}

			// Text nodes write their text here, and being typed Text they get no start or end tag.
			if (!string.IsNullOrEmpty(this.content))
			{
				xtw.WriteString(this.content);
			}

			for (int i = 0; i < this.childNodes.Count; i++)
			{
				this.childNodes[i].Save(xtw);
			}

			if (this.type == XmlNodeType.Element)
			{
				xtw.WriteEndElement();
			}
		}

		public override string ToString()
		{
			if (this.type == XmlNodeType.Element)
			{
				return this.name.Value;
			}

			return this.content;
		}
	}
}
