using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.Dialogs;
using Zentevik.Pronto.Editor.ViewModel;

namespace Zentevik.Pronto.Editor
{
  /// <summary>
  /// Switches the active project to another device type and adapts the project to fit it. For
  /// TSW9500 it deletes activities of four types. For any type it clears a network option the new
  /// device does not support and clamps the scroll area corners to the system activity's background
  /// size. When the change is from TSU9600 or TSU9800 to TSW9500, it asks the user for a
  /// replacement firm key and converts every activity on a BackgroundWorker behind a modal progress
  /// dialog. Execute then stores the old type in prontoType, so calling it again switches back,
  /// although IsUndoable returns false.
  /// </summary>
  public class ProjectProntoTypeCommand : Command
  {
    // Parameters
    ProntoType prontoType;

    /// <summary>
    /// Created for each conversion; shared by Execute and the worker handlers, which close and
    /// dispose it.
    /// </summary>
    ProgressDialog progressDialog;
    /// <summary>
    /// Created for each conversion and disposed once the work has finished.
    /// </summary>
    private BackgroundWorker worker;
    /// <summary>
    /// Passed unchanged into the change event as updateView.
    /// </summary>
    private bool updateView;

    #region ProjectProntoTypeCommand constructor
    public ProjectProntoTypeCommand(ProntoType type, bool updateView)
    {
      this.prontoType = type;
      this.updateView = updateView;

      this.description = Program.RM.GetString("CommandProjectTypeChanged");
    }



    /// <summary>
    /// Returns Scaling.GetScale applied to the new and old device dimensions; if either spec lookup
    /// or the scaling throws, it logs a warning and returns 1.
    /// </summary>
    private float CalculateScalingFactorAnimationScrollArea(ProntoType newPT, ProntoType oldPT)
    {
        // Default 1 is the result when an exception is caught.
        float returnValue = 1;
        try
        {
            Size newDimension = DeviceSpecManager.GetDeviceSpecs(newPT).Dimension;
            Size oldDimension = DeviceSpecManager.GetDeviceSpecs(oldPT).Dimension;

            returnValue = Scaling.GetScale(newDimension, oldDimension);
        }
        catch (Exception e)
        {
            Log.Warning(e.Message);
        }

        return returnValue;
    }
    #endregion

    #region Execute
    public override bool Execute(object sender)
    {
      // Acts on whatever project is active when it is called, not on a project captured at
      // construction.
      Project project = SolutionManager.Instance.ActiveProject;

      Log.Assert(project != null);

      // The null check returns false before anything is changed.
      if (project == null)
      {
        return false;
      }

      // The old type is kept so it can be written back into prontoType at the end.
      ProntoType oldPT = project.ProntoType;
      project.ProntoType = this.prontoType;
      // The project and its data manager both receive the new type.
      project.DataManager.ProntoType = this.prontoType;            
            
      // Remove activities that are not supported.
      if (this.prontoType == ProntoType.TSW9500)
      {
        // Only the LutronLighting, EscientServer, IMergeServer and WindowsMediaCenter types are
        // deleted; System, Home and all other types are kept.
        Collection<Activity> activities = project.DataManager.GetActivities();
        foreach (Activity activity in activities)
        {
          switch (activity.Type)
          {
            case ActivityType.LutronLighting:
            case ActivityType.EscientServer:
            case ActivityType.IMergeServer:
            case ActivityType.WindowsMediaCenter:
              project.DataManager.DeleteActivity(activity);
              break;
            case ActivityType.System:
              break;
            case ActivityType.Home:
              break;
            default:
              break;
          }
        }
      }

      // Capabilities of the new device type drive the network cleanup below.
      IDeviceSpecs spec = DeviceSpecManager.GetDeviceSpecs(this.prontoType);

      // NetworkOption clean up
      switch (project.GetSystemActivity().ControlPanelSettings.NetworkOption)
      {
        // Ethernet and Wireless fall back to NoNetwork when the new device lacks that support;
        // other options are left unchanged.
        case NetworkOption.Ethernet:
          if (!spec.SupportsEthernet)
          {
            project.GetSystemActivity().ControlPanelSettings.NetworkOption = NetworkOption.NoNetwork;
          }
          break;
        case NetworkOption.Wireless:
          if (!spec.SupportsWLan)
          {
            project.GetSystemActivity().ControlPanelSettings.NetworkOption = NetworkOption.NoNetwork;
          }
          break;
        default:
          // no more cases so far
          break;
      }

        SystemActivity systemActivity = project.GetSystemActivity();
        Size rotatedSize = systemActivity.BackgroundSize;
        Point scrollAreaTop = systemActivity.ControlPanelSettings.ScrollAreaTop;
        // The corner is clamped to the last pixel of the background. For example, with a width of
        // 240, an X of 300 becomes 239, and an X of 100 stays as it is.
        Point tmpScrollAreaTop = scrollAreaTop;


        // fix scroll area constraints
        if (scrollAreaTop.X > rotatedSize.Width - 1)
        {
          tmpScrollAreaTop.X = rotatedSize.Width - 1;
        }

       if (scrollAreaTop.Y > rotatedSize.Height - 1)
        {
          tmpScrollAreaTop.Y = rotatedSize.Height - 1;
        }

       // The setter is called only when clamping actually changed the point.
       if (systemActivity.ControlPanelSettings.ScrollAreaTop != tmpScrollAreaTop)
        {
            systemActivity.ControlPanelSettings.ScrollAreaTop = tmpScrollAreaTop;
        }

       Point scrollAreaBottom = systemActivity.ControlPanelSettings.ScrollAreaBottom;
       Point tmpScrollAreaBottom = scrollAreaBottom;


       // The bottom corner gets the same clamp to width - 1 and height - 1.
       if (scrollAreaBottom.X > rotatedSize.Width - 1)
        {
          tmpScrollAreaBottom.X = rotatedSize.Width - 1;
        }

       if (systemActivity.ControlPanelSettings.ScrollAreaBottom.Y > rotatedSize.Height - 1)
        {
          tmpScrollAreaBottom.Y = rotatedSize.Height - 1;
        }

       if (systemActivity.ControlPanelSettings.ScrollAreaBottom != tmpScrollAreaBottom)
       {
           systemActivity.ControlPanelSettings.ScrollAreaBottom = tmpScrollAreaBottom;
       }                
            

      // FIRMKEYS
      // do only for TCU -> TSW conversion.
      if (this.prontoType == ProntoType.TSW9500)
      {
        // The firm key conversion runs only for these two source types when the target is TSW9500.
        if ((oldPT == ProntoType.TSU9600) || (oldPT == ProntoType.TSU9800))
        {
          // The overview pane is suspended for the whole conversion and resumed once the worker
          // has finished.
          MainForm.ViewManager.ProjectOverviewPane.Suspend();

          OverlayFirmKeySelectionDialog overlayFirmKeySelectionDialog = new OverlayFirmKeySelectionDialog();
          // The dialog's return value is not checked, so whatever KeyIdForOverlayAction holds
          // after it closes is used.
          KeyId selectedFirmKeyId = KeyId.Invalid;

          // always open dialog to choose replacement firm key if you convert to TSW.
          // this way it is obvious to the user that a convert was done that does not
          // exist on the TCU
          overlayFirmKeySelectionDialog.ShowDialog();

          // get the selected firmware key id.
          selectedFirmKeyId = overlayFirmKeySelectionDialog.KeyIdForOverlayAction;

          this.progressDialog = new ProgressDialog();
          this.progressDialog.Text = "Converting ...";

          this.worker = new BackgroundWorker();

          // Must be true, or the worker's ReportProgress calls throw InvalidOperationException.
          this.worker.WorkerReportsProgress = true;
          this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
          this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
          this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);


          // The chosen key travels to worker_DoWork as e.Argument.
          this.worker.RunWorkerAsync(selectedFirmKeyId);
          // Blocks until worker_RunWorkerCompleted closes the dialog.
          this.progressDialog.ShowDialog();

          // In case Cancel called:
          while (this.worker.IsBusy)
          {
              // Pumps messages until the worker stops, so its completion handler can still run if
              // the dialog closed first.
              Application.DoEvents();
          }

          // Handlers are detached before the worker is disposed, so it keeps no references to this
          // command.
          this.worker.DoWork -= new DoWorkEventHandler(this.worker_DoWork);
          this.worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
          this.worker.ProgressChanged -= new ProgressChangedEventHandler(this.worker_ProgressChanged);
          this.worker.Dispose();

          MainForm.ViewManager.ProjectOverviewPane.Resume();
          MainForm.ViewManager.ShowSystemProperties(SystemPropertyPage.ProjectName);

        }
      }

