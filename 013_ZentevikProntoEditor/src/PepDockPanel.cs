using System;
using System.Threading;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// The main window's dock panel. It carries the theme that draws the panes, and takes the
    /// skin that the designer code gives it as the colours of that theme. The dock panel learns
    /// which document and content are active from a Windows focus hook; where that hook does not
    /// exist (Mono), the active document is brought in line with the document pane's shown tab
    /// when the application is idle, and the active content is the pane last activated
    /// (PepDockContent.Activate) or found holding the focus when idle.
    /// </summary>
    public class PepDockPanel : DockPanel
    {
        private static readonly bool onMono = Type.GetType("Mono.Runtime") != null;
        private IDockContent focusedContent;
        // Mono raises Idle on every thread with a message loop (the splash screen's too).
        private readonly Thread thread = Thread.CurrentThread;

        public PepDockPanel()
        {
            Theme = new PlainTheme();
            if (onMono)
                Application.Idle += new EventHandler(Application_Idle);
        }

        public new IDockContent ActiveContent
        {
            get { return onMono ? focusedContent : base.ActiveContent; }
        }

        public new DockPanelSkin Skin
        {
            get { return Theme.Skin; }
            set { ((PlainTheme)Theme).Skin = value; }
        }

        /// <summary>
        /// Records the content that holds the focus and tells the listeners, where the dock panel
        /// can't learn it itself (Mono).
        /// </summary>
        internal void SetFocusedContent(IDockContent content)
        {
            if (onMono && content != focusedContent)
            {
                // As with the focus hook, the active document is read before the change is told.
                RefreshActiveDocument();
                focusedContent = content;
                OnActiveContentChanged(EventArgs.Empty);
            }
        }

        private void RefreshActiveDocument()
        {
            if (ActiveDocumentPane != null && ActiveDocumentPane.ActiveContent != ActiveDocument)
            {
                // Resuming the layout of all windows makes the dock panel read the active
                // windows again.
                SuspendLayout(true);
                ResumeLayout(true, true);
            }
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            if (Thread.CurrentThread != thread)
                return;
            if (IsDisposed)
            {
                Application.Idle -= new EventHandler(Application_Idle);
                return;
            }
            RefreshActiveDocument();
            foreach (IDockContent content in Contents)
            {
                if (content.DockHandler.Form.ContainsFocus)
                {
                    SetFocusedContent(content);
                    break;
                }
            }
        }
    }
}
