/*
 * Presents one conflicting function in two read-only boxes. The left box is built from the values
 * the caller passes in; the right box is built from the project function that DatabaseSyncManager
 * returns for the component and code link ids. A red label names the first kind of difference
 * found. Each copy button hands the work to the MyDatabaseView and then closes the dialog; Next
 * asks the view for the next conflict and closes when there is none. Dialog texts are partly
 * literal English and partly read from the program's resources.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Editor.DbInterfaces;
using Zentevik.Pronto.Editor.Framework;

namespace Zentevik.Pronto.Editor.Dialogs
{
    /// <summary>
    /// Shows a function whose code in the project differs from My database, side by side, and lets
    /// the user copy one side over the other for this function or for all conflicting functions of
    /// the component, or step to the next conflict. The copying is done by the My database view.
    /// </summary>
    public class ConflictResolution : Form
    {
        private MyDatabaseView myDBView;
        private DatabaseSyncManager dbSyncManager;

        private System.Windows.Forms.Label lblFunction;
        private System.Windows.Forms.Label lblDifference;
        private GroupBox grpMyDatabase;
        private GroupBox grpProject;
        private TextBox txtMyDatabase;
        private TextBox txtProject;
        private Button btnMyDatabaseToProject;
        private Button btnProjectToMyDatabase;
        private Button btnAllMyDatabaseToProject;
        private Button btnAllProjectToMyDatabase;
        private Button btnNext;
        private Button btnClose;

        public ConflictResolution(MyDatabaseView dbview, DatabaseSyncManager syncmanager)
        {
            InitializeComponent();
            myDBView = dbview;
            dbSyncManager = syncmanager;
            // The Next label comes from resources, unlike the other button texts, which are set in
            // InitializeComponent.
            btnNext.Text = Program.RM.GetString("ConflictResolutionNext");
        }

        /// <summary>Fills the dialog for an IR function; the caller shows it.</summary>
        public void ShowConflictIr(int componentId, int codeLinkId, string functionName, string irCode, IrDuration duration, bool protectedCode)
        {
            lblFunction.Text = functionName;
            txtMyDatabase.Text = DescribeIr(irCode, duration, protectedCode);
            // The cast yields null when the project has no function for these ids or the function
            // is not an IR function; the project box and the label are then left empty.
            IDbIrFunction function = dbSyncManager.GetFunctionFromProject(componentId, codeLinkId) as IDbIrFunction;
            if (function == null)
            {
                txtProject.Text = "";
                lblDifference.Text = "";
                return;
            }
            txtProject.Text = DescribeIr(function.IrCode, function.IrDuration, function.ProtectedCode);
            // Command and protection are checked before duration, so when both differ only the
            // command message shows.
            if (function.IrCode != irCode || function.ProtectedCode != protectedCode)
                lblDifference.Text = Program.RM.GetString("Warning_ConflictRsln_CommandDiffers");
            else if (!function.IrDuration.IsSameAs(duration))
                lblDifference.Text = Program.RM.GetString("Warning_ConflictRsln_DurationDiffers");
            else
                lblDifference.Text = "";
        }

        /// <summary>Fills the dialog for a serial (RS232) function; the caller shows it.</summary>
        public void ShowConflictRs(int componentId, int codeLinkId, string functionName, string command, bool repeat, uint delay, SerialCommandType commandType)
        {
            lblFunction.Text = functionName;
            txtMyDatabase.Text = DescribeSerial(command, repeat, delay, commandType);
            // Same lookup as in the IR case but with the serial interface; a function of the other
            // kind also gives null.
            IDbSerialFunction function = dbSyncManager.GetFunctionFromProject(componentId, codeLinkId) as IDbSerialFunction;
            if (function == null)
            {
                txtProject.Text = "";
                lblDifference.Text = "";
                return;
            }
            txtProject.Text = DescribeSerial(function.Command, function.CommandRepeat, function.CommandRepeatDelay, function.CommandType);
            // Command and command type take precedence over the repeat settings when choosing the
            // message.
            if (function.Command != command || function.CommandType != commandType)
                lblDifference.Text = Program.RM.GetString("Warning_ConflictRsln_CommandDiffers");
            else if (function.CommandRepeat != repeat || function.CommandRepeatDelay != delay)
                lblDifference.Text = Program.RM.GetString("Warning_ConflictRsln_RepeatDiffers");
            else
                lblDifference.Text = "";
        }

        private static string DescribeIr(string irCode, IrDuration duration, bool protectedCode)
        {
            // A protected code is never displayed; a resource text is shown in its place, and the
            // project side is described the same way.
            string code = protectedCode ? Program.RM.GetString("Database_DefaultProtectedCode") : irCode;
            // A WhilePressed duration shows the default duration text; any other type is formatted
            // by DatabaseAccess.
            string time = duration.Type == IrDurationType.WhilePressed
                ? Program.RM.GetString("Database_DefaultDuration")
                : DatabaseAccess.ConvertDBGridDurationForDisplay(duration);
            return code + "\r\n\r\nDuration: " + time;
        }

        private static string DescribeSerial(string command, bool repeat, uint delay, SerialCommandType commandType)
        {
            // The delay is shown only when repeat is on; otherwise the send-once text replaces it.
            string wait = repeat
                ? Program.RM.GetString("Database_RepeatValue") + " " + DatabaseAccess.ConvertToDbStringRSDuration(delay)
                : Program.RM.GetString("Database_SendOnce");
            return command + "\r\n\r\n" + DatabaseAccess.ConvertToDbStringSerialCommandType(commandType) + ", " + wait;
        }

        private void btnMyDatabaseToProject_Click(object sender, EventArgs e)
        {
            myDBView.UpdateConflictInProject();
            Close();
        }

        private void btnProjectToMyDatabase_Click(object sender, EventArgs e)
        {
            myDBView.UpdateConflictInDatabase();
            Close();
        }

        private void btnAllMyDatabaseToProject_Click(object sender, EventArgs e)
        {
            myDBView.UpdateAllConflictsInProject();
            Close();
        }

        private void btnAllProjectToMyDatabase_Click(object sender, EventArgs e)
        {
            myDBView.UpdateAllConflictsInDatabase();
            Close();
        }

        /// <summary>
        /// ShowNextConflict returning false means no conflict is left, and the dialog closes.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // The view fills this dialog again for the next conflicting function.
            if (!myDBView.ShowNextConflict())
                Close();
        }

        /// <summary>
        /// Lays out the My database side on the left and the project side on the right, with each
        /// copy button placed under the side it copies from; the two text boxes get identical
        /// settings through one loop.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblFunction = new System.Windows.Forms.Label();
            this.lblDifference = new System.Windows.Forms.Label();
            this.grpMyDatabase = new GroupBox();
            this.grpProject = new GroupBox();
            this.txtMyDatabase = new TextBox();
            this.txtProject = new TextBox();
            this.btnMyDatabaseToProject = new Button();
            this.btnProjectToMyDatabase = new Button();
            this.btnAllMyDatabaseToProject = new Button();
            this.btnAllProjectToMyDatabase = new Button();
            this.btnNext = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();

            this.lblFunction.Font = new Font(this.Font, FontStyle.Bold);
            this.lblFunction.Location = new Point(12, 9);
            this.lblFunction.Size = new Size(560, 18);
            this.lblDifference.ForeColor = Color.DarkRed;
            this.lblDifference.Location = new Point(12, 30);
            this.lblDifference.Size = new Size(560, 18);

            this.grpMyDatabase.Text = "My database";
            this.grpMyDatabase.Location = new Point(12, 54);
            this.grpMyDatabase.Size = new Size(276, 170);
            this.grpProject.Text = "Project";
            this.grpProject.Location = new Point(296, 54);
            this.grpProject.Size = new Size(276, 170);
            foreach (TextBox box in new TextBox[] { this.txtMyDatabase, this.txtProject })
            {
                box.Location = new Point(6, 19);
                box.Multiline = true;
                box.ReadOnly = true;
                box.ScrollBars = ScrollBars.Vertical;
                box.Size = new Size(264, 145);
            }
            this.grpMyDatabase.Controls.Add(this.txtMyDatabase);
            this.grpProject.Controls.Add(this.txtProject);

            this.btnMyDatabaseToProject.Text = "Copy to project >";
            this.btnMyDatabaseToProject.Location = new Point(12, 232);
            this.btnMyDatabaseToProject.Size = new Size(136, 23);
            this.btnMyDatabaseToProject.Click += new EventHandler(this.btnMyDatabaseToProject_Click);
            this.btnAllMyDatabaseToProject.Text = "Copy all to project >>";
            this.btnAllMyDatabaseToProject.Location = new Point(152, 232);
            this.btnAllMyDatabaseToProject.Size = new Size(136, 23);
            this.btnAllMyDatabaseToProject.Click += new EventHandler(this.btnAllMyDatabaseToProject_Click);
            this.btnProjectToMyDatabase.Text = "< Copy to My database";
            this.btnProjectToMyDatabase.Location = new Point(296, 232);
            this.btnProjectToMyDatabase.Size = new Size(136, 23);
            this.btnProjectToMyDatabase.Click += new EventHandler(this.btnProjectToMyDatabase_Click);
            this.btnAllProjectToMyDatabase.Text = "<< Copy all to My database";
            this.btnAllProjectToMyDatabase.Location = new Point(436, 232);
            this.btnAllProjectToMyDatabase.Size = new Size(136, 23);
            this.btnAllProjectToMyDatabase.Click += new EventHandler(this.btnAllProjectToMyDatabase_Click);
            this.btnNext.Location = new Point(416, 266);
            this.btnNext.Size = new Size(75, 23);
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Text = "Close";
            this.btnClose.Location = new Point(497, 266);
            this.btnClose.Size = new Size(75, 23);

            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(584, 301);
            this.Controls.AddRange(new Control[] { this.lblFunction, this.lblDifference, this.grpMyDatabase, this.grpProject,
                this.btnMyDatabaseToProject, this.btnAllMyDatabaseToProject, this.btnProjectToMyDatabase,
                this.btnAllProjectToMyDatabase, this.btnNext, this.btnClose });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConflictResolution";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Resolve conflict";
            this.ResumeLayout(false);
        }
    }
}
