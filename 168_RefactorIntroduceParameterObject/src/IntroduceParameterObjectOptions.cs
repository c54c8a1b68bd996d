/*
 * Holds three enum settings for the introduce parameter object refactoring. LoadFrom starts from a
 * fresh Default and reads each key under the General section, using the default as its fallback,
 * so a missing key keeps it. Save writes the same keys. Default gives a new instance each time.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_IntroduceParameterObject
{
	/// <summary>
	/// The introduce parameter object settings that the options page shows and the plug-in and
	/// its object builder read: private fields behind properties or public read-only fields, a
	/// class or a struct, nested always or by the method's visibility.
	/// </summary>
	public class IntroduceParameterObjectOptions
	{
		const string STR_Section = "General";
		const string STR_ParameterObjectAccess = "ParameterObjectAccess";
		const string STR_ParameterObjectType = "ParameterObjectType";
		const string STR_NestParameterObject = "NestParameterObject";

		/// <summary>
		/// These initializers are the values a new instance, Default and LoadFrom fallbacks all
		/// share.
		/// </summary>
		ParameterObjectAccess _ParameterObjectAccess = ParameterObjectAccess.Private;
		ParameterObjectType _ParameterObjectType = ParameterObjectType.Class;
		NestParameterObject _NestParameterObject = NestParameterObject.AccordingVisibility;

		public static IntroduceParameterObjectOptions LoadFrom(DecoupledStorage storage)
		{
			// A null storage returns the defaults unchanged and does not throw.
			IntroduceParameterObjectOptions result = Default;
			if (storage == null)
				return result;
			result.ParameterObjectAccess = storage.ReadEnum<ParameterObjectAccess>(STR_Section, STR_ParameterObjectAccess, result.ParameterObjectAccess);
			result.ParameterObjectType = storage.ReadEnum<ParameterObjectType>(STR_Section, STR_ParameterObjectType, result.ParameterObjectType);
			result.NestParameterObject = storage.ReadEnum<NestParameterObject>(STR_Section, STR_NestParameterObject, result.NestParameterObject);
			return result;
		}

		/// <summary>
		/// Writes the keys LoadFrom reads, in the same order. A null storage writes nothing.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_ParameterObjectAccess, ParameterObjectAccess);
			storage.WriteEnum(STR_Section, STR_ParameterObjectType, ParameterObjectType);
			storage.WriteEnum(STR_Section, STR_NestParameterObject, NestParameterObject);
		}

		/// <summary>
		/// A new object per access, so changes to one result never leak into later defaults.
		/// </summary>
		public static IntroduceParameterObjectOptions Default
		{
			get { return new IntroduceParameterObjectOptions(); }
		}

		public ParameterObjectAccess ParameterObjectAccess
		{
			get { return _ParameterObjectAccess; }
			set { _ParameterObjectAccess = value; }
		}
		public ParameterObjectType ParameterObjectType
		{
			get { return _ParameterObjectType; }
			set { _ParameterObjectType = value; }
		}
		public NestParameterObject NestParameterObject
		{
			get { return _NestParameterObject; }
			set { _NestParameterObject = value; }
		}
	}
}
