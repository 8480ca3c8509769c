/*
 * Event arguments that carry one breakpoint bookmark, set in the constructor and read-only
 * afterwards.
 */
using System;

using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;

namespace ProntoScriptDebugger.Controls
{
	class BPBookmarkEventArgs: EventArgs
	{
		private BPBookmark bpBookmark;
		public BPBookmark BPBookmark
		{
			get {return bpBookmark;}
		}


		public BPBookmarkEventArgs(BPBookmark bpBookmark)
		{
			this.bpBookmark = bpBookmark;
		}

	}
}
