using System;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Carries the new title of a CustomTabPage.
    /// </summary>
    public class TitleChangeEventArgs : EventArgs
    {
        public string TitleText;

        public TitleChangeEventArgs(string titleText)
        {
            this.TitleText = titleText;
        }
    }
}
