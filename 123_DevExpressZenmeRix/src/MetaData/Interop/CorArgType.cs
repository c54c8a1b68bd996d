/*
 * Groups uint constants from 0x00 to 0x0a in a static class rather than an enum, so they compare
 * with raw uint values without casts. END is zero, so a zero-filled value reads as END.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	static class CorArgType {
		public const uint IMAGE_CEE_CS_END = 0x00;
		public const uint IMAGE_CEE_CS_VOID = 0x01;
		public const uint IMAGE_CEE_CS_I4 = 0x02;
		public const uint IMAGE_CEE_CS_I8 = 0x03;
		public const uint IMAGE_CEE_CS_R4 = 0x04;
		public const uint IMAGE_CEE_CS_R8 = 0x05;
		public const uint IMAGE_CEE_CS_PTR = 0x06;
		public const uint IMAGE_CEE_CS_OBJECT = 0x07;
		public const uint IMAGE_CEE_CS_STRUCT4 = 0x08;
		public const uint IMAGE_CEE_CS_STRUCT32 = 0x09;
		public const uint IMAGE_CEE_CS_BYVALUE = 0x0a;
	}
}
