/*
 * Maps serialized dictionary type names onto the local types whenever the assembly name begins
 * with CR_SpellChecker, whatever follows that prefix, such as version details.
 */
using System;
using System.Runtime.Serialization;

namespace CR_SpellChecker
{
	public class SpellDictionarySerializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if(assemblyName.StartsWith("CR_SpellChecker") && typeName == "CR_SpellChecker.SpellDictionaryCollection")
			{
				return typeof(SpellDictionaryCollection);
			}
			else if(assemblyName.StartsWith("CR_SpellChecker") && typeName == "CR_SpellChecker.SpellDictionary")
			{
				return typeof(SpellDictionary);
			}
			else if(assemblyName.StartsWith("CR_SpellChecker") && typeName == "CR_SpellChecker.SpellDictionaryType")
			{
				return typeof(SpellDictionaryType);
			}
			// Any other type or assembly returns null, which leaves resolution to the formatter's
			// default binding.
			return null;
		}
	}
}
