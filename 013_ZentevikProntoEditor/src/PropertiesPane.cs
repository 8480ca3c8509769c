using System.Windows.Forms;
using Zentevik.Pronto.Editor.Dialogs;


namespace Zentevik.Pronto.Editor
{
// ReSharper disable once InconsistentNaming
	public partial class PropertiesPane : PepDockContent
	{
		/// <summary>
		/// Static, so one help dialog instance is shared by every PropertiesPane and created when
		/// the class is first used.
		/// </summary>
		private static ProntoScriptEditingHelpDialog prontoscriptEditingHelpDlg = new ProntoScriptEditingHelpDialog();

		private PropertiesPaneController propertiesPaneController;

		public PropertiesPane(ViewManager viewManager)
			: base(viewManager)
		{
			InitializeComponent();

			// These pages find their designer controls and fill their lists once, here; the other
			// pages do it on their first refresh.
			ControlPanelSettings1Tab.Load();
			ControlPanelSettings2Tab.Load();
			WirelessSettingsTab.Load();
			LutronSettingsTab.Load();
			SolutionNetworkTab.Load();

			AutoHidePortion = Size.Width;
			HideOnClose = true;
		}

		/// <summary>
		/// The controller that fills this pane for the selected element.
		/// </summary>
		public PropertiesPaneController PropertiesPaneController
		{
			get { return propertiesPaneController; }
			set { propertiesPaneController = value; }
		}

		/// <summary>
		/// Shows the one ProntoScript editing help window, or brings it to the front.
		/// </summary>
		public static void ShowProntoscriptEditingHelp()
		{
			if (!prontoscriptEditingHelpDlg.Visible)
				prontoscriptEditingHelpDlg.Show();
			prontoscriptEditingHelpDlg.Activate();
		}
	}
}
