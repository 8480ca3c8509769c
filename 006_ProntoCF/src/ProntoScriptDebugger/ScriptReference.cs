using ProntoCF;

namespace ProntoScriptDebugger
{
	/// <summary>
	/// A line in the script of a document node; one breakpoint of BPList.
	/// </summary>
	class ScriptReference
	{
		private DocNode node;
		private int line;

		public ScriptReference(DocNode node, int line)
		{
			this.node = node;
			this.line = line;
		}

		public DocNode Node
		{
			get { return node; }
		}

		public int Line
		{
			get { return line; }
		}
	}
}
