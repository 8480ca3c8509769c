using System.Drawing;
using System.Windows.Forms;

namespace MaestroSimulatorFrontend.GUI
{
	/// <summary>
	/// The black screen-filling backdrop behind the panel in full screen mode.
	/// </summary>
	public class FullScreenForm : Form
	{
		public FullScreenForm()
		{
			BackColor = Color.Black;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Bounds = Screen.PrimaryScreen.Bounds;
			KeyPreview = true;
		}
	}
}
