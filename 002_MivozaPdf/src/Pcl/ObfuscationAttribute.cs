/*
 * Declares an attribute allowed on assemblies, types, members and parameters, repeatable and not
 * inherited. It only stores settings: its three flags default to true and Feature defaults to
 * "default", and the class itself acts on none of them.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	public class ObfuscationAttribute : Attribute
	{
		private bool _applyToMembers = true;

		private bool _exclude = true;

		private string _feature = "default";

		private bool _strip = true;

		public ObfuscationAttribute()
		{
		}

		public bool Exclude
		{
			get { return _exclude; }
			set { _exclude = value; }
		}

		public string Feature
		{
			get { return _feature; }
			set { _feature = value; }
		}

		public bool ApplyToMembers
		{
			get { return _applyToMembers; }
			set { _applyToMembers = value; }
		}

		public bool StripAfterObfuscation
		{
			get { return _strip; }
			set { _strip = value; }
		}
	}
}
