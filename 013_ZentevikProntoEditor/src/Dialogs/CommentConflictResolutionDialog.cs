/*
 * Shows one component's comment as stored in the project and in the user's database, in two
 * read-only boxes, and lets the user copy one version over the other. The caller builds the dialog
 * with a view and a sync manager, then calls ShowConflict to fill both boxes. The project text is
 * fetched through the sync manager, while the database text is passed in by the caller. Each arrow
 * button hands the write to the view and then closes the form.
 */
#region Using directives

using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Zentevik.Pronto.Editor.Framework;

using Zentevik.Pronto.Editor.Dialogs;
using Zentevik.Pronto.Editor.Properties;

#endregion

namespace Zentevik.Pronto.Editor.Dialogs
{
    /// <summary>
    /// Comment conflict resolution dialog
    /// </summary>
    public class CommentConflictResolutionDialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox grpProject;
        private System.Windows.Forms.GroupBox grpMyDatabase;
        private System.Windows.Forms.Button CloseDailog;
        private System.Windows.Forms.TextBox txtProjectComments;
        private System.Windows.Forms.TextBox txtMyDatabaseComments;
        private System.Windows.Forms.Button btnMyDatabaseToProject;
        private System.Windows.Forms.Button btnProjectToMyDatabase;

        private ToolTip tooltip;
        /// <summary>
        /// Performs the actual comment writes for both arrow buttons.
        /// </summary>
        private MyDatabaseView myDBView;
        private DatabaseSyncManager dbSyncManager;

        public CommentConflictResolutionDialog(MyDatabaseView dbview, DatabaseSyncManager syncmanager)
        {
            InitializeComponent();

            myDBView = dbview;
            dbSyncManager = syncmanager;

            // tooltips
            ResourceManager resManager = Program.RM;
            tooltip = new ToolTip();
            tooltip.SetToolTip(this.btnMyDatabaseToProject, resManager.GetString("ConflictResolutionPrjToDb"));
            tooltip.SetToolTip(this.btnProjectToMyDatabase, resManager.GetString("ConflictResolutionDbToPrj"));
        }

        /// <summary>
        /// The componentId is used only to look up the project-side comment.
        /// </summary>
        public void ShowConflict(int componentId, string mydbComments)
        {
            string projComments = this.dbSyncManager.GetCommentFromProject(componentId);

            this.txtProjectComments.Text = projComments;
            this.txtMyDatabaseComments.Text = mydbComments;
        }

        /// <summary>
        /// The view writes using its own state, since this dialog passes it neither the id nor
        /// either text.
        /// </summary>
        void btnMyDatabaseToProject_Click(object sender, System.EventArgs e)
        {
            // up +  update comment in prj
            this.myDBView.UpdateCommentConflictInProject();
            // Runs only after the update returns, so if the update throws, the dialog stays open.
            Close();
        }

