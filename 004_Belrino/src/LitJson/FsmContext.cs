/*
 * Groups a Lexer reference with next-state, return-flag and state-stack fields.
 */
namespace LitJson {
	internal class FsmContext {
		public bool Return;
		public int NextState;
		public Lexer L;
		public int StateStack;
	}
}
