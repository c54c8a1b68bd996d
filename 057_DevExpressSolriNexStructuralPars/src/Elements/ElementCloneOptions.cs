using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Says what a Clone copies. By default the whole subtree is copied: detail nodes always, nodes
	/// unless CloneNodes is off, and below members only unless CloneUpToMembers is on.
	/// </summary>
	[Serializable]
	public class ElementCloneOptions
	{
		bool _CloneNodes = true;
		bool _CloneUpToMembers;
		bool _PerformParseBeforeClone;
		bool _CloneRegions;
		bool _KeepAsseccSpecifierTemplate;

		/// <summary>
		/// A new instance with the default settings on every call, so that no caller changes the
		/// defaults of another.
		/// </summary>
		public static ElementCloneOptions Default
		{
			get { return new ElementCloneOptions(); }
		}
		/// <summary>
		/// When off, the clone gets the element's detail nodes but none of its child nodes.
		/// </summary>
		public bool CloneNodes
		{
			get { return _CloneNodes; }
			set { _CloneNodes = value; }
		}
		/// <summary>
		/// When on, members (methods, properties, events, fields) are cloned without their bodies.
		/// </summary>
		public bool CloneUpToMembers
		{
			get { return _CloneUpToMembers; }
			set { _CloneUpToMembers = value; }
		}
		/// <summary>
		/// When on, bodies whose parsing was postponed are parsed before they are cloned.
		/// </summary>
		public bool PerformParseBeforeClone
		{
			get { return _PerformParseBeforeClone; }
			set { _PerformParseBeforeClone = value; }
		}
		/// <summary>
		/// When on, the region directives of a source file are cloned with it.
		/// </summary>
		public bool CloneRegions
		{
			get { return _CloneRegions; }
			set { _CloneRegions = value; }
		}
		/// <summary>
		/// When on, a cloned member keeps the access specifiers of the template it was made from.
		/// </summary>
		public bool KeepAsseccSpecifierTemplate
		{
			get { return _KeepAsseccSpecifierTemplate; }
			set { _KeepAsseccSpecifierTemplate = value; }
		}
	}
}
