/*
 * Event arguments naming one breakpoint by its script node and line, both fixed at construction.
 */
using System;
using ProntoCF;

namespace ProntoScriptDebugger.Controls
{
	class BPListEventArgs: EventArgs
	{
		private DocNode docNode;
		internal DocNode DocNode
		{
			get { return docNode; }
		}

		private int line;
		internal int Line
		{
			get { return line; }
		}

		internal BPListEventArgs(DocNode docNode, int line)
		{
			this.docNode = docNode;
			this.line = line;
		}
	}
}
