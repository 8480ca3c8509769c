using System;
using System.Drawing;
using System.Windows.Forms;

namespace MaestroSimulatorFrontend.GUI
{
	/// <summary>
	/// The black screen-filling backdrop behind the panel in full screen mode.
	/// </summary>
	public class FullScreenForm : Form
	{
		/// <summary>
		/// The panel window shown in front of this backdrop (it is owned by the backdrop).
		/// </summary>
		private Form panelForm;

		public FullScreenForm()
		{
			BackColor = Color.Black;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Bounds = Screen.PrimaryScreen.Bounds;
			KeyPreview = true;
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			if (OwnedForms.Length > 0)
			{
				panelForm = OwnedForms[0];
			}
		}

		/// <summary>
		/// Mono's Windows Forms moves a window whose owner is cleared under a hidden parent, where
		/// it is never seen again; recreating its handle (which a ShowInTaskbar change does) puts
		/// the panel window back on the screen.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (panelForm != null && panelForm.Owner == null && Type.GetType("Mono.Runtime") != null)
			{
				panelForm.ShowInTaskbar = !panelForm.ShowInTaskbar;
				panelForm.ShowInTaskbar = !panelForm.ShowInTaskbar;
			}
		}
	}
}
