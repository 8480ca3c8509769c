using System;
using System.Collections.Generic;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Command manager - handles command submission and execution, maintains a list of executed commands to
    /// support undo/redo functionality.
    /// </summary>
    public class CommandManager
    {
        /// <summary>
        /// Both lists are used as stacks whose top is Last. The oldest entry is First and is the
        /// one dropped when the stack is trimmed.
        /// </summary>
        private LinkedList<Command> commandUndoStack = new LinkedList<Command>();
        private LinkedList<Command> commandRedoStack = new LinkedList<Command>();

        private int maximumStackSize;
        /// <summary>
        /// Undo stack depth at the last save. The document counts as clean again when the depth
        /// returns to this value.
        /// </summary>
        private int stackSizeOnSave;
        private bool modified;
        /// <summary>
        /// Once set, undo/redo can no longer restore the clean state; only NotifySaved or Close
        /// clears it.
        /// </summary>
        private bool irreversibleCommandSubmitted;
        private int commandCount;

        /// <summary>
        /// Occurs when the command manager has changed the document (modified a device, submitted commands)
        /// </summary>
        public event EventHandler<DocumentChangeEventArgs> CommandManagerModified;

        /// <summary>
        /// Occurs when the number of executed commands has changed
        /// </summary>
        public event EventHandler ExecutedCommandCountChanged;

        /// <summary>
        /// True when at least one command was executed that could be undone (undo stack not empty)
        /// </summary>
        public bool CanUndo
        {
            get { return commandUndoStack.Count > 0; }
        }

        /// <summary>
        /// True when at least one command was undone (redo stack not empty)
        /// </summary>
        public bool CanRedo
        {
            get { return commandRedoStack.Count > 0; }
        }

        /// <summary>
        /// Description of the command to be undone, i.e. the command at the end of the undo stack
        /// </summary>
        public string UndoDescription
        {
            get
            {
                if (!CanUndo)
                {
                    // An empty string is returned when nothing can be undone, so callers need no
                    // null check.
                    return "";
                }
                return commandUndoStack.Last.Value.Description;
            }
        }

        /// <summary>
        /// Description of the command to be redone, i.e. the command at the end of the redo stack
        /// </summary>
        public string RedoDescription
        {
            get
            {
                if (!CanRedo)
                {
                    return "";
                }
                return commandRedoStack.Last.Value.Description;
            }
        }

        /// <summary>
        /// Gets whether the document has been marked as modified
        /// </summary>
        public bool Modified
        {
            get { return modified; }

            private set
            {
                // The event fires only on an actual change of the flag.
                if (modified == value)
                {
                    return;
                }
                modified = value;
                if (CommandManagerModified != null)
                {
                    CommandManagerModified(this, new DocumentChangeEventArgs(modified));
                }
            }
        }

        /// <summary>
        /// Gets the number of executed commands
        /// </summary>
        public int ExectutedCommandCount
        {
            get { return commandCount; }
            
            private set
            {
                // The event fires only when the count actually changes.
                if (commandCount == value)
                {
                    return;
                }
                commandCount = value;
                if (ExecutedCommandCountChanged != null)
                {
                    ExecutedCommandCountChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="size">maximum depth of the undo stack</param>
        public CommandManager(int size)
        {
            // Expected to be at least 1. SubmitCommand removes First whenever Count >= size, which
            // needs a non-empty stack.
            maximumStackSize = size;
            stackSizeOnSave = 0;
            modified = false;
            irreversibleCommandSubmitted = false;
            ExectutedCommandCount = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandManager()
            : this(50)
        {
        }

        /// <summary>
        /// Executes a command and add it to the undo stack
        /// </summary>
        /// <exception cref="ArgumentNullException">when the command is null</exception>
        /// <returns>true when the command has been submitted, false if its execution failed</returns>
        public bool SubmitCommand(object sender, Command command)
        {
            return SubmitCommand(sender, command, true);
        }

        /// <summary>
        /// Executes a command and add it to the undo stack if desired
        /// </summary>
        /// <exception cref="ArgumentNullException">when the command is null</exception>
        /// <returns>true when the command has been submitted, false if its execution failed</returns>
        public bool SubmitCommand(object sender, Command command, bool addtostack)
        {
            if (null == command)
            {
                throw (new ArgumentNullException());
            }

            // A failed Execute returns before any state change, leaving the stacks, counts and
            // flags untouched.
            if (!command.Execute(sender))
            {
                return false;
            }

            // mark device as modified
            if (!Modified)
            {
                Modified = true;
            }

            // if the command is not undoable everything collapses
            if (!command.IsUndoable)
            {
                irreversibleCommandSubmitted = true;
                ExectutedCommandCount += maximumStackSize;
                return true;
            }

            ExectutedCommandCount += 1;

            // submitted commands can be ignored for the undo stack
            if (!addtostack)
            {
                irreversibleCommandSubmitted = true;
                return true;
            }

            // remove the oldest command if maximum stack size is exceeded
            if (commandUndoStack.Count >= maximumStackSize)
            {
                commandUndoStack.RemoveFirst();
                irreversibleCommandSubmitted = true;
            }

            // the saved state lies on the redo branch, which is about to be discarded
            if (commandUndoStack.Count < stackSizeOnSave)
            {
                irreversibleCommandSubmitted = true;
            }

            commandUndoStack.AddLast(command);
            // A new edit invalidates the redo branch, and the redo commands are disposed.
            ClearRedoStack();

            return true;
        }        

        /// <summary>
        /// Undoes a command
        /// </summary>
        /// <exception cref="Exception">when the undo stack is empty</exception>
        /// <returns>true when the command has been undone, false otherwise</returns>
        public bool Undo()
        {
            // check if document can be undone
            if (!CanUndo)
            {
                throw new Exception("No command to be undone");
            }

            LinkedListNode<Command> entry = commandUndoStack.Last;
            Command command = entry.Value;

            // undo the command
            if (!command.Undo())
            {
                return false;
            }

            ExectutedCommandCount -= 1;

            // put the command on the redo stack
            commandUndoStack.RemoveLast();
            commandRedoStack.AddLast(command);

            // determine modified state
            if (!Modified)
            {
                Modified = true;
            }
            else if ((!irreversibleCommandSubmitted) && (commandUndoStack.Count == stackSizeOnSave))
            {
                Modified = false;
            }

            return true;
        }

        /// <summary>
        /// Redoes a command
        /// </summary>
        /// <exception cref="Exception">when the redo stack is empty</exception>
        /// <returns>true when the command has been redone, false otherwise</returns>
        public bool Redo()
        {
            // check if document can be redone
            if (!CanRedo)
            {
                throw new Exception("No command to be redone");
            }

            LinkedListNode<Command> entry = commandRedoStack.Last;
            Command command = entry.Value;

            // redo the command
            if (!command.Redo())
            {
                return false;
            }

            ExectutedCommandCount += 1;

            // put the command on the undo stack
            if (commandRedoStack.Count > 0)
            {
                commandRedoStack.RemoveLast();
            }
            // Redo mirrors Undo: the count goes up and the command returns to the undo stack.
            commandUndoStack.AddLast(command);

            // determine modified state
            if (!Modified)
            {
                Modified = true;
                if (CommandManagerModified != null)
                {
                    CommandManagerModified(this, new DocumentChangeEventArgs(modified));
                }
            }
            else if ((!irreversibleCommandSubmitted) && (commandUndoStack.Count == stackSizeOnSave))
            {
                Modified = false;
            }

            return true;
        }

        /// <summary>
        /// Cleans the undo and redo stacks and resets the irreversible command flag
        /// </summary>
        public void Close()
        {
            // Disposes every command on both stacks and resets the save depth to 0.
            ClearUndoStack();
            ClearRedoStack();
            irreversibleCommandSubmitted = false;
        }

        /// <summary>
        /// Empties the undo stack, disposes the commands to cleanup potential referenced object
        /// </summary>
        protected void ClearUndoStack()
        {
            Command command = null;
            while (commandUndoStack.Count > 0)
            {
                command = commandUndoStack.First.Value;
                if (null != command)
                {
                    command.Dispose();
                }
                commandUndoStack.RemoveFirst();
            }
            commandUndoStack.Clear();
            // With the stack empty, the save point is reset to depth 0.
            stackSizeOnSave = 0;
        }

        /// <summary>
        /// Empties the redo stack
        /// </summary>
        protected void ClearRedoStack()
        {
            Command command = null;
            while (commandRedoStack.Count > 0)
            {
                command = commandRedoStack.First.Value;
                if (null != command)
                {
                    command.Dispose();
                }
                commandRedoStack.RemoveFirst();
            }
            commandRedoStack.Clear();
        }

        /// <summary>
        /// Notifies the command manager that the document has been saved
        /// </summary>
        public void NotifySaved()
        {
            // Records the current depth as the clean point. Later undo/redo compare against it.
            stackSizeOnSave = commandUndoStack.Count;

            // force modified flag !
            Modified = false;

            // After a save, earlier irreversible steps no longer matter because the saved state is
            // the current one.
            irreversibleCommandSubmitted = false;
        }
    }
}
