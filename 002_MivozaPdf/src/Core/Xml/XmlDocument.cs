/*
 * Builds a small element tree from an XML stream and writes it back out. Load first positions the
 * reader on the root element, then walks the remaining reader nodes with a stack whose top is the
 * parent of each new element or text node. An element is pushed only when it has content, and each
 * end tag pops it. Names are pooled for the length of one load. CDATA inside a non-empty style
 * element fills the selector table instead of becoming nodes.
 */
namespace Mivoza.Pdf.Core.Xml
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Xml;
	using Mivoza.Pdf.Pcl;

	internal class XmlDocument
	{
		private XmlNode root;
		/// <summary>
		/// Maps each CSS selector to its property/value pairs; created by the first style CDATA
		/// block, so it stays null for documents without one.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> css;
		/// <summary>
		/// True only between the start and end tags of a non-empty style element; gates CDATA
		/// parsing.
		/// </summary>
		private bool inStyle;
		private XmlNameCache nameCache;

		internal XmlDocument()
		{ }

		internal XmlNode Root
		{
			get
			{
				return this.root;
			}
			set
			{
				this.root = value;
			}
		}

		internal Dictionary<string, Dictionary<string, string>> Css
		{
			get
			{
				return this.css;
			}
			set
			{
				this.css = value;
			}
		}

		internal void Save(Stream stream)
		{
			// The declaration is written here and omitted from the XmlWriter output; the writer's
			// encoding has no byte order mark, which would otherwise land after this declaration.
			PdfTokenWriter.WriteText(stream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");

			System.Xml.XmlWriterSettings xws = new XmlWriterSettings();
			xws.Encoding = new UTF8Encoding(false);
			xws.OmitXmlDeclaration = true;
			XmlWriter xtw = XmlWriter.Create(stream, xws);
			this.root.Save(xtw);

			// The writer buffers, so Flush is needed before the caller uses the stream.
			xtw.Flush();
		}

		internal void Load(Stream stream)
		{
			this.nameCache = new XmlNameCache();
			Stack<XmlNode> stk = new Stack<XmlNode>();
			XmlReaderSettings xrs = new XmlReaderSettings();
			xrs.DtdProcessing = DtdProcessing.Ignore;
			XmlReader xtr = XmlReader.Create(stream, xrs);
			this.LoadRootNode(xtr);
			stk.Push(this.root);
			XmlNode current = null;
			while (xtr.Read())
			{
				current = stk.Peek();
				if (xtr.NodeType == System.Xml.XmlNodeType.Element)
				{
					XmlName name = this.nameCache.GetName(xtr.Name);

					// A non-empty style start tag becomes no node, and its end tag below is
					// skipped too, so nothing is popped that was never pushed; an empty style
					// element is kept as an ordinary node.
					if (name.Value == "style" && !xtr.IsEmptyElement)
					{
						this.inStyle = true;
						continue;
					}

					XmlNode node = new XmlNode(name);
					node.Document = this;
					node.ParentNode = current;
					node.ChildNodes = new List<XmlNode>();

					if (xtr.HasAttributes)
					{
						this.LoadNodeAttributes(xtr, node);
					}

					node.UpdateNamespace();
					current.ChildNodes.Add(node);

					if (!xtr.IsEmptyElement)
					{
						stk.Push(node);
					}
				}
				else if (xtr.NodeType == System.Xml.XmlNodeType.Text)
				{
					XmlNode node = new XmlNode(this.nameCache.GetName("text"));
					node.Type = XmlNodeType.Text;
					node.Document = this;
					node.ParentNode = current;
					node.Content = xtr.Value.Trim();
					current.ChildNodes.Add(node);
				}
				else if (xtr.NodeType == System.Xml.XmlNodeType.EndElement)
				{
					if (xtr.Name == "style")
					{
						this.inStyle = false;
						continue;
					}

					stk.Pop();
					// The root was pushed first, so its end tag empties the stack and ends the
					// walk; for <a><b/>x</a> the reader gives b (added, not pushed), then text x
					// under a, then </a>.
					if (stk.Count < 1)
					{
						break;
					}
				}
				else if (xtr.NodeType == System.Xml.XmlNodeType.CDATA && this.inStyle)
				{
					if (this.css == null)
					{
						this.css = new Dictionary<string, Dictionary<string, string>>();
					}

					// Splitting on braces alternates selector and body: "p {color: red} h1 {a:b}"
					// gives ["p ", "color: red", " h1 ", "a:b", ""], read as pairs (0,1) and
					// (2,3); a repeated selector replaces the earlier set.
					string[] styles = xtr.Value.Split(new char[] { '{', '}' });
					for (int i = 0; i < styles.Length - 1; i += 2)
					{
						Dictionary<string, string> dictStyle = new Dictionary<string, string>();
						string[] values = styles[i + 1].Split(new char[] { ';' });
						string key = "";
						for (int j = 0; j < values.Length; j++)
						{
							string[] keyValue = values[j].Split(new char[] { ':' });
							key = keyValue[0].Trim();
							if (key != "")
							{
								dictStyle[key] = keyValue[1].Trim();
							}
						}

						this.css[styles[i].Trim()] = dictStyle;
					}
				}
			}

			this.nameCache.Clear();
			this.nameCache = null;
		}

		private void LoadRootNode(XmlReader xmlReader)
		{
			System.Xml.XmlNodeType nodeType = System.Xml.XmlNodeType.None;
			try
			{
				nodeType = xmlReader.MoveToContent();
			}
			finally
			{
				while (true)
				{
					if (nodeType == System.Xml.XmlNodeType.Element)
					{
						break;
					}
					else if (!xmlReader.Read())
					{
						break;
					}

					nodeType = xmlReader.NodeType;
				}

				XmlName xmlName = this.nameCache.GetName(xmlReader.Name);
				this.root = new XmlNode(xmlName);
				this.root.ChildNodes = new List<XmlNode>();
				if (xmlReader.HasAttributes)
				{
					this.LoadNodeAttributes(xmlReader, this.root);
				}
			}

			this.root.UpdateNamespace();
			this.root.Document = this;
		}

		private void LoadNodeAttributes(XmlReader xmlReader, XmlNode node)
		{
			node.Attributes = new Dictionary<XmlName, string>();
			while (xmlReader.MoveToNextAttribute())
			{
				XmlName attr = this.nameCache.GetName(xmlReader.Name);
				node.Attributes[attr] = xmlReader.Value;
			}

			xmlReader.MoveToElement();
		}
	}
}
