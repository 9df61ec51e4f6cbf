/*
 * Groups a count, array and object flags, an expecting-value flag and padding.
 */
namespace LitJson {
	internal class WriterContext {
		public int Count;
		public bool InArray;
		public bool InObject;
		public bool ExpectingValue;
		public int Padding;
	}
}
