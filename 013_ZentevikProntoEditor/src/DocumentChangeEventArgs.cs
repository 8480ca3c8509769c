using System;


namespace Zentevik.Pronto.Editor
{
    /// <summary>Event arguments for the CommandManagerModified event</summary>
    public class DocumentChangeEventArgs : EventArgs
    {
        /// <summary>The current state (true) of the command manager modified flag</summary>
        public bool CurrentModifiedStatus;

        /// <summary>Constructor</summary>
        public DocumentChangeEventArgs(bool bModified)
        {
            // Carries the flag's value after the change: true means modified, false means clean.
            CurrentModifiedStatus = bModified;
        }
    }
}
