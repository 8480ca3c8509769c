/*
 * Editor bookmark tied to a script node, drawn in the icon margin as a breakpoint glyph that shows
 * its enabled state.
 */
using System.Drawing;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;

using ProntoCF;

namespace ProntoScriptDebugger.Controls
{
	class BPBookmark: Bookmark
	{
		private DocNode docNode;

		public BPBookmark(IDocument doc, TextLocation location):
			base(doc, location)
		{
		}

		public DocNode DocNode
		{
			get { return docNode; }
			set { docNode = value; }
		}

		public override void Draw(IconBarMargin margin, Graphics g, Point p)
		{
			margin.DrawBreakpoint(g, p.Y, this.IsEnabled, true);
		}	

	}
}
