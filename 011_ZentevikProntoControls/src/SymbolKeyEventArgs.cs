/*
 * Event data that carries one symbol string. It is set by the constructor and can be changed later
 * through CurrentSymbol.
 */
using System;
using System.ComponentModel;

namespace Zentevik.Pronto.Controls
{
    public class SymbolKeyEventArgs : System.EventArgs
    {
        private string currentSymbol;

        [Category("Events")]
        [Description("sets/gets the currently selected symbol")]
        [Browsable(false)]
        public string CurrentSymbol
        {
            get
            {
                return currentSymbol;
            }
            set
            {
                currentSymbol = value;
            }
        }

        /// <summary>
        /// The symbol text is stored unchanged, including null.
        /// </summary>
        public SymbolKeyEventArgs(string symbolText)
        {
            CurrentSymbol = symbolText;
        }
    }
}
