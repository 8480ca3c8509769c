using System;

namespace Zentevik.Pronto.Common
{
    /// <summary>
    /// A named command that a menu item and a toolbar button run. Its execute handler does the
    /// work; its update handler sets Enabled, Checked and Text, which the MenuCommandManager
    /// copies to the menu item and the button.
    /// </summary>
    public class MenuCommand
    {
        public delegate void ExecuteHandler(MenuCommand command);
        public delegate void UpdateHandler(MenuCommand command);

        private string name;
        private ExecuteHandler executeHandler;
        private UpdateHandler updateHandler;
        private bool enabled = true;
        private bool isChecked;
        private string text;

        public MenuCommand(string name, ExecuteHandler executeHandler, UpdateHandler updateHandler)
        {
            this.name = name;
            this.executeHandler = executeHandler;
            this.updateHandler = updateHandler;
        }

        public string Name
        {
            get { return name; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; }
        }

        /// <summary>Text for the menu item; null leaves the item's own text.</summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        internal bool HasUpdateHandler
        {
            get { return updateHandler != null; }
        }

        public void Execute()
        {
            if (executeHandler != null)
                executeHandler(this);
        }

        public void Update()
        {
            if (updateHandler != null)
                updateHandler(this);
        }
    }
}
