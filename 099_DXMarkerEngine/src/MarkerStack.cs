using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;

namespace DX_MarkerEngine
{
	/// <summary>
	/// Markers kept in push order: the end of the list is the top of the stack, so Pop and Peek
	/// read index Count - 1 and Add and Push do the same thing.
	/// </summary>
	internal class MarkerStack : System.Collections.CollectionBase
	{
		#region Constructors

		public MarkerStack()
		{
		}

		#endregion

		#region CollectionBase overrides

		/// <summary>
		/// Runs for every insert, set and remove through List, so null can never enter the stack;
		/// calls through InnerList skip this check.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (value == null)
                throw new ArgumentNullException("value");
		}

		#endregion

		#region Implementation


		/// <summary>
		/// Adds an IMarker to the end of the MarkerStack.
		/// </summary>
		/// <param name="value">The IMarker to be added to the end of the MarkerStack.</param>
		/// <returns>The index at which the new IMarker was added.</returns>
		public int Add(IMarker value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Determines whether a specfic IMarker value is in this MarkerStack.
		/// </summary>
		/// <param name="value">The IMarker value to locate in this MarkerStack.</param>
		/// <returns>true if value is found in this MarkerStack; false otherwise.</returns>
		/// <seealso cref="MarkerStack.IndexOf"/>
		public bool Contains(IMarker value)
		{
			// If value is not of type IMarker, this will return false.
			return List.Contains(value);
		}

		/// <summary>
		/// Copies the MarkerStack or a portion of it to a one-dimensional array.
		/// </summary>
		/// <param name="array">The one-dimensional IMarker array that is the destination of the elements copied from MarkerStack.</param>
		/// <param name="index">The index in array where copying begins.</param>
		public void CopyTo(IMarker[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of a specific IMarker value in this MarkerStack.
		/// </summary>
		/// <param name="value">The IMarker value to locate in this MarkerStack.</param>
		/// <returns>The zero-based index of value, if value is found in the collection; otherwise, -1.</returns>
		public int IndexOf(IMarker value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts an IMarker into the MarkerStack at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where value should be inserted.</param>
		/// <param name="value">The IMarker value to insert.</param>
		/// <seealso cref="MarkerStack.Add"/>
		public void Insert(int index, IMarker value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific IMarker from this MarkerStack.
		/// </summary>
		/// <param name="value">The IMarker value to remove from this MarkerStack.</param>
		/// <seealso cref="MarkerStack.Contains"/>
		public void Remove(IMarker value)
		{
			// The Contains test makes removing an absent marker a no-op instead of the
			// ArgumentException CollectionBase would raise.
			if (Contains(value))
				List.Remove(value);
		}

		/// <summary>Returns the IMarker on the top of the stack without removing it.</summary>
		/// <returns>An IMarker.</returns>
		/// <exception cref="InvalidOperationException">If stack is empty.</exception>
		/// <seealso cref="MarkerStack.Pop"/>
		public IMarker Peek()
		{
			if (Count == 0)
				throw new InvalidOperationException("Cannot peek if stack is empty.");
			// Top of stack is the last element; with three markers pushed, this returns the one at
			// index 2.
			return ((IMarker)(List[Count - 1]));
		}

		/// <summary>Returns and removes the IMarker on the top of the stack.</summary>
		/// <returns>An IMarker.</returns>
		/// <exception cref="InvalidOperationException">If stack is empty.</exception>
		/// <seealso cref="MarkerStack.Peek"/>
		public IMarker Pop()
		{
			if (Count == 0)
				throw new InvalidOperationException("Cannot pop if stack is empty.");
			// The item is read before RemoveAt so the value survives the removal; removal is at
			// the end, so no other items shift.
			IMarker result = ((IMarker)(List[Count - 1]));
			List.RemoveAt(Count - 1);
			return result;
		}

		/// <summary>Pushes a value onto the stack.</summary>
		/// <param name="value">The IMarker value to be placed on top of the stack.</param>
		public void Push(IMarker value)
		{
			// Same as Add except the index is discarded; both go through List, so OnValidate
			// rejects null here too.
			List.Add(value);
		}

		/// <summary>
		/// Determines if the stack is empty.
		/// </summary>
		/// <value>true if the stack is empty; false otherwise.</value>
		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		/// <summary>
		/// Represents the entry at the specified index of the IMarker.
		/// </summary>
		/// <param name="index">The zero-based index of the entry to locate in the collection.</param>
		/// <value>The entry at the specified index of the collection.</value>
		/// <remarks>
		/// <para>The <paramref>index</paramref> must be a valid index of the collection. This "property" is the indexer for this class.</para>
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException"><paramref>index</paramref> is outside the valid range of indexes for the collection.</exception>
		public IMarker this[int index]
		{
			// Read-only indexer over InnerList; index 0 is the bottom of the stack, the oldest
			// marker.
			get { return ((IMarker)(InnerList[index])); }
		}
		#endregion
	}
}
