/*
 * Enumerations for the navigation filters and form settings. Element kinds and access levels are
 * bit flags combined with |, while location, movement, layout, preview and action are single
 * choices.
 */
using System;

namespace CR_QuickNav {
	/// <summary>
	/// Because IgnoreStringFilter is 0, it can only be tested by equality; masking any value with 0
	/// gives 0.
	/// </summary>
	[Flags]
	public enum FilterType {
		IgnoreStringFilter = 0x0,
		IgnoreTypeFilter = 0x1,
		UseAllFilters = 0x2
	};

	[Flags]
	public enum AccessFilters {
		Empty = 0x0,
		Invalid = 0x1,
		Private = 0x2,
		Protected = 0x4,
		Internal = 0x8,
		ProtectedInternal = 0x10,
		Public = 0x20,
		/// <summary>
		/// Leaves out Empty and Invalid, so All is 0x3E.
		/// </summary>
		All = Private | Protected | Internal | ProtectedInternal | Public
	};

	[Flags]
	public enum ElementTypes {
		Empty = 0x0,			// do not include this element
		Invalid = 0x1,			// invalid element

		// members
		Method = 0x2,			// methods, constructors, destructors
		Property = 0x4,			// properties
		Event = 0x8,			// event members, not declarations
		Field = 0x10,			// fields
		/// <summary>
		/// Outside AllMembers, but All below includes it.
		/// </summary>
		LocalVariablesAndParameters = 0x20,

		AllMembers = Method | Property | Event | Field,

		// types
		Class = 0x40,			// classes
		Interface = 0x80,		// interfaces
		Struct = 0x100,			// structs
		Enum = 0x200,			// enumerations
		Delegate = 0x400,		// delegates
		NameSpace = 0x800,		// namespace

		SourceFile = 0x1000,	// source file
		Module = 0x2000,		// module

		/// <summary>
		/// Includes Module but neither NameSpace nor SourceFile.
		/// </summary>
		AllTypes = Class | Interface | Struct | Enum | Delegate | Module,

		/// <summary>
		/// Works out to 0x27FE; NameSpace and SourceFile are excluded, so they must be added
		/// explicitly.
		/// </summary>
		All = AllMembers | LocalVariablesAndParameters | AllTypes
	};

	/// <summary>
	/// Not flags: one location applies at a time, numbered from Empty = 0 to AllFiles = 6.
	/// </summary>
	public enum LocationFilters {
		Empty,
		Invalid,
		CurrentFile,
		CurrentNamespace,
		CurrentSolution,
		CurrentProject,
		AllFiles
	};

	internal enum MoveType {
		Forward,
		Back
	};

	public enum FiltersAlignment {
		Vert,
		Horz
	};

	public enum PreviewPosition {
		Move,
		NotHideCode,
		NotMove
	}

	internal enum QuickNavAction {
		None,
		Close,
		Highlight
	}

	internal enum ParamType {
		In,
		Out,
		Ref
	}
}
