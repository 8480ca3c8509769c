using System.Windows.Forms;
using Zentevik.Pronto.Db;
using Zentevik.Pronto.Editor.Dialogs;
using Zentevik.Pronto.Editor.Global;
using Zentevik.Pronto.DevLib;
using Zentevik.Pronto.ProntoFile;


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
	}
}
