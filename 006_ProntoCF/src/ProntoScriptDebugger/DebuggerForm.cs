/*
 * Shows the script nodes of a CF image in a tree and keeps the breakpoint list. Choosing a tree
 * node lists that node's script lines and its object text, and a double-click on a line toggles a
 * breakpoint. Each change to BPList is followed by UpdateData on the breakpoint view and a redraw
 * of the script list. Breakpoints are matched by the node's Address, not by object identity, both
 * when a line is marked and when the view is asked to show a breakpoint.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ProntoCF;
using ProntoScriptDebugger.Controls;
using WeifenLuo.WinFormsUI.Docking;

namespace ProntoScriptDebugger
{
	/// <summary>
	/// The ProntoScript debugger window: the script nodes of the CF configuration the guest runs
	/// (tree), the lines of the selected script (double-click sets or clears a breakpoint), the
	/// selected object as CF XML, and the breakpoint list docked below.
	/// </summary>
	public class DebuggerForm : Form
	{
		private DockPanel dockPanel;
		private TreeView tree;
		private ListBox lines;
		private TextBox xml;
		private BreakpointListView breakpointView;
		private BPList breakpoints = new BPList();

		public DebuggerForm(string cfFile)
		{
			tree = new TreeView();
			tree.Dock = DockStyle.Fill;
			// Keeps the chosen node highlighted while the focus moves to the script list.
			tree.HideSelection = false;
			tree.AfterSelect += new TreeViewEventHandler(tree_AfterSelect);
			lines = new ListBox();
			lines.Dock = DockStyle.Fill;
			lines.Font = new Font(FontFamily.GenericMonospace, 9f);
			lines.DoubleClick += new EventHandler(lines_DoubleClick);
			xml = new TextBox();
			xml.Dock = DockStyle.Bottom;
			xml.Height = 140;
			xml.Multiline = true;
			xml.ReadOnly = true;
			xml.WordWrap = false;
			xml.ScrollBars = ScrollBars.Both;
			xml.Font = lines.Font;

			SplitContainer split = new SplitContainer();
			split.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(tree);
			split.Panel2.Controls.Add(lines);
			// The Fill list is added before the Bottom text box, so WinForms docks the text box
			// first and the list fills the space that is left.
			split.Panel2.Controls.Add(xml);
			DockContent scripts = new DockContent();
			scripts.Text = "Scripts";
			scripts.CloseButtonVisible = false;
			scripts.Controls.Add(split);

			dockPanel = new DockPanel();
			dockPanel.Dock = DockStyle.Fill;
			dockPanel.Theme = new PlainTheme();
			dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
			Controls.Add(dockPanel);
			Text = "ProntoScript Debugger";
			ClientSize = new Size(720, 520);

			breakpointView = new BreakpointListView();
			breakpointView.BreakPointRemoveRequested += new EventHandler<BPListEventArgs>(breakpointView_BreakPointRemoveRequested);
			breakpointView.BreakPointViewRequested += new EventHandler<BPListEventArgs>(breakpointView_BreakPointViewRequested);
			scripts.Show(dockPanel, DockState.Document);
			breakpointView.Show(dockPanel);
			split.SplitterDistance = 220;

			// Called last, once the tree and the other controls exist, because LoadDocument fills
			// the tree.
			LoadDocument(cfFile);
		}

		/// <summary>
		/// Reads the CF image with the grammar beside this assembly; a missing or unreadable file
		/// is shown in the tree.
		/// </summary>
		private void LoadDocument(string cfFile)
		{
			try
			{
				// The grammar is taken from the application's base directory, not from the folder
				// of the CF file.
				GrammarDefinition grammar = new GrammarDefinition(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Grammar.xml"));
				CFDocument doc;
				using (FileStream stream = File.OpenRead(cfFile))
				{
					doc = new CFImporter(grammar).FromCF(stream);
				}
				// Parse runs after the stream is closed, so it works only on the imported
				// document.
				doc.Parse();
				if (doc.Root == null)
				{
					// A missing root is treated like an unreadable file and goes through the same
					// catch.
					throw new ApplicationException("No user configuration");
				}
				tree.Nodes.Add(NodeFor(doc.Root));
				tree.ExpandAll();
			}
			catch (Exception e)
			{
				// The error node has no Tag, so selecting it gives a null SelectedNode and an
				// empty view.
				tree.Nodes.Add("Cannot read " + cfFile + ": " + e.Message);
			}
		}

		/// <summary>
		/// Recurses depth first: the node's own children come first, then, for an activity, its
		/// pages and then its hard keys. Tag holds the DocNode so that a selection leads back to
		/// it.
		/// </summary>
		private static TreeNode NodeFor(DocNode node)
		{
			TreeNode treeNode = new TreeNode(node.TypeLabel + ": " + node.Label);
			treeNode.Tag = node;
			foreach (DocNode child in node.Children)
			{
				treeNode.Nodes.Add(NodeFor(child));
			}
			DocActivity activity = node as DocActivity;
			if (activity != null)
			{
				foreach (DocNode page in activity.Pages)
				{
					treeNode.Nodes.Add(NodeFor(page));
				}
				foreach (DocNode key in activity.HardKeys)
				{
					treeNode.Nodes.Add(NodeFor(key));
				}
			}
			return treeNode;
		}

		private DocNode SelectedNode
		{
			get { return tree.SelectedNode == null ? null : tree.SelectedNode.Tag as DocNode; }
		}

		/// <summary>
		/// Lists the script of the selected node, one numbered line each (from 1), marking the
		/// lines with a breakpoint.
		/// </summary>
		private void ShowScript()
		{
			DocNode node = SelectedNode;
			lines.Items.Clear();
			xml.Text = node == null ? "" : node.ObjectItem.AsText;
			if (node == null || !node.HasScript)
			{
				return;
			}
			string[] scriptLines = node.Script.Replace("\r\n", "\n").Split('\n');
			for (int line = 1; line <= scriptLines.Length; line++)
			{
				bool set = breakpoints.List.Exists(r => r.Node.Address == node.Address && r.Line == line);
				lines.Items.Add((set ? "* " : "  ") + line.ToString().PadLeft(4) + "  " + scriptLines[line - 1]);
			}
		}

		private void tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ShowScript();
		}

		private void lines_DoubleClick(object sender, EventArgs e)
		{
			DocNode node = SelectedNode;
			int line = lines.SelectedIndex + 1;
			if (node == null || line < 1)
			{
				return;
			}
			if (breakpoints.List.Exists(r => r.Node.Address == node.Address && r.Line == line))
			{
				breakpoints.RemoveBreakPoint(node, line);
			}
			else
			{
				breakpoints.AddBreakPoint(node, line);
			}
			breakpointView.UpdateData(breakpoints);
			// ShowScript rebuilds the list and clears its selection, so the toggled line is
			// selected again afterwards.
			ShowScript();
			lines.SelectedIndex = line - 1;
		}

		private void breakpointView_BreakPointRemoveRequested(object sender, BPListEventArgs e)
		{
			breakpoints.RemoveBreakPoint(e.DocNode, e.Line);
			breakpointView.UpdateData(breakpoints);
			ShowScript();
		}

		private void breakpointView_BreakPointViewRequested(object sender, BPListEventArgs e)
		{
			TreeNode found = Find(tree.Nodes, e.DocNode);
			if (found != null)
			{
				// Setting SelectedNode raises AfterSelect, which fills the list before the line is
				// selected. Math.Min moves a breakpoint past the script's end to the last line,
				// and an empty list gives -1, which leaves no line selected.
				tree.SelectedNode = found;
				lines.SelectedIndex = Math.Min(e.Line, lines.Items.Count) - 1;
			}
		}

		/// <summary>
		/// Pre-order search across the whole tree that returns the first node with the same
		/// Address, or null.
		/// </summary>
		private static TreeNode Find(TreeNodeCollection nodes, DocNode node)
		{
			foreach (TreeNode treeNode in nodes)
			{
				DocNode docNode = treeNode.Tag as DocNode;
				if (docNode != null && docNode.Address == node.Address)
				{
					return treeNode;
				}
				TreeNode found = Find(treeNode.Nodes, node);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
