using System;

namespace DevExpress.ZenmeRix.Common {
	/// <summary>
	/// Array helpers that the framework's Array class lacks.
	/// </summary>
	public static class ArrayEx {
		/// <summary>
		/// Returns a new array of count elements of source, starting at start.
		/// </summary>
		public static T[] Copy<T>(T[] source, int start, int count) {
			if(source == null)
				throw new ArgumentNullException("source");
			T[] result = new T[count];
			Array.Copy(source, start, result, 0, count);
			return result;
		}
		/// <summary>
		/// Returns the elements of source cast to TOutput.
		/// </summary>
		public static TOutput[] Convert<TInput, TOutput>(TInput[] source) where TOutput : TInput {
			return Array.ConvertAll<TInput, TOutput>(source, delegate(TInput item) { return (TOutput)item; });
		}
		/// <summary>
		/// Returns a copy of source without the trailing elements that match the predicate.
		/// </summary>
		public static T[] TrimEnd<T>(T[] source, Predicate<T> match) {
			if(source == null)
				throw new ArgumentNullException("source");
			int length = source.Length;
			while(length > 0 && match(source[length - 1]))
				length--;
			return Copy(source, 0, length);
		}
	}
}
