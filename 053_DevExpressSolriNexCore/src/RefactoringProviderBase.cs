/*
 * Base class for refactoring providers. Subclasses supply Execute, Cancel, GetAvailability and the
 * preview members. This class adds registration through SolriNex.Refactoring, the
 * exclusive-availability setting, an async-mode flag and a stored last availability. IsAvailable
 * reads a fresh GetAvailability result, while LastAvailability only reports what
 * SetLastAvailability or the IsAvailable setter last stored.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	public abstract class RefactoringProviderBase : ProviderBase
	{
        /// <summary>
        /// Starts as ApplyProvider, which matches the DefaultValue attribute on the property.
        /// Designers therefore treat that value as unchanged and do not serialize it.
        /// </summary>
        private ExclusiveAvailabilityBehavior _ExclusiveAvailabilityBehavior = ExclusiveAvailabilityBehavior.ApplyProvider;
		
		/// <summary>
		/// False until a caller sets SupportsAsyncMode.
		/// </summary>
		bool _SupportsAsyncMode = false;

		/// <summary>
		/// Holds the enum's default value until SetLastAvailability or the IsAvailable setter
		/// writes it. Within this class, only LastAvailability reads it.
		/// </summary>
		RefactoringAvailability _LastAvailability;

		public abstract void Execute();
		public abstract void Cancel();

		[System.Obsolete("Use ShowContentPreview instead.")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][System.ComponentModel.Browsable(false)]
		public abstract void ShowRefactoringPreview(Rectangle menuRect);
		[System.Obsolete("Use ShowContentPreview instead.")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][System.ComponentModel.Browsable(false)]
		public abstract void ShowRefactoringPreview(Rectangle menuRect, out Rectangle[] previewRectangles, out HintSurface hintLegend);
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][System.ComponentModel.Browsable(false)][System.Obsolete("Use HideContentPreview instead.")]
		public abstract void HideRefactoringPreview(Rectangle menuRect);
		
		public abstract RefactoringAvailability GetAvailability();

		protected void SetLastAvailability(RefactoringAvailability availability)
		{
			_LastAvailability = availability;
		}

		/// <summary>
		/// Passes this instance to SolriNex.Refactoring. Deactivate below makes the matching call
		/// with the same instance.
		/// </summary>
		public void Activate()
		{
			SolriNex.Refactoring.ActivateRefactoring(this);
		}

		public void Deactivate()
		{
			SolriNex.Refactoring.DeactivateRefactoring(this);
		}
		
		[DefaultValue(ExclusiveAvailabilityBehavior.ApplyProvider)]
		[Description("Determines what will happen when the Refactor Action is invoked without parameters  and this is the only provider available. Default behavior is to immediately apply the provider. However for certain providers having unexpected or potentially surprising side-effects, it may make more sense to show the Refactor menu, which provides an opportunity to review  impact (through the preview hint) before committing.")]
		public ExclusiveAvailabilityBehavior ExclusiveAvailabilityBehavior
		{
			get { return _ExclusiveAvailabilityBehavior; }
			set { _ExclusiveAvailabilityBehavior = value; }
		}

		/// <summary>
		/// Virtual, so a subclass can choose the behavior on each call. The base version just
		/// returns the property.
		/// </summary>
		public virtual ExclusiveAvailabilityBehavior GetExclusiveAvailabilityBehavior()
		{
			return this.ExclusiveAvailabilityBehavior;
		}

		#region Properties
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool IsAvailable
		{
			// Calls GetAvailability on every read, so its cost depends on the subclass. Any value
			// other than NotAvailable counts as available.
			get { return GetAvailability() != RefactoringAvailability.NotAvailable; }
			// The setter writes only _LastAvailability and does not change what the getter
			// returns. True maps to Available and false to NotAvailable, so no other enum value
			// can be set this way.
			set
			{
				if (value)
					_LastAvailability = RefactoringAvailability.Available;
				else
					_LastAvailability = RefactoringAvailability.NotAvailable;
			}
		}
		
		[Description("Set SupportsAsyncMode to true if your CheckAvailability event handler takes a long time to process and can be called in a non-UI thread.")]
		public bool SupportsAsyncMode
		{
			get { return _SupportsAsyncMode; }
			set { _SupportsAsyncMode = value; }
		}
		
		public RefactoringAvailability LastAvailability
		{
			get { return _LastAvailability; }
		}

		#endregion
		
		#region Obsolete
		[System.Obsolete("Use RefactoringProviderBase.GetAvailability instead.")][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][System.ComponentModel.Browsable(false)]
		public RefactoringAvailability Availability
		{
			get { return GetAvailability(); }
		}
			
		/// <summary>
		/// Kept for older callers: ExecuteRefactoring runs Execute, and CancelRefactoring runs
		/// Cancel.
		/// </summary>
		[Obsolete("Use Apply instead."), EditorBrowsableAttribute(EditorBrowsableState.Never)] public void ExecuteRefactoring() { Execute(); }
		[Obsolete("Use Cancel instead."), EditorBrowsableAttribute(EditorBrowsableState.Never)] public void CancelRefactoring() { Cancel(); }

		#endregion
	}
}