        void btnProjectToMyDatabase_Click(object sender, System.EventArgs e)
        {
            // down + update mydb
            this.myDBView.UpdateCommentConflictInDatabase();
            Close();
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose, not during finalization.
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpProject = new System.Windows.Forms.GroupBox();
            this.txtProjectComments = new System.Windows.Forms.TextBox();
            this.grpMyDatabase = new System.Windows.Forms.GroupBox();
            this.txtMyDatabaseComments = new System.Windows.Forms.TextBox();
            this.CloseDailog = new System.Windows.Forms.Button();
            this.btnMyDatabaseToProject = new System.Windows.Forms.Button();
            this.btnProjectToMyDatabase = new System.Windows.Forms.Button();
            this.grpProject.SuspendLayout();
            this.grpMyDatabase.SuspendLayout();
            this.SuspendLayout();
            //
            // grpProject
            //
            this.grpProject.Controls.Add(this.txtProjectComments);
            this.grpProject.Location = new System.Drawing.Point(12, 12);
            this.grpProject.Name = "grpProject";
            this.grpProject.Size = new System.Drawing.Size(643, 160);
            this.grpProject.TabIndex = 0;
            this.grpProject.TabStop = false;
            this.grpProject.Text = "Project";
            //
            // txtProjectComments
            //
            this.txtProjectComments.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtProjectComments.Location = new System.Drawing.Point(6, 19);
            this.txtProjectComments.Multiline = true;
            this.txtProjectComments.Name = "txtProjectComments";
            this.txtProjectComments.ReadOnly = true;
            this.txtProjectComments.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtProjectComments.Size = new System.Drawing.Size(631, 135);
            this.txtProjectComments.TabIndex = 0;
            //
            // grpMyDatabase
            //
            this.grpMyDatabase.Controls.Add(this.txtMyDatabaseComments);
            this.grpMyDatabase.Location = new System.Drawing.Point(12, 220);
            this.grpMyDatabase.Name = "grpMyDatabase";
            this.grpMyDatabase.Size = new System.Drawing.Size(643, 160);
            this.grpMyDatabase.TabIndex = 0;
            this.grpMyDatabase.TabStop = false;
            this.grpMyDatabase.Text = "My Database";
            //
            // txtMyDatabaseComments
            //
            this.txtMyDatabaseComments.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtMyDatabaseComments.Location = new System.Drawing.Point(6, 19);
            this.txtMyDatabaseComments.Multiline = true;
            this.txtMyDatabaseComments.Name = "txtMyDatabaseComments";
            this.txtMyDatabaseComments.ReadOnly = true;
            this.txtMyDatabaseComments.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtMyDatabaseComments.Size = new System.Drawing.Size(631, 135);
            this.txtMyDatabaseComments.TabIndex = 1;
            //
            // CloseDailog
            //
            this.CloseDailog.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseDailog.Location = new System.Drawing.Point(538, 396);
            this.CloseDailog.Name = "CloseDailog";
            this.CloseDailog.Size = new System.Drawing.Size(117, 25);
            this.CloseDailog.TabIndex = 11;
            this.CloseDailog.Text = "Close";
            this.CloseDailog.UseVisualStyleBackColor = true;
            //
            // btnMyDatabaseToProject
            //
            this.btnMyDatabaseToProject.Image = global::Zentevik.Pronto.Editor.Properties.Resources.conflictBottomToTop;
            this.btnMyDatabaseToProject.Location = new System.Drawing.Point(256, 181);
            this.btnMyDatabaseToProject.Name = "btnMyDatabaseToProject";
            this.btnMyDatabaseToProject.Size = new System.Drawing.Size(36, 36);
            this.btnMyDatabaseToProject.TabIndex = 12;
            this.btnMyDatabaseToProject.UseVisualStyleBackColor = true;
            this.btnMyDatabaseToProject.Click += new System.EventHandler(this.btnMyDatabaseToProject_Click);
            //
            // btnProjectToMyDatabase
            //
            this.btnProjectToMyDatabase.Image = global::Zentevik.Pronto.Editor.Properties.Resources.conflictTopToBottom;
            this.btnProjectToMyDatabase.Location = new System.Drawing.Point(375, 181);
            this.btnProjectToMyDatabase.Name = "btnProjectToMyDatabase";
            this.btnProjectToMyDatabase.Size = new System.Drawing.Size(36, 36);
            this.btnProjectToMyDatabase.TabIndex = 13;
            this.btnProjectToMyDatabase.UseVisualStyleBackColor = true;
            this.btnProjectToMyDatabase.Click += new System.EventHandler(this.btnProjectToMyDatabase_Click);
            //
            // CommentConflictResolutionDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(667, 429);
            this.Controls.Add(this.btnProjectToMyDatabase);
            this.Controls.Add(this.btnMyDatabaseToProject);
            this.Controls.Add(this.CloseDailog);
            this.Controls.Add(this.grpMyDatabase);
            this.Controls.Add(this.grpProject);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommentConflictResolutionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Comment Conflict Resolution";
            this.grpProject.ResumeLayout(false);
            this.grpProject.PerformLayout();
            this.grpMyDatabase.ResumeLayout(false);
            this.grpMyDatabase.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
