/*
 * Tree node for a single macro that sets the macro's context-menu entries, picks its icon from the
 * macro's validity, and always allows label editing. UpdateContextMenu sets fixed Visible flags
 * per MenuItems index. It then takes the Enabled flags from the Macro's own Is...Allowed checks,
 * with Paste judged against the current MainForm.Clipboard content type. Unlike the category node,
 * it leaves Expand and Collapse as they are.
 */
using System;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    public class MacroNode : ProjectNode
    {
        /// <summary>
        /// ProjectNode receives the macro as the Tag and the macro's Name as the node's initial
        /// text.
        /// </summary>
        public MacroNode(Macro macro) : base(macro, macro.Name)
        {
        }

        public override void UpdateContextMenu(MenuItem[] menuitems)
        {
            Macro macro = Tag as Macro;
            // A Tag that is not a Macro falls back to the inherited menu handling.
            if (macro == null) { base.UpdateContextMenu(menuitems); return; }


            menuitems[(int)MenuItems.AddSolution].Visible = true;
            menuitems[(int)MenuItems.AddProject].Visible = true;
            menuitems[(int)MenuItems.AddMacroProject].Visible = true;

            menuitems[(int)MenuItems.AddPage].Visible = false;
            menuitems[(int)MenuItems.AddMacro].Visible = false;
            menuitems[(int)MenuItems.AddMacroGroup].Visible = false;
            menuitems[(int)MenuItems.AddPanel].Visible = false;
            menuitems[(int)MenuItems.AddFolder].Visible = false;
            menuitems[(int)MenuItems.AddGuide].Visible = false;
            menuitems[(int)MenuItems.AddTemplate2].Visible = false;
            menuitems[(int)MenuItems.AddDevice].Visible = false;
            menuitems[(int)MenuItems.AddPanelImage].Visible = false;

            menuitems[(int)MenuItems.AddMacroCategory].Visible = true;
            menuitems[(int)MenuItems.Separator2].Visible = true;
            menuitems[(int)MenuItems.Separator3].Visible = true;
            menuitems[(int)MenuItems.Cut].Visible = true;
            menuitems[(int)MenuItems.Copy].Visible = true;
            menuitems[(int)MenuItems.Paste].Visible = true;
            menuitems[(int)MenuItems.Delete].Visible = true;
            menuitems[(int)MenuItems.Separator4].Visible = true;
            menuitems[(int)MenuItems.MoveUp].Visible = true;
            menuitems[(int)MenuItems.MoveDown].Visible = true;

            menuitems[(int)MenuItems.Lock].Visible = false;
            menuitems[(int)MenuItems.Unlock].Visible = false;
            menuitems[(int)MenuItems.Checkin].Visible = false;
            menuitems[(int)MenuItems.Checkout].Visible = false;
            menuitems[(int)MenuItems.Separator5].Visible = false;

            // Enabled is computed per item from the macro, so these entries stay visible but are
            // greyed out when the macro disallows them.
            menuitems[(int)MenuItems.Cut].Enabled = (Tag as Macro).IsCutAllowed();
            menuitems[(int)MenuItems.Copy].Enabled = (Tag as Macro).IsCopyAllowed();
            menuitems[(int)MenuItems.Paste].Enabled = (Tag as Macro).IsPasteAllowed(MainForm.Clipboard.ContentType);
            menuitems[(int)MenuItems.Delete].Enabled = (Tag as Macro).IsDeleteAllowed();
            menuitems[(int)MenuItems.MoveUp].Enabled = (Tag as Macro).IsMoveUpAllowed();
            menuitems[(int)MenuItems.MoveDown].Enabled = (Tag as Macro).IsMoveDownAllowed();

            menuitems[(int)MenuItems.Lock].Checked = false;
            menuitems[(int)MenuItems.Unlock].Checked = false;

            menuitems[(int)MenuItems.Properties].Visible = false;
            menuitems[(int)MenuItems.Rename].Visible = false;
        }

        /// <summary>
        /// Requires Tag to hold a Macro, because macro.Valid is read directly. A valid macro gets
        /// Icons.MacroCategoryNode and an invalid one gets Icons.SolutionMacroCategoryNode.
        /// SelectedImageIndex is copied so that the icon stays the same when the node is selected.
        /// </summary>
        public override void UpdateImage()
        {
            Macro macro = Tag as Macro;
            
            if (macro.Valid)
            {
                ImageIndex = (int)Icons.MacroCategoryNode;
            }
            else
            {
                ImageIndex = (int)Icons.SolutionMacroCategoryNode;
            }
            SelectedImageIndex = ImageIndex;
        }

        /// <summary>
        /// Always true, so the macro label can be edited whether or not the macro is valid.
        /// </summary>
        public override Boolean EditAllowed
        {
            get
            {
                return true;
            }
        }

    }
}
