/*
 * Root tree node for the solution: it is labelled with the data manager's master project name, its
 * context menu offers only Properties, and its icon is fixed.
 */
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    public class SolutionNode : ProjectNode
    {
        public SolutionNode(Solution solution) : base(solution, solution.DataManager.MasterProjectName)
        {
            
        }

        public override void UpdateContextMenu(MenuItem[] menuitems)
        {
            // Every entry is hidden first, so Properties is the only item left visible.
            foreach (MenuItem menuitem in menuitems)
            {
                menuitem.Visible = false;
            }

            menuitems[(int)MenuItems.Properties].Visible = true;

        }


        public override void UpdateImage()
        {
            ImageIndex = (int)Icons.SolutionNode;
            SelectedImageIndex = ImageIndex;
        }
    }
}
