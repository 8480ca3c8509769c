using System.Drawing;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// This class contains all PEP specifc implementation for DockContent.
    /// </summary>
    public class PepDockContent : DockContent, IClipboard
    {
        #region Constants

        /// <summary>
        /// Width of auto hide panel
        /// </summary>
        protected const int AUTOHIDE_PANEL_SIZE = 25;

        #endregion

        #region Private Variables

        /// <summary>
        /// Holds the view manager given at construction; derived panes reach it through the
        /// ViewManager property.
        /// </summary>
        private ViewManager viewManager;

        #endregion

        /// <summary>
        /// Creates an instance of PepDockContent
        /// </summary>
        public PepDockContent()
            : base()
        {
        }

        /// <summary>
        /// Overloaded constructor for PepDockContent
        /// </summary>
        /// <param name="viewManager"></param>
        public PepDockContent(ViewManager viewManager)
            : this()
        {
            // The view manager is stored before the DockPanel is assigned in the two-argument
            // constructor, because that constructor chains through this one first.
            this.ViewManager = viewManager;
        }

        /// <summary>
        /// Overloaded constructor for PepDockContent, consumed by derived pep views
        /// </summary>
        /// <param name="viewManager"></param>
        /// <param name="dockPanel"></param>
        public PepDockContent(ViewManager viewManager, DockPanel dockPanel)
            : this(viewManager)
        {
            DockPanel = dockPanel;
        }

        /// <summary>
        /// Brings the pane forward. The dock panel gives the focus back to the control that last
        /// held it in the pane, and learns that the pane is active, through Windows calls; on Mono
        /// that is done here.
        /// </summary>
        public new void Activate()
        {
            base.Activate();
            if (!ContainsFocus && ActiveControl != null)
            {
                ActiveControl.Focus();
            }
            PepDockPanel panel = DockPanel as PepDockPanel;
            if (panel != null)
            {
                panel.SetFocusedContent(this);
            }
        }

        /// <summary>
        /// Get or sets a property indicating ViewManager object
        /// </summary>
        public ViewManager ViewManager
        {
            get
            {
                return viewManager;
            }
            // The setter is protected so only a pane and its subclasses can swap the view manager;
            // other callers can only read it.
            protected set
            {
                viewManager = value;
            }
        }

        /// <summary>
        /// Provides the type of project view pane for derived classes
        /// </summary>
        public virtual ViewManager.ProjectViewPane ProjectViewPaneType
        {
            get
            {
                // The base pane reports UnknownPane; a derived pane overrides this so the view
                // manager can tell which kind of pane is current.
                return ViewManager.ProjectViewPane.UnknownPane;
            }
        }

        /// <summary>
        /// Method to know weather cut is allowed or not
        /// </summary>
        /// <returns></returns>
        public virtual bool IsCutAllowed()
        {
            // The base pane allows none of cut, copy, paste or delete. A derived pane must
            // override the matching Is...Allowed method before its Perform... override can do
            // anything.
            return false;
        }

        /// <summary>
        /// Method to know weather copy is allowed or not
        /// </summary>
        /// <returns></returns>
        public virtual bool IsCopyAllowed()
        {
            return false;
        }

        /// <summary>
        /// Method to know weather paste is allowed or not for the specified content type
        /// </summary>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public virtual bool IsPasteAllowed(ClipboardContentType contentType)
        {
            return false;
        }

        /// <summary>
        /// Method to know weather delete is allowed or not
        /// </summary>
        /// <returns></returns>
        public virtual bool IsDeleteAllowed()
        {
            return false;
        }

        /// <summary>
        /// Method to perform cut operation
        /// </summary>
        public virtual void PerformCut()
        {
            // The base Perform... methods only check permission and then do nothing. A derived
            // override that skips the check runs without it.
            if (!IsCutAllowed())
                return;
        }

        /// <summary>
        /// Method to perform delete operation
        /// </summary>
        public virtual void PerformDelete()
        {
            if (!IsDeleteAllowed())
                return;
        }

        /// <summary>
        /// Method to Perform copy operation
        /// </summary>
        public virtual void PerformCopy()
        {
            if (!IsCopyAllowed())
                return;
        }

        /// <summary>
        /// Method to perform paste operation
        /// </summary>
        public virtual void PerformPaste()
        {
            // Paste permission depends on what the shared clipboard holds, so the content type is
            // read at the moment of the paste.
            if (!IsPasteAllowed(MainForm.Clipboard.ContentType))
                return;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PepDockContent
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "PepDockContent";
            this.ResumeLayout(false);
        }

        #endregion

    }
}
