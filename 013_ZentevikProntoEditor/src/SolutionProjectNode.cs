/*
 * Tree node for a project file inside the solution, whose menu, editability, icon and label all
 * depend on the wrapped Project's state. Each override reads the Project back from Tag. Loaded
 * gates the menu and label editing, and ProntoType together with
 * RecentChangesDownloadedToControlPanel selects the icon. Modified adds a marker to the displayed
 * text. Editing shows the bare file name, while display shows a decorated one.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    public class SolutionProjectNode : ProjectNode
    {
        #region Constructors

        /// <summary>
        /// The project's FileName becomes the node's initial text.
        /// </summary>
        public SolutionProjectNode(Project project) : base(project, project.FileName)
        { }

        #endregion

        #region Overridden functions

        public override void UpdateContextMenu(MenuItem[] menuitems)
        {
            // The base handling runs first, but the loop below overwrites every Visible flag it
            // sets. Any Enabled or Checked flags the base sets are left as they are by that loop.
            base.UpdateContextMenu(menuitems);

            foreach (MenuItem menuitem in menuitems)
            {
                menuitem.Visible = false;
            }

            // For an unloaded project, the menu is left with every entry hidden. All visibility
            // and Enabled settings below apply only to loaded projects.
            if ((Tag as Project).Loaded)
            {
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

                // AddMacro and AddMacroGroup stay hidden from the loop above, and AddMacroCategory
                // is explicitly kept hidden.
                menuitems[(int)MenuItems.AddSolution].Visible = true;
                menuitems[(int)MenuItems.AddProject].Visible = true;
                menuitems[(int)MenuItems.AddMacroProject].Visible = true;
                menuitems[(int)MenuItems.AddPage].Visible = true;
                menuitems[(int)MenuItems.AddPanel].Visible = true;
                menuitems[(int)MenuItems.AddFolder].Visible = true;
                menuitems[(int)MenuItems.AddGuide].Visible = true;
                menuitems[(int)MenuItems.AddTemplate2].Visible = true;
                menuitems[(int)MenuItems.AddDevice].Visible = true;
                menuitems[(int)MenuItems.AddPanelImage].Visible = true;
                menuitems[(int)MenuItems.AddMacroCategory].Visible = false;

                menuitems[(int)MenuItems.Cut].Visible = true;
                menuitems[(int)MenuItems.Copy].Visible = true;
                menuitems[(int)MenuItems.Paste].Visible = true;
                menuitems[(int)MenuItems.Delete].Visible = true;
                // Cut, Copy, Paste and Delete are shown but enabled only as the project allows.
                // MoveUp and MoveDown stay hidden for project nodes.
                menuitems[(int)MenuItems.Cut].Enabled = (Tag as Project).IsCutAllowed();
                menuitems[(int)MenuItems.Copy].Enabled = (Tag as Project).IsCopyAllowed();
                menuitems[(int)MenuItems.Paste].Enabled = (Tag as Project).IsPasteAllowed(MainForm.Clipboard.ContentType);
                menuitems[(int)MenuItems.Delete].Enabled = (Tag as Project).IsDeleteAllowed();

                menuitems[(int)MenuItems.Separator4].Visible = true;
                menuitems[(int)MenuItems.Properties].Visible = true;
                menuitems[(int)MenuItems.Rename].Visible = true;
            }
        }


        public override Boolean EditAllowed
        {
            get
            {
                // Editing needs both a Project in Tag and that project loaded; a non-Project Tag
                // or an unloaded project returns false.
                Project project = Tag as Project;
                if (project == null)
                {
                    return false;
                }

                if (!project.Loaded)
                {
                    return false;
                }

                return true;
            }
        }


        public override void UpdateImage()
        {
            Project project = Tag as Project;
            // Five device types are mapped, each to a pair of icons: the plain icon when recent
            // changes were downloaded, the Project-prefixed one otherwise. For example, a TSU9600
            // whose changes are not yet downloaded gets Icons.ProjectTSU9600Node. Any other
            // ProntoType leaves ImageIndex as it was.
            switch (project.ProntoType)
            {
                case ProntoType.TSU9300:
                    if (project.RecentChangesDownloadedToControlPanel)
                    {
                        ImageIndex = (int)Icons.TSU9300Node;
                    }
                    else
                    {
                        ImageIndex = (int)Icons.ProjectTSU9300Node;
                    }
                    break;
                case ProntoType.TSU9400:
                    if (project.RecentChangesDownloadedToControlPanel)
                    {
                        ImageIndex = (int)Icons.TSU9400Node;
                    }
                    else
                    {
                        ImageIndex = (int)Icons.ProjectTSU9400Node;
                    }
                    break;
                case ProntoType.TSW9500:
                    if (project.RecentChangesDownloadedToControlPanel)
                    {
                        ImageIndex = (int)Icons.TSW9500Node;
                    }
                    else
                    {
                        ImageIndex = (int)Icons.ProjectTSW9500Node;
                    }
                    break;
                case ProntoType.TSU9600:
                    if (project.RecentChangesDownloadedToControlPanel)
                    {
                        ImageIndex = (int)Icons.TSU9600Node;
                    }
                    else
                    {
                        ImageIndex = (int)Icons.ProjectTSU9600Node;
                    }
                    break;
                case ProntoType.TSU9800:
                    if (project.RecentChangesDownloadedToControlPanel)
                    {
                        ImageIndex = (int)Icons.TSU9800Node;
                    }
                    else
                    {
                        ImageIndex = (int)Icons.ProjectTSU9800Node;
                    }
                    break;
            }
            // The tooltip always shows ValidityReason, whichever icon was chosen.
            ToolTipText = project.ValidityReason;
            SelectedImageIndex = ImageIndex;
        }

        public override String GetEditString()
        {
            // Strips both folder and extension for in-place editing; for example, "Room.dat" gives
            // "Room".
            return Path.GetFileNameWithoutExtension((Tag as Project).FileName);
        }

        public override String GetDisplayString()
        {
            Project project = Tag as Project;
            // Builds the label from the device type in brackets, then the file name, then " *"
            // when modified. For example, TSU9400 with "Room.dat" modified gives "[TSU9400]
            // Room.dat *".
            String result = "[" + project.ProntoType.ToString() + "] " + project.FileName;
            if (project.Modified)
            {
                result += " *";
            }
            return result;
        }

        #endregion
    }
}
