/*
 * Declares a section-and-key settings store with typed write and read pairs for integers, enums,
 * string arrays, doubles, singles, dates, booleans, chars, colors and strings, plus XML nodes
 * stored by name. Sections and keys can be listed, tested, deleted or erased, and WriteStorageData
 * and a settable Modified flag cover persistence state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace DevExpress.SolriNex.Core
{
	public interface IStorageObject
	{
		string GetExtension(string languageID);
		void Clear();
		void DeleteKey(string sectionName, string keyName);
		void DeleteStorage(DecoupledStorage storage);
		void EraseSection(string sectionName);
		string[] GetKeys(string section);
		string[] GetSections();
		bool ValueExists(string section, string key);
		void FilterFiles(List<string> files);
		void WriteStorageData();
		void WriteInt32(string section, string key, int value);
		/// <summary>
		/// WriteEnum takes the value as object, so ReadEnum needs the enum Type to read it back and
		/// returns object for the caller to cast.
		/// </summary>
		void WriteEnum(string section, string key, object value);
		void WriteStrings(string section, string key, string[] value, bool encoded);
		void WriteDouble(string section, string key, double value);
		void WriteSingle(string section, string key, float value);
		void WriteDateTime(string section, string key, DateTime value);
		void WriteBoolean(string section, string key, bool value);
		void WriteChar(string section, string key, char value);
		void WriteColor(string section, string key, Color value);
		void WriteString(string section, string key, string value, bool encoded);
		void WriteXmlNode(string name, XmlNode value);
		/// <summary>
		/// Every Read method except ReadXmlNode takes a default value; the string readers also take
		/// the encoded flag after it.
		/// </summary>
		object ReadEnum(string section, string key, Type enumType, object defaultValue);
		string[] ReadStrings(string section, string key, string[] defaultValue, bool encoded);
		double ReadDouble(string section, string key, double defaultValue);
		float ReadSingle(string section, string key, float defaultValue);
		DateTime ReadDateTime(string section, string key, DateTime defaultValue);
		bool ReadBoolean(string section, string key, bool defaultValue);
		char ReadChar(string section, string key, char defaultValue);
		Color ReadColor(string section, string key, Color defaultValue);
		int ReadInt32(string section, string key, int defaultValue);
		string ReadString(string section, string key, string defaultValue, bool encoded);
		XmlNode ReadXmlNode(string name);
		string DefaultExtension { get; }
		string FileExtension { get; }
		string FileName { get; }
		string GetSettingsWritePath(string path);
		string[] Sections { get; }
		object StorageObjectFile { get; }
		bool Modified { get; set; }
	}
}
