/*
 * Sets the AppearanceNoPropertiesLabel text to a localized message saying the selection has no
 * appearance properties. The message is chosen by overload: pages, hard keys, multiple selected
 * items or system items.
 */
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Editor;
using System.ComponentModel;

namespace Zentevik.Pronto.Editor
{
	public class NoPropAppearancePage : System.Windows.Forms.TabPage
	{
        public void RefreshPage(Page page)
        {
            Controls["AppearanceNoPropertiesLabel"].Text = Program.RM.GetString("NoPropAppearancePages");
        }

        /// <summary>
        /// Only system items change the label; any other item type leaves the previous text in
        /// place.
        /// </summary>
        public void RefreshPage(Item item)
        {
            if (item.ItemType == ItemType.SystemItem)
            {
                Controls["AppearanceNoPropertiesLabel"].Text = Program.RM.GetString("NoPropAppearanceSystemItems");
            }        
        }

        public void RefreshPage(HardKey key)
        {
            Controls["AppearanceNoPropertiesLabel"].Text = Program.RM.GetString("NoPropAppearanceHardKeys");
        }

        public void RefreshPage()
        {
            Controls["AppearanceNoPropertiesLabel"].Text = Program.RM.GetString("NoPropAppearanceSelectedItems");
        }       
	}
}
