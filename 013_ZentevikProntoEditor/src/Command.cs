using System;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Base class of every edit command. CommandManager executes a command and keeps it for undo
    /// and redo; the command changes the data model and raises the change events when Notify is on.
    /// </summary>
    public abstract class Command : IDisposable
    {
        protected string description = "";
        protected bool disposed;
        protected bool notify = true;

        /// <summary>Text shown for the command in the Undo/Redo menu items</summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>False for a command that is part of another one, which sends the events itself</summary>
        public virtual bool Notify
        {
            get { return notify; }
            set { notify = value; }
        }

        /// <summary>False when the change can not be undone</summary>
        public virtual bool IsUndoable
        {
            get { return true; }
        }

        public abstract bool Execute(object initiator);

        public abstract bool Undo();

        public abstract bool Redo();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
        }
    }
}
