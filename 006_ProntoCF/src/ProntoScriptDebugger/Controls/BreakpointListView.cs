/*
 * Dockable panel that lists the breakpoints of a BPList as rows of node type label, node title and
 * line, each row tagged with its ScriptReference. It does not change the list itself: the Remove
 * menu item raises BreakPointRemoveRequested, and the View item or a double-click raises
 * BreakPointViewRequested. The handler is left to act and then call UpdateData to refresh the
 * rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using ProntoCF;

namespace ProntoScriptDebugger.Controls
{
	partial class BreakpointListView: DockContent
	{
		public BreakpointListView()
		{
			this.InitializeComponent();
		}

		internal void UpdateData(BPList bpList)
		{
			this.SuspendLayout();

			// Rows are rebuilt from scratch on each call, so calling this after any list change
			// brings the view back in step.
			listView1.Items.Clear();
			foreach (ScriptReference reference in bpList.List)
			{
				DocNode node = reference.Node;

				string[] layout =
					{
					node.TypeLabel,
					node.TitleLabel,
					reference.Line.ToString(),
					};

				ListViewItem listElement = new ListViewItem(layout);
				listElement.Tag = reference;

				listView1.Items.Add(listElement);

			}

			this.ResumeLayout();

		}

		internal event EventHandler<BPListEventArgs> BreakPointRemoveRequested;

		internal event EventHandler<BPListEventArgs> BreakPointViewRequested;

		private void removeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count > 0)
			{
				// Only the first selected row is used; its Tag holds the ScriptReference stored by
				// UpdateData.
				ScriptReference scriptReference = (ScriptReference)listView1.SelectedItems[0].Tag;

				if (BreakPointRemoveRequested != null)
				{
					BreakPointRemoveRequested.Invoke(this,
						new BPListEventArgs(scriptReference.Node, scriptReference.Line));
				}
			}

		}

		private void viewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count > 0)
			{
				ScriptReference scriptReference = (ScriptReference)listView1.SelectedItems[0].Tag;

				if (BreakPointViewRequested != null)
				{
					BreakPointViewRequested.Invoke(this,
						new BPListEventArgs(scriptReference.Node, scriptReference.Line));
				}
			}
		}

		private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (listView1.SelectedItems.Count > 0)
			{
				ScriptReference scriptReference = (ScriptReference)listView1.SelectedItems[0].Tag;

				if (BreakPointViewRequested != null)
				{
					BreakPointViewRequested.Invoke(this,
						new BPListEventArgs(scriptReference.Node, scriptReference.Line));
				}
			}
		}

		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Both items are enabled only when a row is selected, since each handler acts on the
			// selection.
			if (listView1.SelectedItems.Count > 0)
			{
				viewToolStripMenuItem.Enabled = true;
				removeToolStripMenuItem.Enabled = true;
			}
			else
			{
				viewToolStripMenuItem.Enabled = false;
				removeToolStripMenuItem.Enabled = false;
			}
		}

	}
}
