/*
 * Holds one XML name, splitting it at its first colon into prefix and local name, and compares by
 * the full string, so separately built equal names act as one dictionary key.
 */
namespace Mivoza.Pdf.Core.Xml
{
	using System;

	internal class XmlName
	{
		private string value;

		internal XmlName(string value)
		{
			this.Value = value;
		}

		internal string Value
		{
			get
			{
				return this.value;
			}

			set
			{
				// Empty names are rejected as well as null ones.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Value");
				}

				this.value = value;
			}
		}

		internal string Prefix
		{
			get
			{
				string prefix = "";
				// For "xmlns:w", Prefix is "xmlns" and LocalName is "w"; with no colon, Prefix is
				// "" and LocalName is the whole value.
				int index = this.value.IndexOf(":");
				if (index != -1)
				{
					prefix = this.value.Substring(0, index);
				}

				return prefix;
			}
		}

		internal string LocalName
		{
			get
			{
				string localName = this.value;
				int index = this.value.IndexOf(":");
				if (index != -1)
				{
					localName = this.value.Substring(index + 1);
				}

				return localName;
			}
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			bool b = false;
			XmlName name = obj as XmlName;
			if (name != null)
			{
				b = this.value.Equals(name.Value);
			}

			return b;
		}

		public override string ToString()
		{
			return this.value;
		}
	}
}
