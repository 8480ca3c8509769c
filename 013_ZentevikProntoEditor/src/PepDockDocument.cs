/*
 * Dockable document window that listens for ProntoType changes on the project active when it is
 * built and relays them to a layout hook. The handler calls the virtual SetActivityLayout only
 * when another initiator raised the change for that same project with updateView set. Dispose
 * unsubscribes from that project. Most IPageView members are empty virtual hooks or return neutral
 * defaults (false, ZoomMode.Unknown) for subclasses to override.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Base class for all ProntoEdit Docking classes
	/// </summary>
	public class PepDockDocument : PepDockContent, IPageView
	{
		/// <summary>
		/// Fixed at construction, so a later change of active project does not move this window's
		/// subscription, and Dispose unsubscribes from this same instance.
		/// </summary>
		private Project project;
		/// <summary>
		/// Subscribes to nothing, so project stays null and Dispose skips unsubscribing.
		/// </summary>
		public PepDockDocument()
		{
			InitializeComponent();
		}

		public PepDockDocument(ViewManager viewManager, DockPanel dockPanel)
			: base(viewManager, dockPanel)
		{
			InitializeComponent();
            
            project = SolutionManager.Instance.ActiveProject;
            if (project != null)
            {
                project.ProntoTypeChanged += new EventHandler<ProjectProntoTypeChangeEventArgs>(project_ProntoTypeChanged);
            }
		}

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && project != null)
                {
                    // A fresh delegate still removes the handler because delegate equality
                    // compares target and method; otherwise the project would keep this window
                    // reachable.
                    project.ProntoTypeChanged -= new EventHandler<ProjectProntoTypeChangeEventArgs>(project_ProntoTypeChanged);
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed so base.Dispose in finally still runs.
                Log.Exception(e);
            }
            finally 
            {
                base.Dispose(disposing);
            }
        }

        private void project_ProntoTypeChanged(object sender, ProjectProntoTypeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                // we raised the top level event. We already handled the projecttype change locally.
                // return to stop an eternal loop
                return;
            }

            Project senderProject = sender as Project;
            if (senderProject != null &&
                project == senderProject &&
                e.ProntoTypeChanged &&
                e.updateView // only process if true. Else ignore
                )
            {
                SetActivityLayout(senderProject.ProntoType);                
            }
        }

        #region IPageView Members

        public virtual void CloseCurProject()
        {
            // To be overridden
        }

        public virtual bool IsActivityDisplayed(Activity activity)
        {
            return false;
        }

        public virtual void SelectNextWidget()
        {
            // To be overridden
        }

        public virtual void SelectPropertiesPane()
        {
            ViewManager.SelectPane(ViewManager.ProjectViewPane.PropertiesPane);
        }

        /// <summary>
        /// Called by the handler with the project's new ProntoType; the base does nothing.
        /// </summary>
        public virtual void SetActivityLayout(ProntoType prontoType)
        {
            // To be overridden
        }

        public virtual void SetStatusBarFields()
        {
            // To be overridden
        }

        public virtual ZoomMode Zoom
        {
            get { return ZoomMode.Unknown; }
        }

        public virtual void RaiseSelectionChangedEvent()
        {
            // To be overridden
        }

        #endregion

        /// <summary>
        /// Docking is limited to floating or the document area.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PepDockDocument
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.Float
                        | WeifenLuo.WinFormsUI.Docking.DockAreas.Document)));
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "PepDockDocument";
            this.ResumeLayout(false);
        }
    }
}
