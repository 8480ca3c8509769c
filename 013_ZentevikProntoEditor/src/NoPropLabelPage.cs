/*
 * Fills the NoProperties control with a localized explanation of why no label properties are
 * shown, depending on whether the selection is nothing specific, a hard key or an item.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Zentevik.Pronto.Editor;
using System.ComponentModel;

namespace Zentevik.Pronto.Editor
{
    public class NoPropLabelPage : System.Windows.Forms.TabPage 
	{
        public void RefreshPage()
        {
            Controls["NoProperties"].Text = Program.RM.GetString("NoProperties");
        }

        /// <summary>
        /// A key whose parent activity is Lutron lighting gets its own reserved-key message. A null
        /// key or a key without a parent leaves the text unchanged.
        /// </summary>
        public void RefreshPage(HardKey key)
        {
            if (key != null)
            {
                if (key.Parent != null)
                {
                    if ((key.Parent as Activity).Type == ActivityType.LutronLighting)
                    {
                        Controls["NoProperties"].Text = Program.RM.GetString("ReservedLutronKeys");
                    }
                    else
                    {
                        Controls["NoProperties"].Text = Program.RM.GetString("ReservedKeys");
                    }
                }
            }
        }

        /// <summary>
        /// Only system items and group items set a message; other item types keep the previous
        /// text.
        /// </summary>
        public void RefreshPage(Item item)
        {
            if (item.ItemType == ItemType.SystemItem)
            {
                Controls["NoProperties"].Text = Program.RM.GetString("NoPropLabelSystemItems");
            }
            if (item.ItemType == ItemType.Group)
            {
                Controls["NoProperties"].Text = Program.RM.GetString("NoPropLabelGroupItems");
            }
        }
	}
}
