// Stand-in for the control suite's look and feel and skins (DevExpress.ZenmeRix.Controls.LookAndFeel, .Skins):
// the paint style a control asks for, the application-wide default, and the registry of named skins.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace DevExpress.ZenmeRix.Controls.LookAndFeel {
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

	/// <summary>
	/// The paint style of one control. Unless told otherwise it follows the application's default look and feel.
	/// </summary>
	public class UserLookAndFeel {
		static UserLookAndFeel defaultLookAndFeel;
		readonly UserLookAndFeel parent;
		LookAndFeelStyle style = LookAndFeelStyle.Flat;
		bool useWindowsXPTheme = true;
		bool useDefaultLookAndFeel = true;
		string skinName = string.Empty;
		public event EventHandler StyleChanged;

		public UserLookAndFeel() : this(null) { }
		UserLookAndFeel(UserLookAndFeel parent) { this.parent = parent; }
		public static UserLookAndFeel Default {
			get { return defaultLookAndFeel ?? (defaultLookAndFeel = new UserLookAndFeel(null) { useDefaultLookAndFeel = false }); }
		}
		public static UserLookAndFeel CreateForControl() { return new UserLookAndFeel(Default); }

		UserLookAndFeel Source { get { return useDefaultLookAndFeel && parent != null ? parent : this; } }
		public LookAndFeelStyle Style { get { return Source.style; } set { style = value; useDefaultLookAndFeel = false; OnStyleChanged(); } }
		public bool UseWindowsXPTheme { get { return Source.useWindowsXPTheme; } set { useWindowsXPTheme = value; useDefaultLookAndFeel = false; OnStyleChanged(); } }
		public string SkinName { get { return Source.skinName; } set { skinName = value ?? string.Empty; useDefaultLookAndFeel = false; OnStyleChanged(); } }
		public bool UseDefaultLookAndFeel { get { return useDefaultLookAndFeel; } set { useDefaultLookAndFeel = value; OnStyleChanged(); } }

		public void SetWindowsXPStyle() { SetStyle(style, true, skinName); }
		public void SetStyle(LookAndFeelStyle style, bool useWindowsXPTheme, string skinName) {
			this.style = style;
			this.useWindowsXPTheme = useWindowsXPTheme;
			this.skinName = skinName ?? string.Empty;
			useDefaultLookAndFeel = false;
			OnStyleChanged();
		}
		protected virtual void OnStyleChanged() {
			if(StyleChanged != null) StyleChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A component that holds the application's default look and feel.
	/// </summary>
	public class DefaultLookAndFeel : Component {
		public DefaultLookAndFeel() { }
		public DefaultLookAndFeel(IContainer container) : this() { if(container != null) container.Add(this); }
		public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
	}
}

namespace DevExpress.ZenmeRix.Controls.Skins {
	/// <summary>
	/// A loaded skin: its name and the data read for it.
	/// </summary>
	public class SkinContainer {
		readonly string skinName;
		readonly Dictionary<string, byte[]> data;
		public SkinContainer(string skinName, Dictionary<string, byte[]> data) { this.skinName = skinName; this.data = data; }
		public string SkinName { get { return skinName; } }
		public IDictionary<string, byte[]> Data { get { return data; } }
	}

	public class SkinManager {
		static readonly SkinManager defaultManager = new SkinManager();
		readonly Dictionary<string, Info.SkinCreator> creators = new Dictionary<string, Info.SkinCreator>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, SkinContainer> loaded = new Dictionary<string, SkinContainer>(StringComparer.OrdinalIgnoreCase);
		public static SkinManager Default { get { return defaultManager; } }
		public void RegisterSkin(Info.SkinCreator creator) {
			lock(this) {
				creators[creator.SkinName] = creator;
				loaded.Remove(creator.SkinName);
			}
		}
		/// <summary>
		/// The registered skin of that name, loaded on first use; null when no skin is registered under it.
		/// </summary>
		public SkinContainer GetSkin(string skinName) {
			lock(this) {
				SkinContainer skin;
				if(skinName == null) return null;
				if(loaded.TryGetValue(skinName, out skin)) return skin;
				Info.SkinCreator creator;
				if(!creators.TryGetValue(skinName, out creator)) return null;
				return loaded[skinName] = creator.Create();
			}
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Skins.Info {
	public abstract class SkinCreator {
		readonly string skinName;
		protected SkinCreator(string skinName) { this.skinName = skinName; }
		public string SkinName { get { return skinName; } }
		public abstract SkinContainer Create();
	}

	/// <summary>
	/// Reads a skin from the resources of an assembly: every resource named with the prefix and the skin's name.
	/// A skin registered as based on another one starts from that skin's data.
	/// </summary>
	public class SkinBlobXmlCreator : SkinCreator {
		readonly string resourcePrefix;
		readonly Assembly assembly;
		readonly string baseSkinName;
		public SkinBlobXmlCreator(string skinName, string resourcePrefix, Assembly assembly, string baseSkinName) : base(skinName) {
			this.resourcePrefix = resourcePrefix ?? string.Empty;
			this.assembly = assembly;
			this.baseSkinName = baseSkinName;
		}
		public override SkinContainer Create() {
			Dictionary<string, byte[]> data = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
			SkinContainer baseSkin = string.IsNullOrEmpty(baseSkinName) ? null : SkinManager.Default.GetSkin(baseSkinName);
			if(baseSkin != null)
				foreach(KeyValuePair<string, byte[]> entry in baseSkin.Data) data[entry.Key] = entry.Value;
			string prefix = resourcePrefix + SkinName + ".";
			foreach(string name in assembly.GetManifestResourceNames()) {
				int at = name.IndexOf(prefix, StringComparison.OrdinalIgnoreCase);
				if(at < 0) continue;
				using(Stream stream = assembly.GetManifestResourceStream(name))
				using(MemoryStream copy = new MemoryStream()) {
					stream.CopyTo(copy);
					data[name.Substring(at + prefix.Length)] = copy.ToArray();
				}
			}
			return new SkinContainer(SkinName, data);
		}
	}
}
