/*
 * Keeps Action components as the service named "Actions", with lookup by name, bulk registration
 * and sorting by ActionName; finalizing the service disposes every action.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	public class ActionCollection :
		System.Collections.CollectionBase, IComparer, IService
	{
		void IService.InitializeService(InitializeCause cause)
		{
		}

		void IService.FinalizeService(FinalizeCause cause)
		{
			foreach (Action vAction in this)
				vAction.Dispose();
		}

		void IService.LoaderEngineRegistered()
		{
		}

		string IService.Name
		{
			get { return "Actions"; }
		}

		public void Add(Action aAction)
		{
			List.Add(aAction);
		}

		public void Remove(Action aAction)
		{
			List.Remove(aAction);
		}

		/// <summary>
		/// Linear scan using ordinal, case-sensitive ==; the first match wins, and null is returned
		/// when nothing matches.
		/// </summary>
		public Action Get(string actionName)
		{
			foreach (Action vAction in this)
				if (vAction.ActionName == actionName)
					return vAction;
			return null;
		}

		public void RegisterAll()
		{
			// Unlike EndInit, no exception is caught here, so a failing registration stops the
			// remaining ones.
			foreach (Action vAction in this)
				SolriNex.Command.Register(vAction);
		}

		public void Sort()
		{
			InnerList.Sort(this);
		}

		public Action[] ToArray()
		{
			return (Action[])InnerList.ToArray(typeof(Action));
		}

		public Action this[int index]
		{
			get { return (Action)InnerList[index]; }
		}

		public Action this[string actionName]
		{
			get { return Get(actionName); }
		}

		/// <summary>
		/// Culture-sensitive ordering by ActionName; any element that is not an Action makes the
		/// cast throw.
		/// </summary>
		public int Compare(object x, object y)
		{
			Action lhs = (Action)x;
			Action rhs = (Action)y;
			return string.Compare(lhs.ActionName, rhs.ActionName);
		}
	}
}
