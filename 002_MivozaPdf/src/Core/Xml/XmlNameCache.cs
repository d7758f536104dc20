/*
 * Hands out one shared XmlName per distinct string, creating it on first request, until Clear
 * empties the pool.
 */
namespace Mivoza.Pdf.Core.Xml
{
	using System.Collections.Generic;

	internal class XmlNameCache
	{
		private Dictionary<string, XmlName> cache;

		internal XmlNameCache()
		{
			this.cache = new Dictionary<string, XmlName>();
		}

		internal XmlName GetName(string name)
		{
			XmlName xmlName = null;
			if (this.cache.ContainsKey(name))
			{
				xmlName = this.cache[name];
			}
			else
			{
				xmlName = new XmlName(name);
				this.cache[name] = xmlName;
			}

			return xmlName;
		}

		internal void Clear()
		{
			this.cache.Clear();
		}
	}
}
