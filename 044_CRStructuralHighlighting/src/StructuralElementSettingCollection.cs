/*
 * Holds the highlighting settings for each kind of code element in an ordered, typed list and
 * saves and loads them through a DecoupledStorage section. Each entry is keyed by an element type
 * plus a connection type, where Unknown marks a plain, unconnected entry. Save writes a Count key
 * and then flat "ItemN.Field" keys. Load clears the list, reads those keys back in index order,
 * and falls back to InitializeWithDefaults when the stored count is zero.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_StructuralHighlighting
{
  /// <summary>
  /// List order is the order of Add and Insert calls, and Save stores that order as the item index,
  /// which Load then restores.
  /// </summary>
  public class StructuralElementSettingCollection : System.Collections.CollectionBase
  {
		public int Add(StructuralElementSetting setting)
		{
			return List.Add(setting);
		}

		public int IndexOf(StructuralElementSetting setting)
		{
			return List.IndexOf(setting);
		}

		public void Insert(int index, StructuralElementSetting setting)
		{
			List.Insert(index, setting);
		}

		public void Remove(StructuralElementSetting setting)
		{
			List.Remove(setting);
		}

		public StructuralElementSetting this[int index]
		{
			get
			{
				// The typed members only accept StructuralElementSetting, so this cast fails only
				// if something else was put in through the untyped IList view.
				return (StructuralElementSetting)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public StructuralElementSetting Find(LanguageElementType elementType)
		{
			// Passing Unknown as the connection type leaves out connection entries, so Find(If)
			// returns the plain If entry and not the If-Else one.
			return Find(elementType, LanguageElementType.Unknown);
		}

		public StructuralElementSetting Find(LanguageElementType fromType, LanguageElementType connectingType)
		{
			// The scan runs in list order and returns the first setting that matches both types,
			// so when two entries share a pair only the earlier one is ever returned; null means
			// no match.
			foreach (StructuralElementSetting setting in this)
			{
				if (setting.ElementType == fromType && setting.ConnectionElementType == connectingType)
					return setting;
			}
			return null;
		}

		public bool Contains(LanguageElementType elementType)
		{
			// Only plain entries count here; a type that appears only as the first half of a
			// connection pair gives false.
			return Find(elementType) != null;
		}

		public void Save(string collectionName, DecoupledStorage decoupledStorage)
		{
			// With no storage nothing is written, and whatever was stored before stays as it was.
			if (decoupledStorage == null)
				return;
			// Count is written first so Load knows how many item prefixes to read; for three
			// settings the prefixes run Item0, Item1, Item2.
			decoupledStorage.WriteInt32(collectionName, "Count", this.Count);
			for (int i = 0; i < this.Count; ++i)
			{
				// Every field key is built from this prefix, e.g. item 2's color is stored under
				// "Item2.Color".
				string itemName = "Item" + i.ToString();
				StructuralElementSetting info = this[i];

				// saving the framework
        decoupledStorage.WriteBoolean(collectionName, itemName + ".ShouldPaint", info.ShouldPaint);
				decoupledStorage.WriteBoolean(collectionName, itemName + ".UseCustomColor", info.UseCustomColor);
				decoupledStorage.WriteBoolean(collectionName, itemName + ".UseCustomOpacity", info.UseCustomOpacity);
				decoupledStorage.WriteString(collectionName, itemName + ".Name", info.Name);
				decoupledStorage.WriteEnum(collectionName, itemName + ".EnumType", info.ElementType);
				decoupledStorage.WriteEnum(collectionName, itemName + ".ConnectionType", info.ConnectionElementType);

				// write partial settings
				if (info.UseCustomColor)
					decoupledStorage.WriteColor(collectionName, itemName + ".Color", info.Color);
				// Color and Opacity are written only when their flag is set, and Load reads them
				// only under the same flag, so a value left from an earlier save is ignored.
				if (info.UseCustomOpacity)
					decoupledStorage.WriteInt32(collectionName, itemName + ".Opacity", info.Opacity);
			}
		}

		public void Load(string collectionName, DecoupledStorage decoupledStorage)
		{
			// Clearing comes before the null check, so a null storage leaves the collection empty
			// rather than filled with defaults.
			this.Clear();
			if (decoupledStorage == null)
				return;
			// A missing Count key reads as 0, which sends Load into the defaults at the end.
			int count = decoupledStorage.ReadInt32(collectionName, "Count", 0);
			for (int i = 0; i < count; ++i)
			{
				string itemName = "Item" + i.ToString();

				// read the framework
				bool shouldPaint = decoupledStorage.ReadBoolean(collectionName, itemName + ".ShouldPaint", true);
				// A missing key means no custom color or opacity, while a missing ShouldPaint
				// means the element is painted.
				bool useColor = decoupledStorage.ReadBoolean(collectionName, itemName + ".UseCustomColor", false);
				bool useOpacity = decoupledStorage.ReadBoolean(collectionName, itemName + ".UseCustomOpacity", false);

				// A missing or unreadable type falls back to Unknown; for the connection type that
				// yields a plain entry.
				LanguageElementType type = (LanguageElementType)decoupledStorage.ReadEnum(collectionName, itemName + ".EnumType", typeof(LanguageElementType), LanguageElementType.Unknown);
				LanguageElementType connectionType = (LanguageElementType)decoupledStorage.ReadEnum(collectionName, itemName + ".ConnectionType", typeof(LanguageElementType), LanguageElementType.Unknown);
				string name = decoupledStorage.ReadString(collectionName, itemName + ".Name", "");

				// If for some reason we read an empty name, something must have changed when we saved it... 
				// maybe the user manually edited his .ini file. Since the name is required, we should be safe 
				// to skip any items with an empty name.
				if (String.IsNullOrEmpty(name))
					continue;

				StructuralElementSetting setting = null;
				// With neither flag set, the three-argument constructor is used and no Color or
				// Opacity key is read. Otherwise each value is read only under its flag and falls
				// back to DefaultColor or DefaultOpacity.
				if (!useColor && !useOpacity)
					setting = new StructuralElementSetting(name, type, connectionType);
				else
				{
					Color color = useColor ? decoupledStorage.ReadColor(collectionName, itemName + ".Color", StructuralElementSetting.DefaultColor) : StructuralElementSetting.DefaultColor;
					int opacity = useOpacity ? decoupledStorage.ReadInt32(collectionName, itemName + ".Opacity", StructuralElementSetting.DefaultOpacity) : StructuralElementSetting.DefaultOpacity;
					setting = new StructuralElementSetting(name, type, connectionType, color, opacity);
					// The flags are assigned from the stored values after construction, so the
					// setting ends up with exactly the saved flags.
					setting.UseCustomColor = useColor;
					setting.UseCustomOpacity = useOpacity;
				}

				// Applied on both construction paths, so a stored false hides the element whether
				// or not it has custom values.
				setting.ShouldPaint = shouldPaint;
				// Skipped items leave no gap because settings are appended. Defaults load only
				// when the stored count is zero, so a non-zero count whose items all had empty
				// names leaves the list empty.
				Add(setting);
			}

			// if we get 0 items in our saved file, that suggests we should load defaults
			if ( count == 0 )
			  InitializeWithDefaults();
		}

		/// <summary>
		/// Set's the collection back to default values
		/// </summary>
		public void InitializeWithDefaults()
		{
      // Clearing first means a repeated call does not duplicate entries.
      Clear();

      // Scopes
      ///////////////////////////////////////
      
      // We start with scopes because they are the biggest ranges,
      // and thus shouldn't do any harm to better-suited colors on
      // the ranges that are already highlighted.
      
      StructuralElementSetting setting = new StructuralElementSetting("Namespace", LanguageElementType.Namespace);
      // The scope entries exist but are switched off, so Find still returns them.
      setting.ShouldPaint = false;
      Add( setting );

      setting =  new StructuralElementSetting("Class", LanguageElementType.Class);
      setting.ShouldPaint = false;
      Add( setting );

      setting = new StructuralElementSetting("Struct", LanguageElementType.Struct);
      setting.ShouldPaint = false;
      Add( setting );

      setting = new StructuralElementSetting("Interface", LanguageElementType.Interface);
      setting.ShouldPaint = false;
      Add( setting );

      setting = new StructuralElementSetting("Enum", LanguageElementType.Enum);
      setting.ShouldPaint = false;
      Add( setting );


      // Members
      ///////////////////////////////////////
      
      setting = new StructuralElementSetting("Method", LanguageElementType.Method, Color.DarkRed, 50);
		  // A fourth argument sets the opacity; entries given only a color leave opacity to the
		  // constructor.
		  Add(setting);

      setting = new StructuralElementSetting("Property", LanguageElementType.Property, Color.DarkGreen, 50);
		  Add(setting);

      setting = new StructuralElementSetting("Event", LanguageElementType.Event, Color.Green);
		  Add(setting);

      // Property Getters & Setters
      setting = new StructuralElementSetting("Property Getter", LanguageElementType.PropertyAccessorGet, Color.Red, 50);
		  Add(setting);

      setting = new StructuralElementSetting("Property Setter", LanguageElementType.PropertyAccessorSet, Color.Red, 50);
		  Add(setting);

      // Event Handlers
      setting = new StructuralElementSetting("Event Add", LanguageElementType.EventAdd, Color.Red, 50);
      Add(setting);
    
      setting = new StructuralElementSetting("Event Remove", LanguageElementType.EventRemove, Color.Red, 50);
      Add(setting);

      setting = new StructuralElementSetting("Event Raise", LanguageElementType.EventRaise, Color.Red, 50);
      Add(setting);

      // This second Event entry has the same type pair as the Green one added earlier, so Find and
      // Contains return the Green entry and this one is reached only by index.
      setting = new StructuralElementSetting("Event", LanguageElementType.Event, Color.Red);
      Add(setting);
    

      // Flow control (try/catches, do/whiles, if/whens)
      ///////////////////////////////////////

      setting = new StructuralElementSetting("Try", LanguageElementType.Try);
		  // The entries from Try through Do pass only a name and type, with no color or opacity.
		  Add(setting);

		  setting = new StructuralElementSetting("Finally", LanguageElementType.Finally);
		  Add(setting);

		  setting = new StructuralElementSetting("Catch", LanguageElementType.Catch);
		  Add(setting);

		  setting = new StructuralElementSetting("For", LanguageElementType.For);
		  Add(setting);

		  setting = new StructuralElementSetting("ForEach", LanguageElementType.ForEach);
		  Add(setting);

		  setting = new StructuralElementSetting("Block", LanguageElementType.Block);
		  Add(setting);

      setting = new StructuralElementSetting("While", LanguageElementType.While);
      Add(setting);

      setting = new StructuralElementSetting("Do", LanguageElementType.Do);
      Add(setting);

      setting = new StructuralElementSetting("With", LanguageElementType.With, Color.DodgerBlue, 50);
      Add(setting);

      setting = new StructuralElementSetting("Switch", LanguageElementType.Switch, Color.DarkOrange);
      Add(setting);

      setting = new StructuralElementSetting("Case", LanguageElementType.Case, Color.DarkOrange);
      Add(setting);

      setting = new StructuralElementSetting("If", LanguageElementType.If, Color.DarkOrange);
      Add(setting);

      setting = new StructuralElementSetting("Else", LanguageElementType.Else, Color.DarkOrange);
      Add(setting);

      // Because its connection type is Else, only Find(If, Else) returns this entry; Find(If)
      // stops at the plain If entry above.
      setting = new StructuralElementSetting("If-Else connection", LanguageElementType.If, LanguageElementType.Else, Color.DarkOrchid);
      Add(setting);


      // Miscellaneous
      ///////////////////////////////////////

      setting = new StructuralElementSetting("Fixed", LanguageElementType.Fixed);
      Add(setting);

      setting = new StructuralElementSetting("Lock", LanguageElementType.Lock);
      Add(setting);

      setting = new StructuralElementSetting("Using", LanguageElementType.UsingStatement);
      // Using is mapped to UsingStatement, the statement form, and is the last default added.
      Add(setting);
		}
	}
}
