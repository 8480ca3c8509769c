/*
 * Shows a localized "no action properties" message in the ANoProperties control. Each RefreshPage
 * overload picks the resource string for its kind of selection, and the parameterless overload
 * covers multiple items. The arguments themselves are never read.
 */
using System.Text;
using System.Windows.Forms;
// localization
using System.Resources;


namespace Zentevik.Pronto.Editor
{
    public class NoPropActionPage : System.Windows.Forms.TabPage
    {

        public void RefreshPage(Page page)
        {
            Controls["ANoProperties"].Text = Program.RM.GetString("NoPropActionPages");
        }

        public void RefreshPage(PanelItem panel)
        {
            Controls["ANoProperties"].Text = Program.RM.GetString("NoPropActionPanelItems");
        }

        public void RefreshPage(SystemItem systemItem)
        {
            Controls["ANoProperties"].Text = Program.RM.GetString("NoPropActionSystemItems");
        }      
        
        public void RefreshPage(GroupItem groupItem)
        {
            Controls["ANoProperties"].Text = Program.RM.GetString("NoPropActionGroupItems");
        }

        public void RefreshPage()
        {
            Controls["ANoProperties"].Text = Program.RM.GetString("NoPropActionMultipleItems");
        }
    }
}
