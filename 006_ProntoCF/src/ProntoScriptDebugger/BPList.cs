/*
 * Holds breakpoints as script references, one per node address and line; adding a pair that
 * already exists does nothing.
 */
using System.Collections.Generic;
using ProntoCF;

namespace ProntoScriptDebugger
{
	class BPList
	{
		private List<ScriptReference> list;

		public BPList()
		{
			list = new List<ScriptReference>();
		}

		public void AddBreakPoint(DocNode node, int line)
		{
			foreach (ScriptReference reference in list)
			{
				// Nodes match by Address, so distinct DocNode objects sharing an address count as
				// one breakpoint.
				if (reference.Node.Address == node.Address && reference.Line == line)
				{
					return;
				}
			}

			ScriptReference newReference = new ScriptReference(node, line);

			list.Add(newReference);
		}

		public void RemoveBreakPoint(DocNode node, int line)
		{
			foreach (ScriptReference reference in list)
			{
				if (reference.Node.Address == node.Address && reference.Line == line)
				{
					// Returning right after Remove keeps the loop from advancing over a changed
					// list, which would throw.
					list.Remove(reference);
					return;
				}
			}

		}

		internal List<ScriptReference> List
		{
			get { return list; }
		}
	}
}
