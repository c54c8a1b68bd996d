/*
 * Decides whether a code-issue checker is suppressed at a code location, using two layers.
 * _ScopeSuppressions mutes every checker at a scope, and _Suppressions mutes one named checker at
 * a scope. Scopes are compared as location strings built from ScopeLocation or ISuppressionScope,
 * and element queries walk the scope's parents, stopping at the first suppressed one. Both layers
 * are saved per solution as one XML file under the solution's storage base path; LoadSuppressions
 * reads it and SaveSuppressions writes it. Any exception during loading or saving is logged and
 * not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml;
using System.IO;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics;
using General = DevExpress.SolriNex.Diagnostics.General;
using DevExpress.ZenmeRix.IO;
using XmlNode = System.Xml.XmlNode;
using XmlElement = System.Xml.XmlElement;

namespace CR_CodeIssueUI {
	public class ProviderSuppressionEngine : IProviderSuppressionEngine {
		private const string STR_ScopeSuppressions = "ScopeSuppressions";
		private const string STR_ProviderSuppressionList = "ProviderSuppressionList";
		// The name ProviderSuppression.Write gives the all-checker scopes saved under the root.
		private const string STR_ProviderSuppression = "ProviderSuppression";

		/// <summary>
		/// Category and name passed to the options system to pick a storage area.
		/// </summary>
		private string _Name;
		private string _Category;
		/// <summary>
		/// Suppressions that apply to every checker at a scope, keyed by location only; its
		/// provider name plays no part in lookups here.
		/// </summary>
		private ProviderSuppression _ScopeSuppressions;
		private ProviderSuppressionList _Suppressions;
		public ProviderSuppressionEngine(string category, string name) {
			_Category = category;
			_Name = name;
			_ScopeSuppressions = new ProviderSuppression();
			_Suppressions = new ProviderSuppressionList();
		}

		private DecoupledStorage GetStorage() {
			return SolriNex.Options.GetStorage(_Category, _Name);
		}

		private string GetScopeString(ScopeLocation scope) {
			if (scope == null)
				return null;
			return scope.GetLocationString();
		}

		/// <summary>
		/// For a solution named "Demo.sln" this gives "&lt;storage
		/// base&gt;/Demo.IssueSuppression.dxcache". An unnamed solution yields null, and callers
		/// then skip loading or saving.
		/// </summary>
		private string GetSupressionsXmlFilePath(SolutionElement solution) {
			string solutionFileName = solution.Name;
			if (string.IsNullOrEmpty(solutionFileName))
				return null;
			string name = Path.GetFileNameWithoutExtension(solutionFileName);
			string folderPath = solution.GetStorageBasePath();
			return Path.Combine(folderPath, (name + ".IssueSuppression.dxcache"));
		}
		/// <summary>
		/// Returns an empty list for a null element or an element with no location, so the caller
		/// then reports not suppressed.
		/// </summary>
		private List<ScopeLocation> GetScopesToCheck(IElement element) {
			List<ScopeLocation> scopes = new List<ScopeLocation>();
			if (element == null)
				return scopes;
			ScopeLocation scope = ScopeLocation.GetElementLocation(element);
			if (scope == null)
				return scopes;
			IEnumerable<ScopeLocation> scopeParents = scope.GetParentScopes();
			if (scopeParents != null)
				scopes.AddRange(scopeParents);
			return scopes;
		}
		/// <summary>
		/// A scope that is neither type, or null, is looked up as the empty string. If it is both,
		/// the ScopeLocation string wins because it is taken last. The all-checker layer is checked
		/// first, so a scope muted there is suppressed for every provider name.
		/// </summary>
		private bool IsSuppressedInScope(string providerName, object scope) {
			string scopeString = string.Empty;
			ISuppressionScope iScope = scope as ISuppressionScope;
			if (iScope != null)
				scopeString = iScope.GetScopeString();
			var xmlScope = scope as ScopeLocation;
			if (xmlScope != null) {
				scopeString = GetScopeString(xmlScope);
			}
			if (_ScopeSuppressions != null && _ScopeSuppressions.IsSuppressed(scopeString))
				return true;
			return _Suppressions.IsSuppressed(providerName, scopeString);
		}

		/// <summary>
		/// Missing layers are recreated first, so later calls always have objects to work on even
		/// when no file exists. A missing file leaves whatever suppressions are already in memory.
		/// </summary>
		public void LoadSuppressions(SolutionElement solution) {
			if (_ScopeSuppressions == null)
				_ScopeSuppressions = new ProviderSuppression();
			if (_Suppressions == null)
				_Suppressions = new ProviderSuppressionList();
			if (solution == null)
				return;
			try {
				string filename = GetSupressionsXmlFilePath(solution);
				if (filename == null)
					return;
				if (!System.IO.File.Exists(filename))
					return;
				using (MemoryStream stream = new MemoryStream()) {
					FileUtilities.ReadFile(filename, stream);
					XmlDocument xmlDoc = new XmlDocument();
					// With no resolver, the XML loader does not fetch external resources named in
					// the file.
					xmlDoc.XmlResolver = null;
					xmlDoc.Load(stream);
					// Current files have a root "Suppression" holding one ProviderSuppression and
					// one ProviderSuppressionList. Older files have these as the document's top
					// element, so the fallback looks there.
					XmlNode root = xmlDoc.SelectSingleNode("Suppression");
					XmlNode xmlScopeSuppression = null;
					if (root != null) {
						xmlScopeSuppression = root.SelectSingleNode(STR_ProviderSuppression);
					}
					else // Compatibility with old Supression documents
						xmlScopeSuppression = xmlDoc.SelectSingleNode(STR_ScopeSuppressions);
					if (xmlScopeSuppression != null)
						_ScopeSuppressions.Read(xmlScopeSuppression);
					XmlNode xmlSupressionList = null;
					if (root != null) {
						xmlSupressionList = root.SelectSingleNode(STR_ProviderSuppressionList);
					}
					else // Compatibility with old Supression documents
						xmlSupressionList = xmlDoc.SelectSingleNode(STR_ProviderSuppressionList);
					if (xmlSupressionList != null) {
						_Suppressions.Read(xmlSupressionList);
					}
				}
			}
			catch (Exception ex) {
				General.Log.SendException(ex);
			}
		}
		/// <summary>
		/// Writes the layout LoadSuppressions reads: a "Suppression" root with the all-checker
		/// element first, then the per-checker list. The document is built in memory and handed to
		/// FileUtilities in one write.
		/// </summary>
		public void SaveSuppressions(SolutionElement solution) {
			if (solution == null)
				return;
			try {
				string filename = GetSupressionsXmlFilePath(solution);
				if (filename == null)
					return;
				using (MemoryStream stream = new MemoryStream()) {
					XmlDocument xmlDoc = new XmlDocument();
					XmlElement root = xmlDoc.CreateElement("Suppression");
					if (_ScopeSuppressions != null) {
						XmlNode xmlScopeSuppressions = _ScopeSuppressions.Write(xmlDoc);
						if (xmlScopeSuppressions != null)
							root.AppendChild(xmlScopeSuppressions);
					}
					if (_Suppressions != null) {
						XmlNode xmlSupressionList = _Suppressions.Write(xmlDoc);
						root.AppendChild(xmlSupressionList);
					}
					// The root is attached only after its children are added, giving the document
					// its single top element.
					xmlDoc.AppendChild(root);
					xmlDoc.Save(stream);
					FileUtilities.WriteFile(filename, stream);
				}
			}
			catch (Exception ex) {
				General.Log.SendException(ex);
			}
		}
		/// <summary>
		/// Entries are emptied but the objects stay, so later lookups still work and return not
		/// suppressed.
		/// </summary>
		public void ClearSuppressions() {
			if (_ScopeSuppressions != null)
				_ScopeSuppressions.Reset();
			if (_Suppressions != null)
				_Suppressions.Clear();
		}

		public void Enable(ProviderBase provider, ScopeLocation scope) {
			string scopeString = GetScopeString(scope);
			// ProviderSuppressionList.Enable creates an entry for this provider if none exists.
			_Suppressions.Enable(provider.ProviderName, scopeString);
		}
		public void Suppress(ProviderBase provider, ScopeLocation scope) {
			string scopeString = GetScopeString(scope);
			_Suppressions.Suppress(provider.ProviderName, scopeString);
		}
		public void ToggleSuppression(ProviderBase provider, ScopeLocation scope) {
			// IsSuppressed here also counts the all-checker layer, while Enable and Suppress
			// change only this provider's entry.
			if (IsSuppressed(provider, scope)) {
				Enable(provider, scope);
				return;
			}
			Suppress(provider, scope);
		}
		public void Enable(ScopeLocation scope) {
			string scopeString = GetScopeString(scope);
			_ScopeSuppressions.Enable(scopeString);
		}
		public void Suppress(ScopeLocation scope) {
			string scopeString = GetScopeString(scope);
			_ScopeSuppressions.Suppress(scopeString);
		}
		public void ToggleSuppression(ScopeLocation scope) {
			if (IsSuppressed(scope)) {
				Enable(scope);
				return;
			}
			Suppress(scope);
		}
		public bool IsSuppressed(ScopeLocation scope) {
			// The empty provider name means the per-checker check only matches an entry whose
			// provider name is the empty string.
			return IsSuppressedInScope(string.Empty, scope);
		}
		public bool IsSuppressed(ProviderBase provider, ScopeLocation scope) {
			return IsSuppressedInScope(provider.ProviderName, scope);
		}
		public bool IsSuppressed(CodeIssueProvider provider, IElement element) {
			if (provider == null || element == null)
				return false;
			// Checks each parent scope of the element's location in the order GetParentScopes
			// gives them, and returns true at the first suppressed one.
			List<ScopeLocation> scopesToCheck = GetScopesToCheck(element);
			foreach (ScopeLocation scope in scopesToCheck) {
				if (IsSuppressedInScope(provider.ProviderName, scope))
					return true;
			}
			return false;
		}
		public bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope) {
			if (provider == null || scope == null)
				return false;
			// Same walk as the element overload, but over ISuppressionScope parents, whose strings
			// come from GetScopeString.
			IEnumerable<ISuppressionScope> scopeParents = scope.GetParentScopes();
			foreach (ISuppressionScope candidateScope in scopeParents) {
				if (IsSuppressedInScope(provider.ProviderName, candidateScope))
					return true;
			}
			return false;
		}
		public ISuppressionScope GetSuppressionScope(IElement element) {
			return SuppressionScope.Create(element);
		}

		public ProviderSuppression ScopeSuppressions {
			get { return _ScopeSuppressions; }
		}
		public ProviderSuppressionList Suppressions {
			get { return _Suppressions; }
		}
	}
}
