/*
 * Holds the style-scope setting and saves it as an enum under the key StyleScopes in the General
 * section of a DecoupledStorage. StorageKey only gathers key names, and its private constructor
 * blocks instances.
 */
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core.ASP
{
	public sealed class StorageKey
	{
		
		public const string CodingLanguages = "CodingLanguages";
		
		public const string StyleScopes = "StyleScopes";

		private StorageKey() { }
	}

	public class StyleScopesOptions
	{
		/// <summary>
		/// Used both by the parameterless constructor and as the fallback when storage holds no
		/// readable value.
		/// </summary>
		private const StyleScopes ENUM_StyleScopesDefault = StyleScopes.Qualified;
		
		private StyleScopes _StyleScope;
	
		public StyleScopesOptions()
		{
			ResetToDefaults();
		}

		public StyleScopesOptions(StyleScopes styleScope)
		{
			_StyleScope = styleScope;
		}


		private void ResetToDefaults()
		{
			_StyleScope = StyleScopesOptions.ENUM_StyleScopesDefault;
		}

		public static StyleScopesOptions LoadFrom(DecoupledStorage storage)
		{
			StyleScopesOptions options = new StyleScopesOptions();
			options.Load(storage);
			return options;
		}

		public void Load(DecoupledStorage storage)
		{
			// A null storage leaves the current value, so LoadFrom(null) yields the default
			// Qualified.
			if (storage == null)
				return;
			_StyleScope = (StyleScopes)storage.ReadEnum("General", StorageKey.StyleScopes, typeof(StyleScopes), StyleScopesOptions.ENUM_StyleScopesDefault);
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum("General", StorageKey.StyleScopes, _StyleScope);
		}

		public static StyleScopesOptions Default 
		{ 
			get {
				// Each read builds a new instance, so changes made to one never reach later reads.
				return new StyleScopesOptions();
			} 
		}

		public 	StyleScopes StyleScope
		{ 
			get
			{
				return _StyleScope;
			}
			set
			{
				if (_StyleScope == value)
					return;
				_StyleScope = value;
			}
		}
	}
	

	public enum StyleScopes { 
		Qualified,
		Universal,
		Unknown
	};

}
