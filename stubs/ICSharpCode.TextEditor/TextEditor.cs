// Stand-in for the ICSharpCode.TextEditor library (not served by a package registry): the
// members the ProntoScript debugger's breakpoint bookmarks call, written from those callers.
using System.Drawing;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
	/// <summary>
	/// A place in a document: zero-based column and line.
	/// </summary>
	public struct TextLocation
	{
		private int column;
		private int line;

		public TextLocation(int column, int line)
		{
			this.column = column;
			this.line = line;
		}

		public int Column
		{
			get { return column; }
		}

		public int Line
		{
			get { return line; }
		}
	}

	/// <summary>
	/// The margin left of the text where bookmarks draw their marks.
	/// </summary>
	public class IconBarMargin
	{
		private int lineHeight;

		public IconBarMargin(int lineHeight)
		{
			this.lineHeight = lineHeight;
		}

		/// <summary>
		/// Draws the breakpoint mark of the line starting at y: a filled red circle, grey when the
		/// breakpoint is disabled, hollow when it is not healthy.
		/// </summary>
		public void DrawBreakpoint(Graphics g, int y, bool isEnabled, bool isHealthy)
		{
			int diameter = lineHeight - 2;
			Rectangle rect = new Rectangle(1, y + 1, diameter, diameter);
			Color color = isEnabled ? Color.Firebrick : Color.Gray;
			if (isHealthy)
			{
				using (Brush brush = new SolidBrush(color))
				{
					g.FillEllipse(brush, rect);
				}
			}
			using (Pen pen = new Pen(color))
			{
				g.DrawEllipse(pen, rect);
			}
		}
	}
}

namespace ICSharpCode.TextEditor.Document
{
	/// <summary>
	/// A text document that bookmarks belong to.
	/// </summary>
	public interface IDocument
	{
	}

	/// <summary>
	/// A mark on one line of a document, drawn in the icon bar margin.
	/// </summary>
	public class Bookmark
	{
		private IDocument document;
		private TextLocation location;
		private bool isEnabled = true;

		public Bookmark(IDocument document, TextLocation location)
		{
			this.document = document;
			this.location = location;
		}

		public bool IsEnabled
		{
			get { return isEnabled; }
		}

		public virtual void Draw(IconBarMargin margin, Graphics g, Point p)
		{
			margin.DrawBreakpoint(g, p.Y, isEnabled, true);
		}
	}
}
