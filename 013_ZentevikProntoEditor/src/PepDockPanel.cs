using System;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The main window's dock panel. It carries the theme that draws the panes, and takes the
    /// skin that the designer code gives it as the colours of that theme. The dock panel learns
    /// which document is active from a Windows focus hook; where that hook does not exist (Mono),
    /// the active document is brought in line with the document pane's shown tab when the
    /// application is idle.
    /// </summary>
    public class PepDockPanel : DockPanel
    {
        public PepDockPanel()
        {
            Theme = new PlainTheme();
            if (Type.GetType("Mono.Runtime") != null)
                Application.Idle += new EventHandler(Application_Idle);
        }

        public new DockPanelSkin Skin
        {
            get { return Theme.Skin; }
            set { ((PlainTheme)Theme).Skin = value; }
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                Application.Idle -= new EventHandler(Application_Idle);
                return;
            }
            if (ActiveDocumentPane != null && ActiveDocumentPane.ActiveContent != ActiveDocument)
            {
                // Resuming the layout of all windows makes the dock panel read the active
                // windows again.
                SuspendLayout(true);
                ResumeLayout(true, true);
            }
        }
    }
}
