/*
 * Writes its text verbatim and unescaped on save, with no element tags and no child nodes.
 */
namespace Mivoza.Pdf.Core.Xml
{
	using System.Xml;

	internal class XmlRawNode : XmlNode
	{
		internal XmlRawNode(string content)
			: base(new XmlName("raw"))
		{
			this.Content = content;
		}

		internal override void Save(XmlWriter xtw)
		{
			xtw.WriteRaw(this.Content);
		}
	}
}
