using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Library;
using DevExpress.SolriNex.StructuralParser;

namespace CR_Navigation.NavExt
{
    /// <summary>
    /// One kind of jump from the element at the caret: which elements it leads to (each with its
    /// description for a menu), when it is offered, and how its target is reached.
    /// </summary>
    public abstract class NavigationHelperBase
    {
        IElement _StartElement;
        NavigationEventArgs _EventArgs;
        List<IElement> _NavigableElements;

        protected NavigationHelperBase(IElement start, NavigationEventArgs ea)
        {
            _StartElement = start;
            _EventArgs = ea;
        }

        #region Overridables
        protected virtual List<IElement> GetNavigableElements()
        {
            return DefaultNavigableElement;
        }
        protected virtual bool CheckStartElementValidation()
        {
            return true;
        }
        /// <summary>
        /// Whether any target exists; by default the targets are collected and counted.
        /// </summary>
        protected virtual bool CheckFirstNavigableElement()
        {
            return NavigableElements.Count > 0;
        }
        /// <summary>
        /// By default the jump is offered only with the caret on the start element's name.
        /// </summary>
        protected virtual bool CheckCaretPosition()
        {
            TextView view = SolriNex.TextViews.Active;
            if (view == null || StartElement.NameRanges == null || StartElement.NameRanges.Count == 0)
                return false;
            SourceRange nameRange = (SourceRange)StartElement.NameRanges[0];
            return nameRange.Contains(view.Caret.SourcePoint);
        }
        /// <summary>
        /// Whether the start element is one of the targets itself (next and previous go from it).
        /// </summary>
        protected virtual bool CheckInsideNavCondition()
        {
            return NavigableElements.Contains(StartElement);
        }
        protected virtual bool CheckAdditionalCondition()
        {
            return true;
        }
        protected virtual string GetElementDescription(IElement element)
        {
            return element.Name;
        }
        protected virtual string GetElementPlaceDescription(IElement element)
        {
            return String.Empty;
        }
        /// <summary>
        /// Jumping to the first target is offered when there is a choice of targets.
        /// </summary>
        public virtual bool AvailableJumpFirst()
        {
            return NavigableElements.Count > 1;
        }
        public virtual string Name
        {
            get { return GetType().Name; }
        }
        public virtual bool CanGoToNext
        {
            get { return true; }
        }
        /// <summary>
        /// Whether the target's name is selected, not only reached by the caret.
        /// </summary>
        public virtual bool SelectNavTarget
        {
            get { return false; }
        }
        /// <summary>
        /// Whether the caret goes to the end of the target rather than to its name.
        /// </summary>
        public virtual bool NavigateToEnd
        {
            get { return false; }
        }
        public virtual bool DropsMarker
        {
            get { return true; }
        }
        /// <summary>
        /// The command that makes the jump, for a jump that goes to no listed element.
        /// </summary>
        public virtual string ExecCommand
        {
            get { return null; }
        }
        #endregion

        protected IElement GetFirst()
        {
            return NavigableElements.Count > 0 ? NavigableElements[0] : null;
        }

        /// <summary>
        /// Offered for a valid start element with the caret where the jump wants it and a target
        /// to reach.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return StartElement != null && CheckStartElementValidation() && CheckCaretPosition() &&
                    CheckFirstNavigableElement() && CheckAdditionalCondition();
            }
        }

        /// <summary>
        /// Runs the jump's command, or moves to the target (a marker dropped first where the
        /// caret was, when the jump drops one).
        /// </summary>
        public void Navigate(IElement target)
        {
            if (ExecCommand != null)
            {
                SolriNex.Command.Execute(ExecCommand);
                return;
            }
            if (target == null)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (DropsMarker && document != null)
                SolriNex.Markers.Drop(document, SolriNex.Caret.SourcePoint);
            if (NavigateToEnd && target.Ranges != null && target.Ranges.Count > 0)
            {
                SolriNex.Navigation.Navigate(target);
                TextView view = SolriNex.TextViews.Active;
                if (view != null)
                    view.Caret.MoveTo(((SourceRange)target.Ranges[0]).End);
                return;
            }
            if (_EventArgs != null)
                _EventArgs.Navigate(target, SelectNavTarget);
            else
                SolriNex.Navigation.Navigate(target, SelectNavTarget);
        }

        public IElement StartElement
        {
            get { return _StartElement; }
        }
        protected List<IElement> DefaultNavigableElement
        {
            get { return new List<IElement>(); }
        }
        public List<IElement> NavigableElements
        {
            get
            {
                if (_NavigableElements == null)
                    _NavigableElements = StartElement == null ? DefaultNavigableElement : GetNavigableElements();
                return _NavigableElements;
            }
        }
        /// <summary>
        /// Each target's description and where it stands, as a menu lists them.
        /// </summary>
        public List<string> NavigableElementsDesctiption
        {
            get
            {
                List<string> result = new List<string>();
                foreach (IElement element in NavigableElements)
                    result.Add(GetElementDescription(element) + GetElementPlaceDescription(element));
                return result;
            }
        }
    }
}
