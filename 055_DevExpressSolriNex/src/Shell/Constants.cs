/*
 * Holds the identifiers the shell package registers with Visual Studio: the package GUID, the
 * marker service GUID and one GUID per custom text-marker type, plus the product's official name.
 */
using System;

namespace DevExpress.SolriNex.Shell
{
	internal static class Constants
	{
		#region Public String Constants

		/// <summary>
		/// Kept as strings because attribute arguments, such as the package's Guid attribute, must
		/// be compile-time constants.
		/// </summary>
		public const string PackageId              = "6D4F95BF-DA9F-4bb5-8D95-566F3F7BC84B";
		public const string MarkerServiceId        = "B3752AD7-A9A6-41ec-A9C2-CB0607BA1A49";
		public const string OnTheFlyErrorMarkerId  = "44B08A0F-A4C5-43ba-81B9-39EAC1ECB1BC";
		public const string OnTheFlyWarningMarkerId= "44B08A0F-A4C5-43ba-8F39-90474DE6EFA5";
		public const string OnTheFlyHintMarkerId   = "44B08A0F-A4C5-43ba-B148-EAB4B36CBC42";
		public const string CodeSmellLightMarkerId = "44B08A0F-A4C5-43ba-A84C-7CC8F597E15E";
		public const string CodeSmellModerateMarkerId="44B08A0F-A4C5-43ba-B75B-378EAEA4AC52";
		public const string CodeSmellSevereMarkerId="44B08A0F-A4C5-43ba-8288-98B6FEB52FC6";
		public const string DeadCodeMarkerId       = "44B08A0F-A4C5-43ba-BF7C-FD0DC4F82247";

		public const string OfficialName           = "SolriNex for Visual Studio";
		public const string ProductId              = "2.2";
		
		#endregion

		#region Public Guid Constants

		/// <summary>
		/// Parsed once when the class is first used, so a malformed string here would make that
		/// first use fail with a type-initialization exception; Package compares incoming marker
		/// GUIDs against these values.
		/// </summary>
		public static readonly Guid IID_MarkerServiceId              = new Guid(MarkerServiceId);
		public static readonly Guid IID_OnTheFlyErrorMarkerId        = new Guid(OnTheFlyErrorMarkerId);
		public static readonly Guid IID_OnTheFlyWarningMarkerId      = new Guid(OnTheFlyWarningMarkerId);
		public static readonly Guid IID_OnTheFlyHintMarkerId         = new Guid(OnTheFlyHintMarkerId);
		public static readonly Guid IID_CodeSmellLightMarkerId       = new Guid(CodeSmellLightMarkerId);
		public static readonly Guid IID_CodeSmellModerateMarkerId    = new Guid(CodeSmellModerateMarkerId);
		public static readonly Guid IID_CodeSmellSevereMarkerId      = new Guid(CodeSmellSevereMarkerId);
		public static readonly Guid IID_DeadCodeMarkerId             = new Guid(DeadCodeMarkerId);

		#endregion
	}
}
