using System;

namespace Zentevik.Pronto.Controls
{
    /// <summary>
    /// Raised by the text boxes for Ctrl+Z and Ctrl+Y; curOperation is "Undo" or "Redo".
    /// </summary>
    public class UndoRedoEventArgs : EventArgs
    {
        public string curOperation;

        public UndoRedoEventArgs(string operation)
        {
            this.curOperation = operation;
        }
    }
}