        // Node images are refreshed after every type change, converted or not.
        MainForm.ViewManager.ProjectOverviewPane.RefreshNodeImages();

      if (this.Notify)
      {
        ProjectProntoTypeChangeEventArgs e = new ProjectProntoTypeChangeEventArgs(
                                                  ProjectProntoTypeChangeEventArgs.ChangeFlags.ProntoType,  this.prontoType);

        // The event goes to the project that is active now, which is the same one Execute changed.
        e.Initiator = sender;
        e.updateView = this.updateView;
        SolutionManager.Instance.ActiveProject.Notify(e);
      }

      // Example: a change from TSU9600 to TSW9500 leaves TSU9600 in the field, so the next Execute
      // switches back. The early return on a null project skips this swap.
      this.prontoType = oldPT; 

      return true;
    } 

    public override bool Undo()
    {
      return this.Execute(this);      
    }

    public override bool Redo ()
    {
      return this.Execute(this);
    }

    /// <summary>
    /// The command reports itself as not undoable, even though Undo would switch the type back.
    /// </summary>
    public override bool IsUndoable
    {
      get
      {
        return false;
      }
    }
    #endregion


        #region worker events for OverlayFirmKey
        /// <summary>
        /// Runs after DoWork ends, even if it logged an exception; closing the dialog releases the
        /// ShowDialog call in Execute.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressDialog.Close();
            progressDialog.Dispose();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Project project = SolutionManager.Instance.ActiveProject;
                
                // Example: with 4 activities, each step is 25, and progress 0, 25, 50 and 75 is
                // reported before each conversion. With 0 activities the double division gives
                // infinity without throwing, and the empty loop reports nothing.
                double increment = 100.0 / project.DataManager.ActivityCount;
                double val = 0.0;

                KeyId selectedFirmKeyId = (KeyId)e.Argument;
                Collection<Activity> activities = project.DataManager.GetActivities();

                foreach (Activity activity in activities)
                {
                    // Progress is reported before each activity, so the loop never reports 100.
                    worker.ReportProgress((int)Math.Floor(val));
                    val += increment;

                    // Conversion stops at the first activity that returns false; later activities
                    // are left unconverted.
                    if (!activity.ConvertToWallPanel(selectedFirmKeyId))
                        break;
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and not rethrown, so the completion handler still closes
                // the dialog.
                Log.Exception("Error when doing background work", ex);
            }
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started it, here the UI thread, so
            // the dialog can be updated directly.
            progressDialog.SetProgress(e.ProgressPercentage, "Progress");
        }
        #endregion 

  }
}
