using System;
using System.Collections.Generic;

using DevExpress.SolriNex.Core;

namespace DX_MarkerEngine
{
	/// <summary>
	/// Snapshot of a marker to be dropped later: the document, position, life span, style and view
	/// are fixed at construction and exposed read-only, so nothing here changes after creation.
	/// </summary>
	public class MarkerPlaceholder
	{
		private TextDocument _TextDocument;
		private int _MarkerIndex;
		private int _LifeSpan;
		/// <summary>
		/// Line and Offset are the position given at construction; they are not tracked, so edits
		/// to the document after creation leave them pointing at the old place.
		/// </summary>
		private int _OriginalLine;
		private int _OriginalOffset;
		private MarkerStyle _MarkerStyle;
		private bool _Hidden;
		private ViewPosition _ViewPosition;

		public MarkerPlaceholder(int markerIndex, TextDocument textDocument, int originalLine, int originalOffset, int lifeSpan, MarkerStyle markerStyle, bool hidden, ViewPosition viewPosition)
		{
			_TextDocument = textDocument;
			_MarkerIndex = markerIndex;
			_LifeSpan = lifeSpan;
			_OriginalLine = originalLine;
			_OriginalOffset = originalOffset;
			_MarkerStyle = markerStyle;
			_Hidden = hidden;
			_ViewPosition = viewPosition;
		}
		public int MarkerIndex
		{
			get { return _MarkerIndex; }
		}
		public int LifeSpan
		{
			get { return _LifeSpan; }
		}
		public int Line
		{
			get { return _OriginalLine; }
		}
		public int Offset
		{
			get { return _OriginalOffset; }
		}
		public MarkerStyle MarkerStyle
		{
			get { return _MarkerStyle; }
		}
		public bool Hidden
		{
			get { return _Hidden; }
		}
		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
		public ViewPosition ViewPosition
		{
			get { return _ViewPosition; }
		}
	}

	/// <summary>
	/// Typed wrapper over CollectionBase for pending placeholders; it adds no null check, so null
	/// entries are accepted.
	/// </summary>
	public class MarkerPlaceholderCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Adds an MarkerPlaceholder to the end of the MarkerPlaceholderCollection.
		/// </summary>
		/// <param name="markerPlaceholder">The MarkerPlaceholder to be added to the end of the MarkerPlaceholderCollection.</param>
		/// <returns>The index at which the new MarkerPlaceholder was added.</returns>
		public int Add(MarkerPlaceholder markerPlaceholder)
		{
			return List.Add(markerPlaceholder);
		}

		/// <summary>
		/// Returns the index of a specific MarkerPlaceholder in this MarkerPlaceholderCollection.
		/// </summary>
		/// <param name="markerPlaceholder">The MarkerPlaceholder to locate in this MarkerPlaceholderCollection.</param>
		/// <returns>The zero-based index of the MarkerPlaceholder if found; otherwise, -1.</returns>
		public int IndexOf(MarkerPlaceholder markerPlaceholder)
		{
			// Compares by reference through the typed indexer, so two placeholders with equal
			// fields but different instances are not matched.
			for (int i = 0; i < this.List.Count; i++)
			{
				if (this[i] == markerPlaceholder)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Inserts an MarkerPlaceholder into the MarkerPlaceholderCollection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where MarkerPlaceholder should be inserted.</param>
		/// <param name="markerPlaceholder">The MarkerPlaceholder to insert.</param>
		/// <seealso cref="MarkerPlaceholderCollection.Add"/>
		public void Insert(int index, MarkerPlaceholder markerPlaceholder)
		{
			List.Insert(index, markerPlaceholder);
		}

		/// <summary>
		/// Removes the first occurrence of a specific MarkerPlaceholder from this MarkerPlaceholderCollection.
		/// </summary>
		/// <param name="markerPlaceholder">The MarkerPlaceholder value to remove from this MarkerPlaceholderCollection.</param>
		public void Remove(MarkerPlaceholder markerPlaceholder)
		{
			// CollectionBase.Remove throws ArgumentException when the item is absent, unlike
			// MarkerStack.Remove, which checks first.
			List.Remove(markerPlaceholder);
		}


		/// <summary>
		/// Represents the entry at the specified index of the MarkerPlaceholder.
		/// </summary>
		/// <param name="index">The zero-based index of the entry to locate in the collection.</param>
		/// <value>The entry at the specified index of the collection.</value>
		/// <remarks>
		/// <para>The <paramref>index</paramref> must be a valid index of the collection.</para>
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException"><paramref>index</paramref> is outside the valid range of indexes for the collection.</exception>
		public MarkerPlaceholder this[int index]
		{
			get { return ((MarkerPlaceholder)(List[index])); }
			set { List[index] = value; }
		}
	}
}
