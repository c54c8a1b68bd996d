using System;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Thrown when metadata is malformed or names something the reader cannot follow.
	/// </summary>
	public class MetaDataException : Exception {
		public MetaDataException(string message)
			: base(message) {
		}
		public MetaDataException(string format, params object[] args)
			: base(string.Format(format, args)) {
		}
	}
}
