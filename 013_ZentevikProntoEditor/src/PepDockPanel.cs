using WeifenLuo.WinFormsUI.Docking;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The main window's dock panel. It carries the theme that draws the panes, and takes the
    /// skin that the designer code gives it as the colours of that theme.
    /// </summary>
    public class PepDockPanel : DockPanel
    {
        public PepDockPanel()
        {
            Theme = new PlainTheme();
        }

        public new DockPanelSkin Skin
        {
            get { return Theme.Skin; }
            set { ((PlainTheme)Theme).Skin = value; }
        }
    }
}
