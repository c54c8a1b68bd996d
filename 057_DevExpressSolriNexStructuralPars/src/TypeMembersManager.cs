using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Keeps the members of an assembly's types in memory only while they are used: the types
	/// are registered with a priority that each use raises, ReleaseUnusedMembers stores the
	/// members of the types the criteria pick in the assembly's cache and drops them, and a
	/// type loads them back when they are asked for again.
	/// </summary>
	public class TypeMembersManager
	{
		readonly MetaDataCacheManager _Cache;
		readonly Dictionary<ICachedMemberType, IPriority> _Types = new Dictionary<ICachedMemberType, IPriority>();

		internal TypeMembersManager(MetaDataCacheManager cache)
		{
			_Cache = cache;
		}
		internal void Add(LiteMetaDataTypeElement type, MembersAccessPriority priority)
		{
			if (type == null)
				return;
			_Types[type] = priority == null ? new MembersAccessPriority() : priority;
		}
		public void RemoveType(ICachedMemberType type)
		{
			if (type != null)
				_Types.Remove(type);
		}
		/// <summary>
		/// Counts a use of the type's members.
		/// </summary>
		internal void MembersRequested(ICachedMemberType type)
		{
			IPriority priority;
			if (_Types.TryGetValue(type, out priority))
				priority.UpdatePriority();
		}
		internal IElementCollection LoadMembers(ICachedMemberType type)
		{
			if (_Cache == null)
				return null;
			return _Cache.LoadMembers(type);
		}
		/// <summary>
		/// Stores and drops the members of each type with members that the criteria pick. Without
		/// a cache nothing is released, since the members could not be loaded back.
		/// </summary>
		public void ReleaseUnusedMembers(MembersReleaseCriteria criteria)
		{
			if (criteria == null || _Cache == null)
				return;
			long now = DateTime.Now.Ticks;
			foreach (KeyValuePair<ICachedMemberType, IPriority> item in _Types)
			{
				LiteMetaDataTypeElement type = item.Key as LiteMetaDataTypeElement;
				if (type == null || !type.HasMembersLoaded || !criteria(type, item.Value, now))
					continue;
				_Cache.WriteMembers(type, type.MembersList);
				type.ReleaseMembers();
				item.Value.ResetToDefault();
			}
		}
		public int RegisteredTypeCount
		{
			get { return _Types.Count; }
		}
		public int TypeWithMembersCount
		{
			get
			{
				int count = 0;
				foreach (ICachedMemberType type in _Types.Keys)
				{
					LiteMetaDataTypeElement metaDataType = type as LiteMetaDataTypeElement;
					if (metaDataType != null && metaDataType.HasMembersLoaded)
						count++;
				}
				return count;
			}
		}
	}
}
