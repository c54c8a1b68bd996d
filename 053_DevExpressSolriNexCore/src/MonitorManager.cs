/*
 * Keeps a registry of Monitor objects, held both in insertion order and by unique name, and drives
 * their lifecycle. Add and Remove keep the two collections in step. InitializeAll walks the list
 * from first to last and FinalizeAll from last to first, so monitors are torn down in the reverse
 * of the order they were added. A monitor that fails is logged and skipped, and the loop goes on
 * to the rest.
 */
using System;
using System.ComponentModel;
using System.Collections;
using DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.SolriNex.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MonitorManager
	{
		/// <summary>
		/// Both collections are created on first access through the properties below, so code in
		/// the class should go through the properties rather than these fields, which may still be
		/// null.
		/// </summary>
		ArrayList _MonitorsByIndex;
		Hashtable _MonitorsByName;
		ArrayList MonitorsByIndex
		{
			get
			{
				if (_MonitorsByIndex == null)
					_MonitorsByIndex = new ArrayList();

				return _MonitorsByIndex;
			}
		} 

		Hashtable MonitorsByName
		{
			get
			{
				if (_MonitorsByName == null)
					_MonitorsByName = new Hashtable();

				return _MonitorsByName;
			}
		} 

		public void Add(Monitor value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			// Names must be unique, and the check runs before either insert, so a rejected monitor
			// leaves both collections unchanged.
			if (MonitorsByName.ContainsKey(value.Name))
				throw new ArgumentException(string.Format("There is already a monitor with the name, \"{0}\"", value.Name), "value");

			MonitorsByIndex.Add(value);
			MonitorsByName.Add(value.Name, value);
		}

		public void Remove(Monitor value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			if (!MonitorsByName.ContainsKey(value.Name))
				throw new ArgumentException(string.Format("There is no monitor with the name, \"{0}\"", value.Name), "value");

			MonitorsByIndex.Remove(value);
			MonitorsByName.Remove(value.Name);
		}

		public void InitializeAll(InitializeCause cause)
		{
			// The count is read once, and with no monitors the method returns before opening a log
			// group.
			int count = Count;
			if (count == 0)
				return;

			Log.Enter("Initializing monitors...");
			try
			{
				for (int i = 0; i < count; i++)
				{
					Monitor value = this[i];
					// The as-cast in the indexer yields null for an entry that is not a Monitor;
					// such slots are reported and skipped.
					if (value == null)
					{
						Log.SendWarningWithStackTrace("Null monitor encountered at index {0}.", i);
						continue;
					}

					string name;
					// Name is read under its own guard and before the inner Log.Enter, so a
					// throwing Name skips the monitor without leaving an unmatched log group.
					try
					{
						name = value.Name;
					}
					catch (Exception e)
					{
						Log.SendException(string.Format("An exception occurred while attempting to call Monitor.Name for the monitor at index {0}.", i), e);
						continue;
					}

					Log.Enter("Initializing '{0}'...", name);
					try
					{
						value.InitializeMonitor(cause);
						Log.Exit(ImageType.Finish, "'{0}' successfully initialized.", name);
					}
					catch (Exception e)
					{
						// The success path and this failure path each close the per-monitor group
						// opened above, so Enter and Exit stay paired.
						Log.SendException(string.Format("An exception occured while attempting to call Monitor.InitializeMonitor() for the '{0}' monitor.", name), e);
						Log.Exit(ImageType.Exception, "'{0}' *NOT* initialized properly.", name);
						continue;
					}
				}
			}
			finally
			{
				Log.Exit();
			}
		}

		public void FinalizeAll(FinalizeCause cause)
		{
			int count = Count;
			if (count == 0)
				return;

			Log.Enter("Finalizing monitors...");
			try
			{
				// With monitors added as A, B, C, finalization runs C, B, A.
				for (int i = count - 1; i >= 0; i--)
				{
					Monitor value = this[i];
					if (value == null)
					{
						Log.SendWarningWithStackTrace("Null monitor encountered at index {0}.", i);
						continue;
					}

					string name;
					try
					{
						name = value.Name;
					}
					catch (Exception e)
					{
						Log.SendException(string.Format("An exception occurred while attempting to call Monitor.Name for the monitor at index {0}.", i), e);
						continue;
					}

					Log.Enter("Finalizing '{0}'...", name);
					try
					{
						value.FinalizeMonitor(cause);
						Log.Exit(ImageType.Finish, "'{0}' successfully finalized.", name);
					}
					catch (Exception e)
					{
						Log.SendException(string.Format("An exception occured while attempting to call Monitor.FinalizeMonitor() for the '{0}' monitor.", name), e);
						Log.Exit(ImageType.Exception, "'{0}' *NOT* finalized properly.", name);
						continue;
					}
				}
			}
			finally
			{
				Log.Exit();
			}
		}

		public int Count { get { return MonitorsByIndex.Count; } }
		public Monitor this[int index] { get { return MonitorsByIndex[index] as Monitor; } }
		public Monitor this[string name] { get { return MonitorsByName[name] as Monitor; } }
	}
}
