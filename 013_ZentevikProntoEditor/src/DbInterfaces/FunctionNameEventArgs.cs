/*
 * Event data carrying a function's old and new names, fixed at construction.
 */
using Zentevik.Pronto.Editor.DbInterfaces;
namespace Zentevik.Pronto.Editor.DbInterfaces
{
    public class FunctionNameEventArgs : System.EventArgs
    {
        private readonly string _newName;
        private readonly string _oldName;

        /// <summary>
        /// Takes the old name first and the new name second; swapping the arguments reverses the
        /// rename without any error.
        /// </summary>
        public FunctionNameEventArgs(string oldName, string newName)
        {
            _newName = newName;
            _oldName = oldName;
        }

        public string Newname
        {
            get { return _newName; }
        }

        public string Oldname
        {
            get { return _oldName; }
        }
    }
}
