/*
 * Tree node for a macro category that decides which entries of the context menu a category offers
 * when it is right-clicked. UpdateContextMenu receives the whole menu array, indexed by the
 * MenuItems enum, and sets each entry's Visible flag to a fixed value. It then enables or disables
 * the clipboard, delete and move entries by asking the wrapped MacroCategory what it allows.
 * Editing the node label is always permitted.
 */
using System;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    public class MacroCategoryNode : PageNode
    {
        /// <summary>
        /// The category is passed to PageNode, and UpdateContextMenu reads it back from Tag.
        /// </summary>
        public MacroCategoryNode(MacroCategory category) : base(category)
        { }

        /// <summary>
        /// Returns true unconditionally, unlike project nodes, where editing depends on whether the
        /// project is loaded.
        /// </summary>
        public override Boolean EditAllowed
        {
            get
            {
                return true;
            }
        }

        public override void UpdateContextMenu(MenuItem[] menuitems)
        {
            MacroCategory macro = Tag as MacroCategory;
            // If Tag holds anything other than a MacroCategory, the cast yields null and the
            // inherited menu handling decides the menu instead.
            if (macro == null) { base.UpdateContextMenu(menuitems); return; }

            // Exactly one of Expand and Collapse is shown, matching the node's current state.
            if (IsExpanded)
            {
                menuitems[(int)MenuItems.Expand].Visible = false;
                menuitems[(int)MenuItems.Collapse].Visible = true;
            }
            else
            {
                menuitems[(int)MenuItems.Expand].Visible = true;
                menuitems[(int)MenuItems.Collapse].Visible = false;
            }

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

            // These six items stay visible, but each is greyed out when the category refuses that
            // action. Paste passes the content type currently held by MainForm.Clipboard, so the
            // category can reject content it cannot take.
            menuitems[(int)MenuItems.Cut].Enabled = (Tag as MacroCategory).IsCutAllowed();
            menuitems[(int)MenuItems.Copy].Enabled = (Tag as MacroCategory).IsCopyAllowed();
            menuitems[(int)MenuItems.Paste].Enabled = (Tag as MacroCategory).IsPasteAllowed(MainForm.Clipboard.ContentType);
            menuitems[(int)MenuItems.Delete].Enabled = (Tag as MacroCategory).IsDeleteAllowed();
            menuitems[(int)MenuItems.MoveUp].Enabled = (Tag as MacroCategory).IsMoveUpAllowed();
            menuitems[(int)MenuItems.MoveDown].Enabled = (Tag as MacroCategory).IsMoveDownAllowed();

            menuitems[(int)MenuItems.Lock].Checked = false;
            menuitems[(int)MenuItems.Unlock].Checked = false;

            // Properties and Rename are hidden for categories, even though EditAllowed returns
            // true.
            menuitems[(int)MenuItems.Properties].Visible = false;
            menuitems[(int)MenuItems.Rename].Visible = false;
        }
    }
}
