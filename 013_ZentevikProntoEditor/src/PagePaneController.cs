/*
 * Declares an empty editor controller class whose only member is a public parameterless
 * constructor, so it holds no state and does no work.
 */
namespace Zentevik.Pronto.Editor {
    using WeifenLuo.WinFormsUI.Docking;
    using System.Windows.Forms;
    using Zentevik.Pronto.Common;

    #region ProntoEdit Namespace

    public class PagePaneController {
        #region Construction

        /// <summary>
        /// Construction
        /// </summary>
        public PagePaneController() { }

        #endregion Construction
    }

    #endregion ProntoEdit Namespace
}
