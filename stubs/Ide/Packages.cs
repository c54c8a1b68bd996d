// IDE stand-in (stubs/Ide): the IDE's packages (IVsPackage) and the services they offer. The IDE knows a package by
// the GUID, class and assembly its installer registered; the stand-in reads them off the package assemblies installed
// with the add-in (in its folder or the PlugIns folder beside it): each public class there that is an IVsPackage, by
// its GuidAttribute. At its start, before the add-in connects, it creates each package and sites it with the IDE's
// service provider; at shutdown, once the add-in has disconnected, it closes each. A package offers services through
// the proffer service, which the IDE's service provider then hands on to it, and the text manager asks the proffered
// services for the marker types that the packages define (the IDE reads which service defines a marker type from its
// registry). Line markers of the buffer (TextBuffer's CreateLineMarker) are LineMarkerObject. Throws
// NotSupportedException only in the members that no caller of this tree calls (a marker's behaviour, buffer,
// drawing, commands and tips).
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

	public static class Packages {
		/// <summary>The assemblies that the add-in's products install packages in.</summary>
		static readonly string[] PackageAssemblies = { "DevExpress.SolriNex.Core.dll", "DevExpress.SolriNex.Express.dll", "DevExpress.ZenmeRix.Shell.dll", "DevExpress.Refactor.Shell.dll" };

		/// <summary>The registered package classes: those of the package assemblies found beside the add-in.</summary>
		public static List<Type> Registered(string addInFolder) {
			List<Type> result = new List<Type>();
			foreach (string name in PackageAssemblies) {
				string path = Path.Combine(addInFolder, name);
				if (!File.Exists(path))
					path = Path.Combine(Path.Combine(addInFolder, "PlugIns"), name);
				if (!File.Exists(path))
					continue;
				foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
					if (typeof(IVsPackage).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract && Attribute.IsDefined(type, typeof(GuidAttribute)))
						result.Add(type);
			}
			return result;
		}

		/// <summary>Creates each registered package, its menus' command bars (SmartTags.cs) first, and sites it with the IDE's service provider.</summary>
		public static void Load(DteObject dte, string addInFolder) {
			foreach (Type type in Registered(addInFolder)) {
				PackageMenus.Add(dte.CommandBarsObject, type.GUID);
				IVsPackage package = (IVsPackage)Activator.CreateInstance(type);
				if (package.SetSite(dte) >= 0)
					dte.PackageList.Add(package);
			}
		}

		/// <summary>Closes the packages, the last loaded first.</summary>
		public static void Close(DteObject dte) {
			for (int i = dte.PackageList.Count - 1; i >= 0; i--)
				dte.PackageList[i].Close();
			dte.PackageList.Clear();
		}
	}

	/// <summary>The services that packages offer: each answered by the package's own service provider.</summary>
	public class ProfferServiceObject : IProfferService {
		Dictionary<uint, KeyValuePair<Guid, IOleServiceProvider>> _Proffered = new Dictionary<uint, KeyValuePair<Guid, IOleServiceProvider>>();
		uint _NextCookie = 1;

		public int ProfferService(ref Guid rguidService, IOleServiceProvider psp, out uint pdwCookie) {
			pdwCookie = _NextCookie++;
			_Proffered.Add(pdwCookie, new KeyValuePair<Guid, IOleServiceProvider>(rguidService, psp));
			return HResult.S_OK;
		}
		public int RevokeService(uint dwCookie) {
			return _Proffered.Remove(dwCookie) ? HResult.S_OK : HResult.E_INVALIDARG;
		}
		/// <summary>The provider of a proffered service, or null.</summary>
		internal IOleServiceProvider Find(Guid service) {
			foreach (KeyValuePair<Guid, IOleServiceProvider> entry in _Proffered.Values)
				if (entry.Key == service)
					return entry.Value;
			return null;
		}
		/// <summary>
		/// The marker type that a proffered service defines under this GUID (the service answers
		/// IVsTextMarkerTypeProvider), or null.
		/// </summary>
		internal IVsPackageDefinedTextMarkerType FindMarkerType(Guid marker) {
			foreach (KeyValuePair<Guid, IOleServiceProvider> entry in new List<KeyValuePair<Guid, IOleServiceProvider>>(_Proffered.Values)) {
				Guid service = entry.Key, iid = typeof(IVsTextMarkerTypeProvider).GUID;
				IntPtr pointer;
				if (entry.Value.QueryService(ref service, ref iid, out pointer) < 0 || pointer == IntPtr.Zero)
					continue;
				IVsTextMarkerTypeProvider provider;
				try {
					provider = Marshal.GetObjectForIUnknown(pointer) as IVsTextMarkerTypeProvider;
				}
				finally {
					Marshal.Release(pointer);
				}
				IVsPackageDefinedTextMarkerType type;
				if (provider != null && provider.GetTextMarkerType(ref marker, out type) >= 0 && type != null)
					return type;
			}
			return null;
		}
	}

	public partial class TextManagerObject {
		/// <summary>The IDs of the packages' marker types follow those of the IDE's own.</summary>
		const int FirstPackageMarkerType = 100;
		List<IVsPackageDefinedTextMarkerType> _MarkerTypes = new List<IVsPackageDefinedTextMarkerType>();
		Dictionary<Guid, int> _MarkerTypeIDs = new Dictionary<Guid, int>();

		internal ProfferServiceObject ProfferService { get; set; }

		/// <summary>
		/// The ID of a package's marker type, registered on first sight (the text manager's events tell of it); a type
		/// that no package defines is E_FAIL.
		/// </summary>
		public int GetRegisteredMarkerTypeID(ref Guid pguidMarker, out int piMarkerTypeID) {
			if (!_MarkerTypeIDs.TryGetValue(pguidMarker, out piMarkerTypeID)) {
				IVsPackageDefinedTextMarkerType type = ProfferService.FindMarkerType(pguidMarker);
				if (type == null) {
					piMarkerTypeID = 0;
					return HResult.E_FAIL;
				}
				piMarkerTypeID = FirstPackageMarkerType + _MarkerTypes.Count;
				_MarkerTypes.Add(type);
				_MarkerTypeIDs.Add(pguidMarker, piMarkerTypeID);
				foreach (IVsTextManagerEvents sink in _Points.Sinks<IVsTextManagerEvents>())
					sink.OnRegisterMarkerType(piMarkerTypeID);
			}
			return HResult.S_OK;
		}
		/// <summary>The visual style a new marker of the type starts with: a package's type's own, none for the IDE's.</summary>
		internal uint VisualStyleOf(int markerType) {
			uint style = 0;
			int index = markerType - FirstPackageMarkerType;
			if (index >= 0 && index < _MarkerTypes.Count)
				_MarkerTypes[index].GetVisualStyle(out style);
			return style;
		}
	}

	/// <summary>A marker over a span of a buffer, which follows the edits around it, in its type's visual style.</summary>
	public class LineMarkerObject : IVsTextLineMarker {
		TextBuffer _Buffer;
		TrackedPosition _Start, _End;
		uint _VisualStyle;
		IVsTextMarkerClient _Client;
		internal int MarkerType;

		public LineMarkerObject(TextBuffer buffer, uint visualStyle, int startLine, int startIndex, int endLine, int endIndex, IVsTextMarkerClient client) {
			_Buffer = buffer;
			_VisualStyle = visualStyle;
			_Client = client;
			ResetSpan(startLine, startIndex, endLine, endIndex);
		}

		public int GetCurrentSpan(TextSpan[] pSpan) {
			if (_Buffer == null)
				return HResult.E_FAIL;
			pSpan[0].iStartLine = _Buffer.LineOf(_Start.Offset);
			pSpan[0].iStartIndex = _Buffer.ColumnOf(_Start.Offset);
			pSpan[0].iEndLine = _Buffer.LineOf(_End.Offset);
			pSpan[0].iEndIndex = _Buffer.ColumnOf(_End.Offset);
			return HResult.S_OK;
		}
		public int ResetSpan(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex) {
			if (_Buffer == null)
				return HResult.E_FAIL;
			_Start = _Buffer.CreatePosition(_Buffer.OffsetOf(iStartLine, iStartIndex));
			_End = _Buffer.CreatePosition(_Buffer.OffsetOf(iEndLine, iEndIndex));
			return HResult.S_OK;
		}
		public int GetVisualStyle(out uint pdwFlags) {
			pdwFlags = _VisualStyle;
			return HResult.S_OK;
		}
		public int SetVisualStyle(uint dwFlags) {
			_VisualStyle = dwFlags;
			return HResult.S_OK;
		}
		/// <summary>Takes the marker off its buffer and tells its client, if it still has one.</summary>
		public int Invalidate() {
			if (_Buffer == null)
				return HResult.S_OK;
			_Buffer.Markers.Remove(this);
			_Buffer = null;
			if (_Client != null)
				_Client.MarkerInvalidated();
			return HResult.S_OK;
		}
		public int UnadviseClient() {
			_Client = null;
			return HResult.S_OK;
		}
		internal bool Touches(int start, int end) { return _Start.Offset <= end && _End.Offset >= start; }
		public int GetType(out int piMarkerType) {
			piMarkerType = MarkerType;
			return HResult.S_OK;
		}
		public int SetType(int iMarkerType) { throw new NotSupportedException(); }
		public int GetBehavior(out uint pdwBehavior) { throw new NotSupportedException(); }
		public int SetBehavior(uint dwBehavior) { throw new NotSupportedException(); }
		public int GetLineBuffer(out IVsTextLines ppBuffer) { throw new NotSupportedException(); }
		public int GetPriorityIndex(out int piPriorityIndex) { throw new NotSupportedException(); }
		public int DrawGlyph(IntPtr hdc, Microsoft.VisualStudio.OLE.Interop.RECT[] pRect) { throw new NotSupportedException(); }
		public int GetTipText(string[] pbstrText) { throw new NotSupportedException(); }
		public int GetMarkerCommandInfo(int iItem, string[] pbstrText, uint[] pcmdf) { throw new NotSupportedException(); }
		public int ExecMarkerCommand(int iItem) { throw new NotSupportedException(); }
	}

	/// <summary>The markers that a buffer's EnumMarkers found.</summary>
	public class LineMarkerEnumerator : IVsEnumLineMarkers {
		List<IVsTextLineMarker> _Markers;
		int _Next;
		public LineMarkerEnumerator(List<IVsTextLineMarker> markers) {
			_Markers = markers;
		}
		public int GetCount(out int pcMarkers) {
			pcMarkers = _Markers.Count;
			return HResult.S_OK;
		}
		public int Next(out IVsTextLineMarker ppRetval) {
			ppRetval = _Next < _Markers.Count ? _Markers[_Next++] : null;
			return ppRetval == null ? HResult.S_FALSE : HResult.S_OK;
		}
		public int Reset() {
			_Next = 0;
			return HResult.S_OK;
		}
		public int Clone(out IVsEnumLineMarkers ppEnum) { throw new NotSupportedException(); }
	}
}
